/*
 * Links user groups to a project order's LCS status codes and submittal types, and reads the
 * group-wise LCS list back. A caller fills the DataSet built by
 * GetSchemaManageGroupWiseLCSForProject and passes it to ManageGroupWiseLCSForProject. That method
 * runs ValidateManageGroupWiseLCSForProject, which checks the input's shape and columns, access
 * rights, that the order exists and its status, and each added status code and group. It then
 * turns every add row and remove row into one SQL statement and runs the whole list in a single
 * ExecuteSQL call. The submittal-type manager follows the same order of validate, snapshot, batch
 * and log with its own tables. The methods that return a ReturnCode catch every exception, add
 * messages to the shared moBaton, and return Failure; each method writes entry and exit
 * diagnostics through CDiagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Manage Group Wise Submittal Type For Project
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageGroupWiseSubmittalTypeForProject(DataSet oDsInput)
        {
            // Returns Success only after validation passes, the statement list (if any) executes
            // and ManageLog returns. Every earlier exit leaves reRC at Failure.
            CDiagnostics oCD = new CDiagnostics(ref moBaton);
            CDBManager oCDBM = null;
            CEnumerator.ReturnCode reRC = CEnumerator.ReturnCode.Failure;

            List<string> oLsParms = null;
            List<string> oLsParms1 = null;
            List<string> oLsSQLQueries = null;
            List<string> oLsLogSQLQueries = null;

            int iOrderId = -1;
            int iGroupCode = -1;
            string sSubmittalTypeCode = string.Empty;
            DataSet oDsOldValues = null;

            try
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A validation failure ends the call here, before a database manager is created or
                // any old project data is read.
                if (ValidateManageGroupWiseSubmittalTypeForProject(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return reRC;
                }

                oCDBM = new CDBManager(ref this.moBaton);

                oLsLogSQLQueries = new List<string>();

                // The snapshot is taken before any statement runs and is handed to ManageLog
                // afterwards with the input, so it holds the state from before this change.
                GetProjectOldData(oDsInput, ref oDsOldValues);

                // ORDER_ID comes from the first INPUT_MAIN row only. If the text does not parse,
                // int.TryParse sets iOrderId to 0, not the -1 initial value.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                oLsSQLQueries = new List<string>();

                // Each add row becomes one SetGroupWiseSubmittalTypeForProject statement, with
                // parameters in the order order id, group code, submittal type code. GROUP_CODE is
                // passed here as its raw text.
                for (int iCnt = 0; iCnt < oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows.Count; iCnt++)
                {
                    oLsParms = new List<string>();
                    oLsParms.Add(iOrderId.ToString());
                    oLsParms.Add(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[iCnt]["GROUP_CODE"].ToString());
                    oLsParms.Add(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[iCnt]["SUBMITTAL_TYPE_CODE"].ToString());

                    oLsSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.SetGroupWiseSubmittalTypeForProject, oLsParms));
                }

                // Remove rows parse GROUP_CODE to an int first. A value such as "12" is passed as
                // 12, while text that does not parse is passed as 0. The three parameters keep the
                // same order as for adds.
                for (int iCnt = 0; iCnt < oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows.Count; iCnt++)
                {
                    iGroupCode = -1;
                    sSubmittalTypeCode = string.Empty;

                    int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows[iCnt]["GROUP_CODE"].ToString(), out iGroupCode);
                    sSubmittalTypeCode = oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows[iCnt]["SUBMITTAL_TYPE_CODE"].ToString();

                    oLsParms = new List<string>();
                    oLsParms.Add(iOrderId.ToString());
                    oLsParms.Add(iGroupCode.ToString());
                    oLsParms.Add(sSubmittalTypeCode);
                    oLsSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.RemoveGroupWiseSubmittalTypeForProject, oLsParms));
                }

                // Adds and removes go to ExecuteSQL as one list, with every add ahead of every
                // remove. When both tables are empty no SQL runs, but the method still logs and
                // returns Success.
                if (oLsSQLQueries.Count > 0 && oCDBM.ExecuteSQL(oLsSQLQueries) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, (int)CEnumerator.ErrorMessageCodes.AddLogFailed), "", -1, -1, "", 1);
                    return reRC;
                }


                // The log list carries only this key string, not the SQL that was executed.
                oLsLogSQLQueries.Add("sOrderGroupWiseSubmittalTypeSuccess");

                // Manage Log
                ManageLog(oDsInput, oDsOldValues, oLsLogSQLQueries);


                reRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Any exception, including one caused by a missing input table or column, becomes
                // a BIZLOGIC Exception message that carries oEx.Message, and reRC stays Failure.
                List<string> oParms = new List<string>();
                oParms.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.Exception, oParms), "", -1, -1, "", 1);
            }
            finally
            {
                // The exit diagnostic runs on every path, including the early returns inside the
                // try block.
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCD = null;
                oCDBM = null;
                oLsParms = null;
                oLsParms1 = null;
                oLsSQLQueries = null;
                oLsLogSQLQueries = null;
            }
            return reRC;

        }

        /// <summary>
        /// Purpose:    Function to Get schema for Manage LCS for project
        /// Inputs:    
        /// Output:    schema DataSet
        /// 
        /// 
        /// </summary> 	
        public DataSet GetSchemaManageGroupWiseLCSForProject()
        {
            // Builds the empty input layout that ManageGroupWiseLCSForProject and its validators
            // read. INPUT_MAIN holds PROCESS_ID and ORDER_ID. Two tables with one row per link,
            // for adds and removes, each hold PROCESS_ID, STATUS_CODE and GROUP_CODE.
            CDiagnostics oCD = new CDiagnostics(ref moBaton);
            DataSet oDs = null;
            DataTable oDt = null;

            // There is no catch block, so an exception from CTools reaches the caller after the
            // exit diagnostic in finally is written.
            try
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oCTools = new CTools(ref moBaton);

                oDs = new DataSet();
                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";

                // These column names must match the strings that the validators and the row loops
                // read. Renaming one side alone makes validation or the loops fail.
                oCTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oCTools.AddInputDataColumn(ref oDt, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oDs.Tables.Add(oDt);

                // The add and remove tables have identical columns and differ only in name, and
                // the manager reads the name to decide which SQL template each row uses.
                oDt = new DataTable();
                oDt.TableName = "INPUT_LCS_GRP_ADD";
                oCTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oCTools.AddInputDataColumn(ref oDt, "STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oCTools.AddInputDataColumn(ref oDt, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, false, false);

                oDs.Tables.Add(oDt);

                oDt = new DataTable();
                oDt.TableName = "INPUT_LCS_GRP_REMOVE";
                oCTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oCTools.AddInputDataColumn(ref oDt, "STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oCTools.AddInputDataColumn(ref oDt, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, false, false);
                oDs.Tables.Add(oDt);

                // Setting table's Primary Key
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };


            }
            finally
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCD = null;
                oDt = null;
            }

            return oDs;

        }

        /// <summary>
        /// Purpose:   Function to Validate Data Manage LCS for project
        /// Inputs:
        /// Output:    Return code
        /// 
        /// 
        /// </summary> 	
        private CEnumerator.ReturnCode ValidateDataManageGroupWiseLCSForProject(DataSet oDsInput)
        {
            // Checks only the shape of the input. It must be non-null and hold at least three
            // tables, and each named table must pass ValidateInputDataTable for its required
            // columns.
            CDiagnostics oCD = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode reRC = CEnumerator.ReturnCode.Failure;
            string sActualColumns = string.Empty;
            string sRequiredColumns = string.Empty;
            string sDateTime = string.Empty;
            List<CMessage> oMsgList = null;
            List<string> oParms = null;
            bool boInput_Main_Valid = false;
            bool boInput_LCS_GRP_ADD_Valid = false;
            bool boInput_LCS_GRP_REMOVE_Valid = false;

            try
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    oMsgList = new List<CMessage>();
                    // A DataSet with fewer than three tables fails at once with
                    // EssentialTablesMissing, and none of the per-table checks run.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, (int)CEnumerator.ErrorMessageCodes.EssentialTablesMissing), "", -1, -1, "", 1);
                        return reRC;
                    }
                    CTools oCTools = new CTools(ref moBaton);

                    #region validate Input_Main
                    sActualColumns = "INPUT_MAIN";
                    sRequiredColumns = "PROCESS_ID, ORDER_ID";
                    string sUniqueColumns = "PROCESS_ID, ORDER_ID"; //Columns that should not be null and empty
                    // The ref oMsgList collects messages from all three calls. They reach moBaton
                    // only in the finally block.
                    boInput_Main_Valid = oCTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMsgList, ref oDsInput, sActualColumns, sRequiredColumns, sUniqueColumns);
                    #endregion

                    #region validate INPUT_LCS_GRP_ADD
                    sActualColumns = "INPUT_LCS_GRP_ADD";
                    sRequiredColumns = "PROCESS_ID, STATUS_CODE, GROUP_CODE";
                    // The link tables pass an empty unique-column list, while INPUT_MAIN names
                    // PROCESS_ID and ORDER_ID as unique.
                    sUniqueColumns = "";
                    boInput_LCS_GRP_ADD_Valid = oCTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMsgList, ref oDsInput, sActualColumns, sRequiredColumns, sUniqueColumns);
                    #endregion

                    #region validate INPUT_LCS_GRP_REMOVE
                    sActualColumns = "INPUT_LCS_GRP_REMOVE";
                    sRequiredColumns = "PROCESS_ID, STATUS_CODE, GROUP_CODE";
                    sUniqueColumns = "";
                    boInput_LCS_GRP_REMOVE_Valid = oCTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMsgList, ref oDsInput, sActualColumns, sRequiredColumns, sUniqueColumns);
                    #endregion

                    // All three validations run before this test, so a single call reports the
                    // problems in every table. Success needs all three flags to be true.
                    if (boInput_Main_Valid)
                    {
                        if (boInput_LCS_GRP_ADD_Valid)
                        {
                            if (boInput_LCS_GRP_REMOVE_Valid)
                            {
                                reRC = CEnumerator.ReturnCode.Success;
                            }
                        }
                    }
                }
                else
                {
                    // A null DataSet adds NullParameter and leaves reRC at Failure.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.NullParameter), "", -1, -1, "", 1);

                }
            }
            catch (Exception oEx)
            {
                List<string> oParms1 = new List<string>();
                oParms1.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.Exception, oParms1), "", -1, -1, "", 1);
            }
            finally
            {
                // Messages gathered by ValidateInputDataTable are copied into moBaton here, so
                // they are kept on the early return and on the catch path alike.
                if (oMsgList != null && oMsgList.Count > 0)
                { moBaton.Messages.AddRange(oMsgList); }
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCD = null;
                oMsgList = null;
                sRequiredColumns = null;
                oParms = null;
            }

            return reRC;
        }

        /// <summary>
        /// Purpose:    Function to Validate Manage LCS for project
        /// Inputs:
        /// Output:    Return code
        /// 
        /// 
        /// </summary> 	
        private CEnumerator.ReturnCode ValidateManageGroupWiseLCSForProject(DataSet oDsInput)
        {
            // Runs the business checks in a fixed order and stops at the first failure: input
            // shape, column validation, modify access, order existence, order status, then each
            // added status code and group. Rows in INPUT_LCS_GRP_REMOVE get only the column
            // validation.
            CDiagnostics oCD = new CDiagnostics(ref moBaton);
            CDBManager oCDBM = null;
            CEnumerator.ReturnCode reRC = CEnumerator.ReturnCode.Failure;
            CUtility oCUtilities = new CUtility(ref moBaton);

            DataSet oDs = null;
            List<string> oParms = null;
            CSecurity oCSecurity;
            int iOrderId = -1;
            int iGroupCode = -1;

            List<string> sParms = null;
            int iProjectStatus = 0;
            int iProjectEnquiry = 0;
            string sFields = string.Empty;
            DataSet oDsTemp = null;

            try
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A null or too-small input throws a NucleusException. This method's own catch
                // turns it into an Exception message, so the caller still sees only Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.NullParameter)));
                }

                if (ValidateDataManageGroupWiseLCSForProject(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return reRC;
                }

                oCDBM = new CDBManager(ref this.moBaton);

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                #region check Security
                // A login name that upper-cases to ADMIN, such as "admin" or "Admin", skips
                // CheckSecurity entirely. Any other user needs PROJECT_MODIFY on this order, and a
                // refusal returns Failure.
                oCSecurity = new CSecurity(ref moBaton);
                // Admin has access to all the orders
                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                {
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.BIZPROJECTS, iOrderId, CEnumerator.Project.Security.PROJECT_MODIFY, moBaton.msLoginName) != CEnumerator.SecurityAccess.hasAccess)
                    {
                        // Error Message is Set Inside checkSecurity
                        return reRC;
                    }
                }

                #endregion
                oDs = new DataSet();

                // oDs holds a single ORDER_ID equality filter, which GetRowCount applies to
                // ORDER_MASTER.
                CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // Checking whether a Order with the requested ID exists
                if (oCDBM.GetRowCount("ORDER_MASTER", "ORDER_ID", oDs) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.InvalidOrderId), "", -1, -1, "", 1);
                    return reRC;
                }

                if (oCDBM == null)
                {
                    oCDBM = new CDBManager(ref this.moBaton);
                }

                sParms = new List<string>();
                sParms.Add(iOrderId.ToString());
                oDsTemp = new DataSet();
                sFields = "PROJECT_ENQUIRY,ORDER_STATUS";
                // FilterFields narrows the GetOrderStatus query to PROJECT_ENQUIRY and
                // ORDER_STATUS, the two columns read below.
                oDsTemp = oCDBM.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.GetOrderStatus, sParms), sFields));

                // If the status query returns no row, the status check is skipped and validation
                // moves on to the add rows.
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iProjectStatus);
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProjectEnquiry);

                    // An InProgress order cannot be changed. A PROJECT_ENQUIRY of 1 reports
                    // ModifyEnquiryNotAllowed, and any other value, including text that does not
                    // parse to a number, reports ModifyQuoteNotAllowed.
                    if (iProjectStatus == (int)CEnumerator.OrderStatuses.InProgress)
                    {
                        oParms = new List<string>();
                        if (iProjectEnquiry == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.ModifyEnquiryNotAllowed), "", -1, -1, "", 1);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.ModifyQuoteNotAllowed), "", -1, -1, "", 1);
                        }

                        return reRC;
                    }
                }

                // Validating whether the LCS exists or not 
                for (int iCnt = 0; iCnt < oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows.Count; iCnt++)
                {
                    // Each row gets a new parameter DataSet holding ORDER_ID and that row's
                    // STATUS_CODE, so the count asks whether this status code is defined in
                    // ORDER_LCS for this order.
                    oDs = new DataSet();

                    CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDs, "STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[iCnt]["STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if (oCDBM.GetRowCount("ORDER_LCS", "STATUS_CODE", oDs) == 0)
                    {
                        oParms = new List<string>();
                        oParms.Add(oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[iCnt]["STATUS_CODE"].ToString());

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.InvalidLCS, oParms), "", -1, -1, "", 1);
                        return reRC;
                    }

                    iGroupCode = -1;

                    // GROUP_CODE text that does not parse becomes 0 and is then judged by
                    // IsValidGroup. The first invalid group stops the loop.
                    int.TryParse(oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[iCnt]["GROUP_CODE"].ToString(), out iGroupCode);

                    if (!oCUtilities.IsValidGroup(iGroupCode))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADMINISTRATION, (int)CEnumerator.ErrorMessageCodes.InvalidGroupFeatures), "", -1, -1, "", 1);
                        return reRC;
                    }
                }

                // Reached only when every add row passes both checks. An empty add table passes
                // without any lookup.
                reRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                List<string> oParms1 = new List<string>();
                oParms1.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.Exception, oParms1), "", -1, -1, "", 1);
            }
            finally
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCD = null;
                oCDBM = null;
                oCUtilities = null;
                oDs = null;
                oParms = null;
                oCSecurity = null;
                oDsTemp = null;
                sParms = null;
            }

            return reRC;
        }

        /// <summary>
        /// Purpose:       Function to Manage LCS for project
        /// Inputs:        oDsInput
        /// OutPut:        Return code
        /// 
        /// </summary>
        public CEnumerator.ReturnCode ManageGroupWiseLCSForProject(DataSet oDsInput)
        {
            // Expects the DataSet layout from GetSchemaManageGroupWiseLCSForProject. For example,
            // one add row (group 5, status "A") and one remove row give a two-statement list, with
            // the SetGroupWiseLCSForProject statement first.
            CDiagnostics oCD = new CDiagnostics(ref moBaton);
            CDBManager oCDBM = null;
            CEnumerator.ReturnCode reRC = CEnumerator.ReturnCode.Failure;

            List<string> oLsParms = null;
            List<string> oLsParms1 = null;
            List<string> oLsSQLQueries = null;
            List<string> oLsLogSQLQueries = null;

            int iOrderId = -1;
            int iGroupCode = -1;
            string sStatusCode = string.Empty;
            DataSet oDsOldValues = null;

            try
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Validation also covers access rights and order state. Nothing is read or written
                // for an order the user may not modify or for one that is InProgress.
                if (ValidateManageGroupWiseLCSForProject(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return reRC;
                }

                oCDBM = new CDBManager(ref this.moBaton);

                oLsLogSQLQueries = new List<string>();

                // Old values are read after validation passes but before the list runs, so the log
                // receives the state from before the change.
                GetProjectOldData(oDsInput, ref oDsOldValues);

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                #region Remove LCS

                oLsSQLQueries = new List<string>();

                // The add parameters are the order id, the GROUP_CODE text and the STATUS_CODE
                // text, in that order, passed without parsing.
                for (int iCnt = 0; iCnt < oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows.Count; iCnt++)
                {
                    oLsParms = new List<string>();
                    oLsParms.Add(iOrderId.ToString());
                    oLsParms.Add(oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[iCnt]["GROUP_CODE"].ToString());
                    oLsParms.Add(oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[iCnt]["STATUS_CODE"].ToString());

                    oLsSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.SetGroupWiseLCSForProject, oLsParms));
                }

                for (int iCnt = 0; iCnt < oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows.Count; iCnt++)
                {
                    iGroupCode = -1;
                    sStatusCode = string.Empty;

                    // Remove rows parse GROUP_CODE, so text such as "x" is sent as 0, while the
                    // add rows above send the text unchanged.
                    int.TryParse(oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows[iCnt]["GROUP_CODE"].ToString(), out iGroupCode);
                    sStatusCode = oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows[iCnt]["STATUS_CODE"].ToString();

                    oLsParms = new List<string>();
                    oLsParms.Add(iOrderId.ToString());
                    oLsParms.Add(iGroupCode.ToString());
                    oLsParms.Add(sStatusCode);

                    // Remove group wise LCS
                    oLsSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.RemoveGroupWiseLCSForProject, oLsParms));
                }

                // If ExecuteSQL does not report Success, the method adds AddLogFailed and returns
                // Failure without logging. With both link tables empty, it skips execution and
                // still logs.
                if (oLsSQLQueries.Count > 0 && oCDBM.ExecuteSQL(oLsSQLQueries) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, (int)CEnumerator.ErrorMessageCodes.AddLogFailed), "", -1, -1, "", 1);
                    return reRC;
                }

                #endregion Remove LCS

                // Only this key is added to the log list. ManageLog also receives the input and
                // the earlier snapshot.
                oLsLogSQLQueries.Add("sOrderGroupWiseLCSSuccess");

                // Manage Log
                ManageLog(oDsInput, oDsOldValues, oLsLogSQLQueries);


                reRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // An exception anywhere above, including in validation or GetProjectOldData,
                // becomes an Exception message, and reRC stays Failure.
                List<string> oParms = new List<string>();
                oParms.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.Exception, oParms), "", -1, -1, "", 1);
            }
            finally
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCD = null;
                oCDBM = null;
                oLsParms = null;
                oLsParms1 = null;
                oLsSQLQueries = null;
                oLsLogSQLQueries = null;
            }
            return reRC;

        }

        /// <summary>
        /// Purpose:       Function to Get Group Wise LCS For Project
        /// Inputs:        iOrderId, sLoginName
        /// OutPut:        oDsLCSDetails
        /// 
        /// </summary>
        public CEnumerator.ReturnCode GetGroupWiseLCSForProject(int iOrderId, string sLoginName, ref DataSet oDsLCSDetails)
        {
            // Chooses one of four LCS queries from the order id and the caller's primary group,
            // runs it, and names its first result table LCS_DETAILS. Success is returned whenever
            // no exception occurs, even if oDsLCSDetails ends up null or has no tables.
            CDiagnostics oCD = new CDiagnostics(ref moBaton);
            CDBManager oCDBM = null;

            CEnumerator.ReturnCode reRC = CEnumerator.ReturnCode.Failure;

            DataSet oDs = null;
            DataSet oDsTmp = null;

            List<string> oLsSQLQueries = null;
            List<string> oLsParms = null;
            List<string> oLsParms1 = null;

            int iGroupCode = -1;

            try
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A null sLoginName throws at the Length test below and ends in the catch with
                // Failure. An empty one skips the group lookup and leaves iGroupCode at -1.
                oCDBM = new CDBManager(ref this.moBaton);

                /****************************
                Get Group by Login Name
                *****************************/
                if (sLoginName.Length > 0)
                {

                    oDs = null;
                    oDs = new DataSet();
                    // The filter asks USERS_IN_GROUP for the row with this login name and
                    // IS_PRIMARY = 1, so only the user's primary group is used.
                    CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDs, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EQUAL);

                    oCDBM.GetFieldValue("USERS_IN_GROUP", "GROUP_CODE", ref iGroupCode, oDs);

                }

                // An order id of 0 or less selects the order-independent
                // GetGroupWiseLCSForProject3 query in the else branch.
                if (iOrderId > 0)
                {
                    oLsParms1 = new List<string>();
                    oLsSQLQueries = new List<string>();

                    // With a positive group: if ORDER_LCS_GRP_LINK holds any row for this order,
                    // the group-filtered query runs with the order id and group code; otherwise
                    // GetGroupWiseLCSForProject2 runs with the order id alone. Without a group,
                    // GetGroupWiseLCSForProject1 runs with the order id.
                    if (iGroupCode > 0)
                    {

                        /******************************************
                           Check if LCS Exist for selected Order and Group
                        *******************************************/
                        oDsTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTmp, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        // The count covers the links of every group for the order, not just this
                        // group's. For example, if order 10 has links only for group 3, a user in
                        // group 7 still takes this branch, with parameters 10 and 7.
                        if (oCDBM.GetRowCount("ORDER_LCS_GRP_LINK", "ORDER_ID", oDsTmp) > 0)
                        {
                            oLsParms1.Add(iOrderId.ToString());
                            oLsParms1.Add(iGroupCode.ToString());
                            oLsSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.GetGroupWiseLCSForProject, oLsParms1));
                        }
                        else
                        {
                            oLsParms1.Add(iOrderId.ToString());
                            oLsSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.GetGroupWiseLCSForProject2, oLsParms1));
                        }
                    }
                    else
                    {
                        oLsParms1.Add(iOrderId.ToString());
                        oLsSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.GetGroupWiseLCSForProject1, oLsParms1));
                    }

                    // GetData receives the one-query list with false as its second argument, and
                    // only the first returned table is renamed.
                    oDsLCSDetails = oCDBM.GetData(oLsSQLQueries, false);

                    if (oDsLCSDetails != null && oDsLCSDetails.Tables.Count > 0)
                    {
                        oDsLCSDetails.Tables[0].TableName = "LCS_DETAILS";
                    }
                }
                else
                {
                    /***************************************
                   GET LCS when no OrderId is given.
                    ***************************************/

                    oLsParms = new List<string>();
                    oLsSQLQueries = new List<string>();

                    // GetGroupWiseLCSForProject3 takes no parameters, so the result does not
                    // depend on the order or the login.
                    oLsSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLs.GetGroupWiseLCSForProject3));

                    if (oLsSQLQueries.Count > 0)
                    {
                        oDsLCSDetails = oCDBM.GetData(oLsSQLQueries, false);
                    }

                    // Both branches use the same LCS_DETAILS name, so callers can read the table
                    // by name whichever query ran.
                    if (oDsLCSDetails != null && oDsLCSDetails.Tables.Count > 0)
                    {
                        oDsLCSDetails.Tables[0].TableName = "LCS_DETAILS";
                    }
                }

                reRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Exceptions from the group lookup, the row count or GetData all end here.
                // oDsLCSDetails keeps whatever it held when the exception was thrown.
                List<string> oParms = new List<string>();
                oParms.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.ErrorMessageCodes.Exception, oParms), "", -1, -1, "", 1);
            }
            finally
            {
                oCD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCD = null;
                oCDBM = null;

                oDs = null;

                oLsParms = null;
                oLsSQLQueries = null;
                oLsParms1 = null;

                oDsTmp = null;
            }

            return reRC;
        }
    }
}
