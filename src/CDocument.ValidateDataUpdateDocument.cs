/*
 * Checks the input DataSet for a document update before any processing. It runs
 * CTools.ValidateInputDataTable against expected column lists and non-null columns for a header
 * table, several optional correspondence, distribution and link/delink tables, and a
 * custom-property table. Messages from every check collect in a local list and are merged into
 * moBaton.Messages in the finally block, so they reach the baton whether validation passes, fails
 * or throws. The result is Failed if any check fails or an exception is caught, otherwise Success,
 * and diagnostics are bracketed with Start and End calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Wrench Document Method - ValidateDataUpdateDocument

        /// <summary>
        /// Returns only a code; callers read the reasons for a failure from moBaton.Messages, not
        /// from the return value.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateDocument(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Success;
            CTools oCTools = null;
            string sColumnHeader = string.Empty;
            string sNotNulls = string.Empty;
            List<Wrench_Shared.CMessage> oListCMessage = null;
            List<string> osMsgParameters;
            string sTableName = string.Empty;
            // Flags for optional tables start true, so a table that is skipped counts as passed in
            // the final check. The header flag starts false but is always assigned before it is
            // read.
            Boolean bcorrValidSuccessMain = true;
            Boolean bcorrCircuDisValidSuccess = false;
            Boolean bcorrLinkDelinkValidSuccess = false;
            Boolean bCorrTo = true;
            Boolean bCorrDistributionAdd = true;
            Boolean bCorrDistributionRemove = true;
            Boolean bCorrLink = true;
            Boolean bCorrDelink = true;

            try
            {
                #region Start of Diagnostics
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                #endregion

                #region Check input data to proceed
                // A null DataSet throws here, and the method's own catch turns that into a Failed
                // return with a message.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Wrench, 2, null, CEnumerator.LanguageCode.ENG));
                }
                // At least two tables are needed, so a DataSet holding only INPUT_MAIN is rejected
                // the same way through the catch.
                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WrenchDocuments, 36, null, CEnumerator.LanguageCode.ENG));
                }
                #endregion

                #region Initializing objects and values required for validation
                oCTools = new CTools(ref moBaton);
                oListCMessage = new List<CMessage>();
                #endregion

                #region Validate Input header parameters
                sTableName = "INPUT_MAIN";
                sColumnHeader = "PROCESS_ID,IDOC_ID,DOC_NO,REV_NO_VALUE,DOC_DESCRIPTION,SHEET_NO,SHEET_SIZE,NO_OF_SHEETS,DOC_STATUS,ORDER_ID,TEMPLATE_ID,REV_REQ,"
                              + "APP_STAT_CODE,CLIENT_REF,RECIVE_BACK_ON,APR_REQ_CODE,LCS_CODE,REV_SERIES_ID,USER_REV_NO_VALUE,GENO_KEY,CLIENT_DOC_NO,VENDOR_DOC_NO,"
                              + "INT_APPR_STATUS_CODE,EXPECTED_RCPT_DATE,EXT_AGENCY_TRN_NO,EXT_AGENCY_TRN_RCPT_DATE,PERCENTAGE_COMPLETED_DOC,USER_REV_NO_STATUS,OVERRIDEN_BY,"
                              + "TRANS_ID,IS_PUBLISHED,REV_NO_INDEX,END_OF_LIFE,DOC_WF_TEAM_ID,NEXT_LCS_CODE,NEXT_LCS_REV_SER_ID,NEXT_USER_REV_NO_VALUE,NEXT_USER_REV_NO_INDEX,"
                              + "NEXT_REV_OVERRIDDEN,SHOW_IN_MYDOC,IS_DEPENDENT,FETCH_MODE,FETCH_OPTION,USER_REV_SERIES_ID,USER_REV_NO_INDEX,USER_REV_COMMENTS,REV_REQ_INTERNAL,FILE_LAST_MODIFIED_ON,AUTOCAD_SPACE,DOC_ORIGIN_TYPE,DOC_ORIGIN,EXPECTED_RECEIVE_BACK_DATE";
                sNotNulls = "PROCESS_ID,IDOC_ID";
                // INPUT_MAIN is validated unconditionally. Its result, held in
                // bcorrCircuDisValidSuccess, gates every optional-table check below except
                // DOCUMENT_CUSTOM_PROPERTY.
                bcorrCircuDisValidSuccess = oCTools.ValidateInputDataTable(CEnumerator.Modules.Wrench, ref oListCMessage, ref oDsInput, sTableName, sColumnHeader, sNotNulls);

                sTableName = "INPUT_DOC_CORRESPONDENCE";
                sColumnHeader = "PROCESS_ID,IDOC_ID,MAIL_FROM,MAIL_TO,MAIL_CC,MAIL_BCC,MAIL_RECEIPT_DATE,MAIL_SUBJECT,MAIL_BODY,MAIL_DIRECTION,REPLY_REQUIRED,"
                              + "EXPECTED_REPLY_RECEIPT_DATE,HAS_ATTACHMENT,REPLY_STATUS,GROUP_CAPTION,REPLAY_RECEIPT_DATE,REPLAY_EXPECTED_FROM,LETTER_DATE,"
                              + "CORR_ISSUE_DATE,REPLY_RECEIVED_BY,CORR_RECEIPT_DATE,TO_BE_REPLIED_BY,EXPECTED_REPLY_DATE,"
                              + "CORR_MODE, CORR_SOURCE, IS_READ,FETCH_MODE,AGEING_DAYS_PRIORITY";

                sNotNulls = "PROCESS_ID,IDOC_ID";
                //for update correspondence data - this table is optional
                if (bcorrCircuDisValidSuccess && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                {
                    bcorrValidSuccessMain = oCTools.ValidateInputDataTable(CEnumerator.Modules.Wrench, ref oListCMessage, ref oDsInput, sTableName, sColumnHeader, sNotNulls);
                }

                sTableName = "CORRESPONDENCE_RECIPIENTS";
                sColumnHeader = "PROCESS_ID,RECIPIENTS_TYPE,RECIPIENTS,READ_STATUS,RECIPIENTS_MODE,GROUP_TYPE,GROUP_ID";
                // The non-null list is chosen by the same existence and row test that guards the
                // validation call below, so the strict list applies whenever that call runs.
                if (oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"] != null && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0)
                    sNotNulls = "PROCESS_ID,RECIPIENTS_TYPE,RECIPIENTS,RECIPIENTS_MODE,GROUP_TYPE";
                else
                    sNotNulls = string.Empty;
                // For example, with the header valid and 3 recipient rows, the table is validated
                // and bCorrTo takes the result. With 0 rows, bCorrTo stays true and no message is
                // added.
                if (bcorrCircuDisValidSuccess && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"] != null && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0)
                    bCorrTo = oCTools.ValidateInputDataTable(CEnumerator.Modules.Wrench, ref oListCMessage, ref oDsInput, sTableName, sColumnHeader, sNotNulls);


                sTableName = "INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD";
                sColumnHeader = "PROCESS_ID,DOC_TYPE,IDOC_ID,FILE_ID,IS_CHECKED,REMARKS";
                if (oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"] != null && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                    sNotNulls = "PROCESS_ID,DOC_TYPE,IDOC_ID,FILE_ID,IS_CHECKED";
                else
                    sNotNulls = string.Empty;
                if (bcorrCircuDisValidSuccess && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"] != null && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                    bCorrDistributionAdd = oCTools.ValidateInputDataTable(CEnumerator.Modules.Wrench, ref oListCMessage, ref oDsInput, sTableName, sColumnHeader, sNotNulls);

                
                sTableName = "INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE";
                sColumnHeader = "PROCESS_ID,DOC_TYPE,IDOC_ID,FILE_ID";
                // Removal rows demand fewer non-null columns than additions: DOC_TYPE is in the
                // column list but may be null here, and IS_CHECKED and REMARKS are not expected at
                // all.
                if (oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"] != null && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count > 0)
                    sNotNulls = "PROCESS_ID,IDOC_ID,FILE_ID";
                else
                    sNotNulls = string.Empty;
                if (bcorrCircuDisValidSuccess && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"] != null && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count > 0)
                    bCorrDistributionRemove = oCTools.ValidateInputDataTable(CEnumerator.Modules.Wrench, ref oListCMessage, ref oDsInput, sTableName, sColumnHeader, sNotNulls);

                sTableName = "INPUT_DOC_CORRESPONDENCE_LINK";
                sColumnHeader = "PROCESS_ID,CORR_ID";
                if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count > 0)
                    sNotNulls = "PROCESS_ID,CORR_ID";
                else
                    sNotNulls = string.Empty;
                // The link check calls the overload without a non-null argument, so sNotNulls
                // computed above is not passed to it.
                if (bcorrCircuDisValidSuccess && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count > 0)
                    bCorrLink = oCTools.ValidateInputDataTable(CEnumerator.Modules.Wrench, ref oListCMessage, ref oDsInput, sTableName, sColumnHeader);

                sTableName = "INPUT_DOC_CORRESPONDENCE_DELINK";
                sColumnHeader = "PROCESS_ID,CORR_ID";
                if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows.Count > 0)
                    sNotNulls = "PROCESS_ID,CORR_ID";
                else
                    sNotNulls = string.Empty;
                // The delink check mirrors the link check: same columns, same gating, and the same
                // overload without a non-null list.
                if (bcorrCircuDisValidSuccess && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows.Count > 0)
                    bCorrDelink = oCTools.ValidateInputDataTable(CEnumerator.Modules.Wrench, ref oListCMessage, ref oDsInput, sTableName, sColumnHeader);

                sTableName = "DOCUMENT_CUSTOM_PROPERTY";
                sColumnHeader = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";
                if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
                    sNotNulls = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                else
                    sNotNulls = string.Empty;
                // Unlike the other optional tables, DOCUMENT_CUSTOM_PROPERTY is validated even if
                // the header failed or the table is absent or empty. In that case the empty
                // non-null list is passed, and the outcome rests on how ValidateInputDataTable
                // treats such a table.
                bcorrLinkDelinkValidSuccess = oCTools.ValidateInputDataTable(CEnumerator.Modules.Wrench, ref oListCMessage, ref oDsInput, sTableName, sColumnHeader, sNotNulls);

                // All eight flags must be true for Success. If the header fails, the gated checks
                // are skipped and keep true, but the header flag alone still yields Failed.
                if (!(bCorrDistributionRemove && bCorrDistributionAdd && bcorrCircuDisValidSuccess && bcorrValidSuccessMain && bcorrLinkDelinkValidSuccess && bCorrTo && bCorrLink && bCorrDelink))
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                #endregion

            }
            catch (Exception e)
            {
                // Any exception, including the input checks thrown above, ends validation early
                // with Failed instead of propagating to the caller.
                eReturnCode = CEnumerator.ReturnCode.Failed;

                osMsgParameters = new List<string>();
                osMsgParameters.Add(e.Message);
                // The exception text is passed as the single parameter of the general Wrench
                // message 1 and added directly to the baton with a Failed code.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench, 1, osMsgParameters, CEnumerator.LanguageCode.ENG), "", -1, -1, "", 1, null, CEnumerator.MessageType.General, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                #region Merge the CMessage entries temporarily defined in local functions to FrameWork object
                // Merging in finally keeps messages from checks that completed before an
                // exception, and adds nothing when no check ran.
                if (oListCMessage != null && oListCMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(oListCMessage);
                }
                #endregion

                #region End of the Diagnostics
                // Ends the diagnosis started at entry, so the Start and End pair is emitted on
                // success, failure and exception paths alike.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                #endregion

                // Locals are released here after use; the return code is held in a value-type
                // variable and is unaffected.
                oCDiagnostics = null;
                oCTools = null;
                sColumnHeader = null;
                sNotNulls = null;
                oListCMessage = null;
                osMsgParameters = null;
                sTableName = null;
            }
            // Reached after finally, returning Success only when no exception occurred and every
            // flag in the combined check was true.
            return eReturnCode;
        }
        #endregion
    }
}
