/*
 * Checks an input DataSet before notification changes for a task genealogy are applied. The main
 * table is validated first, then each of the six user and group notification add, update and
 * delete tables that has rows, all through CTools.ValidateInputDataTable. Validation messages
 * build up in a local list, and the finally block appends them to the baton's messages, so they
 * reach the caller even after an exception. The method returns Success only when the main table
 * and every table it checked pass, and Failed otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Wrench_Shared;
using Wrench_DataContract;
using CT = Wrench_Utilities.CTools;
using CE = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Validates the input Tables before proceeding with DataManagementNotification.
        /// </summary>
        /// <param name="odsInputData">Input tables holding the main record and the notification changes.</param>
        /// <returns>Success when every supplied table is valid, otherwise Failed.</returns>
        private CE.ReturnCode ValidateDataManageNotificationForTaskGenealogy(DataSet odsInputData)
        {
            Wrench_Utilities.CDiagnostics oWBSfDiagnostic = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            // Starts as Failed, so every early exit returns Failed: null input, an invalid main
            // table, or an exception.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            List<CMessage> oValidationMessages = null;
            string sTableName = string.Empty;
            string sRequiredColumns = string.Empty;
            string sAllColumns = string.Empty;
            // Each flag starts true so that a table with no rows, which is never validated, does
            // not block Success.
            bool bValidAdd = true;
            bool bValidUpdate = true;
            bool bValidDelete = true;
            bool bValidAddGN = true;
            bool bValidUpdateGN = true;
            bool bValidDeleteGN = true;

            try
            {
                // Opens the diagnostic span that the Finish call in the finally block closes.
                oWBSfDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (odsInputData != null)
                {
                    oValidationMessages = new List<CMessage>();

                    // A short table count only records a message and does not stop the method. If
                    // a named table is missing, DataTableCollection's string indexer returns null,
                    // the Rows access below throws, and the catch block turns that into a message
                    // and a Failed result.
                    if (odsInputData.Tables.Count < 7)
                    {
                        oValidationMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CE.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, 24, null, 1));
                    }

                    oTools = new Wrench_Utilities.CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sAllColumns = "PROCESS_ID,GENO_KEY";
                    sRequiredColumns = "PROCESS_ID,GENO_KEY";

                    // Messages are passed by ref, so this call and each later one append to the
                    // same list. This result gates all the notification checks: if the main table
                    // fails, none of them run.
                    bool bValid = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, ref oValidationMessages, ref odsInputData, sTableName, sAllColumns, sRequiredColumns, null);

                    if (bValid)
                    {
                        // Tables with zero rows are skipped. An add, update or delete set can be
                        // empty without causing a failure.
                        if (odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows.Count > 0)
                        {
                            StringBuilder sbAllColumns = new StringBuilder();

                            sTableName = "INPUT_ADD_TASK_GENO_USER_NOTIFICATION";
                            sbAllColumns.Append("LOGIN_NAME,NOTIFICATION_EVENT_TYPE,ON_EVENT,BEFORE_EVENT,AFTER_EVENT,ON_DELAY_EVENT");
                            sAllColumns = sbAllColumns.ToString();
                            // A user notification add must name its process, the login and the
                            // event type. The ON, BEFORE, AFTER and ON_DELAY event columns are
                            // allowed but not required.
                            sRequiredColumns = "PROCESS_ID,LOGIN_NAME,NOTIFICATION_EVENT_TYPE";

                            bValidAdd = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, ref oValidationMessages, ref odsInputData, sTableName, sAllColumns, sRequiredColumns, null);
                        }

                        if (bValid && odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows.Count > 0)
                        {
                            StringBuilder sbAllColumns = new StringBuilder();

                            sTableName = "INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION";
                            sbAllColumns.Append("NOTIFICATION_GENO_ID,ON_EVENT,BEFORE_EVENT,AFTER_EVENT,ON_DELAY_EVENT");
                            sAllColumns = sbAllColumns.ToString();
                            // An update is keyed on the existing notification's id rather than on
                            // the login.
                            sRequiredColumns = "PROCESS_ID,NOTIFICATION_GENO_ID";

                            bValidUpdate = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, ref oValidationMessages, ref odsInputData, sTableName, sAllColumns, sRequiredColumns, null);
                        }

                        if (bValid && odsInputData.Tables["INPUT_DELETE_TASK_GENO_USER_NOTIFICATION"].Rows.Count > 0)
                        {
                            sTableName = "INPUT_DELETE_TASK_GENO_USER_NOTIFICATION";
                            // A delete needs only the process and the notification id, and no
                            // other columns are allowed.
                            sAllColumns = "PROCESS_ID,NOTIFICATION_GENO_ID";
                            sRequiredColumns = "PROCESS_ID,NOTIFICATION_GENO_ID";

                            bValidDelete = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, ref oValidationMessages, ref odsInputData, sTableName, sAllColumns, sRequiredColumns, null);

                        }

                        if (bValid && odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count > 0)
                        {
                            StringBuilder sbAllColumns = new StringBuilder();

                            sTableName = "INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION";
                            sbAllColumns.Append("GROUP_CODE,NOTIFICATION_EVENT_TYPE,ON_EVENT,BEFORE_EVENT,AFTER_EVENT,ON_DELAY_EVENT");
                            sAllColumns = sbAllColumns.ToString();
                            // The group add mirrors the user add, with GROUP_CODE in place of
                            // LOGIN_NAME.
                            sRequiredColumns = "PROCESS_ID,GROUP_CODE,NOTIFICATION_EVENT_TYPE";

                            bValidAddGN = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, ref oValidationMessages, ref odsInputData, sTableName, sAllColumns, sRequiredColumns, null);

                        }

                        if (bValid && odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count > 0)
                        {
                            StringBuilder sbAllColumns = new StringBuilder();

                            sTableName = "INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION";
                            sbAllColumns.Append("NOTIFICATION_GENO_ID,ON_EVENT,BEFORE_EVENT,AFTER_EVENT,ON_DELAY_EVENT");
                            sAllColumns = sbAllColumns.ToString();
                            sRequiredColumns = "PROCESS_ID,NOTIFICATION_GENO_ID";

                            bValidUpdateGN = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, ref oValidationMessages, ref odsInputData, sTableName, sAllColumns, sRequiredColumns, null);
                        }

                        if (bValid && odsInputData.Tables["INPUT_DELETE_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count > 0)
                        {
                            sTableName = "INPUT_DELETE_TASK_GENO_GROUP_NOTIFICATION";
                            sAllColumns = "PROCESS_ID,NOTIFICATION_GENO_ID";
                            sRequiredColumns = "PROCESS_ID,NOTIFICATION_GENO_ID";

                            bValidDeleteGN = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, ref oValidationMessages, ref odsInputData, sTableName, sAllColumns, sRequiredColumns, null);

                        }

                        // All seven flags must be true. For example, if the main table passes but
                        // a populated update-user table fails, bValidUpdate is false and the
                        // method returns Failed. The remaining tables are still checked, so their
                        // messages are still collected.
                        if (bValid && bValidAddGN && bValidDelete && bValidAdd && bValidDeleteGN && bValidUpdateGN && bValidUpdate)
                        {
                            nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                        }
                    }
                }
                else
                {
                    // For null input the message goes straight to the baton. oValidationMessages
                    // stays null, so the finally block adds nothing more.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CE.Modules.PELVANIX_WORK_BREAKDOWN_STRUCTURE, 2, null, 1));
                }
            }
            catch (Exception ex)
            {
                // Only the exception text is kept, and nReturnCode stays Failed.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // This runs on every path, so messages gathered before an exception are kept. Null
                // input and an empty list add nothing.
                if (oValidationMessages != null && oValidationMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oValidationMessages);
                }
                // Closes the diagnostic span even when validation threw.
                oWBSfDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                // Clears the local references. The return value depends only on nReturnCode.
                oValidationMessages = null;
                oWBSfDiagnostic = null;
                oTools = null;
            }
            return nReturnCode;
        }
    }
}
