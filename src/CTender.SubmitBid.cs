/*
 * Records a vendor's bid submission and handles what follows from it. SubmitBid validates the bid
 * and reads its header row for tender context. It then marks the bid header completed with a
 * submission time. If the bid was not already completed, it queues a tender-completed mail on a
 * background task under an administrator's baton, and it then logs the operation. Both methods
 * report problems through the shared moBaton message list, and the second method validates a bid
 * for attachment handling.
 */
using System.Collections.Generic;
using System.Data;
using System;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_DataContract;
using Wrench_Radar;
using System.Threading.Tasks;

namespace PelvaNix
{
    /// <summary>
    /// CTender class declaration, methods that will expose relavent to the CTender services and The Wrench Core Solution BizLogic
    /// </summary>
    public partial class CTender
    {

        /// <summary>
        /// The result becomes Successful as soon as the header update succeeds. Later failures in
        /// the mail or log steps add an error message to moBaton but leave the returned code as
        /// Successful.
        /// </summary>
        public ReturnCode SubmitBid(Wrench_DataContract.Tender.Bid oBid)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oRetVal = ReturnCode.Failure;
            CDBManager oDB = null;
            List<string> oParameters = null;
            List<string> oMessageVars = null;
            List<string> oQueries = null;
            CTools oTools = null;
            int iBidId = -1;
            int iTenderStatus = -1;
            int iTenderId = -1;
            int iProcessId = -1;
            int iOriginId = -1;
            List<string> parameters;
            string sTenderRefNo = string.Empty;
            DataSet oDS;
            List<Wrench_DataContract.Utilities.SQL> querySQL = null;
            Wrench_DataContract.Mail.MailList oMailList = null;
            Wrench_DataContract.Mail.MailRequest oMailRequest = null;
            CMail oMailThread = null;
            // Sent as the PROCESS_ID of the single mail list built below.
            int iChangeTypeMail = 1;
            DataSet oDsMailDetails = null;
            int ivendor_Status = -1;
            DataSet odsADMIN = null;
            // A separate baton, so the background mail insert runs under the first ADMIN user's
            // identity instead of the caller's.
            CBaton loBaton = new CBaton();
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDB = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMailThread = new CMail(ref moBaton);
                CUtility oUtil = new CUtility(ref moBaton);

