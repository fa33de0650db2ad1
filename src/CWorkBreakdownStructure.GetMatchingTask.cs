/*
 * Finds the tasks that a document can be linked to, and marks candidate tasks that fail the
 * linking conditions. GetMatchingTask reads the auto-task-linking settings for the document's
 * GENO_KEY and writes them into the caller's INPUT_MAIN row. When linking is based on a custom
 * property, it also resolves that property's value or LOV ids. It then passes process, parent task
 * and those values to a GetMatchingTask overload, and attaches a copy of INPUT_MAIN to the result.
 * ValidateMatchingTasks takes a table of candidate tasks and sets NOT_MATCHING to 1 on rows that
 * fail, using the document details that GetMatchingTask has enriched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Fills oDsMatchingTasks through the overload and returns NoError on every path except a
        /// caught exception. That includes the early exits, which only add a message to
        /// moBaton.Messages. oDsDocDetails is changed in place: four columns may be added to
        /// INPUT_MAIN and its first row is overwritten.
        /// </summary>
        public CEnumerator.ReturnCode GetMatchingTask(DataSet oDsDocDetails, ref DataSet oDsMatchingTasks)
        {
            // Handles the diagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Dbmanager object
            CDBManager oDBManager;
            //Generic variable to get the return values
            CEnumerator.ReturnCode lRetVal = CEnumerator.ReturnCode.NoError;
            //Handles the error messages
            List<string> lsErrorDetail = null;
            List<string> lsMessageParams = null;
            List<string> lsSQL = new List<string>();

            string lsType = string.Empty;

            DataSet lodsAutotaskLinking = null;
            DataSet lodsRadarAjaxData = null;
            DataSet lodsMessageDesc = null;
            DataTable lodt = null;
            DataRow[] lodrInput = null;
            int liAutoTskLink;
            int liProcessID = -1, liParentTask = -1;

            int liAutoTskLinkBasedOn;
            int liPropertyID;
            string lsPropValMatching = string.Empty;
            string lsPropValsMatching = string.Empty;
            int liGenoKey = -1, liCharType = -1;
            int liDefTskGeno = 0;
            try
            {
                // Start Diagnostics. 
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);
                // A null dataset, no tables, or an empty first table stops processing before any
                // database call.
                if (oDsDocDetails == null || oDsDocDetails.Tables.Count < 1 || oDsDocDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBRKSTRC, 2, null));
                    return lRetVal;
                }

                if (ValidateDataGetMatchingTask(oDsDocDetails) == CEnumerator.ReturnCode.GeneralError)
                {
                    return lRetVal;
                }

                oDBManager = new CDBManager(ref moBaton);
                // GENO_KEY selects the linking settings; if it does not parse, TryParse sets
                // liGenoKey to 0 rather than keeping -1.
                int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out liGenoKey);
                lsSQL = new List<string>();
                lsMessageParams = new List<string>();
                lsMessageParams.Add(liGenoKey.ToString());
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASK, 91, lsMessageParams));

                lodsAutotaskLinking = new DataSet();
                lodsAutotaskLinking = oDBManager.GetData(lsSQL);
                if (lodsAutotaskLinking == null || lodsAutotaskLinking.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MATERIALTYPE, 26, null));
                    return lRetVal;
                }
                // Only the first settings row is read below; any further rows are ignored.
                if (lodsAutotaskLinking.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERIC, 258, null));
                    return lRetVal;
                }
                // A blank or non-numeric setting becomes 0 through TryParse, so linking-based-on
                // is 0 rather than -5 and the custom-property branch is skipped.
                int.TryParse(lodsAutotaskLinking.Tables[0].Rows[0]["AUTO_TSK_LINK"].ToString(), out liAutoTskLink);
                int.TryParse(lodsAutotaskLinking.Tables[0].Rows[0]["AUTO_TSK_LINK_BASED_ON"].ToString(), out liAutoTskLinkBasedOn);
                int.TryParse(lodsAutotaskLinking.Tables[0].Rows[0]["AUTO_TSK_PROPERTY_ID"].ToString(), out liPropertyID);
                int.TryParse(lodsAutotaskLinking.Tables[0].Rows[0]["DEF_TSK_GENO"].ToString(), out liDefTskGeno);

                //SET THESE VALUES TO INPUT_MAIN
                if (!oDsDocDetails.Tables["INPUT_MAIN"].Columns.Contains("AUTO_TSK_LINK_BASED_ON"))
                {
                    oDsDocDetails.Tables["INPUT_MAIN"].Columns.Add("AUTO_TSK_LINK_BASED_ON", typeof(int));
                }
                oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["AUTO_TSK_LINK_BASED_ON"] = liAutoTskLinkBasedOn;
                if (!oDsDocDetails.Tables["INPUT_MAIN"].Columns.Contains("AUTO_TSK_LINK"))
                {
                    oDsDocDetails.Tables["INPUT_MAIN"].Columns.Add("AUTO_TSK_LINK", typeof(int));
                }
                oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["AUTO_TSK_LINK"] = liAutoTskLink;
                if (!oDsDocDetails.Tables["INPUT_MAIN"].Columns.Contains("AUTO_TSK_PROPERTY_ID"))
                {
                    oDsDocDetails.Tables["INPUT_MAIN"].Columns.Add("AUTO_TSK_PROPERTY_ID", typeof(int));
                }
                oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["AUTO_TSK_PROPERTY_ID"] = liPropertyID;
                if (!oDsDocDetails.Tables["INPUT_MAIN"].Columns.Contains("DEF_TSK_GENO"))
                {
                    oDsDocDetails.Tables["INPUT_MAIN"].Columns.Add("DEF_TSK_GENO", typeof(int));
                }
                oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["DEF_TSK_GENO"] = liDefTskGeno;

                // Commits the written values so the rows of the caller's dataset report Unchanged
                // instead of Modified afterwards.
                oDsDocDetails.AcceptChanges();
                // The custom-property branch runs only when linking is based on -5 and the
                // document carries DOCUMENT_CUSTOM_PROPERTY rows; otherwise both match strings
                // stay empty and liCharType stays -1.
                if (oDsDocDetails.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsDocDetails.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0 && liAutoTskLinkBasedOn == -5)
                {
                    lodsRadarAjaxData = new DataSet();

                    // Builds a one-parameter filter dataset so GetFieldValue can look up
                    // FIELD_NAME in CUSTOM_CHAR_MSTR for CHAR_ID equal to the configured property
                    // id.
                    CSQLManager.MakeParm(ref lodsRadarAjaxData, "CHAR_ID", CEnumerator.DBManager.DataTypes.TYPECHAR, liPropertyID.ToString(), CEnumerator.DBManager.DBOperators.OPERATOREQUAL);
                    if (oDBManager.GetFieldValue("CUSTOM_CHAR_MSTR", "FIELD_NAME", ref lsType, lodsRadarAjaxData) == CEnumerator.ReturnCode.GeneralError)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERIC, 258, null));
                        return lRetVal;
                    }
                    // Matches the property's first field slot: 0.ToString("D3") gives "000", so
                    // property 12 selects rows whose CHAR_FIELD is 'CHAR_12_000'. Several rows can
                    // match, one per chosen LOV value.
                    lodrInput = oDsDocDetails.Tables["DOCUMENT_CUSTOM_PROPERTY"].Select("CHAR_FIELD ='CHAR_" + liPropertyID.ToString() + "_" + 0.ToString("D3") + "'");
                    if (lodrInput != null && lodrInput.Length > 0)
                    {
                        lsMessageParams = new List<string>();
                        lsMessageParams.Add(lodrInput[0]["CHAR_FIELD"].ToString());
                        lsMessageParams.Add(0.ToString());
                        // Unlike the TryParse at the top, this cast needs GENO_KEY to be stored as
                        // a boxed Int32; any other type throws and ends in the catch block.
                        lsMessageParams.Add(((Int32)oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"]).ToString());

                        lsSQL = new List<string>();
                        // The query result is trimmed to the CHAR_ID and LOV_TYPE fields, which
                        // are the only two read below.
                        lsSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RADARACTIVE, 1, lsMessageParams), "CHAR_ID,LOV_TYPE"));
                        lodsMessageDesc = new DataSet();
                        lodsMessageDesc = oDBManager.GetData(lsSQL);
                        if (lodsMessageDesc == null || lodsMessageDesc.Tables.Count < 1 || lodsMessageDesc.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARACTIVE, 51, null));
                            return lRetVal;
                        }
                        int.TryParse(lodsMessageDesc.Tables[0].Rows[0]["LOV_TYPE"].ToString(), out liCharType);
                        int.TryParse(lodsMessageDesc.Tables[0].Rows[0]["CHAR_ID"].ToString(), out liPropertyID);

                        // LOV_TYPE 1 means a list-of-values property: every matched row's LOV_ID
                        // is joined, so rows with 4 and 7 give "4,7". Any other type uses the
                        // free-text CHAR_VALUE of the first matched row.
                        if (liCharType == 1)
                        {
                            // Field<int> throws on a DBNull LOV_ID, which sends control to the
                            // catch block.
                            int[] getValues = lodrInput.Cast<DataRow>().Select(row => row.Field<int>("LOV_ID")).ToArray();

                            lsPropValsMatching = string.Join(",", getValues);
                        }
                        else
                        {
                            lsPropValMatching = lodrInput[0]["CHAR_VALUE"].ToString();
                        }

                    }
                }

                // Process and parent task default to 0 when they do not parse, because TryParse
                // replaces the -1 initial values.
                int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out liProcessID);
                int.TryParse(oDsDocDetails.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString(), out liParentTask);
                lRetVal = GetMatchingTask(liProcessID, liParentTask, lsPropValMatching, lsPropValsMatching, liCharType, oDsDocDetails, ref oDsMatchingTasks);

                // Expects the overload's result to hold a MATCHING_TASKS table whenever it has any
                // table. If it does not, the null table reference throws into the catch block.
                if (oDsMatchingTasks != null && oDsMatchingTasks.Tables.Count > 0 && oDsMatchingTasks.Tables["MATCHING_TASKS"].Rows.Count > 0)
                {
                    if (!oDsMatchingTasks.Tables.Contains("INPUT_MAIN"))
                    {
                        lodt = new DataTable();
                        // A DataTable can belong to only one DataSet, so a detached copy with
                        // schema and data is added instead of the caller's INPUT_MAIN table.
                        lodt = oDsDocDetails.Tables["INPUT_MAIN"].Copy();
                        oDsMatchingTasks.Tables.Add(lodt);
                    }
                }

                // The overload's own return code is replaced here, so a call that reaches this
                // point reports NoError.
                lRetVal = CEnumerator.ReturnCode.NoError;
            }
            catch (Exception ex)
            {
                // The exception message is the only detail kept; it is passed as the parameter of
                // module message 1.
                lsErrorDetail = new List<string>();
                lsErrorDetail.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBRKSTRC, 1, lsErrorDetail));
            }
            finally
            {
                // End Diagnostics.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
                oDBManager = null;
                lsErrorDetail = null;
                lsMessageParams = null;
                lsSQL = null;
                lodsMessageDesc = null;
                lodsAutotaskLinking = null;
                lodsRadarAjaxData = null;
                lodrInput = null;
            }
            return lRetVal;
        }

        /// <summary>
        /// This function is to check matching condition for the Multiple Tasks created from one node
        /// </summary>
        private CEnumerator.ReturnCode ValidateMatchingTasks(DataSet oDsDocDetails, ref DataSet oDsTaskDetails)
        {
            // Handles the diagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Workflow helper used per candidate task to look up the task's workflow.
            CWorkflow oCWorkflow = new CWorkflow(ref moBaton);
            //Generic variable to get the return values
            CEnumerator.ReturnCode lRetVal = CEnumerator.ReturnCode.GeneralError;
            //Handles the error messages
            List<string> lsErrorDetail = null;
            List<string> lsMessageParams = null;
            List<string> lsSQL = new List<string>();

            // Document number, sheet number and the DOC_WF_TEAM_ID value come from the document's
            // first row; the cross-reference and new sheet are read per candidate row.
            string lsCrossRef = string.Empty;
            string lsDocNo = string.Empty;
            string lsNewSheetNo = string.Empty, lsSheetNo = string.Empty;
            DataSet lodsDBManager;
            bool blConditionMatch = false;
            int liTaskStatus = -1;
            int liAutoTskLink;
            int liIsDocumentTask = 0;
            int liDocGeno = -1;
            int liTaskID = -1;
            int liGeno_ID = -1, liLatestWF_TSK_ID = -1;
            try
            {
                // Start Diagnostics. 
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);
                // Starts as GeneralError, so both empty-input checks return GeneralError, unlike
                // GetMatchingTask.
                if (oDsDocDetails == null || oDsDocDetails.Tables.Count < 1 || oDsDocDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBRKSTRC, 2, null));
                    return lRetVal;
                }
                if (oDsTaskDetails == null || oDsTaskDetails.Tables.Count < 1 || oDsTaskDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBRKSTRC, 2, null));
                    return lRetVal;
                }

                // Reads Tables[0] by position, so the first table must be the enriched INPUT_MAIN
                // carrying AUTO_TSK_LINK. A missing column throws and is reported through the
                // catch block.
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["AUTO_TSK_LINK"].ToString(), out liAutoTskLink);
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["GENO_KEY"].ToString(), out liGeno_ID);
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["DOC_WF_TEAM_ID"].ToString(), out liLatestWF_TSK_ID);
                lsDocNo = oDsDocDetails.Tables[0].Rows[0]["DOC_NO"].ToString();
                lsSheetNo = oDsDocDetails.Tables[0].Rows[0]["SHEET_NO"].ToString();
                lsMessageParams = new List<string>();
                lsMessageParams.Add(lsDocNo);
                lsSQL = new List<string>();
                // Tasks for this document number are fetched once, before the loop, and then
                // filtered per candidate row in memory.
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKBRKSTRC, 193, lsMessageParams));
                CDBManager oDBManager = new CDBManager(ref moBaton);
                lodsDBManager = new DataSet();
                lodsDBManager = oDBManager.GetData(lsSQL);
                // A row is flagged once any single condition holds; flags are only set, never
                // cleared, so an existing NOT_MATCHING value survives on rows that pass.
                for (int liCounter = 0; liCounter < oDsTaskDetails.Tables[0].Rows.Count; liCounter++)
                {
                    blConditionMatch = false;
                    int.TryParse(oDsTaskDetails.Tables[0].Rows[liCounter]["TASK_STATUS"].ToString(), out liTaskStatus);
                    int.TryParse(oDsTaskDetails.Tables[0].Rows[liCounter]["IS_DOCUMENTTASK"].ToString(), out liIsDocumentTask);
                    lsCrossRef = oDsTaskDetails.Tables[0].Rows[liCounter]["DOC_NO"].ToString();
                    int.TryParse(oDsTaskDetails.Tables[0].Rows[liCounter]["DOC_GENO_KEY"].ToString(), out liDocGeno);
                    int.TryParse(oDsTaskDetails.Tables[0].Rows[liCounter]["TASK_ID"].ToString(), out liTaskID);
                    lsNewSheetNo = oDsTaskDetails.Tables[0].Rows[liCounter]["SHEET_NO"].ToString();
                    // Conditions are checked only when AUTO_TSK_LINK is 1; with any other setting,
                    // no row is flagged.
                    if (liAutoTskLink == 1)
                    {
                        // Candidate tasks with status 3 or 4 are flagged as not matching.
                        if (liTaskStatus == 4)
                        {
                            blConditionMatch = true;
                        }
                        if (liTaskStatus == 3)
                        {
                            blConditionMatch = true;
                        }
                        // A positive workflow result for the task, together with a positive
                        // DOC_WF_TEAM_ID on the document, flags the task.
                        if (oCWorkflow.GetObjectWF(CEnumerator.Objects.TASK, liTaskID, true) > 0 && liLatestWF_TSK_ID > 0) // 1= Task , 2= Sheet
                        {
                            blConditionMatch = true;
                        }
                        // A candidate that already carries a document number conflicts if that
                        // number differs from this document's. It also conflicts if it has a
                        // non-blank sheet that differs from this document's sheet.
                        if (lsCrossRef.Trim().Length > 0)
                        {
                            if (lsCrossRef != lsDocNo)
                            {
                                blConditionMatch = true;
                            }
                            if (lsNewSheetNo.Trim().Length > 0 && lsNewSheetNo != lsSheetNo)
                            {
                                blConditionMatch = true;
                            }
                        }
                        // A null or empty task lookup skips these checks rather than failing.
                        if (lodsDBManager != null && lodsDBManager.Tables.Count > 0 && lodsDBManager.Tables[0].Rows.Count > 0)
                        {
                            // Quotes are doubled for the DataTable filter syntax. ISNULL treats a
                            // DBNull sheet as empty, so this catches another task already tied to
                            // the whole document without a sheet.
                            if (lodsDBManager.Tables[0].Select("DOC_NO = '" + lsDocNo.Replace("'", "''") + "' AND ISNULL(SHEET_NO,'') = '' AND TASK_ID <> " + liTaskID).Length > 0)
                            {
                                blConditionMatch = true;
                            }
                            else if (lodsDBManager.Tables[0].Select("DOC_NO = '" + lsDocNo.Replace("'", "''") + "' AND SHEET_NO = '" + lsSheetNo.Replace("'", "''") + "' AND TASK_ID <> " + liTaskID).Length > 0)
                            {
                                blConditionMatch = true;
                            }
                        }
                    }
                    if (blConditionMatch)
                    {
                        // Writing to NOT_MATCHING needs that column to exist in the candidate
                        // table; without it the write throws and the method returns GeneralError.
                        oDsTaskDetails.Tables[0].Rows[liCounter]["NOT_MATCHING"] = 1;
                    }
                }
                lRetVal = CEnumerator.ReturnCode.NoError;
            }
            catch (Exception ex)
            {
                lsErrorDetail = new List<string>();
                lsErrorDetail.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBRKSTRC, 1, lsErrorDetail));
            }
            finally
            {
                // End Diagnostics.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
                lsErrorDetail = null;
                lsMessageParams = null;
                lsSQL = null;
                // Clearing the parameter affects only this local reference; the caller's dataset
                // is unaffected because it was not passed by ref.
                oDsDocDetails = null;
                lodsDBManager = null;
                oCWorkflow = null;
            }
            return lRetVal;
        }

    }
}
