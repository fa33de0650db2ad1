/*
 * Validates a request to attach related items (documents, tasks, parts, BOMs and MOM items) to one
 * task before anything is written. It reads the task's row and its existing dependencies, then
 * applies task-level rules (edit rights, summary, closed or skipped state, linked-document
 * workflow setup, one document identity for document tasks). Each requested row is then checked
 * for existence, duplicates, workflow, document identity, cycles and weightage, and finally the
 * parent WBS status. Most failures add a message to moBaton.Messages, record the object through
 * FillProcessDetails and clear bReturnCode so later checks still run. A few failures return
 * FAILURE at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ROOT = Wrench_Utilities;
using DBMGR = Wrench_Utilities.CDBManager;
using CM = Wrench_MessageBank.CMsgManager;
using WrenchObjTypes = Wrench_Shared.CEnumerator.Objects;
using SQLENUM = Wrench_Shared.CEnumerator.MessageType;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Web;



namespace PelvaNix
{
   public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns SUCCESS only when every check passes; otherwise FAILURE, with the reasons left
        /// in moBaton.Messages. oDsInput must hold an INPUT_MAIN table whose first row has TASK_ID
        /// and PROCESS_ID, plus INPUT_TASK_RELATED_ITEMS_CREATE (one row per requested link) and
        /// PROCESS_DETAILS, which collects per-object failures. The two later tables are looked up
        /// by name without a prior existence check. Any exception inside the body still yields
        /// FAILURE.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAttachRelatedItem(DataSet oDsInput)
        {
            // Started at the top of the try and finished in the finally block, so START and FINISH
            // are paired on every path, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CWorkflow oWorkFlow;
            CTools oTools;
            CSecurity securityObj;
            // Stays FAILURE on every early return and in the catch path. It is switched to SUCCESS
            // only in the last step, when bReturnCode is still true.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.FAILURE;
            WrenchObjTypes iType = WrenchObjTypes.UNDEFINED;
            CEnumerator.Task.ProgressClosureValues iProgressAndClosure = CEnumerator.Task.ProgressClosureValues.NONE;
            CEnumerator.Document.Status iStatus = CEnumerator.Document.Status.DRAFT;
            DataSet oDsTemp = null;
            DataSet oDsTaskRelatedItems = null;
            DataSet oDSDocument = null;
            DataSet oDsTesk = null;
            DataSet oDSParm = null;
            DataSet oDSTaskGenokeys = null;
            DataSet oDsTask = null;
            DataRow[] DR;

            string sSql = string.Empty;

            CMessage oMessage = null;

            string sObjType = string.Empty;
            string sObjectName = string.Empty;
            string sProcessRecipeName = string.Empty;
            List<string> oParams = null;
            List<string> oDocumentgenokeyParams = null;
            List<string> oObjnames = null;

            // Collects the outcome of the non-fatal checks. Any failed rule sets it to false but
            // lets validation go on, so one call can report several problems at once.
            bool bReturnCode = true;
            int iWeightage = 0;
            int iProcessRecipe = -1;
            int iTaskId = -1;
            int iTeamId = -1;
            int iStatusID = -1;
            int iObjectType = -1;
            int iObjectRowId = -1;
            int iLinkType = -1;
            int iDocGenoKey = -1;
            // Left at 0 unless GetFieldValue fills it. Only the value 1 turns on the
            // linked-document workflow rules, so 0 means those rules are off.
            int iMandatorySetup = 0;
            int iObjectGenoKey = -1;
            int iPartGenoKey = -1;
            int iIsSummary = -1;
            int iWBSID = -1;
            int iIsDocument = 0;
            int iTaskGenoKey = -1;
            // Set once the request-wide workflow mismatch message has been added. The per-document
            // WF_RUN check in the loop then stays off, so the same mismatch is not reported again
            // for each row.
            bool bWorkflowMismatchReported = false;
            // Set only by SKIP_EDIT_SECURITY. When true, the preceding and subsequent document
            // creation rights are not checked. No other rule is bypassed.
            bool bSkipEditSecurity = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // The guard needs at least two tables, a non-empty INPUT_MAIN and a numeric
                // TASK_ID. The conditions short-circuit left to right, so the row and column are
                // only indexed after the table is known to exist. For example, a TASK_ID of "abc"
                // fails TryParse and the method returns TASK_ID__REQD without touching the
                // database.
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                   oDsInput.Tables.Contains(CEnumerator.Task.Input.INPUT_MAIN.ToString()) == false || oDsInput.Tables[CEnumerator.Task.Input.INPUT_MAIN.ToString()].Rows.Count < 1 ||
                    Int32.TryParse(oDsInput.Tables[CEnumerator.Task.Input.INPUT_MAIN.ToString()].Rows[0]["TASK_ID"].ToString(), out iTaskId) == false)
                {
                    oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.TASK_ID__REQD, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                    moBaton.Messages.Add(oMessage);
                    return iReturnCode;
                }
                // All four helpers are built on the same moBaton, so their messages and context
                // end up in the one batch this method returns.
                oDBManager = new CDBManager(ref moBaton);
                oWorkFlow = new CWorkflow(ref moBaton);
                oTools = new CTools(ref moBaton);
                securityObj = new CSecurity(ref moBaton);

                oParams = new List<string>();
                oParams.Add(iTaskId.ToString());

                // The field list limits the task query to the columns read later: name, WBS,
                // status, summary flag, workflow team, document-task flag, and the document and
                // part identity fields. Those identity fields are compared against each linked
                // document or part further down. Dropping a name here removes it from the row that
                // later lookups index by name.
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TASK, CEnumerator.SqlID.TASK_GET_TASK_DETAILS_BY_ID, oParams),
                    CEnumerator.Task.Fields.TASK_NAME + "," +
                                                      CEnumerator.Task.Fields.WBS_ID + "," +
                                                      CEnumerator.Task.Fields.STATUS + "," +
                                                      CEnumerator.Task.Fields.IS_SUMMARY + "," +
                                                      CEnumerator.Task.Fields.TASK_REVNO + "," +
                                                      CEnumerator.Task.Fields.WF_TEAM_ID + "," +
                                                      CEnumerator.Task.Fields.IS_DOCUMENTTASK + "," +
                                                      CEnumerator.Task.Fields.DOC_GENO_KEY + "," +
                                                      CEnumerator.Task.Fields.DOC_NO + "," +
                                                      CEnumerator.Task.Fields.SHEET_NO + "," +
                                                      CEnumerator.Task.Fields.CLIENT_DOC_NO + "," +
                                                      CEnumerator.Task.Fields.VENDOR_DOC_NO + "," +
                                                      CEnumerator.Task.Fields.APR_REQ_CODE + "," +
                                                      CEnumerator.Task.Fields.PART_GENO_KEY + "," +
                                                      CEnumerator.Task.Fields.SYSTEM_ID + "," +
                                                      CEnumerator.Task.Fields.GENO_KEY);

                oDsTask = oDBManager.GetData(sSql, false);
                // A null result or a result with no table is treated as a database failure.
                // Nothing has been validated yet, so the method stops.
                if (oDsTask == null || oDsTask.Tables.Count < 1)
                {

                    oMessage = CM.GetMessage(CEnumerator.Modules.DATABASE, CM.DBERROR.DB_ERR, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                    moBaton.Messages.Add(oMessage);

                    return iReturnCode;
                }

                // An existing task ID is a precondition for every later rule, so an empty result
                // ends validation with TASK_NOT_AVAILABLE.
                if (oDsTask.Tables[0].Rows.Count < 1)
                {
                    oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.TASK_NOT_AVAILABLE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                    moBaton.Messages.Add(oMessage);

                    return iReturnCode;
                }

                // int.TryParse writes 0 to its out value when parsing fails, so the -1 defaults do
                // not survive a bad value. For example, an empty DOC_GENO_KEY gives iDocGenoKey =
                // 0, which the later "< 1" and "> 0" tests read as no key. A missing PROCESS_ID
                // gives iProcessRecipe = 0 in every FillProcessDetails call.
                int.TryParse(oDsInput.Tables[CEnumerator.Task.Input.INPUT_MAIN.ToString()].Rows[0]["PROCESS_ID"].ToString(), out iProcessRecipe);
                int.TryParse(oDsTask.Tables[0].Rows[0][CEnumerator.Task.Fields.WBS_ID.ToString()].ToString(), out iWBSID);
                sProcessRecipeName = oDsTask.Tables[0].Rows[0][CEnumerator.Task.Fields.TASK_NAME.ToString()].ToString();
                int.TryParse(oDsTask.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString(), out iIsDocument);
                int.TryParse(oDsTask.Tables[0].Rows[0]["DOC_GENO_KEY"].ToString(), out iDocGenoKey);
                int.TryParse(oDsTask.Tables[0].Rows[0][CEnumerator.Task.Fields.GENO_KEY.ToString()].ToString(), out iTaskGenoKey);


                // The bypass needs both the SKIP_EDIT_SECURITY column and the exact string "1".
                // Values such as "true" or " 1" leave the security checks on.
                if (oDsInput.Tables[CEnumerator.Task.Input.INPUT_MAIN.ToString()].Columns.Contains("SKIP_EDIT_SECURITY") && oDsInput.Tables[CEnumerator.Task.Input.INPUT_MAIN.ToString()].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                {
                    bSkipEditSecurity = true;
                }
                if (bSkipEditSecurity == false)
                {
                    // The CREATE_PRECEDING right is needed only when at least one requested row
                    // links a document as preceding. The filter string is built from the enum
                    // integers, for example "LINK_TYPE = <PRECEDING> AND OBJECT_TYPE=<DOCUMENT>".
                    // A denial is reported against the task itself, not against the document rows.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Select("LINK_TYPE = " + (int)CEnumerator.Task.LinkingType.PRECEDING + " AND OBJECT_TYPE=" + (int)WrenchObjTypes.DOCUMENT).Length != 0)
                    {
                        if (securityObj.CheckSecurity<CEnumerator.Task.Security>(WrenchObjTypes.TASK, iTaskId, CEnumerator.Task.Security.CREATE_PRECEDING, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOWED)
                        {
                            bReturnCode = false;
                            oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.USER_DOES_NOT_HAVE_SECURITY_RIGHTS_TO_CREATE_PRECEDING, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                            moBaton.Messages.Add(oMessage);
                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);

                        }
                    }

                    // The same rule applies to subsequent document links, with CREATE_SUBSEQUENT.
                    // Both rights are checked independently, so one request can produce both
                    // messages.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Select("LINK_TYPE = " + (int)CEnumerator.Task.LinkingType.SUBSEQUENT + " AND OBJECT_TYPE=" + (int)WrenchObjTypes.DOCUMENT).Length != 0)
                    {
                        if (securityObj.CheckSecurity<CEnumerator.Task.Security>(WrenchObjTypes.TASK, iTaskId, CEnumerator.Task.Security.CREATE_SUBSEQUENT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOWED)
                        {
                            bReturnCode = false;
                            oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.USER_DOES_NOT_HAVE_SECURITY_RIGHTS_TO_CREATE_SUBSEQUENT, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                            moBaton.Messages.Add(oMessage);
                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);

                        }
                    }
                }

                // A summary task may not receive any preceding link of any object type. The Length
                // check avoids int.Parse on an empty IS_SUMMARY; an empty value simply skips the
                // rule.
                if (oDsTask.Tables[0].Rows[0]["IS_SUMMARY"].ToString().Length > 0 && int.Parse(oDsTask.Tables[0].Rows[0]["IS_SUMMARY"].ToString()) == 1 &&
                     oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Select("LINK_TYPE = " + (int)CEnumerator.Task.LinkingType.PRECEDING).Length != 0)
                {
                    bReturnCode = false;
                    oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.INVALID_LINK_TYPE_ADDING_TASK_DOC_SUMMARY_TASK, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                    moBaton.Messages.Add(oMessage);
                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);
                }

                // Status drives the closed and skipped rules below. WF_TEAM_ID > 0 marks a task
                // that has a workflow team, which turns on the workflow checks here and in the
                // loop.
                int.TryParse(oDsTask.Tables[0].Rows[0]["STATUS"].ToString(), out iStatusID);
                int.TryParse(oDsTask.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId);
                //------------------------------------------------------------
                DataSet dsParms = null;
                dsParms = null;
                // Builds an equality parameter on the task's GENO_KEY and reads
                // WF_MANDATORY_FOR_LINKED_DOC from DP_LEVEL_TASK into iMandatorySetup.
                CSQLManager.MakeParm(ref dsParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.SYS_NUMBER, iTaskGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                oDBManager.GetFieldValue<int>("DP_LEVEL_TASK", "WF_MANDATORY_FOR_LINKED_DOC", ref iMandatorySetup, dsParms);


                // When linked-document workflow is mandatory and the task has a team, any
                // preceding document in the request is rejected once with the same-workflow
                // message. The flag set here suppresses the per-document WF_RUN check inside the
                // loop.
                if (iMandatorySetup == 1 && iTeamId > 0)
                {
                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Select("OBJECT_TYPE=" + ((int)WrenchObjTypes.DOCUMENT).ToString() + "AND LINK_TYPE =" + ((int)CEnumerator.Task.LinkingType.PRECEDING).ToString()).Length != 0)
                    {

                        bWorkflowMismatchReported = true;
                        bReturnCode = false;
                        oMessage = CM.GetMessage(CEnumerator.Modules.DOCUMENT, CM.WORKFLOW.TASK_AND_LINKED_OBJECT_MUST_USE_SAME_WORKFLOW, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        moBaton.Messages.Add(oMessage);
                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);
                    }

                }

                // Closed tasks may not gain predecessors of any type. Subsequent and other links
                // are not affected by this rule.
                if (iStatusID == (int)CEnumerator.Task.State.CLOSED)
                {

                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Select("LINK_TYPE = " + (int)CEnumerator.Task.LinkingType.PRECEDING).Length != 0)
                    {
                        bReturnCode = false;
                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.CLOSED_TASK_CANNOT_HAVE_PRECEDING, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        moBaton.Messages.Add(oMessage);
                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);
                    }
                }
                else if (iStatusID == (int)CEnumerator.Task.State.SKIP)
                {
                    // Skipped tasks follow the same rule as closed ones, with their own message.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Select("LINK_TYPE = " + (int)CEnumerator.Task.LinkingType.PRECEDING).Length != 0)
                    {
                        bReturnCode = false;
                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.SKIP_TASK_CANNOT_HAVE_PRECEDING, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        moBaton.Messages.Add(oMessage);
                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);

                    }
                }

                oParams = new List<string>();
                oParams.Add(iTaskId.ToString());
                // Loads the task's existing dependencies (object ID, type and link type). They
                // feed the document identity check for document tasks and the duplicate-relation
                // check inside the loop.
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TASK, CEnumerator.SqlID.TASK_SELECT_DEPENDENCIES_BY_TASK_ID, oParams), CEnumerator.TaskDependency.Fields.OBJECT_ID + "," + CEnumerator.TaskDependency.Fields.OBJECT_TYPE + "," + CEnumerator.TaskDependency.Fields.LINK_TYPE.ToString());
                oDsTaskRelatedItems = oDBManager.GetData(sSql, false);
                // Both later uses need this table, so a failed query records a database error
                // against the task and stops validation.
                if (oDsTaskRelatedItems == null || oDsTaskRelatedItems.Tables.Count < 1)
                {
                    bReturnCode = false;
                    oMessage = CM.GetMessage(CEnumerator.Modules.DATABASE, CM.DBERROR.DB_ERR, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                    moBaton.Messages.Add(oMessage);
                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);
                    return iReturnCode;
                }

                // For a document task that has no DOC_GENO_KEY yet, every preceding document
                // (existing and requested) must resolve to a single document GENO_KEY. This stops
                // the task from being tied to two different documents.
                if (iIsDocument == 1)
                {
                    if (iDocGenoKey < 1)
                    {
                        if (oDsTaskRelatedItems != null && oDsTaskRelatedItems.Tables.Count > 0 && oDsTaskRelatedItems.Tables[0].Rows.Count > 0)
                        {
                            // Existing preceding document IDs are appended as raw strings into a
                            // comma-separated list. For example, stored IDs 12 and 13 give
                            // "12,13".
                            DR = oDsTaskRelatedItems.Tables[0].Select("OBJECT_TYPE=" + ((int)WrenchObjTypes.DOCUMENT).ToString() + "AND LINK_TYPE =" + ((int)CEnumerator.Task.LinkingType.PRECEDING).ToString());
                            if (DR != null && DR.Length > 0)
                            {

                                for (int i = 0; i < DR.Length; i++)
                                {

                                    if (sObjType.Length == 0)
                                    {
                                        sObjType = DR[i][CEnumerator.TaskDependency.Fields.OBJECT_ID.ToString()].ToString();
                                    }
                                    else
                                    {
                                        sObjType = sObjType + "," + DR[i][CEnumerator.TaskDependency.Fields.OBJECT_ID.ToString()].ToString();
                                    }
                                }
                            }
                        }
                        // Requested preceding document IDs are appended after the existing ones.
                        // Rows with a non-numeric OBJECT_ID are skipped. For example, "12,13" plus
                        // requested 15 and "x" gives "12,13,15".
                        DR = oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Select("OBJECT_TYPE=" + ((int)WrenchObjTypes.DOCUMENT).ToString() + "AND LINK_TYPE =" + ((int)CEnumerator.Task.LinkingType.PRECEDING).ToString());
                        if (DR != null && DR.Length > 0)
                        {
                            for (int i = 0; i < DR.Length; i++)
                            {
                                if (!int.TryParse(DR[i][CEnumerator.TaskDependency.Fields.OBJECT_ID.ToString()].ToString(), out int iLinkedDocumentId))
                                {
                                    continue;
                                }
                                if (sObjType.Length == 0)
                                {
                                    sObjType = iLinkedDocumentId.ToString();
                                }
                                else
                                {

                                    sObjType = sObjType + "," + iLinkedDocumentId.ToString();
                                }
                            }
                        }
                        // The query runs only when at least one preceding document ID was
                        // gathered. The whole comma-separated list is passed as one parameter to
                        // the multiple-GENO_KEY query.
                        if (sObjType.Length > 0)
                        {
                            oDSTaskGenokeys = new DataSet();
                            oDocumentgenokeyParams = new List<string>();
                            oDocumentgenokeyParams.Add(sObjType);
                            sSql = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, CEnumerator.SqlID.DOCUMENT_GET_MULTIPLE_GENO_KEY_BY_ID, oDocumentgenokeyParams);
                            oDSTaskGenokeys = oDBManager.GetData(sSql, false);

                            if (oDSTaskGenokeys != null && oDSTaskGenokeys.Tables.Count > 0 && oDSTaskGenokeys.Tables[0].Rows.Count > 0)
                            {
                                // Counts the distinct GENO_KEY values among the returned
                                // documents. Keys {7,7} pass; {7,9} fail and return at once,
                                // before any per-row checks run.
                                if (oDSTaskGenokeys.Tables[0].AsEnumerable().Select(rColumn => rColumn[CEnumerator.Document.Fields.GENO_KEY.ToString()]).Distinct().ToList().Count > 1)
                                {
                                    bReturnCode = false;
                                    oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.CANNOT_ADD_MUTIPLE_DOCUMENT_GENOKEY_PRECEDING, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                    moBaton.Messages.Add(oMessage);
                                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);
                                    return iReturnCode;
                                }
                            }
                        }
                    }
                }

                // Each requested row is checked on its own. A failed existence lookup uses
                // continue, which skips that row's later checks but keeps validating the remaining
                // rows.
                for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count; i++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_TYPE"].ToString(), out iObjectType);
                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString(), out iObjectRowId);
                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["LINK_TYPE"].ToString(), out iLinkType);
                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["WEIGHTAGE"].ToString(), out iWeightage);
                    // Any integer can be cast to the enum. Values not listed in the switch,
                    // including 0 from a failed parse, fall into the default branch.
                    iType = (WrenchObjTypes)iObjectType;

                    // Resets the per-row parameter set and display name, so a name from the
                    // previous row is not reported against this one. For a BOM row the name stays
                    // empty.
                    oDSParm = null;
                    sObjectName = string.Empty;

                    switch (iType)
                    {
                        case WrenchObjTypes.DOCUMENT:
                            oParams = new List<string>();
                            oParams.Add(iObjectRowId.ToString());
                            oDsTemp = null;
                            // Loads the document identity columns. They are compared later against
                            // the task's own DOC_NO, SHEET_NO, GENO_KEY, CLIENT_DOC_NO,
                            // VENDOR_DOC_NO and APR_REQ_CODE.
                            oDsTemp = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, CEnumerator.SqlID.DOCUMENT_GET_DOCUMENT_DETAILS_BY_ID, oParams), "DOC_NO, SHEET_NO, GENO_KEY, CLIENT_DOC_NO, VENDOR_DOC_NO,APR_REQ_CODE,DOC_STATUS"), false);
                            if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_DOCUMENT_NOT_AVAILABLE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                continue;
                            }
                            sObjectName = oDsTemp.Tables[0].Rows[0]["DOC_NO"].ToString();
                            // Enum.TryParse accepts either a status name or a numeric string. An
                            // unparseable DOC_STATUS rejects the row before the workflow and
                            // correspondence checks.
                            if (!Enum.TryParse<CEnumerator.Document.Status>(oDsTemp.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iStatus))
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.DOCUMENT, CM.DOCUMENT.INVALID_DOCUMENT_STATUS, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                continue;
                            }
                            // A preceding document that is in workflow, under the mandatory
                            // setting, must have a WF_RUN row for this document's ID and workflow
                            // object-type code. This check does not continue, so the
                            // correspondence and identity checks still run for the row.
                            if (iStatus == CEnumerator.Document.Status.IN_WORKFLOW && iLinkType == (int)CEnumerator.Task.LinkingType.PRECEDING && iMandatorySetup == 1 && !bWorkflowMismatchReported)
                            {
                                oDSParm = new DataSet();
                                CSQLManager.MakeParm(ref oDSParm, "OBJECT_ID", CEnumerator.DBManager.DataTypes.SYS_NUMBER, iObjectRowId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                CSQLManager.MakeParm(ref oDSParm, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.SYS_STRING, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.DOCUMENT, CEnumerator.Modules.WORKFLOW), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                if (oDBManager.GetRowCount("WF_RUN", "RUN_ID", oDSParm) <= 0)
                                {
                                    bReturnCode = false;
                                    oMessage = CM.GetMessage(CEnumerator.Modules.DOCUMENT, CM.WORKFLOW.TASK_AND_LINKED_OBJECT_MUST_USE_SAME_WORKFLOW, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                    moBaton.Messages.Add(oMessage);
                                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                }
                            }
                            // A document that appears in DOC_CORRESPONDENCE as IDOC_ID can never
                            // be linked, whatever the link type.
                            oDSParm = new DataSet();
                            CSQLManager.MakeParm(ref oDSParm, "IDOC_ID", CEnumerator.DBManager.DataTypes.SYS_NUMBER, iObjectRowId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDBManager.GetRowCount("DOC_CORRESPONDENCE", "IDOC_ID", oDSParm) > 0)
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.CORRESPONDENCE_DOCUMENT_CANNOT_BE_LINKED, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                continue;
                            }
                            break;

                        case WrenchObjTypes.TASK:
                            oDsTemp = null;
                            oParams = new List<string>();
                            oParams.Add(iObjectRowId.ToString());
                            // Reads the target task's name and IS_SUMMARY. The summary flag
                            // decides below whether the task may be used as a predecessor.
                            oDsTemp = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TASK, CEnumerator.SqlID.TASK_GET_TASK_DETAILS_BY_ID, oParams), "TASK_NAME,IS_SUMMARY"), false);
                            if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_TASK_NOT_AVAILABLE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                continue;
                            }
                            sObjectName = oDsTemp.Tables[0].Rows[0]["TASK_NAME"].ToString();
                            int.TryParse(oDsTemp.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                            break;

                        case WrenchObjTypes.PART:
                            oDsTemp = null;
                            oParams = new List<string>();
                            oParams.Add(iObjectRowId.ToString());
                            // PART_NO becomes the display name. GENO_KEY is compared against the
                            // task's PART_GENO_KEY after the switch.
                            oDsTemp = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PARTS, CEnumerator.SqlID.PARTS_GET_PART_DETAILS_BY_ID, oParams), "PART_NO,GENO_KEY"), false);
                            if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_PART_NOT_AVAILABLE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                continue;
                            }
                            sObjectName = oDsTemp.Tables[0].Rows[0]["PART_NO"].ToString();
                            break;

                        case WrenchObjTypes.BOM:
                            // BOMs are only checked for a BOM_HDR row. No details are loaded, so
                            // no identity checks apply to them.
                            oDSParm = new DataSet();
                            CSQLManager.MakeParm(ref oDSParm, "BOM_ID", CEnumerator.DBManager.DataTypes.SYS_NUMBER, iObjectRowId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDBManager.GetRowCount("BOM_HDR", "BOM_ID", oDSParm) < 1)
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_BOM_NOT_AVAILABLE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                continue;
                            }
                            break;

                        case WrenchObjTypes.MOM_ITEM:
                            // A MOM item row must carry a PROGRESS_AND_CLOSURE value that parses
                            // as the enum, by name or number, and its ITEM_ID must exist in
                            // MOM_DETAILS. Both failures use the same not-available message.
                            if (!Enum.TryParse<CEnumerator.Task.ProgressClosureValues>(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["PROGRESS_AND_CLOSURE"].ToString(), out iProgressAndClosure))
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_MOM_ITEM_NOT_AVAILABLE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                continue;
                            }
                            CSQLManager.MakeParm(ref oDSParm, "ITEM_ID", CEnumerator.DBManager.DataTypes.SYS_NUMBER, iObjectRowId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDBManager.GetRowCount("MOM_DETAILS", "ITEM_ID", oDSParm) < 1)
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_MOM_ITEM_NOT_AVAILABLE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                continue;
                            }
                            break;

                        // Unsupported types are reported with the type name as the message
                        // argument. They are recorded against the task, not the object, and skip
                        // all further checks for the row.
                        default:
                            bReturnCode = false;
                            oObjnames = new List<string>();
                            oObjnames.Add(iType.ToString());
                            oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.INVALID_RELATED_ITEM_TYPE, oObjnames, (int)CEnumerator.Languages.ENGLISH_INDIA);
                            moBaton.Messages.Add(oMessage);
                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, CEnumerator.Objects.TASK, iTaskId, sProcessRecipeName, CEnumerator.ReturnCode.FAILURE, oMessage);
                            continue;
                    }

                    // The duplicate test matches object ID and type against the stored
                    // dependencies and ignores link type. So a document already stored as
                    // subsequent cannot be added again as preceding. The OBJECT_ID is parsed again
                    // here with int.Parse.
                    if (oDsTaskRelatedItems.Tables[0].Select("OBJECT_ID = " + int.Parse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString()) + " AND OBJECT_TYPE = " + iObjectType).Length != 0)
                    {
                        bReturnCode = false;
                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RELATION_ALREADY_EXISTS, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        moBaton.Messages.Add(oMessage);
                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                    }

                    // For a task with a workflow team, each preceding item must pass
                    // ValidateLinkedObjectWorkflow for this task, object and type.
                    if (iTeamId > 0 && iLinkType == (int)CEnumerator.Task.LinkingType.PRECEDING && !ValidateLinkedObjectWorkflow(iTaskId, iObjectRowId, iType))
                    {


                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.REUSABLE_WORKFLOW, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        // Contains stops several failing rows from each adding another copy of the
                        // same workflow message. Each row is still recorded through
                        // FillProcessDetails.
                        if (!moBaton.Messages.Contains(oMessage))
                        {
                            moBaton.Messages.Add(oMessage);
                        }
                        bReturnCode = false;
                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                    }

                    // These checks need the row loaded by the type lookup. Each inner block is
                    // gated by iType, so only document, part and task rows go through them.
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                    {

                        if (iLinkType == (int)CEnumerator.Task.LinkingType.PRECEDING && iType == WrenchObjTypes.DOCUMENT)
                        {

                            // DOC_GENO_KEY is read again from the task row. The identity checks
                            // below apply only when the task is already bound to a document, that
                            // is, when the key is > 0.
                            int.TryParse(oDsTask.Tables[0].Rows[0][CEnumerator.Task.Fields.DOC_GENO_KEY.ToString()].ToString(), out iDocGenoKey);
                            if (iDocGenoKey > 0)
                            {

                                // The linked document must carry the same GENO_KEY as the document
                                // already bound to the task. For example, task key 7 and document
                                // key 9 gives RITEM_DOC_GENO_KEY_CANT_MODIFY.
                                int.TryParse(oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.GENO_KEY.ToString()].ToString(), out iObjectGenoKey);
                                if (iDocGenoKey != iObjectGenoKey)
                                {

                                    oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_DOC_GENO_KEY_CANT_MODIFY, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                    moBaton.Messages.Add(oMessage);
                                    bReturnCode = false;
                                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                }

                                // All remaining document identity checks (sheet, client and vendor
                                // numbers, other-task use, approval code, system) run only when
                                // the task has a non-empty DOC_NO.
                                if (oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.DOC_NO.ToString()].ToString().Length > 0)
                                {

                                    // DOC_NO is compared after upper-casing and trimming, so "
                                    // ab-1 " matches "AB-1". The sheet, client, vendor and
                                    // approval-code comparisons further down are exact.
                                    if (!oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.DOC_NO.ToString()].ToString().ToUpper().Trim().Equals(oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.DOC_NO.ToString()].ToString().ToUpper().Trim()))
                                    {


                                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_DOC_NO_CANT_MODIFY, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                        moBaton.Messages.Add(oMessage);
                                        bReturnCode = false;
                                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                    }
                                    // SHEET_NO is enforced only when the task has one. An empty
                                    // task sheet accepts any document sheet.
                                    if (oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.SHEET_NO.ToString()].ToString().Length > 0)
                                    {
                                        if (!oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.SHEET_NO.ToString()].ToString().Equals(oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.SHEET_NO.ToString()].ToString()))
                                        {


                                            oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_SHEET_NO_CANT_MODIFY, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                            moBaton.Messages.Add(oMessage);
                                            bReturnCode = false;
                                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                        }
                                    }
                                    // The client document number is compared only when both sides
                                    // have a value, so a blank on either side never blocks the
                                    // link.
                                    if (oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.CLIENT_DOC_NO.ToString()].ToString().Length > 0 && oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.CLIENT_DOC_NO.ToString()].ToString().Length > 0)
                                    {

                                        if (!oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.CLIENT_DOC_NO.ToString()].ToString().Equals(oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.CLIENT_DOC_NO.ToString()].ToString()))
                                        {


                                            oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_CLIENT_DOC_NO_CANT_MODIFY, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                            moBaton.Messages.Add(oMessage);
                                            bReturnCode = false;
                                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                        }
                                    }
                                    // The vendor number follows the same both-sides-present rule
                                    // as the client number.
                                    if (oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.VENDOR_DOC_NO.ToString()].ToString().Length > 0 && oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.VENDOR_DOC_NO.ToString()].ToString().Length > 0)
                                    {

                                        if (!oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.VENDOR_DOC_NO.ToString()].ToString().Equals(oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.VENDOR_DOC_NO.ToString()].ToString()))
                                        {


                                            oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_VENDOR_DOC_NO_CANT_MODIFY, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                            moBaton.Messages.Add(oMessage);
                                            bReturnCode = false;
                                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                        }
                                    }


                                    // Looks for a different task that already uses this document
                                    // number and sheet, with the current task ID passed along. The
                                    // first row found supplies the task name and WBS name for the
                                    // message.
                                    oParams = new List<string>();
                                    oParams.Add(iTaskId.ToString());
                                    oParams.Add(oDsTemp.Tables[0].Rows[0]["DOC_NO"].ToString());
                                    oParams.Add(oDsTemp.Tables[0].Rows[0]["SHEET_NO"].ToString());

                                    oDsTesk = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, CEnumerator.SqlID.TASK_GET_TASK_BY_DOCUMENT, oParams), false);
                                    if (oDsTesk != null && oDsTesk.Tables.Count > 0 && oDsTesk.Tables[0].Rows.Count > 0)
                                    {
                                        oObjnames = new List<string>();
                                        oObjnames.Add(oDsTesk.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                        oObjnames.Add(oDsTesk.Tables[0].Rows[0][CEnumerator.Task.Fields.WBS_NAME.ToString()].ToString());
                                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.DOCUMENT_IS_CURRENTLY_ADDED_IN_OTHER_TASK, oObjnames, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                        moBaton.Messages.Add(oMessage);
                                        bReturnCode = false;
                                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                    }


                                    // The approval requirement code must match when both the task
                                    // and the document have one.
                                    if (oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.APR_REQ_CODE.ToString()].ToString().Length > 0 && oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.APR_REQ_CODE.ToString()].ToString().Length > 0)
                                    {

                                        if (!oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.APR_REQ_CODE.ToString()].ToString().Equals(oDsTemp.Tables[0].Rows[0][CEnumerator.Document.Fields.APR_REQ_CODE.ToString()].ToString()))
                                        {


                                            oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_APR_REQ_CODE_CANT_MODIFY, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                            moBaton.Messages.Add(oMessage);
                                            bReturnCode = false;
                                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                        }
                                    }

                                    // When the task has a SYSTEM_ID, the system query runs with
                                    // the document ID and that system. Any row it returns rejects
                                    // the link.
                                    if (oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.SYSTEM_ID.ToString()].ToString().Length > 0)
                                    {
                                        oParams = new List<string>();
                                        oParams.Add(iObjectRowId.ToString());
                                        oParams.Add(oDsTask.Tables[0].Rows[0][CEnumerator.Document.Fields.SYSTEM_ID.ToString()].ToString());
                                        oDsTesk = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, CEnumerator.SqlID.TASK_SELECT_SYSTEM_BY_DOCUMENT, oParams), false);
                                        if (oDsTesk != null && oDsTesk.Tables.Count > 0 && oDsTesk.Tables[0].Rows.Count > 0)
                                        {

                                            oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RITEM_SYSTEM_ID_CANT_MODIFY, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                            moBaton.Messages.Add(oMessage);
                                            bReturnCode = false;
                                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                        }
                                    }
                                }
                            }
                        }

                        // A part can be linked only when it matches the task's PART_GENO_KEY. A
                        // task key of 0 or blank accepts any part.
                        if (iType == WrenchObjTypes.PART)
                        {
                            int.TryParse(oDsTask.Tables[0].Rows[0][CEnumerator.Task.Fields.PART_GENO_KEY.ToString()].ToString(), out iPartGenoKey);
                            if (iPartGenoKey > 0)
                            {

                                int.TryParse(oDsTemp.Tables[0].Rows[0][CEnumerator.BOM.Fields.GENO_KEY.ToString()].ToString(), out iObjectGenoKey);
                                if (iPartGenoKey != iObjectGenoKey)
                                {


                                    oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.RECEPIE_TASK_RECEPIE_VALIDATION, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                    moBaton.Messages.Add(oMessage);
                                    bReturnCode = false;
                                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);

                                }
                            }
                        }

                        // A summary task can never be a predecessor. Both rules below apply only
                        // to preceding links.
                        if (iType == CEnumerator.Objects.TASK)
                        {
                            if (iLinkType == (int)CEnumerator.Task.LinkingType.PRECEDING && iIsSummary == 1)
                            {

                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.SUMMARY_TASK_CANNOT_BE_PRECEDING, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                            }

                            // Rejects a preceding link when IsCyclicReferenceExists reports a
                            // cycle between this task and the target task.
                            if (iLinkType == (int)CEnumerator.Task.LinkingType.PRECEDING && IsCyclicReferenceExists(iTaskId, iObjectRowId, CEnumerator.Objects.TASK))
                            {
                                bReturnCode = false;
                                oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.CANNOT_ADD_PRECEDING_CONNECTION_TO_INDIRECT_SUCCESSOR, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                                moBaton.Messages.Add(oMessage);
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, iType.ToString(), CEnumerator.ReturnCode.FAILURE, oMessage);
                                // This continue skips the weightage check for the row, since the
                                // link is already refused.
                                continue;
                            }
                        }
                    }

                    // Only negative numbers fail. A non-numeric WEIGHTAGE parses to 0 and passes.
                    if (iWeightage < 0)
                    {
                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.WEIGHTAGE_NOT_NEGATIVE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        moBaton.Messages.Add(oMessage);
                        bReturnCode = false;
                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.Task.Input.PROCESS_DETAILS.ToString()], iProcessRecipe, sProcessRecipeName, iType, iObjectRowId, sObjectName, CEnumerator.ReturnCode.FAILURE, oMessage);
                    }

                }

                DataRow drRow = null;
                // Runs after all per-row checks. A task with a WBS_ID of 0 or less skips the
                // parent status check.
                if (iWBSID > 0)
                {
                    oDSDocument = new DataSet();
                    oParams = new List<string>();
                    oParams.Add(iWBSID.ToString());

                    sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TASK, CEnumerator.SqlID.TASK_GET_WBS_DETAILS_BY_ID, oParams), CEnumerator.Task.Fields.STATUS.ToString());
                    oDSDocument = oDBManager.GetData(sSql, false);
                    if (oDSDocument == null || oDSDocument.Tables.Count == 0)
                    {
                        oMessage = CM.GetMessage(CEnumerator.Modules.DATABASE, CM.DBERROR.DB_ERR, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        moBaton.Messages.Add(oMessage);
                        return iReturnCode;
                    }
                    // An empty result means the parent WBS record is missing. That ends validation
                    // at once, even if every earlier check passed.
                    if (oDSDocument.Tables[0].Rows.Count > 0)
                        drRow = oDSDocument.Tables[0].Rows[0];
                    else
                    {
                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.ERR_TASK_ID_NOT_AVAILABLE, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        moBaton.Messages.Add(oMessage);
                        return iReturnCode;
                    }
                    int.TryParse(drRow[CEnumerator.Task.Fields.STATUS.ToString()].ToString(), out int parentTaskStatus);
                    // A closed parent summary blocks any new related item, with an immediate
                    // FAILURE return.
                    if (parentTaskStatus == (int)CEnumerator.WBS.Status.CLOSED)
                    {
                        oMessage = CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.CANNOT_ADD_RELATED_TO_CLOSED_SUMMARY_TASK, null, (int)CEnumerator.Languages.ENGLISH_INDIA);
                        moBaton.Messages.Add(oMessage);

                        return iReturnCode;
                    }

                }
                // Reached only when no early return happened. bReturnCode is false if any check
                // above failed.
                if (bReturnCode)
                {
                    iReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed int.Parse on a non-numeric value, is turned into
                // ERR_TASK_CREATE_EX carrying the exception text. iReturnCode stays FAILURE.
                List<string> oparam = new List<string>();
                oparam.Add(ex.Message);
                moBaton.Messages.Add(CM.GetMessage(CEnumerator.Modules.TASK, CM.TASK.ERR_TASK_CREATE_EX, oparam, (int)CEnumerator.Languages.ENGLISH_INDIA));
            }
            finally
            {
                // Runs on every exit path, including the early returns. It closes the diagnostics
                // session and drops the local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISH);
                oDiagnostics = null;
                oDBManager = null;
                oDSParm = null;
                oDocumentgenokeyParams = null;
                oDsTaskRelatedItems = null;
                oDsTask = null;
                oDsTemp = null;
                oParams = null;
                oObjnames = null;
                oTools = null;
                securityObj = null;
                oDSTaskGenokeys = null;
                oDsTesk = null;
            }
            // The value is FAILURE unless the final bReturnCode test set SUCCESS.
            return iReturnCode;
        }
    }
}