                #region "Validations"
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, 2), "", -1, -1, "", 1, null, MessageType.Error);
                    return oRetVal;
                }

                if (ValidateSubmitBid(oBid) != ReturnCode.Success)
                    return oRetVal;

                // A null BID_ID leaves -1, and that value is still passed as the query parameter.
                iBidId = oBid.bidHeader.BID_ID != null ? (int)oBid.bidHeader.BID_ID : iBidId;
                oParameters = new List<string>();
                oParameters.Add(iBidId.ToString());
                querySQL = new List<Wrench_DataContract.Utilities.SQL>();
                querySQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.GetSQL(Modules.TENDER, CSQLManager.Tender.GetBidHeaderDetailsForDML),
                    Parameter = oParameters
                });
                
                oDS = new DataSet();

                oDS = oDB.GetData(querySQL, false);

                // Only the first row is read; if no row comes back, the submission stops with
                // message 3 before anything is written.
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    sTenderRefNo = oDS.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    // TryParse writes 0 on failure, so an empty or non-numeric column turns the -1
                    // default into 0, not -1.
                    Int32.TryParse(oDS.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                    Int32.TryParse(oDS.Tables[0].Rows[0]["TENDER_ID"].ToString(), out iTenderId);
                    Int32.TryParse(oDS.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
                    // The vendor status is captured before the update below sets it to Completed.
                    // This earlier value is what lets the mail check tell a first submission from
                    // a repeat one.
                    Int32.TryParse(oDS.Tables[0].Rows[0]["VENDOR_STATUS"].ToString(), out ivendor_Status);
                    Int32.TryParse(oDS.Tables[0].Rows[0]["TENDER_INT_REV_NO"].ToString(), out iProcessId);


                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, 3), "", -1, -1, "", 1, null, MessageType.Error);
                    return oRetVal;
                }

                #endregion

                #region "Base Data"

                DataSet oDSBaseData = new DataSet();

                // Builds the parameter table that GetSetStatement turns into the column
                // assignments. The submission time comes from CTools and is rendered using the
                // client time zone.
                CSQLManager.MakeParm(ref oDSBaseData, "VENDOR_STATUS", DBManager.DataTypes.IntType, ((int)Tender.DMLStatus.Completed).ToString(), DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDSBaseData, "SUBMITTED_ON", DBManager.DataTypes.DateTimeType, oTools.GetDate(TimeAccuracy.DFLTDateTimeFormat, false), DBManager.DBOperators.EqualTo);

                string sColValues = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSBaseData);

                oParameters = new List<string>();
                oQueries = new List<string>();

                // The parameter order matters: the SET clause first, then the bid id, to match the
                // UpdateBidHeader template.
                oParameters.Add(sColValues);
                oParameters.Add(iBidId.ToString());

                oQueries.Add(CSQLManager.GetSQL(Modules.TENDER, CSQLManager.Tender.UpdateBidHeader, oParameters));

                // The list always holds exactly one query here, so only the ExecuteSQL result
                // decides success.
                if (oQueries.Count > 0 && oDB.ExecuteSQL(oQueries) == ReturnCode.Successful)
                {
                    oRetVal = ReturnCode.Successful;

                    #region "Tender Completion - Mail Trigger"

                    #region "User Base Data"

                    // Mail is sent only when the bid was not already Completed. For example, a
                    // stored VENDOR_STATUS equal to Completed skips the whole mail block on
                    // resubmission.
                    if (ivendor_Status != (int)Tender.DMLStatus.Completed)
                    {
                        parameters = new List<string>();
                        parameters.Add("ADMIN");
                        querySQL = new List<Wrench_DataContract.Utilities.SQL>();
                        querySQL.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = CSQLManager.GetSQL(Modules.ADMIN, CSQLManager.Admin.GetUserDetails, parameters)
                        });
                        odsADMIN = new DataSet();
                        odsADMIN = oDB.GetData(querySQL, false);
                        if (odsADMIN != null && odsADMIN.Tables.Count > 0 && odsADMIN.Tables[0].Rows.Count > 0)
                        {
                            // Session fields are copied from the caller's baton, while the login
                            // and user identity come from the first ADMIN row.
                            loBaton.clientTimeZone = moBaton.clientTimeZone;
                            loBaton.msToken = moBaton.msToken;
                            // Convert.ToInt32 throws on a non-numeric value. The catch below
                            // records that error, but the method still returns Successful because
                            // the update already ran.
                            loBaton.miLoginId = Convert.ToInt32(odsADMIN.Tables[0].Rows[0]["LOGIN_ID"].ToString());
                            loBaton.msLoginName = odsADMIN.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                            loBaton.iServerId = moBaton.iServerId;
                            loBaton.msWorkStationID = moBaton.msWorkStationID;
                            loBaton.iUserId = Convert.ToInt32(odsADMIN.Tables[0].Rows[0]["USER_ID"].ToString());
                            loBaton.sUserName = odsADMIN.Tables[0].Rows[0]["USER_NAME"].ToString();
                            loBaton.Messages.ProcessId = moBaton.Messages.ProcessId;

                            #region "Tender Completed Mail trigger "


                            oMailRequest = new Wrench_DataContract.Mail.MailRequest();
                            oMailRequest.mailList = new List<Wrench_DataContract.Mail.MailList>();
                            oDsMailDetails = new DataSet();

                            Dictionary<string, List<string>>  mail_info = new Dictionary<string, List<string>>();
                            // The vendor's origin id and owner type travel as extra mail
                            // information, each as a single-item list.
                            mail_info.Add("VENDOR_ORIGIN_ID", new List<string>() { iOriginId.ToString() });
                            mail_info.Add("ORIGIN_TYPE", new List<string>() { ((int)Tender.BidOwner.Vendor).ToString() });

                            oMailList = new Wrench_DataContract.Mail.MailList();
                            oMailList.PROCESS_ID = iChangeTypeMail;
                            oMailList.mailHeader = new Wrench_DataContract.Mail.MailHeader
                            {
                                OBJECT_ID = new List<int>() { iTenderId },
                                OPERATION_ID = (int)CEnumerator.Operations.Tender,
                                SUB_OPERATION_ID = (int)CEnumerator.Tender.MailSubOperation.TenderCompleted,
                                EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailType.SuccessMsg,
                                CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.EBody,
                                ADDITIONAL_INFORMATION = mail_info
                            };

                            oMailRequest.mailList.Add(oMailList);

                            // FrameMailStructure fills oDsMailDetails by reference, and the insert
                            // only starts if that produced at least one row.
                            if (oMailThread.FrameMailStructure(oMailRequest, ref oDsMailDetails) == ReturnCode.Successful)
                            {
                                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                                {
                                    CUtility oUtil1 = new CUtility(ref moBaton);

                                    CMail oMailSender = new CMail(ref loBaton);
                                    // The task is not awaited, so SubmitBid can return before the
                                    // mail insert finishes. Exceptions thrown inside the task do
                                    // not reach the catch block of this method.
                                    System.Threading.Tasks.Task.Factory.StartNew(() => {
                                        oMailSender.MailOperationsBulk(CEnumerator.Mail.Operations.MAIL_INSERT, ref oDsMailDetails, true, true);
                                    });
                                }
                            }

                            #endregion
                        }
                    }


                    #endregion

                    // Logging runs after every successful header update, whether or not a mail was
                    // queued.
                    LogOperation(Tender.Operations.LOG_BUYER_TENDER, "Tender '" + sTenderRefNo + "' has been submitted.", iTenderId, iProcessId);

                    #endregion
                }

                #endregion

            }
            catch (Exception ex)
            {
                // The return code is not reset here, so an exception raised after the update still
                // yields Successful alongside this error message.
                oMessageVars = new List<string>();
                oMessageVars.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, 1, oMessageVars), "", -1, -1, "", 1, null, MessageType.Error);
            }
            finally
            {
                // The exit diagnosis is recorded on every path, including the early validation
                // returns inside the try block.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);

                oDiag = null;
                oDB = null;
                oMailThread = null;
                oTools = null;
                oMessageVars = null;
                oQueries = null;
                oDS = null;
                parameters = null;
                odsADMIN = null;
            }
            return oRetVal;
        }



        #region "Functions / Routines"

        /// <summary>
        /// Returns Successful only when the bid is non-null and CUtility.ValidateInputData does not
        /// report Failure; any exception turns the result into Failure with message 1.
        /// </summary>
        private ReturnCode ValidateDataManageBidAttachments(Wrench_DataContract.Tender.Bid oBid)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oRetVal = ReturnCode.Failure;
            List<string> oMessageVars = null;
            CUtility oUtil = null;
            try
            {
                oUtil = new CUtility(ref moBaton);
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, 2), "", -1, -1, "", 1, null, MessageType.Error);
                    return oRetVal;
                }

                // Only an explicit Failure rejects the bid, so any other code returned by
                // ValidateInputData lets validation pass.
                if (oUtil.ValidateInputData(oBid) == ReturnCode.Failure)
                    return oRetVal;

                oRetVal = ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oMessageVars = new List<string>();
                oMessageVars.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BATCH, 1, oMessageVars), "", -1, -1, "", 1, null, MessageType.Error);
                oRetVal = ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oMessageVars = null;
                oUtil = null;
            }
            return oRetVal;
        }

        #endregion

    }
}
