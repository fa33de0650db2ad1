/*
 * Validates and applies changes to an order's rule access, and checks the table layout of a
 * time-log lock exception dataset. ManageRuleAccess is the entry point. It rejects empty input and
 * then runs ValidateManageRuleAccess, which first calls ValidateDataManageRuleAccess for column
 * and key checks and then tests the rows against the database. Only after both pass does it queue
 * delete and insert SQL and run it through a single ExecuteSQL call. GetSchemaManageRuleAccess
 * returns the empty INPUT_MAIN, ADD_RULE_ACCESS and REMOVE_RULE_ACCESS tables those methods read.
 * The validators and ManageRuleAccess report problems by adding messages to the shared moBaton and
 * returning ReturnCode.Failed rather than throwing; the schema builder has no catch.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

using Newtonsoft.Json;
using System.Text.RegularExpressions;

using SConstants = Wrench_Shared.CConstants;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Utilities;


#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Only rows whose OBJECT_TYPE equals this value are acted on. Validation rejects
        /// ADD_RULE_ACCESS rows with any other type, and ManageRuleAccess skips such rows without
        /// generating SQL.
        /// </summary>
        private const int ORDER_ACCESS_GROUP_OBJECT_TYPE = 52;

        /// <summary>
        /// Checks the layout of a time-log lock exception dataset. INPUT_MAIN is always validated,
        /// and the add, update and remove tables only when present with at least one row. Returns
        /// Passed only when every pass flag is still true.
        /// </summary>
        private ReturnCode ValidateDataManageTimeSheetLockExceptions(DataSet odsInputData)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            ReturnCode nRetVal = ReturnCode.Failed;
            List<CMessage> oMessages = null;

            string sTableName = string.Empty;
            string sNotNullableColumns = string.Empty;
            string sPrimaryKeyColumns = string.Empty;

            bool bMainPass = true;
            bool bAddLogPass = true;
            bool bUpdateLogPass = true;
            bool bRemoveLogPass = true;
            bool bAddLockQuestPass = true;
            bool bUpdateLockQuestPass = true;
            bool bRemoveLockQuestPass = true;
            bool bQuestLockInstNumPass = true;
            bool bLockExceptionTypePass = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // A null dataset goes straight to message 2 in the else branch, and nothing else
                // is checked.
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();

                    if (odsInputData.Tables.Count < 7)
                    {
                        oMessages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 18));
                    }

                    oTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sNotNullableColumns = "PROCESS_ID,ORDER_ID";
                    sPrimaryKeyColumns = "PROCESS_ID,ORDER_ID";

                    // ValidateInputDataTable appends problems to oMessages by reference and its
                    // result becomes the pass flag. The collected messages reach moBaton only in
                    // the finally block.
                    bMainPass = oTools.ValidateInputDataTable(Modules.ProjectManagement, ref oMessages, ref odsInputData,
                                                              sTableName, sNotNullableColumns, sPrimaryKeyColumns);

                    // Optional table: if the add table is missing, null or empty, bAddLogPass
                    // keeps its initial true and cannot fail the check.
                    if (odsInputData.Tables.Contains("ADD_TIMELOG_LOCK_EXCEPTIONS") && odsInputData.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"] != null && odsInputData.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count > 0)
                    {
                        sTableName = "ADD_TIMELOG_LOCK_EXCEPTIONS";
                        sNotNullableColumns = "PROCESS_ID,USER_ID,DATE_FROM,DATE_TO,VALIDITY_DATE";
                        sPrimaryKeyColumns = "PROCESS_ID,USER_ID,DATE_FROM,DATE_TO,VALIDITY_DATE";

                        bAddLogPass = oTools.ValidateInputDataTable(Modules.ProjectManagement, ref oMessages, ref odsInputData,
                                                                    sTableName, sNotNullableColumns, sPrimaryKeyColumns);
                    }

                    if (odsInputData.Tables.Contains("UPDATE_TIMELOG_LOCK_EXCEPTIONS") && odsInputData.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"] != null && odsInputData.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count > 0)
                    {
                        sTableName = "UPDATE_TIMELOG_LOCK_EXCEPTIONS";
                        sNotNullableColumns = "PROCESS_ID,EXCEPTION_ID,USER_ID,DATE_FROM,DATE_TO,VALIDITY_DATE,IS_ACTIVE";
                        // Update rows are keyed by PROCESS_ID and EXCEPTION_ID alone, while all
                        // seven listed columns must be non-null.
                        sPrimaryKeyColumns = "PROCESS_ID,EXCEPTION_ID";

                        bUpdateLogPass = oTools.ValidateInputDataTable(Modules.ProjectManagement, ref oMessages, ref odsInputData,
                                                                    sTableName, sNotNullableColumns, sPrimaryKeyColumns);
                    }

                    if (odsInputData.Tables.Contains("REMOVE_TIMELOG_LOCK_EXCEPTIONS") && odsInputData.Tables["REMOVE_TIMELOG_LOCK_EXCEPTIONS"] != null && odsInputData.Tables["REMOVE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count > 0)
                    {
                        sTableName = "REMOVE_TIMELOG_LOCK_EXCEPTIONS";
                        sNotNullableColumns = "PROCESS_ID,EXCEPTION_ID";
                        sPrimaryKeyColumns = "PROCESS_ID,EXCEPTION_ID";

                        // Unlike the add and update tables, the remove table passes null instead
                        // of a primary-key list.
                        bRemoveLogPass = oTools.ValidateInputDataTable(Modules.ProjectManagement, ref oMessages, ref odsInputData,
                                                                       sTableName, sNotNullableColumns, null);
                    }

                    if (bMainPass && bAddLogPass && bUpdateLogPass && bRemoveLogPass && bAddLockQuestPass && bUpdateLockQuestPass && bRemoveLockQuestPass && bQuestLockInstNumPass && bLockExceptionTypePass)
                    {
                        nRetVal = ReturnCode.Passed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 2));
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are reported as their raw message, not wrapped in a catalogue
                // message, and the result stays Failed.
                moBaton.Messages.Add(Ex.Message);
            }
            finally
            {
                // Runs even after an exception, so messages collected before the failure still
                // reach moBaton.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oMessages = null;
                oDiagnostics = null;
                oTools = null;
            }

            return nRetVal;
        }

        #region RULE ACCESS

        /// <summary>
        /// gets the schema for manage rule access
        /// </summary>
        public DataSet GetSchemaManageRuleAccess()
        {
            // Builds three empty tables whose columns are all declared as Number. Callers fill the
            // ADD and REMOVE tables and pass the dataset to ManageRuleAccess.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsSchemaMain = new DataSet();

            DataTable odtTemp = null;

            // There is no catch block, so an exception from CTools reaches the caller after the
            // exit diagnosis in finally.
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                odtTemp = new DataTable();
                odtTemp.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref odtTemp, "PROCESS_ID", DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref odtTemp, "ORDER_ID", DBManager.DataTypes.Number, false, false);

                odsSchemaMain.Tables.Add(odtTemp);

                odtTemp = new DataTable();
                // ADD_RULE_ACCESS and REMOVE_RULE_ACCESS share the same four columns. Each row
                // names one rule, an object type and an object id.
                odtTemp.TableName = "ADD_RULE_ACCESS";
                oTools.AddInputDataColumn(ref odtTemp, "PROCESS_ID", DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref odtTemp, "RULE_ID", DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref odtTemp, "OBJECT_TYPE", DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref odtTemp, "OBJECT_ID", DBManager.DataTypes.Number, false, false);

                odsSchemaMain.Tables.Add(odtTemp);

                odtTemp = new DataTable();
                odtTemp.TableName = "REMOVE_RULE_ACCESS";
                oTools.AddInputDataColumn(ref odtTemp, "PROCESS_ID", DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref odtTemp, "RULE_ID", DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref odtTemp, "OBJECT_TYPE", DBManager.DataTypes.Number, false, false);
                oTools.AddInputDataColumn(ref odtTemp, "OBJECT_ID", DBManager.DataTypes.Number, false, false);

                odsSchemaMain.Tables.Add(odtTemp);

                // Only INPUT_MAIN gets a primary key, and it covers PROCESS_ID alone, whereas
                // ValidateDataManageRuleAccess checks PROCESS_ID and ORDER_ID together.
                odsSchemaMain.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchemaMain.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                odtTemp = null;
            }

            return odsSchemaMain;
        }

        /// <summary>
        /// Manages the rule access of an order
        /// </summary>
        public ReturnCode ManageRuleAccess(DataSet oDsInput)
        {
            // Validates the request, then builds removal and insertion SQL and runs it all in one
            // ExecuteSQL call. Returns Passed when there is nothing to run or when execution
            // passes.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools;
            ReturnCode nRetVal = ReturnCode.Failed;
            List<string> asDbParamValue = null;
            int iOrderId = 0;
            List<string> asObjId = null;
            List<string> asQueries = null;
            string sGroupIdsRemove = string.Empty;
            string sGroupIdsAdd = string.Empty;
            string sResourceIdsRemove = string.Empty;
            string sResourceIdsAdd = string.Empty;
            string sRuleIdsRemove = string.Empty;
            int iOType = 0;
            int iOId = 0;
            int iRuleId = 0;
            bool bIsExecuted = true;
            CDBManager oDBManager;
            DataSet oDsTemp = null;

            List<int> odsIdsToTrigger = new List<int>();

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                //null validation
                if ((oDsInput == null) || (oDsInput.Tables.Count == 0) || (oDsInput.Tables[0].Rows.Count == 0))
                {
                    // Null input, a dataset with no tables or an empty first table is rejected
                    // with message 2 before any validation.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 2));
                    return ReturnCode.Failed;
                }
                else
                {
                    //Data Validation
                    if (ValidateManageRuleAccess(oDsInput) == ReturnCode.Failed)
                    {
                        // ValidateManageRuleAccess has already put its own messages on moBaton, so
                        // nothing more is reported here.
                        return ReturnCode.Failed;

                    }
                }

                asQueries = new List<string>();

                oDBManager = new CDBManager(ref moBaton);

                oTools = new CTools(ref moBaton);

                #region REMOVE RULE ACCESS


                // Both REMOVE_RULE_ACCESS and ADD_RULE_ACCESS must exist in the dataset even when
                // empty. Indexing a missing table yields null, and the resulting exception is
                // reported through the catch as message 1.
                if (oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows.Count; i++)
                    {
                        // A value that does not parse leaves 0 in the out variable. An unparseable
                        // OBJECT_TYPE therefore never matches the group type, and the row is
                        // skipped.
                        int.TryParse(oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows[i]["OBJECT_ID"].ToString(), out iOId);
                        int.TryParse(oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows[i]["OBJECT_TYPE"].ToString(), out iOType);
                        int.TryParse(oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows[i]["RULE_ID"].ToString(), out iRuleId);

                        if (iOType == ORDER_ACCESS_GROUP_OBJECT_TYPE)
                        {
                            asObjId = new List<string>();
                            asObjId.Add(iRuleId.ToString());
                            asObjId.Add(iOId.ToString());
                            // Removal queries are queued ahead of all insertions, the same order
                            // in which ValidateManageRuleAccess applies changes. Executed in list
                            // order, a pair that is both removed and re-added is deleted before it
                            // is inserted again.
                            asQueries.Add(CSQLManager.GetSQL(Modules.ProjectManagement, 2178, asObjId)); //Rule deletion

                        }
                    }//for   

                }//if

                #endregion


                #region ADD RULE ACCESS

                DataTable odtTemp = new DataTable();

                if (oDsInput.Tables["ADD_RULE_ACCESS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["ADD_RULE_ACCESS"].Rows.Count; i++)
                    {
                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["OBJECT_ID"].ToString(), out iOId);
                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["OBJECT_TYPE"].ToString(), out iOType);
                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["RULE_ID"].ToString(), out iRuleId);

                        // A fresh parameter dataset for each row keeps one row's parameters out of
                        // the next row's insert.
                        oDsTemp = new DataSet();
                        #region Order Access

                        if (iOType == ORDER_ACCESS_GROUP_OBJECT_TYPE)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "RULE_ID", DBManager.DataTypes.Number, iRuleId.ToString());
                            // GROUP_ID takes the row's raw OBJECT_ID text rather than the parsed
                            // iOId, while RULE_ID uses the parsed value.
                            CSQLManager.MakeParm(ref oDsTemp, "GROUP_ID", DBManager.DataTypes.Number, oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["OBJECT_ID"].ToString());
                            CSQLManager.MakeParm(ref oDsTemp, "CREATED_BY", DBManager.DataTypes.Number, moBaton.iUserId.ToString());
                            // CREATED_ON is the current time at second accuracy in the SQL date
                            // format. CREATED_BY is the user id carried in moBaton.
                            CSQLManager.MakeParm(ref oDsTemp, "CREATED_ON", DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Second, false, CustomDateFormat.SQLDBDateFormat));

                            asQueries.Add(CSQLManager.GetSQL("ORDER_RULE_ACCESS_USER_GROUP", oDsTemp)); //Project Access Rule Creation
                        }

                        #endregion
                    }

                }

                #endregion

                // With no queued queries the database is not touched and bIsExecuted stays true,
                // so the method still returns Passed.
                if (asQueries.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(asQueries) != ReturnCode.Passed)
                    {
                        bIsExecuted = false;
                    }
                }

                if (bIsExecuted)
                {
                    nRetVal = ReturnCode.Passed;
                }
            }
            catch (Exception Ex)
            {
                List<string> asArgs = new List<string>();
                asArgs.Add(Ex.Message);
                // Exceptions are wrapped in message 1 with the exception text as its argument, and
                // the result stays Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 1, asArgs));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDsTemp = null;
                oDiagnostics = null;
                oDBManager = null;
                asDbParamValue = null;
                asQueries = null;
                asObjId = null;
                odsIdsToTrigger = null;
                oTools = null;
            }

            return nRetVal;
        }


        /// <summary>
        /// Validates the rule access changes of an order
        /// </summary>
        private ReturnCode ValidateManageRuleAccess(DataSet oDsInput)
        {
            // Checks rule access changes against the database. The order must exist, every added
            // row must use the group object type, and every added group and rule must be found.
            // After removals and additions are applied to the existing assignments, no rule-group
            // pair may appear twice. bIsError stays true until a check fails and sets it to false,
            // so one run can collect several messages.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools;
            ReturnCode nRetVal = ReturnCode.Failed;
            DataTable odtTemp = null;
            DataSet odsOrder = null;
            List<string> asDbParamValue = null;
            int iOrderId = -2;
            DataRow[] odrRows = null;
            List<string> asIds = null;
            List<string> asObjId = null;
            string sTemp = string.Empty;
            DataSet odTemp = null;
            bool bIsError = true;
            CDBManager oDbManager;
            DateTime oDate = new DateTime();
            DateTime oCreatedOn = new DateTime();
            bool bDateMadnatory = false;
            List<string> asGroupIds = null;
            string sName = string.Empty;
            string sEntityType = string.Empty;
            string sUserIds = string.Empty;
            string sGroupIds = string.Empty;
            string sObjectIdsAdd = string.Empty;
            string sObjectIdsRemove = string.Empty;
            int iObjType = 0;
            int iRuleId = 0;
            int iObjId = 0;
            int iRuleCount = 0;
            int iAssgnCount = 0;
            int iAssignmentCOunt = 0;
            bool bIsSameAssgn = false;
            bool bIsInvalidRule = false;
            bool bIsRoleDefType = false;
            int iMsgCount = 0;
            string sIds = string.Empty;
            string sRuleIds = string.Empty;
            string sUserId = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                if ((oDsInput == null) || (oDsInput.Tables.Count == 0) || (oDsInput.Tables[0].Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 2));
                    return ReturnCode.Failed;
                }

                // Column and key checks come first; their messages reach moBaton through the
                // finally block of ValidateDataManageRuleAccess.
                if (ValidateDataManageRuleAccess(oDsInput) == ReturnCode.Failed)
                {
                    return ReturnCode.Failed;
                }

                // Only the first INPUT_MAIN row's ORDER_ID is used. If it does not parse, TryParse
                // overwrites the initial -2 with 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                odtTemp = new DataTable();
                oTools = new CTools(ref moBaton);
                odtTemp = oTools.CreateTableProcessDetails();

                odsOrder = new DataSet();
                oDbManager = new CDBManager(ref moBaton);
                asDbParamValue = new List<string>();

                #region Ordert Details

                odsOrder = new DataSet();
                asIds = new List<string>();
                asIds.Add(iOrderId.ToString());
                // Project query 1 is narrowed to ORDER_NO, START_DATE and END_DATE; only whether
                // it returns a row is checked.
                sTemp = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ProjectManagement, 1, asIds), "ORDER_NO,START_DATE,END_DATE");
                asDbParamValue.Add(sTemp);
                odsOrder = oDbManager.GetData(asDbParamValue);

                if ((odsOrder == null) || (odsOrder.Tables.Count == 0) || (odsOrder.Tables[0].Rows.Count == 0))
                {
                    // An order id with no matching row fails with message 221 before any rule
                    // checks.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 221));
                    return ReturnCode.Failed;
                }

                


                DateTime.TryParse(oTools.GetDate(TimeAccuracy.Second, false, CustomDateFormat.SQLDBDateFormat), out oDate);



                #endregion

                #region CHeck Input Rule Access

                bool bIsErrorTypeMismatch = false;
                // When ADD_RULE_ACCESS is empty this whole block is skipped, so a request that
                // only removes access gets no database checks. Otherwise the first row with a
                // different object type adds message 29 with the argument Object Type. Later
                // mismatches add nothing more.
                if (oDsInput.Tables["ADD_RULE_ACCESS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["ADD_RULE_ACCESS"].Rows.Count; i++)
                    {
                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["OBJECT_TYPE"].ToString(), out iObjType);
                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["OBJECT_ID"].ToString(), out iObjId);
                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["RULE_ID"].ToString(), out iRuleId);

                        if (iObjType != ORDER_ACCESS_GROUP_OBJECT_TYPE)
                        {
                            if (!bIsErrorTypeMismatch)
                            {
                                List<string> asArgs = new List<string>();
                                asArgs.Add("Object Type");
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 29, asArgs));
                                bIsError = false;
                                bIsErrorTypeMismatch = true;
                            }
                        }
                    }//for

                    // Database lookups run only when every added row passed the type check.
                    if (!bIsErrorTypeMismatch)
                    {
                        #region Gather Data


                        #region Add Rule Access

                        // Each distinct OBJECT_ID is wrapped in the same marker prefix and suffix,
                        // and the results are joined with commas. For ids 7, 7 and 9 this gives
                        // two entries, and two is the row count the group lookup must return.
                        // Field<int> throws when the column does not hold int values, which ends
                        // in the catch.
                        string[] sIdsAdd = oDsInput.Tables["ADD_RULE_ACCESS"].AsEnumerable()
                                                 .Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<int>("OBJECT_ID") + "*_NCS_SINGLE_QUOTES_*")
                                                 .Distinct()
                                                 .ToArray();
                        sObjectIdsAdd = string.Join(",", sIdsAdd);

                        asIds = new List<string>();
                        asIds.Add(sObjectIdsAdd);
                        asDbParamValue = new List<string>();
                        asDbParamValue.Add(CSQLManager.GetSQL(Modules.UserManagement, 311, asIds)); //ADD Group Names

                        #endregion

                        #region Rule Ids

                        string[] sIdsRuleAdd = oDsInput.Tables["ADD_RULE_ACCESS"].AsEnumerable()
                                                .Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<int>("RULE_ID") + "*_NCS_SINGLE_QUOTES_*")
                                                .Distinct()
                                                .ToArray();
                        sRuleIds = string.Join(",", sIdsRuleAdd);

                        asIds = new List<string>();
                        asIds.Add(iOrderId.ToString());
                        asIds.Add(sRuleIds);
                        // Rule names are looked up for this order only, by passing iOrderId ahead
                        // of the rule list.
                        asDbParamValue.Add(CSQLManager.GetSQL(Modules.ProjectManagement, 327, asIds)); //ADD RULE Names

                        asIds = new List<string>();
                        asIds.Add(iOrderId.ToString());
                        asIds.Add(sRuleIds);
                        asDbParamValue.Add(CSQLManager.GetSQL(Modules.ProjectManagement, 328, asIds)); //Existing rule access

                        #endregion

                        odTemp = new DataSet();
                        // All three queries go into one GetData call. Table 0 holds the group
                        // names, table 1 the rule names and table 2 the order's existing rule
                        // access.
                        odTemp = oDbManager.GetData(asDbParamValue);

                        if ((odTemp != null) && (odTemp.Tables.Count > 0))
                        {
                            // If the group lookup returns a different number of rows than there
                            // are distinct group ids, message 29 is added with the argument Group.
                            if (odTemp.Tables[0].Rows.Count != sIdsAdd.Length)
                            {
                                //Could not get ids in user group count
                                asObjId = new List<string>();
                                asObjId.Add("Group");
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 29, asObjId));
                                bIsError = false;
                            }

                            // Same check for rules: distinct RULE_IDs are compared with the rows
                            // found for this order, and a mismatch adds message 284.
                            if (odTemp.Tables.Count > 1 && odTemp.Tables[1].Rows.Count != sIdsRuleAdd.Length)
                            {
                                //Could not get ids in rule count
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 284));
                                bIsError = false;
                            }


                            // The merge and duplicate check run only when the order already has
                            // rule access rows. They change only the fetched in-memory table,
                            // never the database.
                            if (odTemp.Tables.Count > 2 && odTemp.Tables[2].Rows.Count > 0)
                            {

                                #region REMOVE Filter


                                // Removals are applied before additions, matching the order of the
                                // SQL queued by ManageRuleAccess.
                                if (oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows.Count > 0)
                                {
                                    for (int i = 0; i < oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows.Count; i++)
                                    {
                                        int.TryParse(oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows[i]["OBJECT_TYPE"].ToString(), out iObjType);
                                        int.TryParse(oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows[i]["OBJECT_ID"].ToString(), out iObjId);
                                        int.TryParse(oDsInput.Tables["REMOVE_RULE_ACCESS"].Rows[i]["RULE_ID"].ToString(), out iRuleId);

                                        if (iObjType == ORDER_ACCESS_GROUP_OBJECT_TYPE)
                                        {
                                            // Every existing row for this rule and group is
                                            // dropped from the in-memory table, mirroring the
                                            // delete that ManageRuleAccess queues for the same
                                            // row.
                                            odrRows = odTemp.Tables[2].Select("RULE_ID=" + iRuleId + "AND GROUP_ID=" + iObjId);
                                            if ((odrRows != null) && (odrRows.Length > 0))
                                            {
                                                for (int xi = 0; xi < odrRows.Length; xi++)
                                                {
                                                    // The loop walks the array returned by Select, not
                                                    // the live row collection, so removing rows does not
                                                    // shift the indices.
                                                    odTemp.Tables[2].Rows.Remove(odrRows[xi]);
                                                }
                                            }
                                        }


                                    }
                                }

                                #endregion

                                #region Add Filter


                                if (oDsInput.Tables["ADD_RULE_ACCESS"].Rows.Count > 0)
                                {
                                    for (int i = 0; i < oDsInput.Tables["ADD_RULE_ACCESS"].Rows.Count; i++)
                                    {
                                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["OBJECT_TYPE"].ToString(), out iObjType);
                                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["OBJECT_ID"].ToString(), out iObjId);
                                        int.TryParse(oDsInput.Tables["ADD_RULE_ACCESS"].Rows[i]["RULE_ID"].ToString(), out iRuleId);

                                        if (iObjType == ORDER_ACCESS_GROUP_OBJECT_TYPE)
                                        {
                                            // New rows carry only RULE_ID and GROUP_ID, the two
                                            // columns the duplicate check reads.
                                            DataRow odrRow = odTemp.Tables[2].NewRow();
                                            odrRow["RULE_ID"] = iRuleId;
                                            odrRow["GROUP_ID"] = iObjId;

                                            odTemp.Tables[2].Rows.Add(odrRow);
                                        }
                                    }
                                }

                                #endregion

                                #region Get Unique Check

                                // Each row becomes a rule-group key such as 5-9, and a null id
                                // converts to 0. Example: an existing 5-9 plus an added 5-9 gives
                                // two rows but one key, so message 429 is added. If the same
                                // request also removes 5-9, the existing row is dropped first and
                                // the check passes.
                                string[] uniqueCombos = odTemp.Tables[2].AsEnumerable()
                                                            .Select(row => Convert.ToInt32(row.Field<int?>("RULE_ID")).ToString() + "-" + Convert.ToInt32(row.Field<int?>("GROUP_ID")).ToString())
                                                            .Distinct()
                                                            .ToArray();


                                if (uniqueCombos.Count() != odTemp.Tables[2].Rows.Count)
                                {
                                    //Duplicate rule access found.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 429));
                                    bIsError = false;
                                }



                                #endregion
                            }
                        }



                        #endregion
                    }

                }


                #endregion


                // The process-details table from CTools is attached to the input only when it
                // holds rows. It is merged into an existing PROCESS_DETAILS table or added under
                // that name.
                if (odtTemp != null && odtTemp.Rows.Count > 0)
                {
                    odtTemp.TableName = "PROCESS_DETAILS";

                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(odtTemp);
                    }
                    else
                    {
                        oDsInput.Tables.Add(odtTemp);
                    }
                }

                if (bIsError)
                {
                    nRetVal = ReturnCode.Passed;
                }
            }
            catch (Exception Ex)
            {
                List<string> asArgs = new List<string>();
                asArgs.Add(Ex.Message);
                // Exceptions are wrapped in message 1 with the exception text, and the result
                // stays Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 1, asArgs));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDbManager = null;asDbParamValue = null;
                odsOrder = null;
                odtTemp = null;
                asIds = null;
                sTemp = string.Empty;
                asGroupIds = null;
                oTools = null;
                odrRows = null;
                odTemp = null;
                odsOrder = null;
                asObjId = null; ;
            }

            return nRetVal;
        }

        /// <summary>
        /// Validates the input data received
        /// </summary>
        /// <param name="odsInputData">input dataset</param>
        private ReturnCode ValidateDataManageRuleAccess(DataSet odsInputData)
        {
            // Checks table layout only. INPUT_MAIN is always validated, and ADD_RULE_ACCESS and
            // REMOVE_RULE_ACCESS only when present with rows. Returns Passed when every pass flag
            // is true, and moves all collected messages into moBaton at the end.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            ReturnCode nRetVal = ReturnCode.Failed;
            List<CMessage> oMessages = null;

            string sTableName = string.Empty;
            string sNotNullableColumns = string.Empty;
            string sPrimaryKeyColumns = string.Empty;

            bool bMainPass = true;
            bool bAddPass = true;
            bool bRemovePass = true;
            bool bModifyPass = true;
            bool bResetPass = true;
            bool bAddColPass = true;
            bool bModifyColPass = true;
            bool bAddMemberPass = true;
            bool bRemoveMemberPass = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();

                    oTools = new CTools(ref moBaton);


                    sTableName = "INPUT_MAIN";
                    sNotNullableColumns = "PROCESS_ID,ORDER_ID";
                    sPrimaryKeyColumns = "PROCESS_ID,ORDER_ID";

                    // INPUT_MAIN needs non-null PROCESS_ID and ORDER_ID, keyed on both together.
                    bMainPass = oTools.ValidateInputDataTable(Modules.ProjectManagement, ref oMessages, ref odsInputData,
                                                              sTableName, sNotNullableColumns, sPrimaryKeyColumns);

                    #region Access Rule

                    if (odsInputData.Tables.Contains("ADD_RULE_ACCESS") && odsInputData.Tables["ADD_RULE_ACCESS"] != null && odsInputData.Tables["ADD_RULE_ACCESS"].Rows.Count > 0)
                    {
                        sTableName = "ADD_RULE_ACCESS";
                        sNotNullableColumns = "PROCESS_ID,RULE_ID,OBJECT_TYPE,OBJECT_ID";
                        // Added rows are keyed on all four columns together, so two rows that
                        // differ only in OBJECT_ID have different keys.
                        sPrimaryKeyColumns = "PROCESS_ID,RULE_ID,OBJECT_TYPE,OBJECT_ID";

                        bAddPass = oTools.ValidateInputDataTable(Modules.ProjectManagement, ref oMessages, ref odsInputData,
                                                                           sTableName, sNotNullableColumns, sPrimaryKeyColumns);
                    }

                    if (odsInputData.Tables.Contains("REMOVE_RULE_ACCESS") && odsInputData.Tables["REMOVE_RULE_ACCESS"] != null && odsInputData.Tables["REMOVE_RULE_ACCESS"].Rows.Count > 0)
                    {
                        sTableName = "REMOVE_RULE_ACCESS";
                        sNotNullableColumns = "PROCESS_ID,RULE_ID,OBJECT_TYPE,OBJECT_ID";
                        sPrimaryKeyColumns = "PROCESS_ID,RULE_ID,OBJECT_TYPE,OBJECT_ID";

                        // Removal rows pass null as the key list, as the time-log remove table
                        // does.
                        bRemovePass = oTools.ValidateInputDataTable(Modules.ProjectManagement, ref oMessages, ref odsInputData,
                                                                           sTableName, sNotNullableColumns, null);
                    }

                    #endregion






                    if (bMainPass & bAddPass & bAddColPass & bModifyPass & bModifyColPass & bRemovePass & bResetPass & bAddMemberPass & bRemoveMemberPass)
                    {
                        nRetVal = ReturnCode.Passed;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectManagement, 2));
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are reported as their raw message, and the result stays Failed.
                moBaton.Messages.Add(Ex.Message);
            }
            finally
            {
                // Runs even after an exception, so column messages gathered so far still reach
                // moBaton.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oMessages = null;
                oDiagnostics = null;
                oTools = null;
            }

            return nRetVal;
        }

        #endregion
    }
}
