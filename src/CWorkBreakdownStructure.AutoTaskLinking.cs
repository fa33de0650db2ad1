/*
 * Links one document, identified by IDOC_ID in INPUT_MAIN, to tasks in a work breakdown structure,
 * either by attaching it to tasks the caller already matched or by creating a new task for it. It
 * first loads the document's auto-link settings and identifiers from the database. When
 * MATCHING_TASKS has rows, each task is updated with a related-item row for the document, and its
 * workflow is then started according to its status. Otherwise it builds a create-task DataSet from
 * the document, the default task template, an optional project property and optionally the
 * document's custom properties. It then calls CreateTask and schedules the new task. Messages for
 * every failure are added to the shared moBaton, and the result code reflects how many
 * existing-task updates succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Globalization;
using System.ComponentModel.DataAnnotations;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region AutoTaskLinking

        /// <summary>
        /// Returns Success, SpecialSuccess or Failure. oDsInput must hold an INPUT_MAIN table with
        /// at least one row, and only row 0 is read. A MATCHING_TASKS table is optional and decides
        /// which of the two paths runs.
        /// </summary>
        public CEnumerator.ReturnCode AutoTaskLinking(ref DataSet oDsInput)
        {
            #region Variables

            // Entry is logged here and the matching Exit is logged in the finally block, so the
            // pair is written even on early returns and exceptions.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            // Starts as Failure, so every early return and the catch path report Failure without
            // setting it again.
            CEnumerator.ReturnCode nReturnValue = CEnumerator.ReturnCode.Failure;
            var oCDocument = new CDocument(ref moBaton);
            List<string> oParmValues = null;
            List<string> oArrMessage = null;
            List<string> oSqlStatements = new List<string>();
            int nIDOCID = -1;
            int nAutoTaskLink = -1;
            int nAutoTaskLinkBasedOn = 0;
            int nAutoTaskProjectPropertyID = 0;
            int nDefTaskGenoKey = 0; int nGenoKey = 0; int nDocWfTeamID = 0;
            DataSet oDsTaskDetails; DataSet oDsSearchResult;
            DataSet oDsNewTask;

            DataSet oDsLOV;
            DataRow oDR;
            DataRow dr;
            int nIsDocumentTask = 0; int nDocGenoKey = 0; int nWFTeamID = 0; int nWBS_ID = 0; int nAREACODE_ID = 0; int nSYSTEM_ID = 0; int nDOC_ORIGIN_TYPE = 0;
            string sDOC_NO = string.Empty; string sCLIENT_DOC_NO = string.Empty; string sVENDOR_DOC_NO = string.Empty; string sSHEET_NO = string.Empty;
            string sDOC_DESCRIPTION = string.Empty;
            string sDOC_ORIGIN = string.Empty;
            int nOrderID = -1;  

            int nNEW_TASK_ID = -1;
            int nPARENT_TASK_ID = -1;
            int nLOV_TYPE = -1;
            int nTASK_STATUS = -1;
            int nDataType = -1;
            int nInheritDocGenoKeyOnAutoLink = 0;
            int nIS_DOCUMENTTASK = 0;
            // These two flags decide the final return code. Both start true, so the create-task
            // path, which never touches them, ends as Success once it gets past every early
            // return.
            bool bExisting = true; bool bValidExisting = true;
            byte InheritCustomPropertyToLinkObject = 0;
            string sChar_Value;
            CCustomProperties oCCPObj = null;
            DataSet ouObjectCustPropParam1 = null;
            DataSet ouPropertyCustPropValue = null;
            DataRow[] rorgCustomProp;
            DataRow[] rowsTaskCustomProp = null;
            DataRow[] rlovid;
            DataSet sqlpara = null;
            #endregion Variables
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oCCPObj = new CCustomProperties(ref moBaton);
                // Input that is null, has no tables or has an empty INPUT_MAIN is rejected with a
                // message before any database work.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 2, null, 1));
                    return nReturnValue;
                }
                // Any result other than Success from the validation stops the method here with
                // Failure, and no message is added at this point.
                if (ValidateAutoTaskLinking(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return nReturnValue;
                }

                // int.TryParse writes 0 when the text is not numeric, so a bad IDOC_ID becomes 0
                // rather than keeping the -1 default.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nIDOCID);
                // PARENT_TASK_ID is optional. If it is null or empty, nPARENT_TASK_ID stays -1,
                // and the later "> 0" test then leaves the new task without a PARENT_ID.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString(), out nPARENT_TASK_ID);
                }
                #region GetFieldConfigWBS    
                // One statement, built from the Maestro SQL bank with IDOC_ID as its only
                // parameter, returns the document's link settings and identifiers in its first
                // table.
                oDBManager = new CDBManager(ref moBaton);
                oSqlStatements = new List<string>();
                oParmValues = new List<string>();
                oParmValues.Add(nIDOCID.ToString());
                oSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.Maestro, 210, oParmValues));
                DataSet oDSGetDocDetails = new DataSet();
                oDSGetDocDetails = oDBManager.GetData(oSqlStatements);
                // A missing result set and a result set with no rows get different messages, so
                // callers can tell a query failure from an unknown document.
                if (oDSGetDocDetails == null || oDSGetDocDetails.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, 26, null, 1));
                    return nReturnValue;
                }
                if (oDSGetDocDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Maestro, 258, null, 1));
                    return nReturnValue;
                }
                // A non-numeric or empty AUTO_TSK_LINK parses to 0, not -1. Any value other than 1
                // later makes LINK_TYPE 1 and turns off all document-key, area, system and origin
                // copying.
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["AUTO_TSK_LINK"].ToString(), out nAutoTaskLink);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["AUTO_TSK_LINK_BASED_ON"].ToString(), out nAutoTaskLinkBasedOn);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["AUTO_TSK_PROPERTY_ID"].ToString(), out nAutoTaskProjectPropertyID);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["DEF_TSK_GENO"].ToString(), out nDefTaskGenoKey);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["GENO_KEY"].ToString(), out nGenoKey);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["DOC_WF_TEAM_ID"].ToString(), out nDocWfTeamID);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["WBS_ID"].ToString(), out nWBS_ID);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["AREACODE_ID"].ToString(), out nAREACODE_ID);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["SYSTEM_ID"].ToString(), out nSYSTEM_ID);
                int.TryParse(oDSGetDocDetails.Tables[0].Rows[0]["DOC_ORIGIN_TYPE"].ToString(), out nDOC_ORIGIN_TYPE);
                sDOC_NO = oDSGetDocDetails.Tables[0].Rows[0]["DOC_NO"].ToString();
                sCLIENT_DOC_NO = oDSGetDocDetails.Tables[0].Rows[0]["CLIENT_DOC_NO"].ToString();
                sVENDOR_DOC_NO = oDSGetDocDetails.Tables[0].Rows[0]["VENDOR_DOC_NO"].ToString();
                sSHEET_NO = oDSGetDocDetails.Tables[0].Rows[0]["SHEET_NO"].ToString();
                sDOC_DESCRIPTION = oDSGetDocDetails.Tables[0].Rows[0]["DOC_DESCRIPTION"].ToString();
                sDOC_ORIGIN = oDSGetDocDetails.Tables[0].Rows[0]["DOC_ORIGIN"].ToString();
                
                #endregion

                // This configuration flag is used only on the matching-tasks path, where it allows
                // an existing task without a document key to take the document's GENO_KEY.
                oDBManager.GetFieldValue("CONFIG_WBS", "INHERIT_DOC_GENO_KEY_ON_AUTO_LINK", ref nInheritDocGenoKeyOnAutoLink);
                                      
                // The presence of at least one matching task selects the update path; otherwise a
                // new task is created.
                if (oDsInput.Tables.Contains("MATCHING_TASKS") && oDsInput.Tables["MATCHING_TASKS"].Rows.Count > 0)
                {
                    // bExisting stays false until some UpdateTask call succeeds, and
                    // bValidExisting turns false on the first failure. Together they record
                    // whether updates succeeded for all, some or none of the tasks.
                    bExisting = false;
                    bValidExisting = true;

                    for (int i = 0; i < oDsInput.Tables["MATCHING_TASKS"].Rows.Count; i++)
                    {
                        // A fresh schema is built for each matching task, so each UpdateTask call
                        // receives only that task's rows.
                        oDsTaskDetails = GetSchemaUpdateTask();
                        // SKIP_EDIT_SECURITY is added when the schema lacks it, because it is set
                        // to 1 on every INPUT_MAIN row built here.
                        if (!oDsTaskDetails.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            oDsTaskDetails.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }
                        //Input_Main
                        oDR = oDsTaskDetails.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID is set to the task id in every table, which ties the
                        // INPUT_MAIN, INPUT_TASK_DETAILS and related-item rows to the same task.
                        oDR["PROCESS_ID"] = oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_ID"];
                        oDR["TASK_ID"] = oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_ID"];
                        oDR["SKIP_EDIT_SECURITY"] = 1;
                        oDsTaskDetails.Tables["INPUT_MAIN"].Rows.Add(oDR);

                        //Input_Task_Details
                        oDR = oDsTaskDetails.Tables["INPUT_TASK_DETAILS"].NewRow();
                        // A missing or non-numeric DOC_GENO_KEY becomes 0, which counts as "no
                        // key" in the test below.
                        int.TryParse(oDsInput.Tables["MATCHING_TASKS"].Rows[i]["DOC_GENO_KEY"].ToString(), out nDocGenoKey);
                        oDR["PROCESS_ID"] = oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_ID"];
                        // IS_DOCUMENTTASK is read only when the column exists; otherwise
                        // nIS_DOCUMENTTASK keeps the value it already holds.
                        if (oDsInput.Tables["MATCHING_TASKS"].Columns.Contains("IS_DOCUMENTTASK"))
                        {
                            int.TryParse(oDsInput.Tables["MATCHING_TASKS"].Rows[i]["IS_DOCUMENTTASK"].ToString(), out nIS_DOCUMENTTASK);
                        }
                        // For example, with AUTO_TSK_LINK 1, a task DOC_GENO_KEY of 0, the config
                        // flag 0 and IS_DOCUMENTTASK 1, the task receives the document's GENO_KEY.
                        // A task that already has a positive key is left with DOC_GENO_KEY unset
                        // in this row.
                        if (nAutoTaskLink == 1 && nDocGenoKey <= 0 && (nInheritDocGenoKeyOnAutoLink == 1 || nIS_DOCUMENTTASK == 1))
                        {
                            oDR["DOC_GENO_KEY"] = nGenoKey;
                        }

                        oDsTaskDetails.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDR);

                        //INPUT_TASK_RELATED_ITEMS_CREATE
                        oDR = oDsTaskDetails.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].NewRow();

                        oDR["PROCESS_ID"] = oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_ID"];
                        // AUTO_TSK_LINK 1 gives LINK_TYPE 0. Every other value, including 0 and
                        // the parse fallback, gives 1.
                        oDR["LINK_TYPE"] = nAutoTaskLink == 1 ? 0 : 1; //0 Output, 1       Input
                        oDR["OBJECT_ID"] = nIDOCID;
                        oDR["OBJECT_TYPE"] = 0; //0 Document, 1        Asset,2 Group of Asset
                        oDR["WEIGHTAGE"] = 1;
                        
                            oDsTaskDetails.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Add(oDR);


                        // A failed update is recorded but does not stop the loop, so the remaining
                        // matching tasks are still processed.
                        if (UpdateTask(ref oDsTaskDetails) != CEnumerator.ReturnCode.Success)
                        {
                            bValidExisting = false;
                        }
                        else
                        {
                            bExisting = true;
                            // Only status 0 and status 1 start a workflow: 0 goes through
                            // TaskScheduleAndStartWorkflow and 1 through StartExistingWorkflow.
                            // Any other status only receives the link. The return codes of both
                            // workflow calls do not affect the result.
                            int.TryParse(oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_STATUS"].ToString(), out nTASK_STATUS);
                            if (nTASK_STATUS == 0)
                            {
                                oDsNewTask = GetSchemaTaskScheduleAndStartWorkflow();
                                dr = oDsNewTask.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_ID"];
                                dr["TASK_ID"] = oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_ID"];
                                oDsNewTask.Tables["INPUT_MAIN"].Rows.Add(dr);
                                TaskScheduleAndStartWorkflow(oDsNewTask, true);
                            }
                            else if (nTASK_STATUS == 1)
                            {
                                oDsNewTask = GetSchemaTaskScheduleAndStartWorkflow();
                                dr = oDsNewTask.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_ID"];
                                dr["TASK_ID"] = oDsInput.Tables["MATCHING_TASKS"].Rows[i]["TASK_ID"];
                                oDsNewTask.Tables["INPUT_MAIN"].Rows.Add(dr);
                                StartExistingWorkflow(ref oDsNewTask);
                            }
                        }
                    }
                }
                else
                {
                    // The first statement looks up the default task template by DEF_TSK_GENO. When
                    // AUTO_TSK_LINK_BASED_ON is -5, a second statement is added, so its row, with
                    // LOV_TYPE and DATA_TYPE, arrives as Tables[1].
                    oSqlStatements = new List<string>();
                    oParmValues = new List<string>();
                    oParmValues.Add(nDefTaskGenoKey.ToString());
                    oSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 200, oParmValues));
                    if (nAutoTaskLinkBasedOn == -5)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(1.ToString());
                        oParmValues.Add(nAutoTaskProjectPropertyID.ToString());
                        oParmValues.Add(nDefTaskGenoKey.ToString());
                        oSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.Process, 30, oParmValues));
                    }
                    oDsSearchResult = new DataSet();
                    oDsSearchResult = oDBManager.GetData(oSqlStatements);
                    // If the template lookup returns nothing, nIsDocumentTask, nDocGenoKey and
                    // nWFTeamID stay 0, and nLOV_TYPE and nDataType stay -1. The -5 block then
                    // takes its non-LOV branch.
                    if (oDsSearchResult != null && oDsSearchResult.Tables.Count > 0 && oDsSearchResult.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsSearchResult.Tables[0].Rows[0]["IS_DOCUMENT_TASK"].ToString(), out nIsDocumentTask);
                        int.TryParse(oDsSearchResult.Tables[0].Rows[0]["DEF_DOC_GENO_KEY"].ToString(), out nDocGenoKey);
                        int.TryParse(oDsSearchResult.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"].ToString(), out nWFTeamID);
                        // Tables[1] exists only when the -5 statement was added above, so this
                        // check also guards the other modes.
                        if (oDsSearchResult.Tables.Count > 1 && oDsSearchResult.Tables[1].Rows.Count > 0)
                        {
                            int.TryParse(oDsSearchResult.Tables[1].Rows[0]["LOV_TYPE"].ToString(), out nLOV_TYPE);
                            int.TryParse(oDsSearchResult.Tables[1].Rows[0]["DATA_TYPE"].ToString(), out nDataType);
                        }
                    }

                    oDsTaskDetails = GetSchemaCreateTask();
                    if (!oDsTaskDetails.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                    {
                        oDsTaskDetails.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                    }

                    //Input_Main
                    oDR = oDsTaskDetails.Tables["INPUT_MAIN"].NewRow();
                    // PROCESS_ID 1 is the key shared by the INPUT_MAIN, related-item and
                    // TASK_CUSTOM_PROPERTY rows of the single new task.
                    oDR["PROCESS_ID"] = 1;
                    oDR["WBS_ID"] = nWBS_ID;
                    oDR["TASK_REVNO"] = 0;
                    oDR["GENO_KEY"] = nDefTaskGenoKey;
                    oDR["PRIORITY"] = 0;
                    oDR["CUST_WEIGHTAGE"] = 0;
                    oDR["CONTRIBUTION_TO_PROJECT"] = 0;
                    oDR["IS_MILESTONE"] = 0;
                    oDR["IS_CUST_SCH"] = 0;
                    // A blank or whitespace-only description falls back to the document number as
                    // the task name.
                    if (sDOC_DESCRIPTION.Trim().Length > 0)
                    {
                        oDR["TASK_Name"] = sDOC_DESCRIPTION;
                    }
                    else
                    {
                        oDR["TASK_Name"] = sDOC_NO;
                    }

                    // AUTO_TSK_LINK_BASED_ON selects which document identifier is copied onto the
                    // task: -1 copies DOC_NO, -2 CLIENT_DOC_NO, -3 VENDOR_DOC_NO, -4 DOC_NO with
                    // SHEET_NO, and -6 AREACODE_ID. The -5 value is handled through custom
                    // properties further down.
                    if (nAutoTaskLinkBasedOn == -1)
                    {
                        oDR["DOC_NO"] = sDOC_NO;
                    }
                    if (nAutoTaskLinkBasedOn == -2)
                    {
                        oDR["CLIENT_DOC_NO"] = sCLIENT_DOC_NO;
                    }
                    if (nAutoTaskLinkBasedOn == -3)
                    {
                        oDR["VENDOR_DOC_NO"] = sVENDOR_DOC_NO;
                    }
                    if (nAutoTaskLinkBasedOn == -4)
                    {
                        oDR["DOC_NO"] = sDOC_NO;
                        oDR["SHEET_NO"] = sSHEET_NO;
                    }
                    if (nAutoTaskLinkBasedOn == -6)
                    {
                        oDR["AREACODE_ID"] = nAREACODE_ID;
                    }
                    // The template's workflow team is used only when the document has none (0 or
                    // below) and the template supplies a positive one.
                    if (nDocWfTeamID <= 0 && nWFTeamID > 0)
                    {
                        oDR["WF_TEAM_ID"] = nWFTeamID;
                    }
                    // For example, with based-on -6, AUTO_TSK_LINK 0, and a template
                    // IS_DOCUMENT_TASK of 1 with DEF_DOC_GENO_KEY 12, the last clause makes the
                    // task a document task. nIS_DOCUMENTTASK is also set so the key choice below
                    // can use it.
                    if (nAutoTaskLinkBasedOn == -1 || nAutoTaskLinkBasedOn == -2 || nAutoTaskLinkBasedOn == -3 || nAutoTaskLinkBasedOn == -4 ||
                        (nAutoTaskLink == 1 && nIsDocumentTask == 1) || (nIsDocumentTask == 1 && nDocGenoKey > 0))
                    {
                        oDR["IS_DOCUMENTTASK"] = 1;
                        nIS_DOCUMENTTASK = 1;
                    }
                    else
                    {
                        oDR["IS_DOCUMENTTASK"] = 0;
                    }
                    // The document's own GENO_KEY takes priority when AUTO_TSK_LINK is 1.
                    // Otherwise the template's positive default key is used; in the example above
                    // the task gets 12.
                    if (nAutoTaskLink == 1 && nIS_DOCUMENTTASK == 1)
                    {
                        oDR["DOC_GENO_KEY"] = nGenoKey;

                    }
                    else if (nIS_DOCUMENTTASK == 1 && nDocGenoKey > 0)
                    {
                        oDR["DOC_GENO_KEY"] = nDocGenoKey;
                    }
                    // Mode -6 has already copied AREACODE_ID unconditionally. For the other modes
                    // it is copied only with AUTO_TSK_LINK 1 and a positive area code.
                    if (nAutoTaskLinkBasedOn != -6 && nAutoTaskLink == 1 && nAREACODE_ID > 0)
                    {
                        oDR["AREACODE_ID"] = nAREACODE_ID;
                    }
                    if (nAutoTaskLink == 1 && nSYSTEM_ID > 0)
                    {
                        oDR["SYSTEM_ID"] = nSYSTEM_ID;
                    }
                    // The test is ">= 0", so origin type 0 is copied, and so is a missing or
                    // non-numeric DOC_ORIGIN_TYPE, because it parsed to 0.
                    if (nAutoTaskLink == 1 && nDOC_ORIGIN_TYPE >= 0)
                    {
                        oDR["DOC_ORGIN_CODE"] = nDOC_ORIGIN_TYPE;
                    }
                    if (nAutoTaskLink == 1 && sDOC_ORIGIN.Length > 0)
                    {
                        oDR["ORGIN_NAME_CODE"] = sDOC_ORIGIN;
                    }
                    // Only a positive parent id from the input is applied, so -1 or 0 leaves the
                    // new task without a parent.
                    if (nPARENT_TASK_ID > 0)
                    {
                        oDR["PARENT_ID"] = nPARENT_TASK_ID;
                    }

                    // Set to 1 for the new task, as it is for updated tasks.
                    oDR["SKIP_EDIT_SECURITY"] = 1;
                    oDsTaskDetails.Tables["INPUT_MAIN"].Rows.Add(oDR);

                    //INPUT_TASK_RELATED_ITEMS_CREATE
                    oDR = oDsTaskDetails.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].NewRow();

                    oDR["PROCESS_ID"] = 1;
                    oDR["LINK_TYPE"] = nAutoTaskLink == 1 ? 0 : 1; //0 Output, 1       Input
                    oDR["OBJECT_ID"] = nIDOCID;
                    oDR["OBJECT_TYPE"] = 0; //0 Document, 1        Asset,2 Group of Asset
                    oDR["WEIGHTAGE"] = 1;

                    oDsTaskDetails.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Add(oDR);
                    // Mode -5 copies the document's value for the configured project property into
                    // TASK_CUSTOM_PROPERTY rows owned by the template key, with OBJECT_TYPE 10.
                    if (nAutoTaskLinkBasedOn == -5)
                    {
                        // For LOV_TYPE 1, one row is added for each returned LOV entry, all
                        // sharing one field name. For example, property id 42 gives CHAR_FIELD
                        // "CHAR_42" with a separate LOV_ID on each row.
                        if (nLOV_TYPE == 1)
                        {
                            oSqlStatements = new List<string>();
                            oParmValues = new List<string>();
                            oParmValues.Add(nIDOCID.ToString());
                            oParmValues.Add(0.ToString());
                            oParmValues.Add(nAutoTaskProjectPropertyID.ToString());
                            oSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.Process, 31, oParmValues));
                            oDsLOV = new DataSet();
                            oDsLOV = oDBManager.GetData(oSqlStatements);
                            if (oDsLOV != null && oDsLOV.Tables.Count > 0 && oDsLOV.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < oDsLOV.Tables[0].Rows.Count; j++)
                                {
                                    oDR = oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].NewRow();
                                    oDR["PROCESS_ID"] = 1;
                                    oDR["OBJECT_ID"] = nDefTaskGenoKey;
                                    oDR["OBJECT_TYPE"] = 10;

                                    oDR["CHAR_FIELD"] = "CHAR_" + nAutoTaskProjectPropertyID;
                                    sChar_Value = oDsLOV.Tables[0].Rows[j]["CHAR_VALUE"].ToString();
                                    // When DATA_TYPE is 3, non-blank text is parsed with
                                    // Convert.ToDateTime under the current culture and rewritten
                                    // as "yyyy/MM/dd HH:mm" in en-US. Text that cannot be parsed
                                    // throws, and the outer catch turns that into Failure.
                                    if (nDataType == 3 && sChar_Value.Trim().Length > 0)
                                    {
                                        oDR["CHAR_VALUE"] = Convert.ToDateTime(sChar_Value).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                                        oDR["LOV_ID"] = oDsLOV.Tables[0].Rows[j]["LOV_ID"];
                                    }
                                    else
                                    {
                                        oDR["CHAR_VALUE"] = sChar_Value;
                                        oDR["LOV_ID"] = oDsLOV.Tables[0].Rows[j]["LOV_ID"];
                                    }
                                    oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].Rows.Add(oDR);
                                }
                            }
                        }
                        else
                        {
                            //Getting Task Properties
                            oSqlStatements = new List<string>();
                            // For any other LOV type, only the first returned row is used, and the
                            // field name gets an "_001" suffix. For example, property 42 gives
                            // "CHAR_42_001". No LOV_ID is set on this row.
                            oParmValues = new List<string>();
                            oParmValues.Add(nAutoTaskProjectPropertyID.ToString());
                            oParmValues.Add(nIDOCID.ToString());
                            oParmValues.Add(0.ToString());
                            
                            // The fourth parameter is the custom-object table name for documents,
                            // supplied by CCustomProperties.
                            oParmValues.Add(oCCPObj.GetCustomObjectTableName((int)CEnumerator.Objects.DocumentObject));
                            oSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.Process, 32, oParmValues));
                            oDsLOV = new DataSet();
                            oDsLOV = oDBManager.GetData(oSqlStatements);

                            if (oDsLOV != null && oDsLOV.Tables.Count > 0 && oDsLOV.Tables[0].Rows.Count > 0)
                            {
                                oDR = oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].NewRow();
                                oDR["PROCESS_ID"] = 1;
                                oDR["OBJECT_ID"] = nDefTaskGenoKey;
                                oDR["OBJECT_TYPE"] = 10;

                                oDR["CHAR_FIELD"] = "CHAR_" + nAutoTaskProjectPropertyID + "_001";
                                sChar_Value = oDsLOV.Tables[0].Rows[0]["CHAR_VALUE"].ToString(); 
                                if(nDataType == 3 && sChar_Value.Trim().Length>0)
                                {
                                    oDR["CHAR_VALUE"] = Convert.ToDateTime(sChar_Value).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                                }
                                else
                                {
                                    oDR["CHAR_VALUE"] = sChar_Value;
                                }
                                oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].Rows.Add(oDR);
                            }
                        }
                       

                     
                    }
                    #region InheritTaskPropeery
                    // The order id is looked up from WBS_HEADER by the document's WBS_ID. If that
                    // lookup fails, the method returns Failure before any task is created.
                    CSQLManager.MakeParm(ref sqlpara, "WBS_ID", CEnumerator.DBManager.DataTypes.ftint, nWBS_ID.ToString());

                    if (oDBManager.GetFieldValue("WBS_HEADER", "ORDER_ID", ref nOrderID, sqlpara) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 558, null, 1));
                        return nReturnValue;
                    }                  
                    DataSet oDsPara1 = new DataSet();
                    CSQLManager.MakeParm(ref oDsPara1, "ORDER_ID", CEnumerator.DBManager.DataTypes.ftint, nOrderID.ToString());
                    // This order-level flag decides whether the document's custom properties are
                    // copied onto the new task.
                    if (oDBManager.GetFieldValue("ORDER_MASTER", "INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT", ref InheritCustomPropertyToLinkObject, oDsPara1) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Maestro, 280, null, 1));
                        return nReturnValue;
                    }
                     #endregion

                    #region Inherit Order Property
                    // Inheritance copies only document properties that the task template also
                    // defines, matched by CHAR_ID and CLASS_ID, into fields not already filled by
                    // the -5 block.
                    if (Convert.ToInt32(InheritCustomPropertyToLinkObject) == 1)
                    {                        
                        oCCPObj = new CCustomProperties(ref moBaton);                       
                        ouObjectCustPropParam1 = new DataSet();
                        // From the rows read below, Tables[0] holds the document's property
                        // values, and Tables[1], when present, holds its selected LOV entries.
                        oCCPObj.GetCustomProperties(CEnumerator.Objects.DocumentObject, nIDOCID, 0, ref ouObjectCustPropParam1);
                        if (ouObjectCustPropParam1 != null)
                        {
                            if (ouObjectCustPropParam1.Tables.Count > 0 && ouObjectCustPropParam1.Tables[0].Rows.Count > 0)
                            {
                                oCCPObj = new CCustomProperties(ref moBaton);
                                ouPropertyCustPropValue = new DataSet();
                                // The task template's property list supplies the FIELD_NAME,
                                // CHAR_ID and CLASS_ID that drive each pass of the loop.
                                oCCPObj.GetCustomProperties(CEnumerator.Objects.Task, nDefTaskGenoKey, 0, ref ouPropertyCustPropValue);
                                if (ouPropertyCustPropValue != null)
                                {
                                    if (ouPropertyCustPropValue.Tables.Count > 0 && ouPropertyCustPropValue.Tables[0].Rows.Count > 0)
                                    {
                                        
                                        for (int j = 0; j < ouPropertyCustPropValue.Tables[0].Rows.Count; j++)
                                        {
                                            // Any row already present for the same CHAR_FIELD is
                                            // found here, so a field set earlier by the -5 block
                                            // or an earlier pass is not added twice.
                                            if (oDsTaskDetails != null && (oDsTaskDetails.Tables.Count > 0) && oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].Rows.Count > 0)
                                            {
                                                rowsTaskCustomProp = oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].Select("CHAR_FIELD = '" + ouPropertyCustPropValue.Tables[0].Rows[j]["FIELD_NAME"]?.ToString() + "'");
                                            }
                                            // A null result, which happens while
                                            // TASK_CUSTOM_PROPERTY is still empty, counts the same
                                            // as no match, and the field is then copied.
                                            if (rowsTaskCustomProp == null || (rowsTaskCustomProp !=null && rowsTaskCustomProp.Length ==0))
                                            {
                                                // CHAR_ID is compared as quoted text and CLASS_ID as
                                                // a number, and CLASS_ID is cast directly to int, so
                                                // the template's CLASS_ID must hold an int.
                                                rorgCustomProp = ouObjectCustPropParam1.Tables[0].Select("CHAR_ID = '" + ouPropertyCustPropValue.Tables[0].Rows[j]["CHAR_ID"].ToString() + "' AND CLASS_ID = " + (int)ouPropertyCustPropValue.Tables[0].Rows[j]["CLASS_ID"]);
                                                if ((rorgCustomProp != null) &&  rorgCustomProp.Length!=0) 
                                                {
                                                    // LOV_TYPE "0" or "2" copies CHAR_VALUE directly,
                                                    // and an empty value leaves the column unset. Any
                                                    // other type adds one row per LOV_ID selected for
                                                    // that CHAR_ID in Tables[1].
                                                    if (rorgCustomProp[0]["LOV_TYPE"].ToString().Equals("0") || rorgCustomProp[0]["LOV_TYPE"].ToString().Equals("2"))
                                                    {
                                                        oDR = oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].NewRow();
                                                        oDR["PROCESS_ID"] = 1;
                                                        oDR["OBJECT_ID"] = nDefTaskGenoKey;
                                                        oDR["OBJECT_TYPE"] = 10;
                                                        oDR["CHAR_FIELD"] = ouPropertyCustPropValue.Tables[0].Rows[j]["FIELD_NAME"];
                                                        if (rorgCustomProp[0]["CHAR_VALUE"].ToString().Length > 0)
                                                        {
                                                            oDR["CHAR_VALUE"] = rorgCustomProp[0]["CHAR_VALUE"];
                                                        }
                                                        oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].Rows.Add(oDR);
                                                        // AcceptChanges marks the new row as Unchanged
                                                        // instead of Added, and the following Select calls
                                                        // still see it for the duplicate check.
                                                        oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].AcceptChanges();
                                                    }
                                                    else if (ouObjectCustPropParam1.Tables.Count > 1 && ouObjectCustPropParam1.Tables[1].Rows.Count > 0)
                                                    {
                                                        rlovid = ouObjectCustPropParam1.Tables[1].Select("CHAR_ID = " + ouPropertyCustPropValue.Tables[0].Rows[j]["CHAR_ID"]?.ToString());
                                                        if ((rlovid != null) && 0 != rlovid.Length)
                                                        {
                                                            for (int k = 0; k < rlovid.Length; k++)
                                                            {
                                                                oDR = oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].NewRow();
                                                                oDR["PROCESS_ID"] = 1;
                                                                oDR["OBJECT_ID"] = nDefTaskGenoKey;
                                                                oDR["OBJECT_TYPE"] = 10;
                                                                oDR["CHAR_FIELD"] = ouPropertyCustPropValue.Tables[0].Rows[j]["FIELD_NAME"];
                                                                oDR["LOV_ID"] = rlovid[k]["LOV_ID"];
                                                                oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].Rows.Add(oDR);
                                                                oDsTaskDetails.Tables["TASK_CUSTOM_PROPERTY"].AcceptChanges();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            } 
                        }
                    }
                    #endregion

                    // If task creation fails, the method stops with Failure and no workflow is
                    // scheduled.
                    if (CreateTask(ref oDsTaskDetails) != CEnumerator.ReturnCode.Success)
                    {
                        return nReturnValue;
                    }
                    // The new TASK_ID is read back from the same INPUT_MAIN row after CreateTask.
                    // An empty or non-numeric value parses to 0.
                    int.TryParse(oDsTaskDetails.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nNEW_TASK_ID);
                    oDsNewTask = GetSchemaTaskScheduleAndStartWorkflow();
                    dr = oDsNewTask.Tables["INPUT_MAIN"].NewRow();
                    dr["PROCESS_ID"] = 1;
                    dr["TASK_ID"] = nNEW_TASK_ID;
                    oDsNewTask.Tables["INPUT_MAIN"].Rows.Add(dr);
                    // The new task is always passed to scheduling with true, and the result of
                    // this call does not change the return code.
                    TaskScheduleAndStartWorkflow(oDsNewTask, true);
                }
                // On the create path, both flags are still true, which gives Success. With three
                // matching tasks where two updates succeed and one fails, the flags are true and
                // false, which gives SpecialSuccess. If all three fail, both are false, which
                // gives Failure.
                if (bExisting == true && bValidExisting == true)
                {
                    nReturnValue = CEnumerator.ReturnCode.Success;
                }
                else if (bExisting == false && bValidExisting == false)
                {
                    nReturnValue = CEnumerator.ReturnCode.Failure;
                }
                else if (bExisting == true && bValidExisting == false)
                {
                    nReturnValue = CEnumerator.ReturnCode.SpecialSuccess;
                }
                else
                {
                    nReturnValue = CEnumerator.ReturnCode.Failure;
                }
            }
            catch (Exception oException)
            {
                // The exception message is wrapped into a module message on moBaton. nReturnValue
                // is still Failure at every point that can throw, so Failure is returned.
                oArrMessage = new List<string>();
                oArrMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 1, oArrMessage, 1));
            }
            finally
            {
                // This runs after every return inside the try block, which keeps the Exit
                // diagnosis paired with the Entry call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oParmValues = null;
                oArrMessage = null;
                oDsLOV = null;
                oSqlStatements = null;
                sqlpara = null;
                oDsSearchResult = null;
                oDsNewTask = null;
                oDsTaskDetails = null;
            }
            return nReturnValue;
        }
        #endregion AutoTaskLinking
    }
}
