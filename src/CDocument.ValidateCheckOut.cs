/*
 * Decides whether the current user may check out a stored file, and builds and checks the input
 * tables for copy-related operations. ValidateCheckOut reads FILE_ID from the caller's INPUT_MAIN
 * table and blocks files in a live comment session. It then checks the file's properties,
 * check-out holder, upload status and permissions for its document type, and writes failure
 * reasons to moBaton.Messages before returning FaIL or Sucess. Most failed checks only clear a
 * flag, so several reasons can pile up before the final decision, while a few return at once.
 * GetSchemaRelease and GetSchemaCopyDocument return empty INPUT_MAIN tables keyed on PROCESS_ID,
 * and ValidateDataCopyDocument checks input against PROCESS_ID,FILE_ID keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using MsgBank = Wrench_MessageBank.CMsgManager;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Sucess only when the input is well formed and every later check leaves bProceed
        /// true; otherwise it returns FaIL and the reasons are in moBaton.Messages. The caller's
        /// DataSet can be changed here: a MAKE_WIP column may be added to INPUT_MAIN, and failure
        /// rows may be added to PROCESS_DETAILS. Exceptions never leave the method; they become a
        /// message and the result stays FaIL.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCheckOut(ref System.Data.DataSet oDsInput)
        {
            CDiagnostics oGenericdiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            CSecurity oSecurity = null;
            CTools moTools = null;
            // Starts as FaIL, so every early return and every caught exception yields FaIL unless
            // execution reaches the success assignment at the end of the try block.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FaIL;
            // Only a starting value; it is replaced by the file's DOC_TYPE before any branch reads
            // it.
            CEnumerator.Document.DocumentType eDocumentType = CEnumerator.Document.DocumentType.AD;
            DataSet oDsData = null;
            DataSet oDsExtRef = null;
            DataSet oDsCheckConfig = null;
            DataSet oDsErrInfo = null;
            DataTable oDtDocRef = null;
            List<string> sParams = null;
            List<string> sParams2 = null;
            string sOperation = string.Empty;
            string ExtRefDocNos = string.Empty;
            int iFileID = -1;
            int iExtDocID = -1;
            int iDocID = -1;
            int iDocStatus = -1;
            int iDocType = -1;
            int iProcessID = -1;
            int iIntRevNo = -1;
            int iUploadStatus = -1;
            // Cleared by any failed check without stopping the method, so later checks still run
            // and add their own messages; it alone decides the result at the end.
            bool bProceed = true;
            // Cleared when a user revision value matches the transmittal value, which suppresses
            // the internal revision check so that only one revision message is added.
            bool bProceedRev = true;
            // Set when any external reference fails a permission check; one summary message is
            // then added after the loop.
            bool bExtRefMatch = false;
            // Stays 0 unless the revision query returns a REVISION_STATUS column, so without that
            // column the INITIATED exemption can never apply.
            int iICNStatus = 0;
            int iVersionNo = 0;
            bool isTransInitiated = false;
            List<int> lstIDocIDs = new List<int>();

            try
            {
                oGenericdiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A missing DataSet, table or row, or a FILE_ID that is not an integer, throws
                // here; the catch block then wraps the text of message 2 inside message 1.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileID))
                {
                    throw new NucleusException(MsgBank.GetMessage(CEnumerator.Modules.DOM, 2, null, (int)CEnumerator.ErrorSeverity.High));
                }


                // A failed data check returns FaIL before any helper objects are created.
                if (ValidateDataCheckOut(oDsInput) != CEnumerator.ReturnCode.Sucess)
                {
                    return iReturn;
                }

                moDBManager = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                moTools = new CTools(ref moBaton);

                sOperation = "Check Out";

                // If PROCESS_ID is not an integer, TryParse sets iProcessID to 0 rather than
                // leaving -1, and that 0 is what gets written into PROCESS_DETAILS rows.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessID);

                //Added to fetch LiveCommentSession related files so that they can not be edited
                lstIDocIDs = new List<int>();
                // The list holds only this file, so the count test on the next line is met every
                // time.
                lstIDocIDs.Add(iFileID);
                // Check-out is refused only when the session lookup succeeds and reports that a
                // transaction has started; if the lookup itself does not return Sucess, validation
                // goes on.
                if (lstIDocIDs != null && lstIDocIDs.Count > 0 && CheckLiveCommentSessionExists(lstIDocIDs, ref isTransInitiated, true) == CEnumerator.ReturnCode.Sucess)
                {
                    if (isTransInitiated)
                    {
                        iReturn = CEnumerator.ReturnCode.FaIL;
                        return iReturn;
                    }
                }

                // With no property row for the file, message 19 is added and the method returns at
                // once, because every later step reads from this row.
                oDtDocRef = GetFileProperties(iFileID);
                if (oDtDocRef == null || oDtDocRef.Rows.Count < 1)
                {
                    bProceed = false;
                    moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 19, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                    return iReturn;
                }

                // When the file is already checked out, there are three outcomes. Another user
                // holds it: message 42 names that user and the method returns. The same user on a
                // different MAC_ID: message 43. The same user on the same machine: message 24.
                // Only the first returns at once; the other two just clear bProceed.
                if (oDtDocRef.Rows[0]["IS_CHECKEDOUT"].ToString().Equals("1"))
                {
                    if (!oDtDocRef.Rows[0]["COUT_BY"].ToString().Equals(moBaton.msLoginName))
                    {
                        bProceed = false;
                        sParams = new List<string>() { oDtDocRef.Rows[0]["COUT_BY_USER_NAME"].ToString() };
                        moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 42, sParams, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                        return iReturn;
                    }
                    else if (!oDtDocRef.Rows[0]["COUT_MCID"].ToString().Equals(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAC_ID"].ToString()))
                    {
                        bProceed = false;
                        moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 43, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                    }
                    else
                    {
                        bProceed = false;
                        moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 24, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                    }
                }

                // This is met every time here because an empty table returned earlier. The file
                // must be AVAILABLE_ON_SERVER, and a non-numeric UPLOAD_STATUS parses to 0 and is
                // compared as 0.
                if (oDtDocRef != null && oDtDocRef.Rows.Count > 0)
                {
                    int.TryParse(oDtDocRef.Rows[0]["UPLOAD_STATUS"].ToString(), out iUploadStatus);
                    if (iUploadStatus != (int)CEnumerator.Document.UploadStatus.AVAILABLE_ON_SERVER)
                    {
                        bProceed = false;
                        moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 121, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                    }
                }
                // DOC_TYPE selects the branch below; a non-numeric value becomes 0 cast to the
                // enum. A type outside the listed ones, CN and CM skips every type-specific check,
                // so the result rests on the earlier checks alone.
                int.TryParse(oDtDocRef.Rows[0]["DOC_TYPE"].ToString(), out iDocType);
                eDocumentType = (CEnumerator.Document.DocumentType)iDocType;
                if (eDocumentType == CEnumerator.Document.DocumentType.AD || eDocumentType == CEnumerator.Document.DocumentType.SD || eDocumentType == CEnumerator.Document.DocumentType.DD || eDocumentType == CEnumerator.Document.DocumentType.AD_PRC)
                {
                    // GET_DOCDTL is keyed by the file id, and FilterFields limits the result to
                    // the five columns read below.
                    sParams2 = new List<string>() { iFileID.ToString() };


                    oDsData = moDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOM, (int)CEnumerator.DOM.Queries.GET_DOCDTL, sParams2), "IDOC_ID,DOC_NO,DOC_STATUS,INT_REV_NO,VERSION_NO"), false);
                    // Without a detail row the document id is unknown, so message 195 is added and
                    // the method returns.
                    if (oDsData == null || oDsData.Tables.Count < 1 || oDsData.Tables[0].Rows.Count < 1)
                    {
                        bProceed = false;
                        moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 195, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                        return iReturn;
                    }
                    int.TryParse(oDsData.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iDocID);
                    // This document's DOC_NO is kept to be written into PROCESS_DETAILS if the
                    // internal revision check fails.
                    ExtRefDocNos = oDsData.Tables[0].Rows[0]["DOC_NO"].ToString();
                    int.TryParse(oDsData.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                    int.TryParse(oDsData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                    int.TryParse(oDsData.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);

                    // This call passes DocumentType.SP whatever eDocumentType is; a false result
                    // only clears bProceed.
                    if (!CanUserDoThisOperation(iDocID, moBaton.msLoginName, CEnumerator.Document.Operations.CHECKOUT, iIntRevNo, iVersionNo, CEnumerator.Document.DocumentType.SP))
                    {
                        bProceed = false;
                    }
                    // A WIP document also needs OTHERS_WIP_CHECKOUT, on top of the type-specific
                    // permission below.
                    if (iDocStatus == (int)CEnumerator.Document.Status.WIP && oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iDocID, CEnumerator.Document.Security.OTHERS_WIP_CHECKOUT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Sucess)
                    {
                        bProceed = false;
                    }

                    // Types other than DD need CHECKOUT permission and also go through the
                    // external reference and revision checks; DD only needs DD_CHECKOUT, in the
                    // else branch.
                    if (eDocumentType != CEnumerator.Document.DocumentType.DD)
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iDocID, CEnumerator.Document.Security.CHECKOUT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Sucess)
                        {
                            bProceed = false;
                        }

                        // Fills oDsExtRef with the documents this one references; each row
                        // supplies IDOC_ID and DOC_STATUS.
                        GetExternalRefDetails(iDocID, ref oDsExtRef);

                        if (oDsExtRef != null && oDsExtRef.Tables.Count > 0 && oDsExtRef.Tables[0].Rows.Count > 0)
                        {
                            // The loop does not stop at the first failure, so every reference is
                            // checked, and one reference can add two PROCESS_DETAILS rows if it
                            // fails both tests.
                            for (var iCtr = 0; iCtr < oDsExtRef.Tables[0].Rows.Count; iCtr++)
                            {
                                int.TryParse(oDsExtRef.Tables[0].Rows[iCtr]["IDOC_ID"].ToString(), out iExtDocID);
                                // Each referenced document needs CREATE_NEW_REVISION. A failure is
                                // logged with the text of the most recent entry in
                                // moBaton.Messages and error code -1.
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iExtDocID, CEnumerator.Document.Security.CREATE_NEW_REVISION, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Sucess)
                                {
                                    bExtRefMatch = true;
                                    moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sOperation, CEnumerator.Objects.DOCUMENT, iExtDocID, "", CEnumerator.ReturnCode.FaIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Custom);
                                }
                                // DOC_STATUS is compared as the string form of the enum's integer
                                // value, and an OBSOLETE reference also needs CHECKOUT_OBSO_ER.
                                if (oDsExtRef.Tables[0].Rows[iCtr]["DOC_STATUS"].ToString().Equals(((int)CEnumerator.Document.Status.OBSOLETE).ToString()) && oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iExtDocID, CEnumerator.Document.Security.CHECKOUT_OBSO_ER, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Sucess)
                                {
                                    bExtRefMatch = true;
                                    moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sOperation, CEnumerator.Objects.DOCUMENT, iExtDocID, "", CEnumerator.ReturnCode.FaIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Custom);
                                }
                            }
                        }
                        // One message 57 covers any number of failed references. When any
                        // reference failed, the revision number checks in the else branch are
                        // skipped entirely.
                        if (bExtRefMatch)
                        {
                            bProceed = false;
                            moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 57, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                        }
                        else
                        {
                            sParams2 = new List<string>() { iDocID.ToString() };
                            oDsErrInfo = new DataSet();
                            // The query is keyed by the document id and returns the document's and
                            // the transmittal's revision values side by side; an empty result
                            // skips all revision checks without any message.
                            oDsErrInfo = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.IR, (int)CEnumerator.IR.Queries.GET_FILEDATA_TO_CHECK_INT_REV_NO, sParams2), false);
                            if (oDsErrInfo != null && oDsErrInfo.Tables.Count > 0 && oDsErrInfo.Tables[0].Rows.Count > 0)
                            {
                                // A FINAL document gets MAKE_WIP = 1 written into the caller's
                                // first INPUT_MAIN row, adding an int column if it is missing.
                                // This happens before the revision checks and stays in place even
                                // if validation later fails.
                                if (oDsErrInfo.Tables[0].Rows[0]["DOC_STATUS"].ToString().Equals(((int)CEnumerator.Document.Status.FINAL).ToString()))
                                {
                                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAKE_WIP"))
                                    {
                                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAKE_WIP", typeof(int));
                                    }
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAKE_WIP"] = 1;
                                }

                                // The user revision value must differ from the transmittal's only
                                // when ALLOW_MULT_DOC_REV is not "1"; otherwise the check goes
                                // straight to the internal revision comparison.
                                if (!oDsErrInfo.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals("1"))
                                {

                                    if (oDsErrInfo.Tables[0].Columns.Contains("REVISION_STATUS"))
                                    {
                                        int.TryParse(oDsErrInfo.Tables[0].Rows[0]["REVISION_STATUS"].ToString(), out iICNStatus);
                                    }
                                    // INPUT_MAIN must have a USER_REV_NO_VALUE column, because
                                    // reading a missing column throws and ends in the catch.
                                    // Example: input "B", transmittal "B" and a status other than
                                    // INITIATED gives message 211; an INITIATED change note lets
                                    // the same values pass.
                                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0)
                                    {
                                        if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString() == oDsErrInfo.Tables[0].Rows[0]["USER_REV_NO_VALUE_TRANS"].ToString()) && iICNStatus != (int)CEnumerator.ChangeNote.Status.INITIATED)
                                        {
                                            bProceed = false;
                                            bProceedRev = false;
                                            moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 211, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                                        }

                                    }
                                    else
                                    {
                                        // With no user value supplied, the document's stored value
                                        // is compared instead, and a match gives message 384 with
                                        // no INITIATED exemption.
                                        if (oDsErrInfo.Tables[0].Rows[0]["USER_REV_NO_VALUE_DOC"].ToString() == oDsErrInfo.Tables[0].Rows[0]["USER_REV_NO_VALUE_TRANS"].ToString())
                                        {
                                            bProceed = false;
                                            bProceedRev = false;
                                            moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 384, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                                        }
                                    }
                                }
                                // The non-short-circuit & evaluates both sides, and both must be
                                // true. Example: INT_REV_NO_DOC 3 and INT_REV_NO_TRANS 3 with no
                                // earlier revision message gives message 210 and a PROCESS_DETAILS
                                // row; 3 against 2 passes.
                                if (oDsErrInfo.Tables[0].Rows[0]["INT_REV_NO_DOC"].ToString() == oDsErrInfo.Tables[0].Rows[0]["INT_REV_NO_TRANS"].ToString() & bProceedRev)
                                {
                                    bProceed = false;
                                    moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 210, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                                    moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"],
                                            iProcessID,
                                            sOperation,
                                            CEnumerator.Objects.DOCUMENT, iDocID,
                                            ExtRefDocNos,
                                            CEnumerator.ReturnCode.FaIL,
                                            moBaton.Messages[moBaton.Messages.Count - 1].ToString(),
                                            MsgBank.GetErrorCode(CEnumerator.Modules.DOM, 210), CEnumerator.ErrorType.Custom);
                                }
                            }

                        }

                    }
                    else
                    {
                        // DD documents need only DD_CHECKOUT in place of CHECKOUT and the
                        // reference and revision checks.
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iDocID, CEnumerator.Document.Security.DD_CHECKOUT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Sucess)
                        {
                            bProceed = false;
                        }
                    }

                    // This runs for all four listed types: an OBSOLETE document also needs
                    // CHECKOUT_OBSO_ER.
                    if (iDocStatus == (int)CEnumerator.Document.Status.OBSOLETE && oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iDocID, CEnumerator.Document.Security.CHECKOUT_OBSO_ER, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Sucess)
                    {
                        bProceed = false;
                    }
                }
                else if (eDocumentType == CEnumerator.Document.DocumentType.CN)
                {
                    // Looks up TRANS_STATUS in TRANSMITTAL_MST for the row whose REPORT_FILE_ID is
                    // this file. The value is stored in iProcessID, replacing the PROCESS_ID
                    // parsed from the input; a failed lookup gives message 260 and returns.
                    oDsCheckConfig = new DataSet();
                    CSQLManager.MakeParm(ref oDsCheckConfig, "REPORT_FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (moDBManager.GetFieldValue<int>("TRANSMITTAL_MST", "TRANS_STATUS", ref iProcessID, oDsCheckConfig) != CEnumerator.ReturnCode.Sucess)
                    {
                        bProceed = false;
                        moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 260, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                        return iReturn;
                    }
                    // A positive status allows check-out only for admin users, with message 58
                    // otherwise; zero or below needs TRANSMITTAL CREATE_CHECKOUT, checked with
                    // object id -1.
                    if (iProcessID > 0)
                    {
                        if (!moTools.IsAdminUser(moBaton.msLoginName))
                        {
                            bProceed = false;
                            moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 58, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                        }
                    }
                    else
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, -1, CEnumerator.Transmittal.Security.CREATE_CHECKOUT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Sucess)
                        {
                            bProceed = false;
                        }
                    }

                }
                else if (eDocumentType == CEnumerator.Document.DocumentType.CM)
                {
                    // Finds the change note linked to this file in DOC_INFO_ASSO, filtered by
                    // FILE_ID and LINK_OBJECT_TYPE CHANGENOTE. The LINK_OBJECT_ID found is stored
                    // in iDocType; a failed lookup gives message 258 and returns.
                    oDsCheckConfig = new DataSet();
                    CSQLManager.MakeParm(ref oDsCheckConfig, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsCheckConfig, "LINK_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Objects.CHANGENOTE).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (moDBManager.GetFieldValue<int>("DOC_INFO_ASSO", "LINK_OBJECT_ID", ref iDocType, oDsCheckConfig) != CEnumerator.ReturnCode.Sucess)
                    {
                        bProceed = false;
                        moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 258, null, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
                        return iReturn;
                    }


                    // iDocType now holds the linked change note id, and the user needs REVISE on
                    // that change note.
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.CHANGENOTE, iDocType, CEnumerator.ChangeNote.Security.REVISE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Sucess)
                    {
                        bProceed = false;
                    }

                }
                // This is the only place Sucess is set, so any cleared flag from any branch above
                // gives FaIL.
                if (bProceed)
                {
                    iReturn = CEnumerator.ReturnCode.Sucess;
                }
            }
            catch (Exception ex)
            {

                // The exception text becomes the parameter of message 1. Because success is
                // assigned only as the last step of the try block, any exception leaves the result
                // at FaIL.
                sParams = new List<string>() { ex.Message };
                moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 1, sParams, (int)CEnumerator.ErrorSeverity.High), "", (int)CEnumerator.Objects.MODULE, -1, "", (int)CEnumerator.ErrorSeverity.High);
            }
            finally
            {
                // The finally block also runs on every early return, so the Exit diagnosis is
                // recorded once for each call, whatever the path.
                oGenericdiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oGenericdiagnostics = null;
                moDBManager = null;
                oSecurity = null;
                oDsCheckConfig = null;
                oDtDocRef = null;
                oDsExtRef = null;
                sParams2 = null;
                sParams = null;
                moTools = null;
                oDsData = null;
                oDsErrInfo = null;
                lstIDocIDs = null;
            }
            return iReturn;
        }
        #region COPY_DOCUMENT

        /// <summary>
        /// Builds an empty INPUT_MAIN table with six columns for callers to fill; there is no
        /// catch, so exceptions from the column helper reach the caller after the Exit diagnosis.
        /// </summary>
        public DataSet GetSchemaRelease()
           {
            CDiagnostics oGenericdiagnostics = new CDiagnostics(ref moBaton);
            DataTable dt1 = null;
            DataSet ods = null;
            try
            {
                oGenericdiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                dt1 = new DataTable();
                ods = new DataSet();
                dt1.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dt1, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, true, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt1, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMBER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt1, "REMARKS", CEnumerator.DBManager.DataTypes.TEXT, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt1, "SEND_CORRESPONDENCE", CEnumerator.DBManager.DataTypes.NUMBER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt1, "CORRESPONDENCE_ACCESS_KEY", CEnumerator.DBManager.DataTypes.TEXT, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt1, "CORRESPONDENCE_ACCESS_KEY_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, true, false, null, null, null, false, false, 0);

                ods.Tables.Add(dt1);
                // With PROCESS_ID as primary key, each process id can appear only once; adding a
                // second row with the same id throws a ConstraintException.
                ods.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { ods.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Setting dt1 to null releases only the local reference; the table stays inside
                // the returned DataSet.
                oGenericdiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oGenericdiagnostics = null;
                dt1 = null;
            }
            return ods;
        }

        /// <summary>
        /// Builds an empty INPUT_MAIN table with PROCESS_ID, FILE_ID and
        /// COPY_CORRESPONDENCE_AS_EML, keyed on PROCESS_ID, in the same way as GetSchemaRelease.
        /// </summary>
        public DataSet GetSchemaCopyDocument()
        {
            CDiagnostics oGenericdiagnostics = new CDiagnostics(ref moBaton);
            DataSet ods = null;
            DataTable dt1 = null;
            try
            {
                oGenericdiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                dt1 = new DataTable();
                ods = new DataSet();
                dt1.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dt1, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, true, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt1, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt1, "COPY_CORRESPONDENCE_AS_EML", CEnumerator.DBManager.DataTypes.NUMBER, true, false, null, null, null, false, false, 0);
                ods.Tables.Add(dt1);
                ods.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { ods.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oGenericdiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oGenericdiagnostics = null;
                dt1 = null;
            }
            return ods;
        }
        /// <summary>
        /// Returns Sucess only when ValidateInputDataTable accepts INPUT_MAIN; null input adds
        /// message 2 and returns FaIL, and exceptions become message 1.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDataCopyDocument(DataSet oDsInput)
        {
            CDiagnostics oGenericdiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iProceed = CEnumerator.ReturnCode.FaIL;
            string sTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            string sUniqueKey = string.Empty;
            List<CMessage> oMessages = null;
            List<string> sParams = null;
            try
            {
                oGenericdiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // An input with no tables adds message 36 from the CERTIFICATION module but
                    // does not stop; the table validator's result still decides the return value.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.CERTIFICATION, 36, null, (int)CEnumerator.ErrorSeverity.High));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    // The validator is given the composite PROCESS_ID,FILE_ID key for both its
                    // primary key and unique key checks.
                    sPrimaryKey = "PROCESS_ID,FILE_ID";
                    sUniqueKey = "PROCESS_ID,FILE_ID";

                    // Validation messages go into the local oMessages list, not straight into
                    // moBaton, and are merged in the finally block.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.DOM, ref oMessages, ref oDsInput, sTableName, sPrimaryKey, sUniqueKey))
                    {
                        iProceed = CEnumerator.ReturnCode.Sucess;
                    }
                }
                else
                {
                    moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 2, null, (int)CEnumerator.ErrorSeverity.High));
                }
            }
            catch (Exception ex)
            {
                sParams = new List<string>() { ex.Message };
                moBaton.Messages.Add(MsgBank.GetMessage(CEnumerator.Modules.DOM, 1, sParams, (int)CEnumerator.ErrorSeverity.High));
            }
            finally
            {
                // Because the finally block runs after the catch, the local validation messages
                // are appended after any exception message; for example, a failure part way
                // through gives message 1 first, then the validator's messages.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oGenericdiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oGenericdiagnostics = null;
                oMessages = null;
                sParams = null;
            }
            return iProceed;
        }
        #endregion 
    }
}
