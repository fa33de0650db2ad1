/*
 * Lets a task be issued, lists a user's workspace tasks, counts a user's workspace badges, and
 * records task-linking warnings, each built from SQL templates fetched through CSQLManager.GetSQL
 * and run through CDBManager. Every method shares moBaton, which supplies the login name and
 * client time zone and collects the messages that explain a FAILURE result, since errors are
 * reported there and not thrown. IssueTask issues the task's linked documents before it updates
 * the task row, so a document failure leaves the task row unchanged. GetTaskWorkspace sends a
 * task-list query and a total-count query in one GetData call, while GetTaskWorkspaceCount sends a
 * single badge-count query. ProcessTaskLinkingConstraints relies on ValidateTaskLinkingConstraints
 * to supply the rows whose warnings it writes back.
 */
using Wrench_DataContract.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Class which contains methods related to WBS(Work Breakdown Structure) stage.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region WBS 

        /// <summary>
        /// Issues every document linked to the task through CDocument.IssueDocument, then updates
        /// the task row with release details and writes an ISSUED log entry carrying the task's
        /// revision number; it returns FAILURE at the first document whose issue fails, without
        /// issuing the remaining ones or touching the task row.
        /// </summary>
        public CEnumerator.ReturnCode IssueTask(int iTaskID, DateTime dReleaseDate)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            DataSet oDataSet = null;
            DataSet oDataSet2 = null;
            List<string> oList = null;
            List<string> oListStr = null;
            string sSql = string.Empty;
            string sSetStatement = null;
            int iObjectId = Constants.LENGTH_NEGATIVE_ONE;
            int iRevNo = Constants.LENGTH_NEGATIVE_ONE;
            List<SQL> oSQLs = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // Only negative IDs are rejected here; zero passes this check and goes on to the
                // document lookup.
                if (iTaskID < Constants.LENGTH_ZERO)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.BizLogicMessages.ID_NOT_SPECIFIED,default(List<string>),Constants.LENGTH_ONE));
                    return eReturnCode;
                }

                oListStr = new List<string>();
                oListStr.Add(iTaskID.ToString());
                oSQLs = new List<SQL>(){ new SQL() {Query= CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WBS,(int)CEnumerator.SQLBankRequest.ID_ISSUETASK_GETDOCUMENTS_FORTASK), Parameter =oListStr } };
                oDBManager = new CDBManager(ref moBaton);
                oDataSet2 = new DataSet();
                oDataSet2 = oDBManager.GetData(oSQLs, false);
                // A task with no linked document rows cannot be issued, so an empty or missing
                // result ends the method with LINKEDDOCUMENT_NOT_FOUND.
                if (oDataSet2 == null || oDataSet2.Tables.Count < Constants.LENGTH_ONE || oDataSet2.Tables[0].Rows.Count < Constants.LENGTH_ONE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.BizLogicMessages.LINKEDDOCUMENT_NOT_FOUND, default(List<string>), Constants.LENGTH_ONE));
                    return eReturnCode;
                }

                CDocument oCDocument = new CDocument(ref moBaton);
                for (int i = Constants.LENGTH_ZERO; i < oDataSet2.Tables[0].Rows.Count; i++)
                {
                    // When OBJECT_ID is not numeric, TryParse sets iObjectId to 0, and that 0 is
                    // still passed to IssueDocument.
                    int.TryParse(oDataSet2.Tables[0].Rows[i]["OBJECT_ID"].ToString(), out iObjectId);
                    if (oCDocument.IssueDocument(iObjectId, dReleaseDate) == CEnumerator.ReturnCode.FAILURE)
                        return eReturnCode;
                }

                oDataSet = new DataSet();
                // Each MakeParm call adds one column and value to oDataSet: the status becomes
                // Closed, null is passed for the app status code, revision-required flag, client
                // reference and receive-back date, and the login name and release date are
                // recorded as releaser and release time.
                CSQLManager.MakeParm(ref oDataSet, CConstants.TASKTABLCOL_STATUS, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.ObjectStatus.Closed).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDataSet, CConstants.TASKTABLCOL_APPSTATUSCODE, CEnumerator.DBManager.DataTypes.TEXT, null, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDataSet, CConstants.TASKTABLCOL_REVISIONREQUIRED, CEnumerator.DBManager.DataTypes.TEXT, null, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDataSet, CConstants.TASKTABLCOL_CLIENTREF, CEnumerator.DBManager.DataTypes.TEXT, null, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDataSet, CConstants.TASKTABL_RECEIVEBACKON, CEnumerator.DBManager.DataTypes.DATETIME, null, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDataSet, CConstants.TASKTABL_RELEASEDBY, CEnumerator.DBManager.DataTypes.TEXT, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                // The release date is turned into text with the current culture's default format
                // before it reaches the SET statement.
                CSQLManager.MakeParm(ref oDataSet, CConstants.TASKTABL_RELEASEDON, CEnumerator.DBManager.DataTypes.DATETIME, dReleaseDate.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                // The client time zone from moBaton is passed along with the parameters when the
                // SET clause is rendered.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                oListStr = new List<string>();
                oListStr.Add(sSetStatement);
                oListStr.Add(iTaskID.ToString());
                // The ID_ISSUE_TASK template takes the rendered SET clause first and the task ID
                // second.
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.SQLBankRequest.ID_ISSUE_TASK, oListStr);
                // An empty SQL string skips execution and leaves the result at FAILURE; SUCCESS is
                // set only once the update has executed.
                if (sSql.Length > Constants.LENGTH_ZERO && oDBManager.ExecuteSQL(sSql) == CEnumerator.ReturnCode.SUCCESS)
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, CConstants.WBSDETAILSTABL_FLDTASKID, CEnumerator.DBManager.DataTypes.INT, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    // Reads TASK_REVNO from the WBS details table for this task ID so the log
                    // entry records the revision; if the lookup fails, the REVISIONNO_FAILED
                    // message is added and the method returns without writing the log entry.
                    if (oDBManager.GetFieldValue(CConstants.WBSDETAILSTABL_WBSDETAILSTABL, CConstants.WBSDETAILSTABL_FLDTASKREVNO, ref iRevNo, oDataSet) == CEnumerator.ReturnCode.FAILURE)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.BizLogicMessages.REVISIONNO_FAILED, default(List<string>), Constants.LENGTH_ONE));
                        return eReturnCode;
                    }
                    // Maintain Log
                    LogOperation(CEnumerator.LogOperations.ISSUED, CEnumerator.Objects.TASK, iTaskID, iRevNo, "Task issued", Constants.LENGTH_NEGATIVE_ONE, 0, -1);
                }

            }
            catch (Exception ex)
            {
                oList = new List<string>();
                oList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.BizLogicMessages.EXCEPTION, oList, Constants.LENGTH_ONE));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                oDataSet = null;
                oDataSet2 = null;
                oList = null;
                oListStr = null;
                oSQLs = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Get the tasks for the logged in User and populate the Dataset with all the fields that are present in WFRH, WFD and TASK_TEMPLT_DETAILS table, limited to the given
        /// row count
        /// </summary>
        /// <param name="sLoginName"></param> LoginName of the logged in User
        /// <param name="iRowCount"></param> The number of records to be fetched
        /// <param name="sFieldList"></param> Filterfields
        /// <param name="sFilterCondition"></param> filter Condition
        public CEnumerator.ReturnCode GetTaskWorkspace(string sLoginName, int iRowCount, string sFieldList, string sFilterCondition, ref DataSet oDsWorkspace, Boolean bAllowDirtyReads = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.FAILURE;
            List<string> oErrorMessage = null;
            List<string> sSQLs = null;
            List<string> sParms = null;
            String sTopClause = string.Empty;
            string sCharFieldList = string.Empty;
            string sOrderBy = string.Empty;
            DataSet oSelDs = null;
            String sSelSql = String.Empty;
            string sClientOrigin = string.Empty;
            int iClientOriginCode = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                //Tasks in workbreadown structure should always be fetched from master
                bAllowDirtyReads = true;

                //Validating required parameters
                if (sLoginName == null || string.IsNullOrEmpty(sLoginName) || sLoginName.Length == Constants.LENGTH_ZERO)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.BizLogicMessages.ID_NOT_SPECIFIED, null, Constants.LENGTH_ONE));
                    return eRetVal;
                }

                sSQLs = new List<string>();
                // sParms is still null at this point, so GET_FLDS_FROM_MC_TABL is requested with
                // no parameters; its first row's CHAR_LIST column supplies the custom fields added
                // to the task query.
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TRANSACTIONS, (int)CEnumerator.SQLBankRequest.GET_FLDS_FROM_MC_TABL, sParms));

                oSelDs = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                oSelDs = oDBManager.GetData(sSQLs, false);
                // Without that row there is no custom field list to build the query from, so the
                // method stops with a message raised under the transactions module.
                if (oSelDs == null || oSelDs.Tables.Count <= Constants.LENGTH_ZERO || oSelDs.Tables[Constants.LENGTH_ZERO].Rows.Count <= Constants.LENGTH_ZERO)
                {
                    sParms = new List<string>();
                    sParms.Add(" custom properties list ");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TRANSACTIONS, (int)CEnumerator.BizLogicMessages.ID_NOT_SPECIFIED, sParms, Constants.LENGTH_ONE));
                    return eRetVal;
                }

                // A non-empty CHAR_LIST is prefixed with CConstants.CommaString so it can follow
                // the last default field directly; an empty one adds nothing, and the default list
                // then ends at PLAN_DATE_WFRH.
                sCharFieldList = oSelDs.Tables[Constants.LENGTH_ZERO].Rows[0]["CHAR_LIST"].ToString();
                if (sCharFieldList.Length > Constants.LENGTH_ZERO)
                {
                    sCharFieldList = CConstants.CommaString + sCharFieldList;
                }

                sOrderBy = "";
                // Retrieving only the specified number of records
                if (iRowCount > Constants.LENGTH_ZERO)
                {
                    sTopClause = CConstants.TopString + iRowCount;
                    sOrderBy = "ORDER BY " + CConstants.WFRECIEVETABL_TABLEALIAS + "." + CConstants.WFRECIEVETABL_SENTDATE + " " + CConstants.DescString;
                }


                //If none of the fields are specified then all of the columns of WFRH and WFD are populated
                if (sFieldList == null || string.IsNullOrEmpty(sFieldList) || sFieldList.Trim().Length == Constants.LENGTH_ZERO)
                {
                    // The custom CHAR_LIST fields are placed after PLAN_DATE_WFRH and before
                    // C_TRANS_REF_NO in this default list.
                    sFieldList = @"IS_TRANS, STAGE_NAME, DISPLAY_STAGE_NAME, APPROVAL_OF_PARALLEL_STAGES, ACCEPTED, REJECTED,
                        OPERATION_TYPE, MOREINFO, TIME_ALLOT, IS_COND, CUSTOMER, CUSTOMER_NAME, PROJECT_MANAGER, PM_DESIGNATION, AGING_DAYS,
                        FORECAST_FINISH_DATE, PLAN_DATE_STR, WF_ID, DISPLN_NAME, GROUP_DESC, ASC_DESCRIPTION, PLAN_TEMPLATE_DATE,
                        ITEM_AVAILABLE_WITH, TASK_ID, WBS_ID, SLNO, TASK_NAME, STATUS, STATUS_DESC, RULE_SET_NAME, USER_REV_NO, DOC_NO, WBS_NAME,
                        WBS_REF_NO, ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, ORDER_SHORT_DESCRIPTION, FORECAST_START_DATE,
                        SCH_START_DATE_STR, SCH_FINISH_DATE_STR, NEXT_MAND_DATE, TASK_REVNO, PRIORITY, IS_DOCUMENTTASK, HAS_DOCUMENT,
                        DOC_PIN, START_DATE, END_DATE, IS_DELAYED, EXPR1, CONTRIBUTION_TO_PROJECT, ORGIN_NAME_CODE, AREA_DESCRIPTION,
                        GENEALOGY_STRING, DOC_GENEALOGY_STRING, TASK_CODE, ACT_START_DATE, ACT_START_DATE_STR, ACT_FINISH_DATE,
                        ACT_FINISH_DATE_STR, INTR_START_DATE, INTR_START_DATE_STR, INTR_FINISH_DATE, INTR_FINISH_DATE_STR,
                        FORCAST_DATE, FORCAST_DATE_STR, MEETING_DATE, MEETING_DATE_STR, PERCENT_COMPLETED, WORK_PERCENT,
                        STATUS_UPDATE_METHOD, IS_MILESTONE, IS_CUST_SCH, CUST_WEIGHTAGE, BUDGETED_COST, BASELINE_START_DATE,
                        BASELINE_START_DATE_STR, BASELINE_FINISH_DATE, BASELINE_FINISH_DATE_STR, BASELINE_DURATION, DESCR,
                        DOC_ORG_DESCR, APR_REQ_DESC, CLIENT_DOC_NO, VENDOR_DOC_NO, APP_STATUS_CODE, CLIENT_CODE, SYSTEM_CODE, UOM,
                        QTY, PART_NO, WF_TEAM_NAME, DESCRIPTION, GENO_KEY, DOC_GENO_KEY, AREA_CODE, APR_REQ_CODE, DOC_ORGIN_CODE,
                        IS_SUMMARY, RECIVE_BACK_ON, RECIVE_BACK_ON_STR, LINK_DOC_CNT, TASK_OBJ_NO, PART_GENO_KEY, PLAN_START_DATE,
                        PLAN_FINISH_DATE, REMARKS, SHEET_NO, ACT_START_DATE_MANUAL, ACT_START_DATE_MANUAL_STR,
                        ACT_FINISH_DATE_MANUAL, ACT_FINISH_DATE_MANUAL_STR, INT_STATUS_CODE, SENT_TO_WS, OBJECT_TYPE, OBJECT_ID,
                        ROUTING_ID, ROUTING_SUB_ID, RUN_ID, ROUTE_SUB_TYPE, GUIDED_UNGUIDED, SENT_BY, USER_NAME, SENT_DATE,
                        SENT_DATE_STR, FROM_STAGE_ID, IS_EXTERNAL, SENT_TO_STAGE_ID, SENT_TO, ROUTING_COMMENTS, USR_ACCESS, REQUEST,
                        PROGRESS_MODE, APPROVAL_OF_STAGE, STAGE_TYPE, STAGE_ID, MERGE_MESSAGE, PROGRESS_AND_CLOSURE, WF_TEAM_ID,
                        OBJECT_GUID_UNGUIDED, DUE_DATE, SEQUENCE, MIN_VALUE, ROUTE_STATUS, IS_READ, READ_UNREAD, IS_HELD,
                        PLAN_DATE_WFRH " + sCharFieldList + ",C_TRANS_REF_NO, C_TRANS_TYPE_CODE, C_RELEASED_ON, T_ACKNOWLEDGE_ON,P_TRANS_REF_NO, P_TRANS_TYPE_CODE, P_RELEASED_ON,PLANNED_PERCENT,FORECAST_PERCENT,WEIGHTAGE,IS_FORWARDED";
                }
                else
                {
                    // The caller's fields are joined to the custom fields with a plain space,
                    // because sCharFieldList already begins with CommaString whenever it is
                    // non-empty.
                    sFieldList = sFieldList + " " + sCharFieldList;
                }

                // A filter whose first three trimmed characters, uppercased, equal
                // CConstants.SQL_AND gets "WHERE 1=1 " prepended so it can stand as a full clause;
                // any other filter, including null or empty, is appended unchanged.
                if (sFilterCondition != null && !string.IsNullOrEmpty(sFilterCondition) && sFilterCondition.Trim().Length >= Constants.LENGTH_THREE && sFilterCondition.Trim().Substring(Constants.LENGTH_ZERO, Constants.LENGTH_THREE).ToUpper() == CConstants.SQL_AND)
                {
                    sFilterCondition = "WHERE 1=1 " + sFilterCondition;
                }

                CUtility oUtility;
                oUtility = new CUtility(ref moBaton);
                // The origin lookup uses moBaton.msLoginName, not the sLoginName argument, so the
                // origin restriction follows the baton's user even when another login name is
                // passed in.
                oUtility.GetUserOrigin(moBaton.msLoginName, ref iClientOriginCode, ref sClientOrigin, ref sSelSql);

                // The template parameters are passed by position: top clause, login name, custom
                // fields, ORDER BY clause, then the origin restriction.
                sParms = new List<string>();
                sParms.Add(sTopClause);
                sParms.Add(sLoginName);
                sParms.Add(sCharFieldList);
                sParms.Add(sOrderBy);
                // CLIENT-origin users get an empty restriction in the fifth position; every other
                // origin gets the SQL returned by GetUserOrigin.
                if (iClientOriginCode == (int)CEnumerator.UserOrigins.CLIENT)
                {
                    sParms.Add("");
                }
                else
                {
                    sParms.Add(sSelSql);
                }
                sSQLs = new List<string>();
                // FilterFields is applied to the template with the chosen field list, and the
                // filter condition is appended after it.
                sSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.SQLBankRequest.ID_GETTASKS_FORWF, sParms), sFieldList) + " " + sFilterCondition);

                sParms = new List<string>();
                sParms.Add(sLoginName);
                // The count query takes only the login name, with no top clause, ordering or
                // origin restriction, but it gets the same filter appended and has its selection
                // replaced by COUNT(1) TOTAL_COUNT.
                sSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.SQLBankRequest.ID_GETTASKS_TOTALCOUNT, sParms), "COUNT(1) TOTAL_COUNT") + " " + sFilterCondition);
                oDBManager = new CDBManager(ref moBaton);
                oDsWorkspace = new DataSet();
                oDsWorkspace = oDBManager.GetData(sSQLs, bAllowDirtyReads);
                // SUCCESS requires only that some table came back, so a workspace with no matching
                // tasks still succeeds with empty rows.
                if (oDsWorkspace != null && oDsWorkspace.Tables.Count > Constants.LENGTH_ZERO)
                {
                    eRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception oExp)
            {
                oErrorMessage = new List<string>();
                oErrorMessage.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.CommonMessages.COULD_NOT_EXECUTE_QUERY, oErrorMessage, Constants.LENGTH_ONE));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                oSelDs = null;
                sSQLs = null;
                oErrorMessage = null;
                sParms = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Builds one badge-count query for the login name and returns its result in oDsWorkspace;
        /// when no fields are given, all seven default count columns are selected.
        /// </summary>
        public CEnumerator.ReturnCode GetTaskWorkspaceCount(string sLoginName, string sFieldList, string sFilterCondition, ref DataSet oDsWorkspace, Boolean bAllowDirtyReads = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.FAILURE;
            List<string> oErrorMessage = null;
            List<string> sSQLs = null;
            List<string> sParms = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                //Tasks in workbreadown structure should always be fetched from master
                bAllowDirtyReads = true;

                //Validating required parameters
                if (sLoginName == null || string.IsNullOrEmpty(sLoginName) || sLoginName.Length == Constants.LENGTH_ZERO)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.BizLogicMessages.ID_NOT_SPECIFIED, null, Constants.LENGTH_ONE));
                    return eRetVal;
                }

                //If none of the fields are specified then all of the count columns are populated
                if (sFieldList == null || string.IsNullOrEmpty(sFieldList) || sFieldList.Trim().Length == Constants.LENGTH_ZERO)
                {
                    sFieldList = "TOTAL_TASK_COUNT,UNREAD_COUNT,DUE_ON_TODAY,OVER_DUE_TASKS,ACTIONS_COUNT,INFORMATION_COUNT,FORWARD_COUNT";
                }

                // Filters are normalized the same way as in GetTaskWorkspace: a leading AND gets
                // "WHERE 1=1 " in front.
                if (sFilterCondition != null && !string.IsNullOrEmpty(sFilterCondition) && sFilterCondition.Trim().Length >= Constants.LENGTH_THREE && sFilterCondition.Trim().Substring(Constants.LENGTH_ZERO, Constants.LENGTH_THREE).ToUpper() == CConstants.SQL_AND)
                {
                    sFilterCondition = "WHERE 1=1 " + sFilterCondition;
                }

                sSQLs = new List<string>();
                sParms = new List<string>();
                sParms.Add(sLoginName);
                // Here the filter is appended to the template before FilterFields runs, whereas
                // GetTaskWorkspace applies FilterFields first and appends the filter afterwards.
                sSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.SQLBankRequest.GET_BASIC_WKSPC_BADGE_COUNT, sParms) + " " + sFilterCondition, sFieldList));

                oDBManager = new CDBManager(ref moBaton);
                oDsWorkspace = new DataSet();
                oDsWorkspace = oDBManager.GetData(sSQLs, bAllowDirtyReads);
                // As with the workspace list, any returned table counts as SUCCESS, even when it
                // holds no rows.
                if (oDsWorkspace != null && oDsWorkspace.Tables.Count > Constants.LENGTH_ZERO)
                {
                    eRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception oExp)
            {
                oErrorMessage = new List<string>();
                oErrorMessage.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.CommonMessages.COULD_NOT_EXECUTE_QUERY, oErrorMessage, Constants.LENGTH_ONE));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                sSQLs = null;
                oErrorMessage = null;
                sParms = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Runs ValidateTaskLinkingConstraints and, when validation does not succeed and returns
        /// rows, writes each row's WARNING onto the link between this task and that row's
        /// PRE_TASK_ID; the method returns SUCCESS whether or not warnings were written, unless
        /// writing them fails or an exception occurs.
        /// </summary>
        public CEnumerator.ReturnCode ProcessTaskLinkingConstraints(int iTaskId, CEnumerator.Task.Start_Complete eStart_Complete)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.FAILURE;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                DataSet oDataSet = new DataSet();
                eRetVal = ValidateTaskLinkingConstraints(iTaskId, eStart_Complete, ref oDataSet);

                // Warnings are written only on a non-SUCCESS validation that also returned rows; a
                // failed validation with no rows falls through to SUCCESS without writing
                // anything.
                if (eRetVal != CEnumerator.ReturnCode.SUCCESS && oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    List<string> sSQLList = new List<string>();
                    string sSetStatement = string.Empty;
                    DataSet oDataSetSql;
                    List<string> sParameters;

                    for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                    {
                        sSetStatement = string.Empty;
                        oDataSetSql = new DataSet();
                        // Each row gets its own parameter set, so every SET clause carries only
                        // that row's WARNING text.
                        CSQLManager.MakeParm(ref oDataSetSql, CConstants.TASKTABL_WARNING, CEnumerator.DBManager.DataTypes.TEXT, oDataSet.Tables[0].Rows[i]["WARNING"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetSql);
                        // A row whose SET clause renders empty is skipped, so no update is queued
                        // for it.
                        if (sSetStatement.Length > 0)
                        {
                            sParameters = new List<string>();
                            sParameters.Add(sSetStatement);
                            sParameters.Add(iTaskId.ToString());
                            sParameters.Add(oDataSet.Tables[0].Rows[i]["PRE_TASK_ID"].ToString());
                            // The ID_SETWARNINGFORTASK template takes the SET clause, the task ID
                            // and the predecessor ID in that order.
                            sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.SQLBankRequest.ID_SETWARNINGFORTASK, sParameters));
                        }
                    }
                    // All queued updates are run in one ExecuteSQL call; on failure the method
                    // returns the validation's non-SUCCESS code along with the
                    // SET_LINKED_SEQUENCE_FAILED message.
                    if (new CDBManager(ref moBaton).ExecuteSQL(sSQLList) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TASKLINKING, (int)CEnumerator.BizLogicMessages.SET_LINKED_SEQUENCE_FAILED, null, Constants.LENGTH_ONE));
                        return eRetVal;
                    }
                }

                // This point is reached when validation succeeded, when it failed without rows, or
                // after the warnings were written.
                eRetVal = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oExp)
            {
                List<string> lsNames = new List<string>();
                lsNames.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WBS, (int)CEnumerator.BizLogicMessages.EXCEPTION, lsNames, Constants.LENGTH_ONE));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
            }

            return eRetVal;
        }

        #endregion
    }
}
