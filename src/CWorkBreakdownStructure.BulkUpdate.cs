/*
 * Edits a batch of tasks in one call and writes each row's outcome back into the caller's DataSet.
 * Each INPUT_MAIN row is pulled out by PROCESS_ID, rebuilt as a fresh full-edit input from the
 * update schema and passed to ManageTask. When an edit succeeds, predecessor data and a few extra
 * fields are saved with direct SQL. A second pass runs TaskLinking for each INPUT_TASK_LINKED_WBS
 * row whose main row was not marked -1, and then the structure's completion percentage is
 * recalculated once. When BULK_OPERATION_ID is present, a bulk operation record receives the total
 * count, per-row progress and a final status, and it must follow this order because linking and
 * the final tally read the statuses the edit pass merged back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Microsoft.Exchange.WebServices.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Microsoft.Identity.Client.Advanced;
using System.DirectoryServices;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Edits every INPUT_MAIN row as a full task edit. Each row's outcome is written back into
        /// _PROCESS_STATUS_ and _NUCLEUS_ERROR_MESSAGE_ of oDsInput, so the caller reads per-row
        /// results from the same DataSet it passed by ref. The return value is the result of the
        /// last ManageTask or TaskLinking call, not an aggregate; the aggregate goes only to the
        /// bulk operation record.
        /// </summary>
        public CEnumerator.ReturnCode BulkUpdate(ref DataSet oDsInput)
        {
            //Variables
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Every helper is built on the shared moBaton, the same object whose Messages list
            // this method appends to on failure, so messages from the helpers and from this method
            // end up in one place.
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            // Starts as Error so every early return inside the try, before any task is processed,
            // reports failure without further assignment.
            CEnumerator.ReturnCode oReturnValue = CEnumerator.ReturnCode.Error;

            List<string> lsMessageDetail = new List<string>();
            // oDsTaskInput is rebuilt for every row as a copy of oDsSchema. oDs is reused, first
            // for each row's extracted data and later for each link's one-row clone.
            DataSet oDsTaskInput;
            DataSet oDs;
            DataSet oDsSchema;
            DataRow oDr;

            string lsMsg = string.Empty;
            string lsErrorMsg = string.Empty;
            string lsMessage = string.Empty;
            string lsMessageheader = string.Empty;
            string lsnewErrorMsg = string.Empty;
            int liRows = 0;
            int liProcessId = 0;

            // loParameters and loColumns are rebuilt before each SQL call. loColumns holds the
            // statement text that ExecuteSQL receives.
            List<string> loParameters = null;
            List<string> loColumns = null;
            DataSet loParameterDS = null;
            DataRow[] orParameter;

            // Only the value 1 triggers the predecessor update. -1, 0 or any other parsed value
            // leaves it off.
            int liPredUpdateFQACC = -1;
            string lsSetStatement = string.Empty;

            // Holds the one-row payloads sent to UpdateBulkOperation for the total, the progress
            // and the final status.
            DataSet oDsInput2 = null;
            DataRow oDr2 = null;

            // Holds the INPUT_MAIN rows that match a link row's PROCESS_ID in the linking pass.
            DataRow[] oDrNotOk = null;

            // Starts at -5 and keeps that value when INPUT_MAIN has no BULK_OPERATION_ID column.
            // Because -5 fails every > 0 check below, no bulk operation updates happen at all in
            // that case.
            int liBulkOperationID = -5;
            // Set only at the end, from the number of INPUT_MAIN rows whose status is not Success.
            int liBulkOperationStatus = -1;
            int liTaskId = -1;

            try
            {
                // Pairs with the TimerEnd call in the finally block, which runs on every exit from
                // the try, including the early returns below.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TimerStart);

                // Rejects a null DataSet, one with no tables, one without INPUT_MAIN, and an
                // INPUT_MAIN with no rows. The || chain short-circuits, so the later checks never
                // touch a null DataSet or a missing table.
                if (null == oDsInput ||
                    oDsInput.Tables.Count < 1 ||
                    false == oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // The message goes onto the baton and not into the DataSet, because in these
                    // cases there may be no INPUT_MAIN row to hold a status.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                                CEnumerator.Modules.BusinessLogic,
                                (int)CEnumerator.NucleusMessageBank.MISSING_PARAMETERS
                        )
                    );
                    return oReturnValue;
                }

                //Validate Input
                if (ValidateDataBulkUpdate(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // A validation failure returns Error before any status column is added or any
                    // row is touched, so the caller's DataSet stays as it was passed in.
                    return oReturnValue;
                }
                //end


                if (false == oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                {
                    // The status columns are added to the caller's table so each row's result can
                    // be merged back into it at the end of each iteration. A column that already
                    // exists is kept with its current type and values.
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(Int32));
                }
                if (false == oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(String));
                }



                // The schema is fetched once. Every row's input is a Copy of it, so columns added
                // here appear in every per-row DataSet handed to ManageTask.
                oDsSchema = GetSchemaUpdateTask();
                if (false == oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                {
                    oDsSchema.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(Int32));
                }
                if (false == oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                {
                    oDsSchema.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(String));
                }
                // Needed because each row's INPUT_MAIN sets SKIP_PERCENTAGE_VALIDATION. Writing a
                // column that the schema lacks would throw ArgumentException and end the whole run
                // in the catch block.
                if (false == oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("SKIP_PERCENTAGE_VALIDATION"))
                {
                    oDsSchema.Tables["INPUT_MAIN"].Columns.Add("SKIP_PERCENTAGE_VALIDATION", typeof(int));
                }

                // Captured once before the loop, so any rows that a later Merge appends to
                // INPUT_MAIN are not iterated.
                liRows = oDsInput.Tables["INPUT_MAIN"].Rows.Count;
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                {
                    // The bulk operation id is taken from the first row only and applied to the
                    // whole batch. If it does not parse, liBulkOperationID becomes 0, so the
                    // progress updates inside the loop and the final status update are skipped.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out liBulkOperationID);
                    oDsInput2 = new DataSet();
                    // Each call fetches a fresh bulk-operation schema and sends a single row.
                    // PROCESS_ID is always 1 in these payloads because each one holds only that
                    // row.
                    oDsInput2 = oUtility.GetSchemaBulkOperation();

                    oDr2 = oDsInput2.Tables["INPUT_MAIN"].NewRow();
                    oDr2["PROCESS_ID"] = 1;
                    oDr2["BULK_OPERATION_ID"] = liBulkOperationID;
                    // The total is recorded before processing so that progress can be shown as
                    // PROCESS_COUNT against TOTAL_COUNT.
                    oDr2["TOTAL_COUNT"] = liRows;
                    oDsInput2.Tables["INPUT_MAIN"].Rows.Add(oDr2);

                    // This first update runs even when the id parsed to 0. The later progress and
                    // status updates require a positive id, so such a batch records a total but no
                    // progress or final status.
                    oUtility.UpdateBulkOperation(oDsInput2);
                }


                // Rows are handled in table order, with one ManageTask call each. A failed edit
                // does not stop the loop; only an exception does.
                for (int liInd = 0; liInd < liRows; liInd++)
                {
                    oDs = new DataSet();
                    // A PROCESS_ID that does not parse sets liProcessId to 0, and that 0 is then
                    // used for both the data extraction and the message lookup for this row.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[liInd]["PROCESS_ID"].ToString(), out liProcessId);
                    // Everything below reads this row's data only at Rows[0] of each table. An
                    // extract with no INPUT_MAIN row throws IndexOutOfRangeException and ends the
                    // run in the catch block.
                    oDs = oTools.GetSingleProcessInputData<DataSet>(liProcessId, oDsInput, true);

                    // Each row starts from a fresh copy of the schema so no data carries over from
                    // the previous task.
                    oDsTaskInput = oDsSchema.Copy();

                    // The copy's INPUT_MAIN carries only identity: PROCESS_ID, TASK_ID and the
                    // validation flag. All editable fields go into INPUT_TASK_DETAILS under the
                    // same PROCESS_ID.
                    oDr = oDsTaskInput.Tables["INPUT_MAIN"].NewRow();
                    // TASK_ID selects the task to edit. It is copied as is, so its value must fit
                    // the schema column's type or the assignment throws.
                    oDr["PROCESS_ID"] = oDs.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                    oDr["TASK_ID"] = oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"];
                    // This is always 0 in a bulk edit, so ManageTask keeps its percentage
                    // validation for every row.
                    oDr["SKIP_PERCENTAGE_VALIDATION"] = 0;
                    oDsTaskInput.Tables["INPUT_MAIN"].Rows.Add(oDr);

                    //Populate Task Details


                    oDr = oDsTaskInput.Tables["INPUT_TASK_DETAILS"].NewRow();
                    oDr["PROCESS_ID"] = oDs.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                    // Throughout this block, nullable text and numeric fields are turned into
                    // empty strings, so the edit receives an explicit empty value instead of
                    // DBNull. A present value keeps its original type.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_NAME"] == DBNull.Value)
                    {
                        oDr["TASK_NAME"] = string.Empty;
                    }
                    else
                    {
                        string cleanedTaskName = oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_NAME"].ToString();
                        // The name is capped at 254 characters by keeping 251 and adding "...".
                        // For example, a 300-character name becomes 251 characters plus "..." for
                        // 254 in total, while a 254-character name is kept as is.
                        if (cleanedTaskName.Length > 254)
                        {
                            cleanedTaskName = cleanedTaskName.Substring(0, 251);
                            cleanedTaskName = cleanedTaskName + "...";
                        }
                        oDr["TASK_NAME"] = cleanedTaskName;
                    }
                    // GENO_KEY, TASK_REVNO and the other fields copied without a null check pass
                    // DBNull through unchanged.
                    oDr["GENO_KEY"] = oDs.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"];

                    // TASK_CODE and REMARKS follow the null-to-empty rule. For example, a null
                    // TASK_CODE arrives in the details row as an empty string, not as DBNull.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_CODE"] == DBNull.Value)
                    {
                        oDr["TASK_CODE"] = string.Empty;
                    }
                    else
                    {
                        oDr["TASK_CODE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_CODE"];
                    }
                    oDr["TASK_REVNO"] = oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_REVNO"];

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] == DBNull.Value)
                    {
                        oDr["REMARKS"] = string.Empty;
                    }
                    else
                    {
                        oDr["REMARKS"] = oDs.Tables["INPUT_MAIN"].Rows[0]["REMARKS"];
                    }

                    // A team id of -1 is sent as empty, and SYSTEM_ID and AREACODE_ID of 0 below
                    // are sent as empty as well. These sentinel values mean "none".
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString().Equals("-1"))
                    {
                        oDr["WF_TEAM_ID"] = string.Empty;
                    }
                    else
                    {
                        oDr["WF_TEAM_ID"] = oDs.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"];
                    }

                    // Copied as is; a DBNull contribution stays DBNull.
                    oDr["CONTRIBUTION_TO_PROJECT"] = oDs.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TO_PROJECT"];


                    oDr["CHECKLIST_ID"] = oDs.Tables["INPUT_MAIN"].Rows[0]["CHECKLIST_ID"];
                    // The sentinel tests compare text. DBNull.ToString() is empty, so a null
                    // SYSTEM_ID fails the "0" test and DBNull is copied across, and only the exact
                    // text "0" is cleared.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString().Equals("0"))
                    {
                        oDr["SYSTEM_ID"] = string.Empty;
                    }
                    else
                    {
                        oDr["SYSTEM_ID"] = oDs.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString().Equals("0"))
                    {
                        oDr["AREACODE_ID"] = string.Empty;
                    }
                    else
                    {
                        oDr["AREACODE_ID"] = oDs.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"];
                    }
                    // Priority, milestone, custom-schedule, weightage and cost fields are copied
                    // without a null check, so DBNull in any of them reaches ManageTask as DBNull.
                    oDr["PRIORITY"] = oDs.Tables["INPUT_MAIN"].Rows[0]["PRIORITY"];
                    oDr["IS_MILESTONE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["IS_MILESTONE"];
                    oDr["IS_CUST_SCH"] = oDs.Tables["INPUT_MAIN"].Rows[0]["IS_CUST_SCH"];
                    oDr["CUST_WEIGHTAGE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["CUST_WEIGHTAGE"];
                    oDr["BUDGETED_COST"] = oDs.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_COST"];

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_START_DATE"] == DBNull.Value)
                    {
                        oDr["FORECAST_START_DATE"] = string.Empty;
                    }
                    else
                    {
                        // Planning dates are passed as strings with minute precision, while the
                        // INTR_ dates below keep seconds. A null date is sent as an empty string
                        // rather than DBNull.
                        oDr["FORECAST_START_DATE"] = Convert.ToDateTime(
                            oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_START_DATE"]
                                ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // Same rule as the forecast start: seconds are dropped, so a value with 59
                    // seconds is written with only its hour and minute.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"] == DBNull.Value)
                    {
                        oDr["FORECAST_FINISH_DATE"] = string.Empty;
                    }
                    else
                    {
                        // Convert.ToDateTime parses a string cell with the current culture, while
                        // the output always uses InvariantCulture. The format read in and the
                        // format written out can therefore differ.
                        oDr["FORECAST_FINISH_DATE"] = Convert.ToDateTime(
                                oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"]
                                ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["INTR_START_DATE"] == DBNull.Value)
                    {
                        oDr["INTR_START_DATE"] = string.Empty;
                    }
                    else
                    {
                        // The "/" separators are literal only because InvariantCulture is passed.
                        // With the current culture, "/" in a custom pattern would become the local
                        // date separator.
                        oDr["INTR_START_DATE"] = Convert.ToDateTime(
                            oDs.Tables["INPUT_MAIN"].Rows[0]["INTR_START_DATE"]
                                ).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["INTR_FINISH_DATE"] == DBNull.Value)
                    {
                        oDr["INTR_FINISH_DATE"] = string.Empty;
                    }
                    else
                    {
                        oDr["INTR_FINISH_DATE"] = Convert.ToDateTime(
                            oDs.Tables["INPUT_MAIN"].Rows[0]["INTR_FINISH_DATE"]
                                ).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // Plan dates use minute precision and the same empty-for-null rule as the
                    // forecast dates.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["PLAN_START_DATE"] == DBNull.Value)
                    {
                        oDr["PLAN_START_DATE"] = string.Empty;
                    }
                    else
                    {
                        oDr["PLAN_START_DATE"] = Convert.ToDateTime(
                            oDs.Tables["INPUT_MAIN"].Rows[0]["PLAN_START_DATE"]
                                ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["PLAN_FINISH_DATE"] == DBNull.Value)
                    {
                        oDr["PLAN_FINISH_DATE"] = string.Empty;
                    }
                    else
                    {
                        oDr["PLAN_FINISH_DATE"] = Convert.ToDateTime(
                            oDs.Tables["INPUT_MAIN"].Rows[0]["PLAN_FINISH_DATE"]
                                ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // Constraint dates use the same minute-precision, empty-for-null rule.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_START"] == DBNull.Value)
                    {
                        oDr["CONSTRAINT_START"] = string.Empty;
                    }
                    else
                    {
                        oDr["CONSTRAINT_START"] = Convert.ToDateTime(
                            oDs.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_START"]
                                ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_FINISH"] == DBNull.Value)
                    {
                        oDr["CONSTRAINT_FINISH"] = string.Empty;
                    }
                    else
                    {
                        oDr["CONSTRAINT_FINISH"] = Convert.ToDateTime(oDs.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_FINISH"]
                                ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // The actual dates are optional columns. When a column is absent, the field
                    // stays unset in the new row instead of being cleared.
                    if (oDs.Tables["INPUT_MAIN"].Columns.Contains("ACT_START_DATE"))
                    {
                        if (oDs.Tables["INPUT_MAIN"].Rows[0]["ACT_START_DATE"] == DBNull.Value)
                        {
                            oDr["ACT_START_DATE"] = string.Empty;
                        }
                        else
                        {
                            oDr["ACT_START_DATE"] = Convert.ToDateTime(
                                oDs.Tables["INPUT_MAIN"].Rows[0]["ACT_START_DATE"]
                                    ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }

                    // Handled the same way as ACT_START_DATE. Either actual date column can be
                    // present without the other.
                    if (oDs.Tables["INPUT_MAIN"].Columns.Contains("ACT_FINISH_DATE"))
                    {
                        if (oDs.Tables["INPUT_MAIN"].Rows[0]["ACT_FINISH_DATE"] == DBNull.Value)
                        {
                            oDr["ACT_FINISH_DATE"] = string.Empty;
                        }
                        else
                        {
                            oDr["ACT_FINISH_DATE"] = Convert.ToDateTime(
                                oDs.Tables["INPUT_MAIN"].Rows[0]["ACT_FINISH_DATE"]
                                    ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }

                    // IS_DOCUMENTTASK and DOC_GENO_KEY are copied without a null check.
                    oDr["IS_DOCUMENTTASK"] = oDs.Tables["INPUT_MAIN"].Rows[0]["IS_DOCUMENTTASK"];
                    oDr["DOC_GENO_KEY"] = oDs.Tables["INPUT_MAIN"].Rows[0]["DOC_GENO_KEY"];

                    // Document numbers and codes below use the null-to-empty rule.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] == DBNull.Value)
                    {
                        oDr["DOC_NO"] = string.Empty;
                    }
                    else
                    {
                        oDr["DOC_NO"] = oDs.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] == DBNull.Value)
                    {
                        oDr["SHEET_NO"] = string.Empty;
                    }
                    else
                    {
                        oDr["SHEET_NO"] = oDs.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"] == DBNull.Value)
                    {
                        oDr["CLIENT_DOC_NO"] = string.Empty;
                    }
                    else
                    {
                        oDr["CLIENT_DOC_NO"] = oDs.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"] == DBNull.Value)
                    {
                        oDr["VENDOR_DOC_NO"] = string.Empty;
                    }
                    else
                    {
                        oDr["VENDOR_DOC_NO"] = oDs.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["DOC_CREATED_ON"] == DBNull.Value)
                    {
                        oDr["DOC_CREATED_ON"] = string.Empty;
                    }
                    else
                    {
                        // DOC_CREATED_ON is copied in its original form and is not reformatted
                        // like the other dates in this block.
                        oDr["DOC_CREATED_ON"] = oDs.Tables["INPUT_MAIN"].Rows[0]["DOC_CREATED_ON"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"] == DBNull.Value)
                    {
                        oDr["DOC_ORGIN_CODE"] = string.Empty;
                    }
                    else
                    {
                        oDr["DOC_ORGIN_CODE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"];
                    }
                    // ORGIN_NAME_CODE is copied without a null check, unlike the codes around it.
                    oDr["ORGIN_NAME_CODE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"];
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] == DBNull.Value)
                    {
                        oDr["APR_REQ_CODE"] = string.Empty;
                    }
                    else
                    {
                        oDr["APR_REQ_CODE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"];
                    }

                    oDr["PART_GENO_KEY"] = oDs.Tables["INPUT_MAIN"].Rows[0]["PART_GENO_KEY"];

                    // Percent completed is set only when a non-empty value is present, so an empty
                    // cell does not overwrite it with an empty string.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["PERCENT_COMPLETED"] != DBNull.Value &&
                        oDs.Tables["INPUT_MAIN"].Rows[0]["PERCENT_COMPLETED"].ToString().Length > 0)
                    {
                        oDr["PERCENT_COMPLETED"] = oDs.Tables["INPUT_MAIN"].Rows[0]["PERCENT_COMPLETED"];
                    }

                    // Checks the column on both sides. The input may omit it and the schema copy
                    // may not define it, and writing to a missing column would throw.
                    if (oDs.Tables["INPUT_MAIN"].Columns.Contains("BUDGETED_QUANTITY") &&
                        oDr.Table.Columns.Contains("BUDGETED_QUANTITY") &&
                        oDs.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_QUANTITY"] != DBNull.Value &&
                        oDs.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_QUANTITY"].ToString().Length > 0)
                    {
                        oDr["BUDGETED_QUANTITY"] = oDs.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_QUANTITY"];
                    }

                    // Weightage, unit and conversion fields below use the null-to-empty rule.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["WEIGHTAGE"] == DBNull.Value)
                    {
                        oDr["WEIGHTAGE"] = string.Empty;
                    }
                    else
                    {
                        oDr["WEIGHTAGE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["WEIGHTAGE"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["UOM"] == DBNull.Value)
                    {
                        oDr["UOM"] = string.Empty;
                    }
                    else
                    {
                        oDr["UOM"] = oDs.Tables["INPUT_MAIN"].Rows[0]["UOM"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TOWARDS"] == DBNull.Value)
                    {
                        oDr["CONTRIBUTION_TOWARDS"] = string.Empty;
                    }
                    else
                    {
                        oDr["CONTRIBUTION_TOWARDS"] = oDs.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TOWARDS"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["CONVERSION_FACTOR"] == DBNull.Value)
                    {
                        oDr["CONVERSION_FACTOR"] = string.Empty;
                    }
                    else
                    {
                        oDr["CONVERSION_FACTOR"] = oDs.Tables["INPUT_MAIN"].Rows[0]["CONVERSION_FACTOR"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["AS_BUILT_QUANTITY"] == DBNull.Value)
                    {
                        oDr["AS_BUILT_QUANTITY"] = string.Empty;
                    }
                    else
                    {
                        oDr["AS_BUILT_QUANTITY"] = oDs.Tables["INPUT_MAIN"].Rows[0]["AS_BUILT_QUANTITY"];
                    }

                    // The progress type and the alpha and beta values use the null-to-empty rule.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_VALUE_TYPE"] == DBNull.Value)
                    {
                        oDr["PROGRESS_VALUE_TYPE"] = string.Empty;
                    }
                    else
                    {
                        oDr["PROGRESS_VALUE_TYPE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_VALUE_TYPE"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["ALPHA_VALUE"] == DBNull.Value)
                    {
                        oDr["ALPHA_VALUE"] = string.Empty;
                    }
                    else
                    {
                        oDr["ALPHA_VALUE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["ALPHA_VALUE"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["BETA_VALUE"] == DBNull.Value)
                    {
                        oDr["BETA_VALUE"] = string.Empty;
                    }
                    else
                    {
                        oDr["BETA_VALUE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["BETA_VALUE"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["BETA_DISTRIBUTION_TYPE"] == DBNull.Value)
                    {
                        oDr["BETA_DISTRIBUTION_TYPE"] = string.Empty;
                    }
                    else
                    {
                        oDr["BETA_DISTRIBUTION_TYPE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["BETA_DISTRIBUTION_TYPE"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["BETA_INTERVAL"] == DBNull.Value)
                    {
                        oDr["BETA_INTERVAL"] = string.Empty;
                    }
                    else
                    {
                        oDr["BETA_INTERVAL"] = oDs.Tables["INPUT_MAIN"].Rows[0]["BETA_INTERVAL"];
                    }

                    // A null CAPTURE_WEIGHTAGE_AS leaves the field unset, not emptied, unlike its
                    // neighbours.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["CAPTURE_WEIGHTAGE_AS"] != DBNull.Value)
                    {
                        oDr["CAPTURE_WEIGHTAGE_AS"] = oDs.Tables["INPUT_MAIN"].Rows[0]["CAPTURE_WEIGHTAGE_AS"];
                    }

                    // Durations, costs and quantities below use the same null-to-empty rule.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_DURATION"] == DBNull.Value)
                    {
                        oDr["BUDGETED_DURATION"] = string.Empty;
                    }
                    else
                    {
                        oDr["BUDGETED_DURATION"] = oDs.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_DURATION"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DURATION"] == DBNull.Value)
                    {
                        oDr["FORECAST_DURATION"] = string.Empty;
                    }
                    else
                    {
                        oDr["FORECAST_DURATION"] = oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DURATION"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_COST"] == DBNull.Value)
                    {
                        oDr["FORECAST_COST"] = string.Empty;
                    }
                    else
                    {
                        oDr["FORECAST_COST"] = oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_COST"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_QUANTITY"] == DBNull.Value)
                    {
                        oDr["FORECAST_QUANTITY"] = string.Empty;
                    }
                    else
                    {
                        oDr["FORECAST_QUANTITY"] = oDs.Tables["INPUT_MAIN"].Rows[0]["FORECAST_QUANTITY"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_DURATION"] == DBNull.Value)
                    {
                        oDr["ACTUAL_DURATION"] = string.Empty;
                    }
                    else
                    {
                        oDr["ACTUAL_DURATION"] = oDs.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_DURATION"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_COST"] == DBNull.Value)
                    {
                        oDr["ACTUAL_COST"] = string.Empty;
                    }
                    else
                    {
                        oDr["ACTUAL_COST"] = oDs.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_COST"];
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_QUANTITY"] == DBNull.Value)
                    {
                        oDr["ACTUAL_QUANTITY"] = string.Empty;
                    }
                    else
                    {
                        oDr["ACTUAL_QUANTITY"] = oDs.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_QUANTITY"];
                    }

                    // These three fields are copied without a null check.
                    oDr["PLANNING_MODE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["PLANNING_MODE"];
                    oDr["IGNORE_CHILD_SUMMARY_WEIGHTAGE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"];

                    oDr["BOOK_RESOURCE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["BOOK_RESOURCE"];

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"] == DBNull.Value)
                    {
                        oDr["WBS_CODE"] = string.Empty;
                    }
                    else
                    {
                        oDr["WBS_CODE"] = oDs.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"];
                    }

                    // A null PARENT_ID is sent as an empty string.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"] == DBNull.Value)
                    {
                        oDr["PARENT_ID"] = string.Empty;
                    }
                    else
                    {
                        oDr["PARENT_ID"] = oDs.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"];
                    }

                    // Early and late dates use minute precision like the planning dates.
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["EARLY_START_DATE"] == DBNull.Value)
                    {
                        oDr["EARLY_START_DATE"] = string.Empty;
                    }
                    else
                    {
                        oDr["EARLY_START_DATE"] = Convert.ToDateTime(
                                oDs.Tables["INPUT_MAIN"].Rows[0]["EARLY_START_DATE"]
                                    ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["EARLY_FINISH_DATE"] == DBNull.Value)
                    {
                        oDr["EARLY_FINISH_DATE"] = string.Empty;
                    }
                    else
                    {
                        oDr["EARLY_FINISH_DATE"] = Convert.ToDateTime(
                                oDs.Tables["INPUT_MAIN"].Rows[0]["EARLY_FINISH_DATE"]
                                    ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["EARLY_PERCENT"] == DBNull.Value)
                    {
                        oDr["EARLY_PERCENT"] = string.Empty;
                    }
                    else
                    {
                        // The percent is converted to its string form, unlike PERCENT_COMPLETED,
                        // which keeps its original type. Converting a decimal this way uses the
                        // current culture, so the separator can differ between systems.
                        oDr["EARLY_PERCENT"] = oDs.Tables["INPUT_MAIN"].Rows[0]["EARLY_PERCENT"].ToString();
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["LATE_START_DATE"] == DBNull.Value)
                    {
                        oDr["LATE_START_DATE"] = string.Empty;
                    }
                    else
                    {
                        oDr["LATE_START_DATE"] = Convert.ToDateTime(
                                oDs.Tables["INPUT_MAIN"].Rows[0]["LATE_START_DATE"]
                                ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["LATE_FINISH_DATE"] == DBNull.Value)
                    {
                        oDr["LATE_FINISH_DATE"] = string.Empty;
                    }
                    else
                    {
                        oDr["LATE_FINISH_DATE"] = Convert.ToDateTime(
                                oDs.Tables["INPUT_MAIN"].Rows[0]["LATE_FINISH_DATE"]
                                ).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (oDs.Tables["INPUT_MAIN"].Rows[0]["LATE_PERCENT"] == DBNull.Value)
                    {
                        oDr["LATE_PERCENT"] = string.Empty;
                    }
                    else
                    {
                        oDr["LATE_PERCENT"] = oDs.Tables["INPUT_MAIN"].Rows[0]["LATE_PERCENT"].ToString();
                    }

                    // The details row is added only after every field is set. A date conversion
                    // that throws above ends the run before this row exists.
                    oDsTaskInput.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDr);
                    //end


                    //Populate Task Resources
                    oDsTaskInput.Tables["INPUT_TASK_RESOURCES_REMOVE"].Merge(
                        oDs.Tables["INPUT_TASK_RESOURCES_REMOVE"]
                    );
                    // Child tables are merged directly from the extract, so their rows keep the
                    // extract's PROCESS_ID and values. DataTable.Merge adds any column the schema
                    // table lacks, because its default missing-schema action is Add.
                    oDsTaskInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Merge(
                        oDs.Tables["INPUT_TASK_RESOURCES_CREATE"]
                    );

                    //end

                    //Populate Task Access Resources
                    oDsTaskInput.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"].Merge(
                        oDs.Tables["INPUT_TASK_ACCESS_RESOURCES_REMOVE"]
                    );
                    oDsTaskInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Merge(
                        oDs.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"]
                    );
                    //end

                    //Populate Related Items Details
                    oDsTaskInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Merge(
                        oDs.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"]
                    );
                    //end



                    //Populate Task Rules
                    oDsTaskInput.Tables["INPUT_RULE_REMOVE"].Merge(
                        oDs.Tables["INPUT_RULE_REMOVE"]
                    );

                    // Each rule table is merged on its own, and the order of merges here only
                    // fixes where the rows sit in the copy.
                    oDsTaskInput.Tables["INPUT_RULE_SET_REMOVE"].Merge(
                        oDs.Tables["INPUT_RULE_SET_REMOVE"]
                    );

                    oDsTaskInput.Tables["INPUT_RULE_UPDATE"].Merge(
                        oDs.Tables["INPUT_RULE_UPDATE"]
                    );


                    oDsTaskInput.Tables["INPUT_RULE_SET_CREATE"].Merge(
                        oDs.Tables["INPUT_RULE_SET_CREATE"]
                    );

                    oDsTaskInput.Tables["INPUT_RULE_CREATE"].Merge(
                        oDs.Tables["INPUT_RULE_CREATE"]
                    );
                    //end

                    //Populate Custom Properties Details
                    oDsTaskInput.Tables["TASK_CUSTOM_PROPERTY"].Merge(
                        oDs.Tables["TASK_CUSTOM_PROPERTY"]
                    );
                    //end

                    //Populate Rule Custom Properties Details
                    oDsTaskInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].Merge(
                        oDs.Tables["TASK_RULE_CUSTOM_PROPERTY"]
                    );
                    //end

                    oDsTaskInput.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"].Merge(
                        oDs.Tables["INPUT_TASK_EXTERNAL_LINK_ADD"]
                    );

                    // The external link tables complete the child tables that the full edit
                    // receives for this task.
                    oDsTaskInput.Tables["INPUT_TASK_EXTERNAL_LINK_REMOVE"].Merge(
                        oDs.Tables["INPUT_TASK_EXTERNAL_LINK_REMOVE"]
                    );

                    // AcceptChanges marks the merged rows as unchanged before ManageTask reads the
                    // copy.
                    oDsTaskInput.AcceptChanges();

                    // FullEdit hands the whole copy to ManageTask. Its result becomes this row's
                    // status and the method's current return value, which the linking pass may
                    // later overwrite.
                    oReturnValue = ManageTask(
                        ref oDsTaskInput,
                        CEnumerator.Task.Operations.FullEdit
                    );


                    // Requires a positive id, so a batch whose id did not parse gets no progress
                    // updates.
                    if (liBulkOperationID > 0)
                    {
                        // A new schema DataSet is fetched each time, so each update carries only
                        // this progress row.
                        oDsInput2 = oUtility.GetSchemaBulkOperation();

                        oDr2 = oDsInput2.Tables["INPUT_MAIN"].NewRow();
                        oDr2["PROCESS_ID"] = 1;
                        oDr2["BULK_OPERATION_ID"] = liBulkOperationID;
                        // Progress is reported after each row, whether it succeeded or failed. For
                        // example, the third row reports 3.
                        oDr2["PROCESS_COUNT"] = liInd + 1;
                        oDsInput2.Tables["INPUT_MAIN"].Rows.Add(oDr2);

                        oUtility.UpdateBulkOperation(oDsInput2);
                    }

                    // Read the error from the task input, not from oDs, because ManageTask writes
                    // its message into the copy it was given. ManageMessage then merges any baton
                    // messages for this PROCESS_ID into the string.
                    lsErrorMsg = oDsTaskInput.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"].ToString();
                    oTools.ManageMessage(liProcessId, ref lsErrorMsg);

                    // The status is stored as the int value of ReturnCode. The bulk status at the
                    // end and the linking loop both compare against these ints, so this must be
                    // set for every row, success or not.
                    oDs.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)oReturnValue;
                    oDs.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = lsErrorMsg;

                    // Commits the status and message in oDs before it is merged back into the
                    // caller's table.
                    oDs.AcceptChanges();

                    //only for success
                    if (oReturnValue == CEnumerator.ReturnCode.Success)
                    {

                        //PREDECESSOR FQACC UPDATION 
                        if (oDs.Tables["INPUT_MAIN"].Columns.Contains("CAN_UPDATE_PRED_DETAILS"))
                        {
                            // A flag that does not parse becomes 0, which turns the predecessor
                            // update off for this row and for later rows until another row sets
                            // it.
                            Int32.TryParse(
                                oDs.Tables["INPUT_MAIN"].Rows[0]["CAN_UPDATE_PRED_DETAILS"].ToString(), out liPredUpdateFQACC
                            );
                        }

                        // liPredUpdateFQACC is declared outside the loop and is not reset. A value
                        // of 1 from an earlier row carries over to later rows that lack the
                        // column.
                        if (liPredUpdateFQACC == 1)
                        {                         
                            if (null == oDBManager)
                            {
                                oDBManager = new CDBManager(ref moBaton);
                            }

                            // The statement text comes from the TeamBank query bank, with the task
                            // id as its only parameter.
                            loParameters = new List<string>();            
                            loParameters.Add(oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString());
                            loColumns = new List<string>();
                            loColumns.Add(CSQLManager.GetSQL(CEnumerator.Modules.TeamBank, (int)CEnumerator.SQLQuery.TASKMANAGEMENT_TASK_PREDECESSOR_FQACC_UPDATION, loParameters));

                            
                            // A failure only adds a baton message. The row's recorded status stays
                            // Success and the field updates below still run.
                            if (oDBManager.ExecuteSQL(loColumns) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage((CEnumerator.Modules.TeamBank), (int)CEnumerator.NucleusMessageBank.TASK_EDIT_FQACC_PROPAGTION_CALC_ERROR));
                            }
                        }
                        

                        //FIELD UPDATION
                        loParameterDS = new DataSet();
                        // The SET clause starts empty for each successful row, so fragments never
                        // carry over between tasks.
                        lsSetStatement = string.Empty;

                        // Only columns with a value are added to the SET list, and they are joined
                        // with commas. If none apply, no update is run. IS_EXPORTABLE is always
                        // written as 1, never cleared.
                        if (oDs.Tables["INPUT_MAIN"].Select("IS_EXPORTABLE > 0").Length > 0)
                        {
                            loParameterDS = new DataSet();
                            // The value passed is the literal "1", not the row's own value. For
                            // example, a row with IS_EXPORTABLE 5 still writes 1.
                            CSQLManager.MakeParm(ref loParameterDS, "IS_EXPORTABLE", CEnumerator.DBManager.DataTypes.NumericType, "1");
                            // This append step repeats for each field. If IS_EXPORTABLE and
                            // TASK_LEVEL both qualify, their two fragments are joined as
                            // first,second in the order the checks appear.
                            if (lsSetStatement.Length > 0)
                            {
                                lsSetStatement = lsSetStatement + "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                            else
                            {
                                lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                        }

                        // A Select against a column that is missing from INPUT_MAIN throws, which
                        // ends the whole bulk run in the catch block.
                        if (oDs.Tables["INPUT_MAIN"].Select("PREDECESSORS <> ''").Length > 0)
                        {
                            loParameterDS = new DataSet();
                            // Each Select runs on the one-row INPUT_MAIN of oDs, so a match means
                            // Rows[0] holds the value being written.
                            CSQLManager.MakeParm(ref loParameterDS, "PREDECESSORS", CEnumerator.DBManager.DataTypes.StringType, oDs.Tables["INPUT_MAIN"].Rows[0]["PREDECESSORS"].ToString());
                            if (lsSetStatement.Length > 0)
                            {
                                lsSetStatement = lsSetStatement + "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                            else
                            {
                                lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                        }

                        if (oDs.Tables["INPUT_MAIN"].Select("PRED_TASK_IDS <> ''").Length > 0)
                        {
                            loParameterDS = new DataSet();
                            CSQLManager.MakeParm(ref loParameterDS, "PRED_TASK_IDS", CEnumerator.DBManager.DataTypes.StringType, oDs.Tables["INPUT_MAIN"].Rows[0]["PRED_TASK_IDS"].ToString());
                            if (lsSetStatement.Length > 0)
                            {
                                lsSetStatement = lsSetStatement + "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                            else
                            {
                                lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                        }

                        if (oDs.Tables["INPUT_MAIN"].Select("PRED_DETAILS <> ''").Length > 0)
                        {
                            loParameterDS = new DataSet();
                            CSQLManager.MakeParm(ref loParameterDS, "PRED_DETAILS", CEnumerator.DBManager.DataTypes.StringType, oDs.Tables["INPUT_MAIN"].Rows[0]["PRED_DETAILS"].ToString());
                            if (lsSetStatement.Length > 0)
                            {
                                lsSetStatement = lsSetStatement + "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                            else
                            {
                                lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                        }

                        // Only a level above zero is written; a level of 0 or below leaves the
                        // stored level unchanged.
                        if (oDs.Tables["INPUT_MAIN"].Select("TASK_LEVEL > 0").Length > 0)
                        {
                            loParameterDS = new DataSet();
                            CSQLManager.MakeParm(ref loParameterDS, "TASK_LEVEL", CEnumerator.DBManager.DataTypes.NumericType, oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_LEVEL"].ToString());
                            if (lsSetStatement.Length > 0)
                            {
                                lsSetStatement = lsSetStatement + "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                            else
                            {
                                lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                        }

                        // MSP_TASK_ID is tested as text but passed to the SET clause as a numeric
                        // parameter.
                        if (oDs.Tables["INPUT_MAIN"].Select("MSP_TASK_ID <> ''").Length > 0)
                        {
                            loParameterDS = new DataSet();
                            CSQLManager.MakeParm(ref loParameterDS, "MSP_TASK_ID", CEnumerator.DBManager.DataTypes.NumericType, oDs.Tables["INPUT_MAIN"].Rows[0]["MSP_TASK_ID"].ToString());
                            if (lsSetStatement.Length > 0)
                            {
                                lsSetStatement = lsSetStatement + "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                            else
                            {
                                lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParameterDS);
                            }
                        }

                        // An empty SET clause means no field qualified, so no SQL runs for this
                        // row.
                        if (lsSetStatement.Length > 0)
                        {
                            if (null == oDBManager)
                            {
                                oDBManager = new CDBManager(ref moBaton);
                            }

                            loParameters = new List<string>();
                            loParameters.Add(lsSetStatement);
                            loParameters.Add(oDs.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString());
                            loColumns = new List<string>();
                            // Query 1003 receives the SET clause and the task id in this order.
                            loColumns.Add(CSQLManager.GetSQL((CEnumerator.Modules.TeamBank), 1003, loParameters));

                            
                            // As with the predecessor update, a failure adds a baton message but
                            // does not change the row's recorded status.
                            if (oDBManager.ExecuteSQL(loColumns) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage((CEnumerator.Modules.BusinessLogic), (int)CEnumerator.NucleusMessageBank.TASK_EDIT_STATUS_PREDECESSOR));
                            }
                        }

                    }

                    // Merge matches on the primary key of INPUT_MAIN when one is defined, so the
                    // status columns update the existing input row. Without a key the row would be
                    // appended and later Select calls would see duplicates.
                    oDsInput.Tables["INPUT_MAIN"].Merge(oDs.Tables["INPUT_MAIN"]);

                }



                // Commits every merged status before the linking pass reads them back with Select.
                oDsInput.AcceptChanges();


                // Adds the SUC_TASKS column if missing, so the linking clone made below carries
                // it.
                if (false == oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Columns.Contains("SUC_TASKS"))
                {
                    oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Columns.Add("SUC_TASKS", typeof(Int32));
                }


                // The row count is read on each pass, but this loop adds no rows to
                // INPUT_TASK_LINKED_WBS, so every link row is visited exactly once.
                for (int liInd = 0; liInd < oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Rows.Count; liInd++)
                {
                    oDs = new DataSet();
                    // Clone copies structure only, so each link gets an empty DataSet that holds
                    // just its own link row and at most one main row.
                    oDs = oDsInput.Clone();
                    oDrNotOk = null;
                    // The link row's PROCESS_ID ties it to the main row edited in the first pass.
                    // A value that does not parse becomes 0.
                    Int32.TryParse(oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Rows[liInd]["PROCESS_ID"].ToString(), out liProcessId);



                    // Finds the main row with the same PROCESS_ID so the link can be skipped when
                    // the task edit failed.
                    oDrNotOk = oDsInput.Tables["INPUT_MAIN"].Select("PROCESS_ID = " + liProcessId);

                    // ImportRow copies the row's values into the clone, which has the same
                    // columns, including SUC_TASKS added above.
                    oDs.Tables["INPUT_TASK_LINKED_WBS"].ImportRow(
                        oDsInput.Tables["INPUT_TASK_LINKED_WBS"].Rows[liInd]
                    );

                    if (oDrNotOk != null && oDrNotOk.Length > 0)
                    {
                        oDs.Tables["INPUT_MAIN"].ImportRow(
                            oDrNotOk[0]
                        );
                    }


                    if (false == oDs.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                    {
                        oDs.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(Int32));
                    }
                    if (false == oDs.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                    {
                        oDs.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(String));
                    }


                    //If task not created, dont do anything
                    Int32.TryParse(oDs.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"].ToString(), out liTaskId);

                    // This compares the row's process status against -1, not a task id. Rows whose
                    // edit returned the ReturnCode value -1 are not linked. A missing INPUT_MAIN
                    // row throws on Rows[0] and ends the whole bulk run in the catch block.
                    if (liTaskId != -1)
                    {
                        // TaskLinking reads the link rows under the create table name, so the
                        // clone's table is renamed before the call. The rename only affects this
                        // per-row clone, not oDsInput.
                        oDs.Tables["INPUT_TASK_LINKED_WBS"].TableName = "INPUT_TASK_LINKED_WBS_CREATE";
                        // TaskLinking receives the one-link clone. Its result replaces
                        // oReturnValue, so when any link runs, the method returns the last link's
                        // result.
                        oReturnValue = TaskLinking(oDs);

                        // Starts empty here, unlike the edit pass, which seeds the message from
                        // the task copy's error column.
                        lsErrorMsg = string.Empty;
                        oTools.ManageMessage(liProcessId, ref lsErrorMsg);

                        // The row's status is overwritten with the linking result, so a row that
                        // was edited successfully but failed to link counts as failed in the final
                        // tally.
                        oDs.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)oReturnValue;

                        if (oReturnValue != CEnumerator.ReturnCode.Success)
                        {
                            // Linking errors are appended to any message left by the edit, so both
                            // failures stay visible on the row.
                            oDs.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = oDs.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"].ToString() + lsErrorMsg;
                        }

                        // Merged back into the caller's table as in the edit pass, so the final
                        // status calculation sees the linking outcome.
                        oDsInput.Tables["INPUT_MAIN"].Merge(oDs.Tables["INPUT_MAIN"]);
                    }
                }

                //After Task Linking
                loParameterDS = new DataSet();
                // The WBS is looked up from the first row's TASK_ID only. All rows are assumed to
                // belong to one structure, whose completion percentage is then recalculated once
                // after all edits and links.
                CSQLManager.MakeParm(ref loParameterDS, "TASK_ID", CEnumerator.DBManager.DataTypes.NumericType, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString());
                // liTaskId is reused here to hold the WBS_ID returned by the lookup, not a task
                // id. oDBManager is still the instance created at the top, since only the finally
                // block clears it.
                oDBManager.GetFieldValue("WBS_DETAILS", "WBS_ID", ref liTaskId, loParameterDS);

                //Update WBS Details
                UpdateWBSPercentage(liTaskId);

                if (liBulkOperationID > 0)
                {
                    orParameter = null;
                    // The final status is Success when no row failed, Error when every row failed,
                    // and Warning otherwise. For example, 10 rows with 3 failures gives Warning,
                    // and 10 of 10 failing gives Error.
                    orParameter = oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + (int)CEnumerator.ReturnCode.Success);
                    if (orParameter.Length == 0)
                    {
                        liBulkOperationStatus = (int)CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        if (orParameter.Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        {
                            liBulkOperationStatus = (int)CEnumerator.ReturnCode.Error;
                        }
                        else
                        {
                            liBulkOperationStatus = (int)CEnumerator.ReturnCode.Warning;
                        }

                    }
                    oDsInput2 = oUtility.GetSchemaBulkOperation();

                    oDr2 = oDsInput2.Tables["INPUT_MAIN"].NewRow();
                    oDr2["PROCESS_ID"] = 1;
                    oDr2["BULK_OPERATION_ID"] = liBulkOperationID;
                    // PROCESS_STATUS carries the int value of the ReturnCode chosen above.
                    oDr2["PROCESS_STATUS"] = liBulkOperationStatus;
                    oDsInput2.Tables["INPUT_MAIN"].Rows.Add(oDr2);

                    oUtility.UpdateBulkOperation(oDsInput2);

                }

                
            }
            catch (Exception odException)
            {
                // An exception stops the remaining rows. Rows already processed keep their status,
                // but the bulk operation record receives no final status.
                oReturnValue = CEnumerator.ReturnCode.Error;
                // A new list is used so the message detail carries only the exception text.
                lsMessageDetail = new List<string>();
                lsMessageDetail.Add(odException.Message);
                // The row being processed when the exception occurred is not merged back, so its
                // status columns in the caller's DataSet keep their earlier values.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, (int)CEnumerator.NucleusMessageBank.EDIT_ERROR, lsMessageDetail));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TimerEnd);
                // Only locals are cleared. oDsInput is a ref parameter and is not touched, so the
                // caller keeps the DataSet with every merged status and message.
                oDiagnostics = null;
                oTools = null;
                lsMessageDetail = null;
                oDs = null;
                oDsTaskInput = null;
                oDsSchema = null;
                oDr = null;
                loParameterDS = null;
                oDBManager = null;
                loColumns = null;
                oDsInput2 = null;
                oDr2 = null;
                oDrNotOk = null;
                oUtility = null;
            }

            // After an exception this is Error. Missing input and failed validation have already
            // returned from inside the try.
            return oReturnValue;
        }
    }
}
