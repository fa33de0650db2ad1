/*
 * Checks an input DataSet for the transaction-type management operation before any work is done,
 * and returns Success or Failure while posting messages to the shared baton. A null DataSet or one
 * with fewer than four tables is rejected. Otherwise six named tables are passed in turn to
 * CTools.ValidateInputDataTable, each with its own key column list and a mandatory column list.
 * For every table except INPUT_MAIN, that mandatory list is filled only when the table is present
 * and holds rows. Messages from those checks are collected in a local list and appended to the
 * baton's messages in the finally block, and diagnostic Start and End markers bracket the run.
 */
using System;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CProjects
    {

        /// <summary>
        /// Returns Success only when all six table checks succeed; a null DataSet, too few tables,
        /// an exception or any single failed check leaves the initial Failure in place.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageTranstype(DataSet oDsInput)
        {
            // Created before the try so the finally block can issue the End diagnosis that pairs
            // with the Start call below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Defaults to Failure so every path that does not reach the combined check at the end
            // reports failure.
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failure;
            string lsTableName = string.Empty;
            string lsMandatoryColumns = string.Empty;
            string lsPKColumns = string.Empty;
            // Collector passed by reference to each table check; it stays null when the input is
            // null, which the finally block guards against.
            System.Collections.Generic.List<CMessage> oMessages = null;
            System.Collections.Generic.List<string> loMessageParameters = null;
            bool lbInputMain = false;
            bool lbAddTranstype = false;
            bool lbUpdateTranstype = false;
            bool lbRemoveTranstypeInclDocs = false;
            bool lbAddTranstypeMailTmplList = false;
            bool lbRemoveTranstypeMailTmplList = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDsInput != null)
                {
                    oMessages = new System.Collections.Generic.List<CMessage>();
                    // A DataSet with three tables stops here with utilities message 36 before any
                    // table is inspected; having four or more does not by itself show that all six
                    // named tables exist.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 36), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        // The finally block still runs on this return; oMessages is empty at this
                        // point, so nothing extra is merged.
                        return enReturnCode;
                    }
                    else
                    {
                        CTools oTools = new CTools(ref moBaton);
                        // INPUT_MAIN always gets PROCESS_ID and ORDER_ID as both key and mandatory
                        // columns, unlike the later tables whose mandatory list depends on their
                        // content.
                        lsTableName = "INPUT_MAIN";
                        lsPKColumns = "PROCESS_ID,ORDER_ID";
                        lsMandatoryColumns = "PROCESS_ID,ORDER_ID";
                        // Each result goes into its own flag and the later checks run even when
                        // this one fails, so messages for every table are gathered in one pass.
                        lbInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, lsTableName, lsPKColumns, lsMandatoryColumns);

                        lsTableName = "ADD_TRANS_TYPE";
                        // The same variable is reused for every table, so it is reassigned before
                        // each check.
                        lsPKColumns = "PROCESS_ID,TRANS_TYPE_CODE,NUM_TEMPLATE_ID,REV_REQ_EXT_AGENCY_DOCS,IS_CLIENT_DOC_NO_MANDATORY,CONVERT_RPT_TO_PDF,START_SERIAL_NO,LAST_GENERATED_NO\r\n" +
                                     "                                ,IS_LCS_MANDATORY,DISTR_OPTION,OVERRIDE_DISTR_OPTION,REQ_MAIL_ATTACH_DISTR_USERS,ROUTE_ON_RELEASE\r\n" +
                                     "                                ,AGING_DAYS,ALLOW_MULT_TRANS_FOR_SAME_DOC_REV,SEND_MAILS_IN_BCC,REPORT_TEMPLATE_ID,TRANS_CATEGORY\r\n" +
                                     "                                ,CAN_OVERRIDE_DISTRIBUTION_LIST,AUTOMATIC_LIVE_COMMENTS,REF_DOC_DET_IN_COVERSHEET,RELEASE_MAIL_MODE\r\n" +
                                     "                                ,IS_TRANS_REPORT_MANDATORY,AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK,ALLOW_DOC_WITH_TRANS_LCS\r\n" +
                                     "                                ,ALLOW_DOC_WITH_SAME_LCS,USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE,EMAIL_ADDRESS,EMAIL_PWD\r\n" +
                                     "                                ,ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS,ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK,WRENCH_XCHANGE_ENABLED,DISTRIBUTION_LINK_EXPIRY_DAYS,RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER";
                        // Mandatory columns apply only when the table exists and has at least one
                        // row; for example, a DataSet without ADD_TRANS_TYPE, or with it empty,
                        // passes an empty mandatory list.
                        if (oDsInput.Tables.Contains("ADD_TRANS_TYPE") &&
                            oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count > 0)
                        {
                            lsMandatoryColumns = "PROCESS_ID,TRANS_TYPE_CODE,NUM_TEMPLATE_ID";
                        }
                        else
                        {
                            lsMandatoryColumns = string.Empty;
                        }

                        lbAddTranstype = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, lsTableName, lsPKColumns, lsMandatoryColumns);

                        lsTableName = "UPDATE_TRANS_TYPE";
                        // Names the same columns as the ADD_TRANS_TYPE list, and the same three
                        // columns become mandatory when rows are present.
                        lsPKColumns = "PROCESS_ID,TRANS_TYPE_CODE,NUM_TEMPLATE_ID,REV_REQ_EXT_AGENCY_DOCS,IS_CLIENT_DOC_NO_MANDATORY,CONVERT_RPT_TO_PDF\r\n" +
                                        "                        ,START_SERIAL_NO,LAST_GENERATED_NO,IS_LCS_MANDATORY,DISTR_OPTION,OVERRIDE_DISTR_OPTION,REQ_MAIL_ATTACH_DISTR_USERS\r\n" +
                                        "                        ,ROUTE_ON_RELEASE,AGING_DAYS,ALLOW_MULT_TRANS_FOR_SAME_DOC_REV,SEND_MAILS_IN_BCC,REPORT_TEMPLATE_ID,TRANS_CATEGORY\r\n" +
                                        "                        ,CAN_OVERRIDE_DISTRIBUTION_LIST,AUTOMATIC_LIVE_COMMENTS,REF_DOC_DET_IN_COVERSHEET,RELEASE_MAIL_MODE\r\n" +
                                        "                        ,IS_TRANS_REPORT_MANDATORY,AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK,ALLOW_DOC_WITH_TRANS_LCS\r\n" +
                                        "                        ,ALLOW_DOC_WITH_SAME_LCS,USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE,EMAIL_ADDRESS,EMAIL_PWD\r\n" +
                                        "                        ,ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS,ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK,WRENCH_XCHANGE_ENABLED,DISTRIBUTION_LINK_EXPIRY_DAYS,RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER";
                        if (oDsInput.Tables.Contains("UPDATE_TRANS_TYPE") &&
                            oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows.Count > 0)
                        {
                            lsMandatoryColumns = "PROCESS_ID,TRANS_TYPE_CODE,NUM_TEMPLATE_ID";
                        }
                        else
                        {
                            lsMandatoryColumns = string.Empty;
                        }

                        lbUpdateTranstype = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, lsTableName, lsPKColumns, lsMandatoryColumns);

                        lsTableName = "REMOVE_TRANS_TYPE";
                        lsPKColumns = "PROCESS_ID,TRANS_TYPE_CODE";
                        // Removal uses only the process and transaction-type code, which serve as
                        // both key and mandatory columns when rows exist.
                        if (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE") &&
                            oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows.Count > 0)
                        {
                            lsMandatoryColumns = "PROCESS_ID,TRANS_TYPE_CODE";
                        }
                        else
                        {
                            lsMandatoryColumns = string.Empty;
                        }

                        lbRemoveTranstypeInclDocs = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, lsTableName, lsPKColumns, lsMandatoryColumns);

                        lsTableName = "ADD_TRANS_TYPE_MAIL_TMPL";
                        // Each mail template row is identified by process, transaction type,
                        // operation and template, and all four are required when rows are present.
                        lsPKColumns = "PROCESS_ID,TRANS_TYPE_CODE,OPERATION_ID,MAIL_TMPL_ID";
                        if (oDsInput.Tables.Contains("ADD_TRANS_TYPE_MAIL_TMPL") &&
                            oDsInput.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows.Count > 0)
                        {
                            lsMandatoryColumns = "PROCESS_ID,TRANS_TYPE_CODE,OPERATION_ID,MAIL_TMPL_ID";
                        }
                        else
                        {
                            lsMandatoryColumns = string.Empty;
                        }

                        lbAddTranstypeMailTmplList = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, lsTableName, lsPKColumns, lsMandatoryColumns);

                        lsTableName = "REMOVE_TRANS_TYPE_MAIL_TMPL";
                        // Removal of a mail template entry is keyed by
                        // ORDER_TRANS_TYPE_MAIL_TMPL_ID rather than by transaction type and
                        // template.
                        lsPKColumns = "PROCESS_ID,ORDER_TRANS_TYPE_MAIL_TMPL_ID";
                        if (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE_MAIL_TMPL") &&
                            oDsInput.Tables["REMOVE_TRANS_TYPE_MAIL_TMPL"].Rows.Count > 0)
                        {
                            lsMandatoryColumns = "PROCESS_ID,ORDER_TRANS_TYPE_MAIL_TMPL_ID";
                        }
                        else
                        {
                            lsMandatoryColumns = string.Empty;
                        }

                        lbRemoveTranstypeMailTmplList = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, lsTableName, lsPKColumns, lsMandatoryColumns);

                        // Example: if every check passes except REMOVE_TRANS_TYPE_MAIL_TMPL, the
                        // condition is false and enReturnCode stays Failure, while messages from
                        // all six tables are still merged in finally.
                        if (lbInputMain && lbAddTranstype && lbUpdateTranstype && lbRemoveTranstypeInclDocs && lbAddTranstypeMailTmplList && lbRemoveTranstypeMailTmplList)
                        {
                            enReturnCode = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
                else
                {
                    //Invalid input. The operation requires an input dataset. Hence operation could not be performed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                }
            }
            catch (Exception exc)
            {
                //Validation of input dataset could not be completed. Error: {0}.
                loMessageParameters = new System.Collections.Generic.List<string>();
                // The exception text fills the single placeholder of PELVANIX message 1;
                // enReturnCode is still Failure here, so the method returns Failure.
                loMessageParameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX, 1, loMessageParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Runs on every exit, including the early return and the exception path, so
                // table-check messages are added after any message posted directly to the baton
                // above.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                // Closes the diagnostics bracket opened by the Start call at the top of the try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oMessages = null;
                lsPKColumns = null;
                loMessageParameters = null;
            }

            // Also reached after the catch; only the combined check above ever sets Success.
            return enReturnCode;
        }
    }
}
