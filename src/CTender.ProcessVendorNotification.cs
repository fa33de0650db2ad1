/*
 * Builds and sends vendor mails for a tender's bids, closes a reverse bid on request, and returns
 * the reverse bid list while starting the automatic close in the background. The two mail methods
 * follow one path: read the tender's bid rows (USER_ID, BID_ID), build one MailList per bid, and
 * turn the request into a mail dataset with FrameMailStructure. That dataset is then handed to
 * MailOperationsBulk, either inline or on an unawaited task that runs on a copied baton. Outcomes
 * are reported through the shared moBaton messages and ProcessStatus, and the return code is
 * Success only when the end of the try block is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract;
using E_Enumerator = Wrench_Shared.CEnumerator;
using Wrench_DataContract.Mail;
using System.Threading.Tasks;
using Wrench_DataContract.Utilities;
using Tender = Wrench_Shared.CEnumerator.Tender;
using Mail = Wrench_Shared.CEnumerator.Mail;

namespace PelvaNix
{
    public partial class CTender
    {

        #region Public Methods

        /// <summary>
        /// Sends the caller's MESSAGE to the user of every bid on the tender. It returns Failure
        /// with a message when input is missing or the tender has no bids. It also returns Failure
        /// when framing or the inline send fails, and in those cases it queues nothing.
        /// </summary>
        public E_Enumerator.ReturnCode ProcessVendorNotification(Wrench_DataContract.Tender.Tender oVendorNotification)
        {
            E_Enumerator.ReturnCode _retCode = E_Enumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CMail oMailThread;
            List<string> lsTransactionTableList = null;
            int iBidID = -1;
            List<string> lsTenderQuery = null;
            DataSet oDsBidDetail = null;

            MailRequest moMailJobSchema = null;
            MailList moMailList;
            DataSet dsMailDetails=null;
            int iMailJobCount = 1;
            CMail oLazyWrenchMail = new CMail(ref moBaton);
            DataSet oDsMailSchema=null;
            DataRow orowMailSchema;
            int iMailID = -1;
            int iMailProcessID = 1;
            int iTenderID = -1;
            try
            {
                oDiagnostic.WrenchDiagnosis(E_Enumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // A null request is rejected before any database work, and ProcessStatus is left
                // unchanged.
                if (oVendorNotification == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.INPUT_PARAMETER_INVALID, null), "", -1, -1, "", 1);
                    return _retCode;
                }

                if (string.IsNullOrEmpty(oVendorNotification.tenderMail.MESSAGE))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.INPUT_PARAMETER_INVALID, null), "", -1, -1, "", 1);
                    return _retCode;
                }
                iTenderID = (int)oVendorNotification.tenderMail.TENDER_ID;

                lsTransactionTableList = new List<string>();
                lsTransactionTableList.Add(iTenderID.ToString());
                oDsBidDetail = new DataSet();
                

                // Only USER_ID and BID_ID are kept from the bid query, and those are the two
                // columns the loop below reads.
                oDsBidDetail = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL((int)E_Enumerator.Modules.BIZ_TENDER, (int)E_Enumerator.SQLBank.Tender.SELECT_TENDER_BID_DETAILS_FOR_TENDER_ID, lsTransactionTableList), "USER_ID,BID_ID"));
                if (oDsBidDetail == null || oDsBidDetail.Tables.Count < 1 || oDsBidDetail.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.DATA_NOT_AVAILABLE, null), "", -1, -1, "", 1);
                    return _retCode;
                }

                moMailJobSchema = new MailRequest();
                moMailJobSchema.mailList = new List<MailList>();
                for (int iCount = 0; iCount < oDsBidDetail.Tables[0].Rows.Count; iCount++)
                {
                    iBidID = -1;
                    // TryParse writes 0 on failure, so an unparsable BID_ID is sent as 0 rather
                    // than -1.
                    int.TryParse(oDsBidDetail.Tables[0].Rows[iCount]["BID_ID"].ToString(), out iBidID);
                    moMailList = new MailList();
                    // iMailJobCount is 1, so PROCESS_ID is the 1-based row position: rows 0, 1 and
                    // 2 get ids 1, 2 and 3.
                    moMailList.PROCESS_ID = (iMailJobCount + iCount);
                    moMailList.mailHeader = new MailHeader
                    {
                        OBJECT_ID = new List<int> { iTenderID },
                        OPERATION_ID = (int)Tender.ENQUIRY,
                        SUB_OPERATION_ID = (int)Tender.VENDOR_NOTIFICATION,
                        EXT_MAIL_TYPE = (int)E_Enumerator.Mail.ExtMailOperationType.SEND,
                        SUB_OBJECT_ID = new List<int> { iBidID },
                        CONTENT_TYPE = (int)E_Enumerator.Content.Text,
                        MESSAGE = oVendorNotification.tenderMail.MESSAGE
                    };
                    moMailList.mailInternalUsers = new List<MailInternalUser>();
                    moMailList.mailInternalUsers.Add(new MailInternalUser
                    {
                        USER_ID = Convert.ToInt32((oDsBidDetail.Tables[0].Rows[iCount]["USER_ID"]).ToString()),
                        MAIL_MODE = (int)E_Enumerator.Mail.ExtMailMethodType.FROM
                    });
                    moMailJobSchema.mailList.Add(moMailList);
                }

                // Send Mail
                dsMailDetails = new DataSet();
                // A framing failure returns Failure without adding a message of its own.
                if (oLazyWrenchMail.FrameMailStructure(moMailJobSchema, ref dsMailDetails) != E_Enumerator.ReturnCode.Success)
                {
                    return _retCode;
                }
                if (dsMailDetails != null && dsMailDetails.Tables.Count > 0 && dsMailDetails.Tables[0].Rows.Count > 0)
                {
                    // The send runs inline here, so a send failure reaches the caller before
                    // anything is queued.
                    if (oLazyWrenchMail.MailOperationsBulk(E_Enumerator.Mail.Operations.SEND, ref dsMailDetails, true, false) != E_Enumerator.ReturnCode.Success)
                    {
                        // MAIL_FAILED is added only when the baton holds no messages yet, so a
                        // message added by the mail layer is kept as the visible reason.
                        if (moBaton.Messages.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_MAIL, (int)Mail.MAIL_FAILED, null), "", -1, -1, "", 1);
                            moBaton.Messages.ProcessStatus = -1;
                        }
                        return _retCode;
                    }

                    // Add Lazy Wrench Mail to Queue
                    oDsMailSchema = new DataSet();
                    // The schema is expected to contain an INPUT_MAIN table, and one row is added
                    // to it for each sent mail below.
                    oLazyWrenchMail.GetInputSchema(E_Enumerator.Mail.Operations.LAZY_WRENCH_MAIL, ref oDsMailSchema);
                    iMailProcessID = 1;
                    for (int dsCnt = 0; dsCnt < dsMailDetails.Tables[0].Rows.Count; dsCnt++)
                    {
                        // iMailID is reset only when the column exists. Without a MAIL_ID column
                        // it stays at its initial -1, and no row is queued.
                        if (dsMailDetails.Tables[0].Columns.Contains("MAIL_ID"))
                        {
                            iMailID = -1;
                            int.TryParse(dsMailDetails.Tables[0].Rows[dsCnt]["MAIL_ID"].ToString(), out iMailID);
                        }
                        if (iMailID > 0)
                        {
                            orowMailSchema = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            // PROCESS_ID follows the framed row position, not the count of queued
                            // rows. If only rows 0 and 2 have a MAIL_ID above 0, they get ids 1
                            // and 3.
                            orowMailSchema["PROCESS_ID"] = (iMailProcessID + dsCnt);
                            orowMailSchema["MAIL_ID"] = iMailID;
                            orowMailSchema["SEND_RECEIVE"] = E_Enumerator.Mail.MailOperationType.SEND;
                            orowMailSchema["EXT_MAIL_TYPE"] = (int)E_Enumerator.Mail.ExtMailOperationType.CLOSE;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(orowMailSchema);
                        }
                    }
                    CUtility oUtility = new CUtility(ref moBaton);
                    // The task works on a copy of the baton, so it does not share the caller's
                    // baton, but it still carries the caller's user.
                    CBaton oThreadBaton = oUtility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref oThreadBaton);
                    // The queueing task is not awaited, so Success is returned before it runs, and
                    // any failure inside it is not seen here.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(E_Enumerator.Mail.Operations.LAZY_WRENCH_MAIL, ref oDsMailSchema, true, true);
                    });
                }

                // Also reached when framing produced no rows, in which case nothing was sent or
                // queued.
                _retCode = E_Enumerator.ReturnCode.Success;

            }
            catch (Exception e)
            {
                lsTenderQuery = new List<string>();
                lsTenderQuery.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.ERROR_ID, lsTenderQuery), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(E_Enumerator.DiagnosisTrigger.End);
                oDiagnostic = null;
                oDBManager = null;
                lsTenderQuery = null;
            }

            return _retCode;
        }

        /// <summary>
        /// Closes the bids of one tender on demand, unless the tender is cancelled or already
        /// closed. It then mails each bidder a close notice on a background task. Once AutoCloseBid
        /// has passed, the result is Success whether or not any mail is framed.
        /// </summary>
        public E_Enumerator.ReturnCode CloseReverseBid(Wrench_DataContract.Tender.Tender oCloseTender)
        {
            E_Enumerator.ReturnCode _retCode = E_Enumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CMail oMailThread;
            List<string> lsTransactionTableList = null;
            int iBidID = -1;
            DataSet oDsMailDetails = null;
            MailList oMoMailList = null;
            MailRequest oMailJobSchema = null;
            CMail oLazyWrenchMail = new CMail(ref moBaton);
            int iMailJobCount = 1;
            List<LogDetails> loMailLogList = new List<LogDetails>();
            List<string> lsTenderQuery = null;
            DataSet oDsBidDetail = null;
            int iTenderID = -1;
            DataSet oDsTenderStatus;
            int iTenderStatusID = -1;
            int iReturnValue;
            try
            {
                oDiagnostic.WrenchDiagnosis(E_Enumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                oLazyWrenchMail = new CMail(ref moBaton);

                if (oCloseTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.INPUT_PARAMETER_INVALID, null), "", -1, -1, "", 1);
                    return _retCode;
                }
                // A null TENDER_ID leaves iTenderID at -1, and the status lookup and close then
                // run with -1.
                if (oCloseTender.tenderDetails.TENDER_ID != null)
                    iTenderID = (int)oCloseTender.tenderDetails.TENDER_ID;

                oDsTenderStatus = new DataSet();
                CSQLManager.MakeParm(ref oDsTenderStatus, "TENDER_ID", E_Enumerator.DBManager.DataTypes.STRING, iTenderID.ToString(), E_Enumerator.DBManager.DBOperators.OPERATOR_EQUALS);
                // TENDER_STATUS is read from TENDER_DTL for this TENDER_ID, which is passed as a
                // string parameter.
                oDBManager.GetFieldValue<int>("TENDER_DTL", "TENDER_STATUS", ref iTenderStatusID, oDsTenderStatus);
                if (iTenderStatusID == (int)E_Enumerator.Tender.TenderStatus.CANCEL)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.TENDER_CANCELLED, null), "", -1, -1, "", 1);
                    return _retCode;
                }
                if (iTenderStatusID == (int)E_Enumerator.Tender.TenderStatus.CLOSED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.ALRDAY_CLOSED, null), "", -1, -1, "", 1);
                    return _retCode;
                }
                // The return code is compared by its numeric value. Only -1 stops here, and any
                // other value goes on to the mails.
                iReturnValue = (int)AutoCloseBid(true, iTenderID);
                if (iReturnValue == -1)
                {
                    return E_Enumerator.ReturnCode.Failure;
                }

                lsTransactionTableList = new List<string>();
                lsTransactionTableList.Add(iTenderID.ToString());
                oDsBidDetail = new DataSet();
                oDsBidDetail = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL((int)E_Enumerator.Modules.BIZ_TENDER, (int)E_Enumerator.SQLBank.Tender.SELECT_TENDER_BID_DETAILS_FOR_TENDER_ID, lsTransactionTableList), "USER_ID,BID_ID"));

                // A tender with no bid rows still returns Success after the close.
                if (oDsBidDetail != null && oDsBidDetail.Tables.Count > 0 && oDsBidDetail.Tables[0].Rows.Count > 0)
                {
                    oMailJobSchema = new MailRequest();
                    oMailJobSchema.mailList = new List<MailList>();
                    for (int iCount = 0; iCount < oDsBidDetail.Tables[0].Rows.Count; iCount++)
                    {
                        iBidID = -1;
                        int.TryParse(oDsBidDetail.Tables[0].Rows[iCount]["BID_ID"].ToString(), out iBidID);
                        oMoMailList = new MailList();
                        // Mail ids are 1-based row positions, as in ProcessVendorNotification.
                        oMoMailList.PROCESS_ID = (iMailJobCount + iCount);
                        oMoMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { iTenderID },
                            OPERATION_ID = (int)Tender.ENQUIRY,
                            SUB_OPERATION_ID = (int)Tender.VENDOR_BID_CLOSE,
                            EXT_MAIL_TYPE = (int)E_Enumerator.Mail.ExtMailOperationType.CLOSE,
                            SUB_OBJECT_ID = new List<int> { iBidID },
                           CONTENT_TYPE = (int)E_Enumerator.Content.Text
                        };

                        oMoMailList.mailInternalUsers = new List<MailInternalUser>();
                        oMoMailList.mailInternalUsers.Add(new MailInternalUser
                        {
                            USER_ID = Convert.ToInt32((oDsBidDetail.Tables[0].Rows[iCount]["USER_ID"]).ToString()),
                            MAIL_MODE = (int)E_Enumerator.Mail.ExtMailMethodType.FROM
                        });
                        oMailJobSchema.mailList.Add(oMoMailList);
                    }

                    // Send Mail
                    oDsMailDetails = new DataSet();

                    // When framing fails or yields no rows, no mail is sent and the result is
                    // still Success.
                    if (oLazyWrenchMail.FrameMailStructure(oMailJobSchema, ref oDsMailDetails) == E_Enumerator.ReturnCode.Success && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {
                        CUtility oUtility = new CUtility(ref moBaton);
                        CBaton oThreadBaton = oUtility.CopyBaton(moBaton);
                        oMailThread = new CMail(ref oThreadBaton);
                        // The send runs on a copied baton in a task that nobody awaits, so send
                        // errors never reach this method's return code.
                        Task.Factory.StartNew(() =>
                        {
                            oMailThread.MailOperationsBulk(E_Enumerator.Mail.Operations.SEND, ref oDsMailDetails, true, true);
                        });
                    }
                }

                _retCode = E_Enumerator.ReturnCode.Success;

            }
            catch (Exception e)
            {
                lsTenderQuery = new List<string>();
                lsTenderQuery.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.ERROR_ID, lsTenderQuery), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(E_Enumerator.DiagnosisTrigger.End);
                oDiagnostic = null;
                oDBManager = null;
                lsTenderQuery = null;
                oDsBidDetail = null;
            }

            return _retCode;
        }

        #endregion

        /// <summary>
        /// Returns the reverse bid list for the current user under the key TENDER_VENDOR_LIST. Each
        /// call also starts ProcessReverseBidAutoClose on a background task, so listing is what
        /// triggers the automatic close.
        /// </summary>
        public DataResponse GetVendorReverseBidList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            List<string> lsTransactionTableList = null;
            List<string> lsFilterData = null;
            Dictionary<string, string> dSqlDic = null;
            DataResponse cCResponseSocial = new DataResponse();
            string sDynamicKeys = string.Empty;
            string sFilterCondition = string.Empty;
            long iStartPage = -1;
            CUtility oUtility = null;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiagnostic.WrenchDiagnosis(E_Enumerator.DiagnosisTrigger.Start);
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.INPUT_PARAMETER_INVALID, null), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return cCResponseSocial;
                }

                for (int iCount = 0; iCount < oDataRequest.objectProperties.Count; iCount++)
                {
                    // Matching is case-insensitive. If ORIGIN_ID occurs more than once, the last
                    // long value wins, and a value that is not a long is ignored, leaving -1.
                    if (oDataRequest.objectProperties[iCount].PROPERTY is string && (((string)oDataRequest.objectProperties[iCount].PROPERTY).ToUpper()) == "ORIGIN_ID")
                    {
                        if (oDataRequest.objectProperties[iCount].PROPERTY_VALUE is long)
                            iStartPage = (long)oDataRequest.objectProperties[iCount].PROPERTY_VALUE;
                    }
                }
                oUtility = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    // A condition text X becomes " AND ( X )", and an empty condition adds
                    // nothing.
                    if (sFilterCondition.Length > 0)
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                }
                CDBManager oCDBManager = new CDBManager(ref moBaton);
                lsTransactionTableList = new List<string>();
                lsTransactionTableList.Add(iStartPage.ToString());

                // An empty string is added in place of a filter, so the language field and user id
                // stay at the same list positions either way.
                if (sFilterCondition.Length > 0)
                    lsTransactionTableList.Add(sFilterCondition);
                else
                    lsTransactionTableList.Add(string.Empty);

                // The list order is origin id, filter text, the language-specific DESCRIPTION
                // field, then the baton's user id.
                lsTransactionTableList.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                lsTransactionTableList.Add(moBaton.iUserId.ToString());

                cCResponseSocial = new DataResponse();
                dSqlDic = new Dictionary<string, string>();
                dSqlDic.Add("TENDER_VENDOR_LIST", CSQLManager.GetSQL((int)E_Enumerator.Modules.BIZ_TENDER, (int)E_Enumerator.SQLBank.Tender.SELECT_VENDOR_REV_BID_LIST, lsTransactionTableList));
                cCResponseSocial = oCDBManager.GetData(dSqlDic, false);
                // ProcessStatus is set to 1 once GetData returns, whatever the data holds.
                moBaton.Messages.ProcessStatus = 1;

                oUtility = new CUtility(ref moBaton);
                CBaton oThreadBaton = oUtility.CopyBaton(moBaton);
                // A separate CTender on a copied baton runs the auto-close, so its messages do not
                // land in this request's baton.
                CTender oTenderThread = new CTender(ref oThreadBaton);

                // This task is started on every listing call and is not awaited. Its return code
                // is discarded, and the list is returned without waiting for the close to finish.
                Task.Factory.StartNew(() =>
                {
                    oTenderThread.ProcessReverseBidAutoClose();
                });
            }
            catch (Exception e)
            {
                lsFilterData = new List<string>();
                lsFilterData.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)E_Enumerator.Modules.BIZ_TENDER, (int)Tender.ERROR_ID, lsFilterData), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(E_Enumerator.DiagnosisTrigger.End);
                oDiagnostic = null;
                lsFilterData = null;
                lsTransactionTableList = null;
                dSqlDic = null;
                oUtility = null;
            }
            return cCResponseSocial;
        }
    }
}
