/*
 * Checks the DataSet used to add a document, one table at a time, through
 * CTools.ValidateInputDataTable, and returns Success or Failed. INPUT_MAIN is checked first, with
 * a second column list that depends on DOC_TYPE. If that check passes and DOC_TYPE is
 * correspondence, the correspondence tables are checked next, and the DOCUMENT_CUSTOM_PROPERTY
 * table is checked last. Each validator call appends to one shared message list, which the finally
 * block copies into moBaton.Messages. Exceptions are caught and turned into a Failed result with
 * an error message on the same baton.
 */
namespace PelvaNix
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Collections.Generic;
    using Wrench_Shared;
    using Wrench_Utilities;
    using Wrench_DataContract;
    using Wrench_FileManager;
    using System.Linq;
    using System.Web;
    using Wrench_MessageBank;


    public partial class CDocument
    {
        #region Membervariable

        /// <summary>
        /// Validates input dataset used for adding Document
        /// </summary>
        /// <param name="oDsInput">Input dataset containing data for adding Document</param>
        /// <returns>Returns <seealso cref="CEnumerator.ReturnCode"/></returns>  
        private CEnumerator.ReturnCode ValidateDataAddDocument(DataSet oDsInput)
        {
            // Diagnostics share the class's baton; the entry trace is written in the try and the
            // exit trace in the finally, so both are logged even when validation throws.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            string sIPTable = string.Empty;
            string sIPColumn = string.Empty;
            string sMTColumn = string.Empty;
            List<CMessage> oMessageList = null;
            // All status flags start true, so a table that is never checked cannot by itself cause
            // the final result to be Failed.
            bool bIsINPUT_MAIN_Status = true;
            bool bIsCUSTOMCOLUMN_Status = true;
            List<string> oList = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Success;
            // -1 is only an initial value; TryParse overwrites it before any comparison is made.
            int docTypeVal = -1;
            bool bDOC_CORRESPONDENCE_Status = true;
            bool bINPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD_Status = true;
            bool bDOC_CORRESPONDENCE_LINK_Status = true;
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcedureEntry);
                // These throws happen inside the try, so the catch below turns them into Failed
                // plus a generic error message rather than letting them escape.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2, null, CEnumerator.MessageType.Error));
                }
                // At least two tables are required before any column checks run.
                if (oDsInput.Tables.Count < 2)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 36, null, CEnumerator.MessageType.Error));

                // The message list is created only after the guards, so on an early throw it is
                // still null and the finally block skips AddRange.
                oMessageList = new List<CMessage>();
                oTools = new CTools(ref moBaton);

                sIPTable = "INPUT_MAIN";
                // Full column list for INPUT_MAIN. Every name in the shorter sMTColumn lists below
                // also appears here.
                sIPColumn = "PROCESS_ID,"
                    + "DOC_TYPE,"
                    + "GENO_KEY,"
                    + "DOC_NO,"
                    + "DOC_DESCRIPTION,"
                    + "SHEET_NO,"
                    + "NO_OF_SHEETS,"
                    + "SHEET_SIZE,"
                    + "ORDER_ID,"
                    + "TEMPLATE_ID,"
                    + "REV_SERIES_ID,"
                    + "REV_NO_INDEX,"
                    + "USER_REV_SERIES_ID,"
                    + "USER_REV_NO_INDEX,"
                    + "USER_REV_NO_VALUE,"
                    + "LCS_CODE,"
                    + "AUTOCAD_SPACE,"
                    + "FILE_COMPOSITION,"
                    + "END_OF_LIFE,"
                    + "DOC_WF_TEAM_ID,"
                    + "FETCH_MODE,"
                    + "FETCH_OPTION,"
                    + "IS_RELEASED,"
                    + "CLIENT_DOC_NO,"
                    + "VENDOR_DOC_NO,"
                    + "INT_APPR_STATUS_CODE,"
                    + "WRENCH_DOC_ID,"
                    + "IS_PHYSICAL_FILE_AVAILABLE,"
                    + "EXT_AGENCY_TRN_NO,"
                    + "EXT_AGENCY_TRN_RCPT_DATE,"
                    + "IS_DEPENDENT,"
                    + "TEMPLATE_FILE_NAME,"
                    + "DOC_ORIGIN_TYPE,"
                    + "DOC_ORIGIN,"
                    + "FILE_ID,"
                    + "FILE_URL,"
                    + "FILE_NAME,"
                    + "SOURCE_FILE_LOCATION,IS_ENCRYPTED";
                // DOC_TYPE is read from the first row only. A missing INPUT_MAIN table (the name
                // indexer returns null) or an empty one throws here and ends in the catch. A
                // DBNull value is not null, but its ToString is empty, so TryParse fails and the
                // non-correspondence branch is taken. For example, " 7 " trims to "7" and parses
                // to 7, which is then compared with the correspondence value.
                if (oDsInput.Tables[sIPTable].Rows[0]["DOC_TYPE"] != null && int.TryParse(oDsInput.Tables[sIPTable].Rows[0]["DOC_TYPE"].ToString().Trim(), out docTypeVal) && docTypeVal == Convert.ToInt16(CDocument.Doc_Type.CORRESPONDENCE))
                {
                    // For correspondence, REV_SERIES_ID and REV_NO_INDEX are left out of the
                    // second list that is passed for non-correspondence documents.
                    sMTColumn = "PROCESS_ID,DOC_TYPE,GENO_KEY,SHEET_NO";
                }
                else
                {
                    sMTColumn = "PROCESS_ID,DOC_TYPE,GENO_KEY,SHEET_NO,REV_SERIES_ID,REV_NO_INDEX";
                }
                // The DataSet and message list are passed by ref; each call adds its findings to
                // oMessageList, and this result also decides whether the correspondence checks
                // run.
                bool bIsStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.DOCUMENT
                    , ref oMessageList
                    , ref oDsInput
                    , sIPTable
                    , sIPColumn
                    , sMTColumn);

                if (bIsStatus)
                {
                    // DOC_TYPE is parsed again after validation, because the validator received
                    // the DataSet by ref.
                    if (oDsInput.Tables[sIPTable].Rows[0]["DOC_TYPE"] != null && int.TryParse(oDsInput.Tables[sIPTable].Rows[0]["DOC_TYPE"].ToString().Trim(), out docTypeVal) && docTypeVal == Convert.ToInt16(CDocument.Doc_Type.CORRESPONDENCE))
                    {
                        // The correspondence detail table is checked with an empty second list,
                        // and its result is kept in bIsINPUT_MAIN_Status.
                        sIPTable = "INPUT_DOC_CORRESPONDENCE";
                        sIPColumn = "PROCESS_ID,"
                                +"MAIL_FROM,"
                                +"MAIL_TO,"
                                +"MAIL_CC,"
                                +"MAIL_BCC,"
                                +"MAIL_RECEIPT_DATE,"
                                +"MAIL_SUBJECT,"
                                +"MAIL_BODY,"
                                +"MAIL_DIRECTION,"
                                + "REPLY_REQUIRED,GROUP_CAPTION,"
                                + "EXPECTED_REPLY_RECEIPT_DATE,"
                                + "REPLAY_EXPECTED_FROM,"
                                + "LETTER_DATE,"
                                + "REPLY_RECEIVED_BY,"
                                + "CORR_ISSUE_DATE,"
                                + "CORR_RECEIPT_DATE,"
                                + "TO_BE_REPLIED_BY,"
                                + "EXPECTED_REPLY_DATE,"
                                + "AGEING_DAYS_PRIORITY,"
                                + " CORR_MODE,"
                                + " CORR_SOURCE"
                                + ", IS_READ,FETCH_MODE,FETCH_MAIL_INFO_ID";
                                sMTColumn = string.Empty;

                        bIsINPUT_MAIN_Status = oTools.ValidateInputDataTable(CEnumerator.Modules.DOCUMENT
                            , ref oMessageList
                            , ref oDsInput
                            , sIPTable
                            , sIPColumn
                            , sMTColumn);


                        // The recipients table is always validated for correspondence, but the
                        // second list is filled only when the table exists and has rows.
                        sIPTable = "CORRESPONDENCE_RECIPIENTS";
                        sIPColumn = "PROCESS_ID,RECIPIENTS_TYPE,RECIPIENTS,READ_STATUS,RECIPIENTS_MODE,GROUP_TYPE,GROUP_ID";

                        if (oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"] != null && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0)
                        {
                            sMTColumn = "PROCESS_ID"
                                        + ",RECIPIENTS_TYPE"
                                        + ",RECIPIENTS"
                                        + ",RECIPIENTS_MODE"
                                        + ",GROUP_TYPE";
                        }
                        else
                        {
                            sMTColumn = string.Empty;
                        }

                        // The recipients result is stored in bDOC_CORRESPONDENCE_Status.
                        bDOC_CORRESPONDENCE_Status = oTools.ValidateInputDataTable(CEnumerator.Modules.DOCUMENT
                            , ref oMessageList
                            , ref oDsInput
                            , sIPTable
                            , sIPColumn
                            , sMTColumn);

                        // The distribution-files table is validated only when it is present and
                        // has rows; otherwise its flag stays true.
                        if (oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"] != null && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                        {
                            sIPTable = "INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD";
                            sIPColumn = "PROCESS_ID,"
                                + "DOC_TYPE,"
                                + "IDOC_ID,"
                                + "FILE_ID,"
                                + "IS_CHECKED,REMARKS";

                            if (oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"] != null && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                            {
                                sMTColumn = "PROCESS_ID"
                                            + ",DOC_TYPE"
                                            + ",IS_CHECKED"
                                            + ",IDOC_ID"
                                            + ",FILE_ID";
                            }
                            else
                            {
                                sMTColumn = string.Empty;
                            }

                            bINPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD_Status = oTools.ValidateInputDataTable(CEnumerator.Modules.DOCUMENT
                                , ref oMessageList
                                , ref oDsInput
                                , sIPTable
                                , sIPColumn
                                , sMTColumn);
                        }


                        // The link table is validated only when it is present and has rows, and
                        // its call passes null as the last argument.
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count > 0)
                        {
                            sIPTable = "INPUT_DOC_CORRESPONDENCE_LINK";
                            sIPColumn = "PROCESS_ID,CORR_ID";

                            if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count > 0)
                            {
                                sMTColumn = "PROCESS_ID,CORR_ID";
                            }
                            else
                            {
                                sMTColumn = string.Empty;
                            }

                            bDOC_CORRESPONDENCE_LINK_Status = oTools.ValidateInputDataTable(CEnumerator.Modules.DOCUMENT
                                , ref oMessageList
                                , ref oDsInput
                                , sIPTable
                                , sIPColumn
                                , null);
                        }
                    }
                }

                // Enum ToString yields the member name, so the table name here is
                // DOCUMENT_CUSTOM_PROPERTY.
                sIPTable = CEnumerator.Modules.DOCUMENT.ToString() + "_CUSTOM_PROPERTY";

                sIPColumn = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";

                // The second list is supplied only when the custom property table has rows; an
                // absent or empty table is validated with an empty list.
                if (oDsInput.Tables[sIPTable] != null && oDsInput.Tables[sIPTable].Rows.Count > 0)
                {
                    sMTColumn = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                }
                else
                {
                    sMTColumn = string.Empty;
                }

                // This check runs for every document type and even when the INPUT_MAIN check
                // failed, so its messages are collected as well.
                bIsCUSTOMCOLUMN_Status = oTools.ValidateInputDataTable(CEnumerator.Modules.DOCUMENT
                    , ref oMessageList
                    , ref oDsInput
                    , sIPTable
                    , sIPColumn
                    , sMTColumn);

                // A single false flag makes the whole result Failed. Tables that were skipped
                // still hold true and do not affect the result.
                if ((!bIsStatus || !bINPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD_Status) || (!bIsINPUT_MAIN_Status) || !bIsCUSTOMCOLUMN_Status || !bDOC_CORRESPONDENCE_Status || !bDOC_CORRESPONDENCE_LINK_Status)
                    oReturnCode = CEnumerator.ReturnCode.Failed;
            }
            catch (Exception oEx)
            {
                // Every exception lands here, including the NucleusExceptions thrown above; its
                // text becomes the parameter of DOCUMENT message 1, which is added straight to the
                // baton.
                oReturnCode = CEnumerator.ReturnCode.Failed;
                oList = new List<string>();
                oList.Add(oEx.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, oList, CEnumerator.MessageType.Error));
            }
            finally
            {
                // Validation messages gathered before an exception are still passed on, after any
                // message added by the catch.
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    this.moBaton.Messages.AddRange(oMessageList);
                }

                // The exit trace pairs with the entry trace even on failure; the locals are then
                // cleared.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcedureExit);
                moDiag = null;
                oTools = null;
                sIPTable = null;
                sIPColumn = null;
                sMTColumn = null;
                oMessageList = null;
                oList = null;
            }
            // Success is returned only when no exception occurred and every status flag stayed
            // true.
            return oReturnCode;
        }

        #endregion
    }
}
