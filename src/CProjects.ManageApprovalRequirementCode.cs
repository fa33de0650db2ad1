/*
 * Builds, checks and applies DataSet input for two order-level list operations: approval
 * requirement codes and a tender internal distribution list. Each GetSchema method hands callers
 * an empty INPUT_MAIN table plus an add table and a remove table to fill. The matching
 * ValidateData method checks that structure through CTools and gathers messages on the shared
 * moBaton. For approval requirement codes, ManageApprovalRequirementCode calls
 * ValidateManageApprovalRequirementCode. That method runs the structural check, then queries the
 * database, and only when it does not fail are delete and add statements queued and run in one
 * ExecuteSQL call. Every method records entry and exit diagnostics against moBaton, and the
 * validation and run methods report problems as messages on moBaton.Messages instead of throwing
 * to their caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region <<Manage Approval Requirement Code>>
        /// <summary>
        /// Returns an empty three-table input template: INPUT_MAIN holds the process and order ids,
        /// and ADD_APR_REQ_CODES and REMOVE_APR_REQ_CODES each take one code per row. Columns are
        /// added through CTools with the types the validators later check. There is no catch block
        /// here, so a failure while building propagates to the caller after the exit diagnostic
        /// runs in finally.
        /// </summary>
        public DataSet GetSchemaManageApprovalRequirementCode()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataSet oDs = null;
            DataTable oDt = null;

            try
            {
                //add a diagnositc item for timings and surface other information
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseInProc);

                CTools oTools = new CTools(ref moBaton);
                //1. Build the Boilerplate Structure
                oDs = new DataSet();
                //1.b. Build the Fields Table 
                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT);
                oDs.Tables.Add(oDt);

                oDt = null;
                oDt = new DataTable();
                oDt.TableName = "ADD_APR_REQ_CODES";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.STR);
                oDs.Tables.Add(oDt);

                oDt = null;
                oDt = new DataTable();
                oDt.TableName = "REMOVE_APR_REQ_CODES";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.STR);
                oDs.Tables.Add(oDt);

                //3. Build the Primary Keys for the Header and Details Tables that we need to be concerned with
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                // Keying the add table on APR_REQ_CODE alone makes the DataTable reject a second
                // row with the same code, or a null code, as rows are added. INPUT_MAIN is keyed
                // on PROCESS_ID in the same way. The remove table gets no key, so a caller can put
                // the same code in it more than once.
                oDs.Tables["ADD_APR_REQ_CODES"].PrimaryKey = new DataColumn[] { oDs.Tables["ADD_APR_REQ_CODES"].Columns["APR_REQ_CODE"] };

            }
            finally
            {
                //9.Wrap up
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseExitProc);
                // Only the diagnostics object and the scratch table reference are cleared; oDs is
                // still returned after finally runs.
                oDiagnostics = null;
                oDt = null;
            }

            return oDs;
        }
        #endregion << Manage Approval Requirement Code>>

        #region <<Manage Tender Internal Distribution List>>
        /// <summary>
        /// Same three-table template shape as the approval requirement code schema, but both detail
        /// tables hold integer USER_ID values instead of code strings.
        /// </summary>
        public DataSet GetSchemaManageTenderInternalDistributionList()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataSet oDs = null;
            DataTable oDt = null;

            try
            {
                //add a diagnositc item for timings and surface other information
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseInProc);

                CTools oTools = new CTools(ref moBaton);
                //1. Build the Boilerplate Structure
                oDs = new DataSet();
                //1.b. Build the Fields Table 
                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT);
                oDs.Tables.Add(oDt);

                oDt = null;
                oDt = new DataTable();
                oDt.TableName = "ADD_TENDER_INT_DIST_LIST";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, "USER_ID", CEnumerator.DBManager.DataTypes.INT);
                oDs.Tables.Add(oDt);

                oDt = null;
                oDt = new DataTable();
                oDt.TableName = "REMOVE_TENDER_INT_DIST_LIST";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, "USER_ID", CEnumerator.DBManager.DataTypes.INT);
                oDs.Tables.Add(oDt);

                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                // The add list is keyed by USER_ID, so the same user cannot be added to it twice;
                // the remove list has no key.
                oDs.Tables["ADD_TENDER_INT_DIST_LIST"].PrimaryKey = new DataColumn[] { oDs.Tables["ADD_TENDER_INT_DIST_LIST"].Columns["USER_ID"] };

            }
            finally
            {
                //9.Wrap up
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseExitProc);
                oDiagnostics = null;
                oDt = null;
            }

            return oDs;
        }
        #endregion << Manage Tender Internal Distribution List>>

        #region <<Shared Validation Methods>>
        /// <summary>
        /// Structural check only, with no database reads. It asks CTools.ValidateInputDataTable to
        /// check each of the three tables against an expected field list and unique-values list,
        /// and returns PASSED only when all three checks return true. Messages from those checks
        /// are collected in a local list and copied to moBaton.Messages in finally, so they reach
        /// the caller even when a later step throws.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageApprovalRequirementCode(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode nRC = CEnumerator.ReturnCode.FAILURE;

            string sInputTableName = string.Empty;
            string sFieldList = string.Empty;
            string sUniqueValuesList = string.Empty;

            List<CMessage> oMessages = null;

            bool bValidMainStructure = false;
            bool bValidAddDetailStructure = false;
            bool bValidRemoveDetailStructure = false;

            try
            {
                //diagnose
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseInProc);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // Only the number of tables is checked here; whether each named table exists
                    // is left to ValidateInputDataTable, which receives the name.
                    if (oDsInput.Tables.Count >= 3)
                    {
                        CTools oTools = new CTools(ref moBaton);

                        //ok we have the right number of tables to continue
                        //1. Validate the Header Table 
                        sInputTableName = "INPUT_MAIN";
                        sFieldList = "PROCESS_ID,ORDER_ID";
                        // For the header table both PROCESS_ID and ORDER_ID are passed as the
                        // unique-values list.
                        sUniqueValuesList = "PROCESS_ID,ORDER_ID";

                        bValidMainStructure = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oMessages, ref oDsInput, sInputTableName, sFieldList, sUniqueValuesList);

                        //2. Validate the Manage Approval Requirement Code Table (Add)
                        sInputTableName = "ADD_APR_REQ_CODES";
                        sFieldList = "PROCESS_ID,APR_REQ_CODE";
                        // The unique-values list is passed only when the add table exists and has
                        // rows. An absent or empty table gets an empty list, so it is checked for
                        // structure without uniqueness. Example: zero rows gives an empty string,
                        // two rows give PROCESS_ID,APR_REQ_CODE.
                        if (oDsInput.Tables.Contains("ADD_APR_REQ_CODES") && oDsInput.Tables["ADD_APR_REQ_CODES"].Rows.Count > 0)
                        {
                            sUniqueValuesList = "PROCESS_ID,APR_REQ_CODE";
                        }
                        else
                        {
                            sUniqueValuesList = string.Empty;
                        }
                        // The three checks are not short-circuited, so messages for every table
                        // are gathered in one pass even after the header fails.
                        bValidAddDetailStructure = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oMessages, ref oDsInput, sInputTableName, sFieldList, sUniqueValuesList);

                        //4. Validate the Manage Approval Requirement Code Table (Remove)
                        sInputTableName = "REMOVE_APR_REQ_CODES";
                        sFieldList = "PROCESS_ID,APR_REQ_CODE";
                        if (oDsInput.Tables.Contains("REMOVE_APR_REQ_CODES") && oDsInput.Tables["REMOVE_APR_REQ_CODES"].Rows.Count > 0)
                        {
                            sUniqueValuesList = "PROCESS_ID,APR_REQ_CODE";
                        }
                        else
                        {
                            sUniqueValuesList = string.Empty;
                        }
                        bValidRemoveDetailStructure = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oMessages, ref oDsInput, sInputTableName, sFieldList, sUniqueValuesList);

                        //determine if we are valid
                        if ((bValidMainStructure) && (bValidAddDetailStructure) && (bValidRemoveDetailStructure))
                        {
                            nRC = CEnumerator.ReturnCode.PASSED;
                        }
                    }
                    else
                    {
                        // Fewer than three tables is reported as a database table-count message.
                        // This return still runs finally, so the exit diagnostic is recorded and
                        // nRC stays FAILURE.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (int)CEnumerator.DBMessageCodes.INVALID_TABLE_COUNT));
                        return nRC;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.INPUT_EMPTY_ERR));
                }
            }
            catch (Exception oEx)
            {
                // Any exception becomes a VALIDATION_GEN_ERR message carrying the exception text,
                // and nRC stays FAILURE.
                List<string> oErrorReplacements = new List<string>();
                oErrorReplacements.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.VALIDATION_GEN_ERR, oErrorReplacements));
            }
            finally
            {
                //append any messages that were gathered
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                //diagnose
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseExitProc);

                oDiagnostics = null;
                oMessages = null;
                sUniqueValuesList = null;
            }

            return nRC;
        }

        /// <summary>
        /// Mirrors ValidateDataManageApprovalRequirementCode for the tender internal distribution
        /// list tables, with USER_ID in place of APR_REQ_CODE. It keeps the same rules for table
        /// count, empty detail tables, message gathering and the PASSED result.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageTenderInternalDistributionList(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode nRC = CEnumerator.ReturnCode.FAILURE;

            string sInputTableName = string.Empty;
            string sFieldList = string.Empty;
            string sUniqueValuesList = string.Empty;

            List<CMessage> oMessages = null;

            bool bValidMainStructure = false;
            bool bValidAddDetail = false;
            bool bValidRemoveDetail = false;

            try
            {
                //diagnose
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseInProc);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count >= 3)
                    {
                        CTools oTools = new CTools(ref moBaton);

                        //ok we have the right number of tables to continue
                        //1. Validate the Header Table 
                        sInputTableName = "INPUT_MAIN";
                        sFieldList = "PROCESS_ID,ORDER_ID";
                        sUniqueValuesList = "PROCESS_ID,ORDER_ID";

                        bValidMainStructure = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oMessages, ref oDsInput, sInputTableName, sFieldList, sUniqueValuesList);

                        //2. Validate the Manage Tender Internal Distribution List Table (Add)
                        sInputTableName = "ADD_TENDER_INT_DIST_LIST";
                        sFieldList = "PROCESS_ID,USER_ID";
                        // As with approval codes, an absent or empty add list is checked without a
                        // unique-values list.
                        if (oDsInput.Tables.Contains("ADD_TENDER_INT_DIST_LIST") && oDsInput.Tables["ADD_TENDER_INT_DIST_LIST"].Rows.Count > 0)
                        {
                            sUniqueValuesList = "PROCESS_ID,USER_ID";
                        }
                        else
                        {
                            sUniqueValuesList = string.Empty;
                        }
                        bValidAddDetail = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oMessages, ref oDsInput, sInputTableName, sFieldList, sUniqueValuesList);

                        //3. Validate the Manage Tender Internal Distribution List Table (Remove)
                        sInputTableName = "REMOVE_TENDER_INT_DIST_LIST";
                        sFieldList = "PROCESS_ID,USER_ID";
                        if (oDsInput.Tables.Contains("REMOVE_TENDER_INT_DIST_LIST") && oDsInput.Tables["REMOVE_TENDER_INT_DIST_LIST"].Rows.Count > 0)
                        {
                            sUniqueValuesList = "PROCESS_ID,USER_ID";
                        }
                        else
                        {
                            sUniqueValuesList = string.Empty;
                        }
                        bValidRemoveDetail = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref oMessages, ref oDsInput, sInputTableName, sFieldList, sUniqueValuesList);

                        //determine if we are valid
                        if ((bValidMainStructure) && (bValidAddDetail) && (bValidRemoveDetail))
                        {
                            nRC = CEnumerator.ReturnCode.PASSED;
                        }
                    }
                    else
                    {
                        // Same early return as the approval requirement code validator; finally
                        // still runs and records the exit diagnostic.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (int)CEnumerator.DBMessageCodes.INVALID_TABLE_COUNT));
                        return nRC;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.INPUT_EMPTY_ERR));
                }
            }
            catch (Exception oEx)
            {
                List<string> oErrorReplacements = new List<string>();
                oErrorReplacements.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.VALIDATION_GEN_ERR, oErrorReplacements));
            }
            finally
            {
                //append any messages that were gathered
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                //diagnose
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseExitProc);

                oDiagnostics = null;
                oMessages = null;
                sUniqueValuesList = null;
            }

            return nRC;
        }
        #endregion << Shared Validation Methods>>

        #region << Run Process Methods >>
        /// <summary>
        /// Full check before any approval requirement code change. It needs a parseable ORDER_ID in
        /// the first INPUT_MAIN row, runs the structural check, then queries the database
        /// separately for the add list and the remove list. bValid starts true and each failed
        /// check clears it, so all checks run and report before the result is decided; only missing
        /// query results return early. Broken preconditions are thrown as NucleusException and
        /// turned into a PROCERRUNPROCESSDS message by the catch, so callers see FAILURE plus
        /// messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageApprovalRequirementCode(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            CEnumerator.ReturnCode nRC = CEnumerator.ReturnCode.FAILURE;
            DataSet oDsSQL = null;

            List<string> oReplacements = null;
            List<string> oSQL = null;

            string sApprovalReqCodes = string.Empty;

            int nOrderID = -1;
            int nApprovalReqCodeCount = -1;
            int nRowPos = 0;

            bool bValid = true;

            try
            {
                //diagnose
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseInProc);

                // Only the first INPUT_MAIN row is read; any further rows are ignored by this
                // method.
                if ((oDsInput != null) && (oDsInput.Tables.Count >= 3) && (oDsInput.Tables.Contains("INPUT_MAIN")) && (oDsInput.Tables["INPUT_MAIN"].Rows.Count >= 1))
                {
                    //main table must have something in it
                    if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
                    {
                        // The test is against FAILURE, so any other return code from the
                        // structural check lets the database checks go ahead. When it does fail,
                        // nRC stays FAILURE and the structural messages are already on moBaton.
                        if (ValidateDataManageApprovalRequirementCode(oDsInput) != CEnumerator.ReturnCode.FAILURE)
                        {
                            oDBManager = new CDBManager(ref moBaton);

                            if ((oDsInput.Tables.Contains("ADD_APR_REQ_CODES")) && (oDsInput.Tables["ADD_APR_REQ_CODES"].Rows.Count > 0))
                            {
                                //Check that the Approval Requirement Codes are not duplicated in the Add List
                                if (oDsInput.Tables["ADD_APR_REQ_CODES"].AsEnumerable().Select(row => row.Field<string>("APR_REQ_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_APR_REQ_CODES"].Rows.Count.ToString()))
                                {
                                    // Each code is wrapped in the same marker text on both sides,
                                    // and the pieces are joined with commas. That single string
                                    // fills the code placeholder in both queries below.
                                    string[] arrValues = oDsInput.Tables["ADD_APR_REQ_CODES"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APR_REQ_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                                    sApprovalReqCodes = string.Join(",", arrValues);

                                    //This will bring back all the Approval Requirement Codes that have been passed in and are valid
                                    oReplacements = new List<string>();
                                    oReplacements.Add(sApprovalReqCodes);

                                    oSQL = new List<string>();
                                    // This first query's result is read below as table 0 through
                                    // its COUNT column.
                                    oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON_QUERIES, (int)CEnumerator.CommonSQLCodes.GET_APP_REQ_CODE_TOT_COUNT, oReplacements));

                                    //increment our SQL counter
                                    nRowPos++;

                                    //This will get the number of Approval Requirement Codes that already exist between the Add List and the ORDER_APR_REQ_CODES table
                                    oReplacements = new List<string>();
                                    oReplacements.Add(sApprovalReqCodes);
                                    // The order id is the second replacement, which ties the
                                    // second query to this order.
                                    oReplacements.Add(nOrderID.ToString());

                                    oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectQueries.VALIDATE_ORDER_APR_REQ_CODE, oReplacements));
                                    // nRowPos counts the queued queries, so it is 2 here. The
                                    // result check below needs at least that many tables, and
                                    // nRowPos - 1 then points at the second query's result.
                                    nRowPos++;

                                    oDsSQL = new DataSet();
                                    // Both queries go in one GetData call, and the code reads the
                                    // results by position: table 0 for the first query and table
                                    // nRowPos - 1 for the second. The empty DataSet created just
                                    // above is replaced by the returned one.
                                    oDsSQL = oDBManager.GetData(oSQL, false);

                                    // A null result, fewer tables than queries, or an empty first
                                    // table stops validation at once with NO_DATA_OBTAINED and
                                    // FAILURE, and the remove-list checks are skipped.
                                    if ((oDsSQL == null) || (oDsSQL.Tables.Count < nRowPos) || (oDsSQL.Tables[0].Rows.Count < 1))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (int)CEnumerator.DBMessageCodes.NO_DATA_OBTAINED));
                                        return nRC;
                                    }

                                    // The distinct add count must equal the COUNT from the first
                                    // query. Example: the add list holds A and B but only A is
                                    // found, so COUNT is 1, "2" differs from "1", and
                                    // ADD_INVALID_APR_REQ_CODE is reported.
                                    if (!oDsInput.Tables["ADD_APR_REQ_CODES"].AsEnumerable().Select(row => row.Field<string>("APR_REQ_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsSQL.Tables[0].Rows[0]["COUNT"].ToString()))
                                    {
                                        //we found a APPROVAL REQ CODES that don't exist in the database, so bubble up that message
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.ADD_INVALID_APR_REQ_CODE));
                                        bValid = false;
                                    }
                                    // The first column of the second query's first row is taken as
                                    // the number of listed codes already on the order. If it
                                    // cannot be parsed, TryParse leaves nApprovalReqCodeCount at
                                    // 0, so the check below does not fire.
                                    int.TryParse(oDsSQL.Tables[nRowPos - 1].Rows[0][0].ToString(), out nApprovalReqCodeCount);

                                    //check that the specified Approval Requirement Codes are not already in the database
                                    if (nApprovalReqCodeCount > 0)
                                    {
                                        // Any positive count, for example 1 when B is already on
                                        // the order, rejects the whole add list with
                                        // ADD_INVALID_DUP_APR_REQ_CODE.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.ADD_INVALID_DUP_APR_REQ_CODE));
                                        bValid = false;
                                    }
                                }
                                else
                                {
                                    //received Approval Requirement List has duplicate codes. Cant proceed
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.VALIDATION_APR_REQ_CODE));
                                    bValid = false;
                                }
                            }

                            // The remove list is checked even when the add list has already
                            // failed, so both sets of messages are reported together.
                            if ((oDsInput.Tables.Contains("REMOVE_APR_REQ_CODES")) && (oDsInput.Tables["REMOVE_APR_REQ_CODES"].Rows.Count > 0))
                            {
                                //Remove list validation

                                string[] arrValues = oDsInput.Tables["REMOVE_APR_REQ_CODES"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APR_REQ_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                                sApprovalReqCodes = string.Join(",", arrValues);


                                //check that the Approval Requirement Codes to remove exist on the order

                                oReplacements = new List<string>();
                                oReplacements.Add(sApprovalReqCodes);
                                oReplacements.Add(nOrderID.ToString());

                                oSQL = new List<string>();
                                // Only the order-scoped query runs for removals. Its COUNT column
                                // is compared with the number of distinct codes to remove.
                                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectQueries.VALIDATE_ORDER_APR_REQ_CODE, oReplacements));

                                oDsSQL = null;
                                oDsSQL = new DataSet();
                                oDsSQL = oDBManager.GetData(oSQL, false);

                                // One result table is enough here because only one query was
                                // queued.
                                if ((oDsSQL == null) || (oDsSQL.Tables.Count < 1) || (oDsSQL.Tables[0].Rows.Count < 1))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, (int)CEnumerator.DBMessageCodes.NO_DATA_OBTAINED));
                                    return nRC;
                                }

                                // Example: removing A and C when only A is on the order gives 2
                                // distinct codes against COUNT 1, so ADD_INVALID_APR_REQ_CODE is
                                // reported for the remove list too.
                                if (!oDsInput.Tables["REMOVE_APR_REQ_CODES"].AsEnumerable().Select(row => row.Field<string>("APR_REQ_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsSQL.Tables[0].Rows[0]["COUNT"].ToString()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.ADD_INVALID_APR_REQ_CODE));
                                    bValid = false;
                                }
                            }

                            // PASSED only when no check cleared bValid. Absent or empty lists are
                            // not checked at all and leave it true.
                            if (bValid)
                            {
                                nRC = CEnumerator.ReturnCode.PASSED;
                            }
                        }
                    }
                    else
                    {
                        // A non-numeric or empty ORDER_ID is thrown as INPUT_EMPTY_ERR, and the
                        // catch below turns it into a PROCERRUNPROCESSDS message.
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.INPUT_EMPTY_ERR));
                    }                    
                }
                else
                {
                    // Missing input, too few tables, or an INPUT_MAIN with no rows take the same
                    // thrown path.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.INPUT_EMPTY_ERR));
                }
            }
            //5.0 Catch any unhandled exceptions
            catch (Exception oEx)
            {
                List<string> oErrorReplacements = new List<string>();
                oErrorReplacements.Add(oEx.Message);
                // Whatever was thrown, nRC stays FAILURE and no further checks run.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.PROCERRUNPROCESSDS, oErrorReplacements));
            }
            //6.0 Cleanup
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseExitProc);
                oDiagnostics = null;
                oDBManager = null;
                oDsSQL = null;
                oReplacements = null;
                oSQL = null;
            }

            return nRC;
        }

        /// <summary>
        /// Applies the add and remove lists for one order. After
        /// ValidateManageApprovalRequirementCode does not return FAILURE, it queues one delete
        /// statement per remove row, then one generated statement per add row, and sends them all
        /// in a single ExecuteSQL call. It returns PASSED when that call passes, NOACTION when both
        /// lists are absent or empty, and FAILURE otherwise, including when validation fails and
        /// nothing is sent.
        /// </summary>
        public CEnumerator.ReturnCode ManageApprovalRequirementCode(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            CEnumerator.ReturnCode nRC = CEnumerator.ReturnCode.FAILURE;

            List<string> oReplacements = null;
            List<string> oSQL = null;

            int nOrderID = -1;

            DataSet oDsParm = null;

            //implement
            try
            {
                //diagnose
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseInProc);

                // The same preconditions as the validator are checked again, and ORDER_ID is
                // parsed again here because the statements below need it.
                if ((oDsInput != null) && (oDsInput.Tables.Count >= 3) && (oDsInput.Tables.Contains("INPUT_MAIN")) && (oDsInput.Tables["INPUT_MAIN"].Rows.Count >= 1))
                {
                    //main table must have something in it
                    if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
                    {
                        // The structural check and the database checks run again on the same input
                        // here; their messages stay on moBaton whether or not they pass.
                        if (ValidateManageApprovalRequirementCode(oDsInput) != CEnumerator.ReturnCode.FAILURE)
                        {
                            oSQL = new List<string>();
                            oDBManager = new CDBManager(ref moBaton);

                            // Removals are queued before additions, so in the list handed to
                            // ExecuteSQL every delete comes ahead of every add.
                            if ((oDsInput.Tables.Contains("REMOVE_APR_REQ_CODES")) && (oDsInput.Tables["REMOVE_APR_REQ_CODES"].Rows.Count > 0))
                            {
                                //Remove records

                                for (int i = 0; i < oDsInput.Tables["REMOVE_APR_REQ_CODES"].Rows.Count; i++)
                                {
                                    oReplacements = new List<string>();
                                    oReplacements.Add(nOrderID.ToString());
                                    // Each delete takes the order id and one raw code as text
                                    // replacements. Unlike the validation queries, the code is not
                                    // wrapped in marker text.
                                    oReplacements.Add(oDsInput.Tables["REMOVE_APR_REQ_CODES"].Rows[i]["APR_REQ_CODE"].ToString());
                                    oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, (int)CEnumerator.ProjectQueries.MANAGE_ORDER_APR_REQ_CODE_DELETE, oReplacements));
                                }
                            }

                            if ((oDsInput.Tables.Contains("ADD_APR_REQ_CODES")) && (oDsInput.Tables["ADD_APR_REQ_CODES"].Rows.Count > 0))
                            {
                                //Add records

                                for (int i = 0; i < oDsInput.Tables["ADD_APR_REQ_CODES"].Rows.Count; i++)
                                {
                                    // A fresh parameter DataSet per row limits each add statement
                                    // to exactly this row's ORDER_ID and APR_REQ_CODE pair.
                                    oDsParm = new DataSet();
                                    CSQLManager.MakeParm(ref oDsParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                    CSQLManager.MakeParm(ref oDsParm, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["ADD_APR_REQ_CODES"].Rows[i]["APR_REQ_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                                    // The add statement is generated from the ORDER_APR_REQ_CODES
                                    // table name and the two parameters, not from a numbered
                                    // query.
                                    oSQL.Add(CSQLManager.GetSQL("ORDER_APR_REQ_CODES", oDsParm));
                                }
                            }

                            // An empty list means both detail tables were absent or empty, which
                            // yields NOACTION without a database call. Example: one remove row and
                            // two add rows give three statements sent in one call.
                            if (oSQL.Count > 0)
                            {
                                // If ExecuteSQL returns anything but PASSED, nRC stays FAILURE,
                                // and this method adds no message of its own for that case.
                                if (oDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.PASSED)
                                {
                                    nRC = CEnumerator.ReturnCode.PASSED;
                                }
                            }
                            else
                            {
                                nRC = CEnumerator.ReturnCode.NOACTION;
                            }
                        }
                    }
                    else
                    {
                        // An unparseable ORDER_ID is thrown and caught below, so nothing is queued
                        // or executed.
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.INPUT_EMPTY_ERR));
                    }                    
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.INPUT_EMPTY_ERR));
                }
            }
            //5.0 Catch any unhandled exceptions
            catch (Exception oEx)
            {
                List<string> oErrorReplacements = new List<string>();
                oErrorReplacements.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, (int)CEnumerator.ModuleErrorCodes.PROCERRUNPROCESSDS, oErrorReplacements));
            }
            //6.0 Cleanup
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseExitProc);
                oDiagnostics = null;
                oDBManager = null;
                oDsParm = null;
                oReplacements = null;
                oSQL = null;
            }

            return nRC;
        }
        #endregion << Run Process Methods >>

    }

}
