/*
 * Schedules related-item attachments in bulk, one task at a time. The caller's INPUT_MAIN rows are
 * checked, and status and error columns are added to them. For each row, the inputs belonging to
 * its process are pulled out and copied into a fresh update-task request, which ManageTask runs.
 * The outcome is written back into the caller's row. Messages go to the shared moBaton rather than
 * being thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using static Wrench_Shared.CEnumerator.Task;
using static Wrench_Shared.CEnumerator.DiagnosisTrigger;
using static Wrench_Shared.CEnumerator.ProcessData;
using static Wrench_Shared.CEnumerator.Tag;
using static Wrench_Shared.CEnumerator.TeamMemberDetail;
using static Wrench_Shared.CEnumerator.TaskLog;
using static Wrench_Shared.CEnumerator.Flag;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.TaskAdHocAssignRule;
using static Wrench_Shared.CEnumerator.TaskDependency;
using static Wrench_Shared.CEnumerator.TaskParseRule;
using static Wrench_Shared.CEnumerator.TaskRecurrence;
using Wrench_Utilities;
using static Wrench_Shared.CStrings;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
using Operations = Wrench_Shared.CEnumerator.Task.Operations;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns the code of the last ManageTask call; if no row carried related items, the
        /// initial Failure is returned.
        /// </summary>
        public CEnumerator.ReturnCode BulkAttachRelatedItems(ref DataSet oDsInput)
        {
            CDiagnostics mWrenchDg = new CDiagnostics(ref moBaton);
            CTools mWrenchTools = new CTools(ref moBaton);
            // Starting at Failure makes both guard returns below report failure.
            CEnumerator.ReturnCode mnRetCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> mStringList = null;
            DataSet mDsInput;
            DataSet mDsTaskData;
            DataSet mDsUpdateTask;
            DataRow dtr;
            string mErrorMessage = string.Empty;
            int mnProcessId = 0;
            int mnTaskId = -1;

            try
            {
                mWrenchDg.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnMethodStart);

                // A missing or empty INPUT_MAIN table ends the call before any column is added to
                // the caller's data.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)ExceptionType.INSUFFICIENTARGUMENTS, null, 1),
                                                    "", -1, -1, "", (int)MessageLevel.Always, null, Wrench_Shared.CEnumerator.MessageType.Exception, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                    return mnRetCode;
                }

                // This path adds no message here, so any explanation comes from
                // ValidateDataBulkImport.
                if (ValidateDataBulkImport(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return mnRetCode;
                }

                // Rows the loop never schedules keep this default, because the loop writes status
                // only for scheduled rows.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add(new DataColumn("_PROCESS_STATUS_", typeof(int)) { DefaultValue = 1 }); // default to success

                // The column is added only when absent, so messages already in the caller's rows
                // are not cleared.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));

                // The schema is fetched once; each row takes its own copy so requests don't
                // accumulate earlier rows.
                mDsInput = GetSchemaUpdateTask();
                // The request carries the error column read back from it on a failure, as BulkEdit's schema copy does (CWorkBreakdownStructure.BulkUpdate).
                mDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));

                for (int idx = 0; idx < oDsInput.Tables["INPUT_MAIN"].Rows.Count; idx++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[idx]["TASK_ID"].ToString(), out mnTaskId);
                    mDsTaskData = new DataSet();

                    // An unparsable PROCESS_ID leaves 0, which is then passed to the lookup below.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[idx]["PROCESS_ID"].ToString(), out mnProcessId);

                    mDsTaskData = mWrenchTools.GetSingleProcessInputData<DataSet>(mnProcessId, oDsInput, true);

                    // Rows whose process has no related-item rows are skipped and left as they
                    // are.
                    if (mDsTaskData.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count > 0)
                    {
                        mDsUpdateTask = mDsInput.Copy();
                        dtr = mDsUpdateTask.Tables["INPUT_MAIN"].NewRow();
                        // Values come from the first INPUT_MAIN row of the filtered data, not
                        // directly from row idx.
                        dtr["PROCESS_ID"] = mDsTaskData.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        dtr["TASK_ID"] = mDsTaskData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"];
                        mDsUpdateTask.Tables["INPUT_MAIN"].Rows.Add(dtr);

                        mDsUpdateTask.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Merge(mDsTaskData.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"]);
                        mDsUpdateTask.AcceptChanges();

                        // Passed by ref so ManageTask can record its error in the copy's first
                        // INPUT_MAIN row, read below.
                        mnRetCode = ManageTask(ref mDsUpdateTask, Operations.Schedule);

                        oDsInput.Tables["INPUT_MAIN"].Rows[idx]["_PROCESS_STATUS_"] = (int)mnRetCode;
                        if (mnRetCode != CEnumerator.ReturnCode.Success)
                        {
                            mErrorMessage = mDsUpdateTask.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"].ToString();
                            // ManageMessage takes the text by ref and may rewrite it for this
                            // process before it is stored.
                            mWrenchTools.ManageMessage(mnProcessId, ref mErrorMessage);
                            oDsInput.Tables["INPUT_MAIN"].Rows[idx]["_NUCLEUS_ERROR_MESSAGE_"] = mErrorMessage;
                        }
                    }
                }
                // Commits the status and error edits, so the caller receives the rows as
                // Unchanged.
                oDsInput.AcceptChanges();
            }
            catch (Exception mrError)
            {
                // mnRetCode is not reset here, so the return still holds the last ManageTask
                // result or the initial Failure.
                mStringList = new List<string>();
                mStringList.Add(mrError.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)ExceptionType.BIZLOGIC_EXCEPTION, mStringList, 1),
                                                  "", -1, -1, "", (int)MessageLevel.Always, null, Wrench_Shared.CEnumerator.MessageType.Exception, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every exit, including the early guard returns.
                mWrenchDg.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnMethodEnd);
                mWrenchDg = null;
                mWrenchTools = null;
                mStringList = null;
                mDsTaskData = null;
                mDsUpdateTask = null;

                mDsInput = null;
                dtr = null;
            }
            return mnRetCode;
        }
    }
}
