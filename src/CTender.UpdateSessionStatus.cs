/*
 * Advances a tender's bidding session and reports the tender's resulting extended status. It
 * checks the tender id, reads the current and existing session ids, the challenge flag and the
 * current session's end time, then runs query 1001 with a SET clause built from parameter rows. If
 * AutoCloseBid then returns Success, it queues one "bid ended" mail per row of query 95 on a
 * background task. On success and on the missing-session path, it reads TENDER_DTL.EXTENDED_STATUS
 * back into tenderDetails.CATEGORY. The method returns Failure unless it reaches the end of the
 * try block; some failures add a message to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Mail;

namespace PelvaNix
{
    public partial class CTender
    {
        /*
		LIST OF OPERATIONS IMPLEMENTED
		===============================
		1.UpdateSessionStatus            
		*/

        #region Global Declarations


        #endregion

        /*
		@BRIEF
		Updates the Session status of a tender

		@PARAM
		oUpdateSession: An object of type Tender dataconract. The tender id is expected to be set
		*/
        public CEnumerator.ReturnCode UpdateSessionStatus(Wrench_DataContract.Tender.Tender oUpdateSession)
        {
            CMail oMailThread;
            // Starts as Failure so that every early return and the catch path report Failure; only
            // the last step of the try block sets Success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oWrenchDiagnosis = new CDiagnostics(ref moBaton);
            List<string> oMessageParam = null;
            List<string> oParam = null;
            string sSql = string.Empty;
            int iTenderId = -1;
            int iCurrSessionId = -1;
            DataSet oDsTemp = null;
            List<string> oSqlList = null;
            DataSet oDsMailDetails = null;
            MailList oMailList;
            MailRequest oMailRequest;
            CMail oMail = new CMail(ref moBaton);
            // Base for the per-mail PROCESS_ID; the mail loop adds the row index to it.
            int iProcessId = 1;
            DataSet oDsBidIdList = null;
            int iBidId = -1;
            int iStatus = -1;
            int iExistingSession = -1;
            // This default equals DateTime.MinValue, which the NEXT_BID_END_DATE check treats as
            // "no end time".
            DateTime dCurrSessionEndTime = new DateTime();
            int iCanNextSessionChallenge = -1;
            bool bNextSessionChallenge = false;
            try
            {
                // Paired with the Post trigger in the finally block, which runs on every exit,
                // early returns included.
                oWrenchDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Pre);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                if (oUpdateSession == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2, null), type: CEnumerator.MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    return eReturnCode;
                }

                if (oUpdateSession.tenderDetails.TENDER_ID != null)
                {
                    iTenderId = (int)oUpdateSession.tenderDetails.TENDER_ID;
                }
                // A null TENDER_ID leaves the id at -1, so this check rejects both a missing id
                // and a non-positive one with the same message.
                if (iTenderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2, null), type: CEnumerator.MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    return eReturnCode;
                }
                //Get CURRENT_SESSION_ID and the END_DATE of that session
                oSqlList = new List<string>();
                oParam = new List<string>();
                oParam.Add(iTenderId.ToString());
                oDsTemp = new DataSet();
                oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 85, oParam));
                oDsTemp = oDBManager.GetData(oSqlList);
                // With no session row, CATEGORY is still refreshed from EXTENDED_STATUS, but the
                // method returns Failure without adding a message.
                if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                {
                    DataSet oDsTempDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDsTempDataSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    int iStatusId = -1;
                    oDBManager.GetFieldValue("TENDER_DTL", "EXTENDED_STATUS", ref iStatusId, oDsTempDataSet);
                    oUpdateSession.tenderDetails.CATEGORY = iStatusId;
                    return eReturnCode;
                }
                // int.TryParse writes 0 on failure, so a DBNull or empty column gives 0 here, not
                // the -1 initial value.
                int.TryParse(oDsTemp.Tables[0].Rows[0]["CURRENT_SESSION"].ToString(), out iCurrSessionId);
                int.TryParse(oDsTemp.Tables[0].Rows[0]["EXISTING_SESSION"].ToString(), out iExistingSession);
                int.TryParse(oDsTemp.Tables[0].Rows[0]["IS_CHALLENGING_NEXT_SESSION"].ToString(), out iCanNextSessionChallenge);
                // The end time is parsed only when present; otherwise it stays at DateTime's
                // default value, and NEXT_BID_END_DATE is then left out of the update.
                if (oDsTemp.Tables[0].Rows[0]["CURRENT_SESSION_END_TIME"] != System.DBNull.Value && oDsTemp.Tables[0].Rows[0]["CURRENT_SESSION_END_TIME"].ToString().Length > 0)
                {
                    dCurrSessionEndTime = Convert.ToDateTime(oDsTemp.Tables[0].Rows[0]["CURRENT_SESSION_END_TIME"].ToString());
                }

                oSqlList = new List<string>();
                oParam = new List<string>();
                oParam.Add(iTenderId.ToString());
                // The second parameter joins the two session ids with a comma; for example,
                // existing 3 and current 4 give "3,4".
                oParam.Add(iExistingSession.ToString() + "," + iCurrSessionId);
                oDsTemp = new DataSet();
                oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 113, oParam));
                oDsTemp = oDBManager.GetData(oSqlList);
                // Any row returned by query 113 marks the next session as challengeable; the row
                // contents are not read.
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                {
                    bNextSessionChallenge = true;
                }

                //Update the details of the session being closed
                oDsTemp = new DataSet();
                // SESSION_ID goes into the parameter set only for a positive session id, so a zero
                // from a failed parse adds no SESSION_ID parameter.
                if (iCurrSessionId > 0)
                { CSQLManager.MakeParm(ref oDsTemp, "SESSION_ID", CEnumerator.DBManager.DataTypes.INT, iCurrSessionId.ToString(), CEnumerator.DBManager.DBOperators.Equal); }
                // NEXT_BID_END_DATE is set only when the tender allows challenging the next
                // session, the query above found such a session and the current session has an
                // end time; all must hold.
                if (iCanNextSessionChallenge == 1)
                {
                    if (bNextSessionChallenge && dCurrSessionEndTime != DateTime.MinValue)
                    {
                        CSQLManager.MakeParm(ref oDsTemp, "NEXT_BID_END_DATE", CEnumerator.DBManager.DataTypes.DATETIME, dCurrSessionEndTime.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                }

                // The SET text is built from the parameter rows collected above, using the
                // client's time zone.
                sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTemp);

                oParam = new List<string>();
                oSqlList = new List<string>();
                // If the SET text comes back empty, the update is skipped and processing continues
                // to the auto-close step.
                if (!string.IsNullOrEmpty(sSql))
                {
                    oParam.Add(sSql);
                    oParam.Add(iTenderId.ToString());
                    oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1001, oParam));
                    //Execute the queries present in the oSqlList
                    if (oSqlList.Count > 0)
                    {
                        // A failed update returns Failure at once, before the auto-close, the
                        // mails and the CATEGORY refresh.
                        if (oDBManager.ExecuteSQL(oSqlList) == CEnumerator.ReturnCode.Failure)
                        {
                            return eReturnCode;
                        }
                    }
                }

                //Close the bidding if bid is not going on
                if (AutoCloseBid(false, iTenderId) == CEnumerator.ReturnCode.Success)
                {
                    oSqlList = new List<string>();
                    oParam = new List<string>();
                    oParam.Add(iTenderId.ToString());
                    oDsBidIdList = new DataSet();
                    // Query 95 must return BID_ID and USER_ID columns; each row becomes one mail.
                    oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 95, oParam));
                    oDsBidIdList = oDBManager.GetData(oSqlList);
                    //Send mail
                    oMailRequest = new MailRequest();
                    oMailRequest.mailList = new List<MailList>();
                    if (oDsBidIdList != null && oDsBidIdList.Tables.Count > 0 && oDsBidIdList.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsBidIdList.Tables[0].Rows.Count; i++)
                        {
                            iBidId = -1;
                            int.TryParse(oDsBidIdList.Tables[0].Rows[i]["BID_ID"].ToString(), out iBidId);
                            oMailList = new MailList();
                            // This gives each mail a distinct id within the request; for example,
                            // rows 0, 1 and 2 get 1, 2 and 3.
                            oMailList.PROCESS_ID = iProcessId + i;
                            oMailList.mailHeader = new MailHeader()
                            {
                                OBJECT_ID = new List<int>() { iTenderId },
                                OPERATION_ID = (int)CEnumerator.Sales.Sales_Register,
                                SUB_OPERATION_ID = (int)CEnumerator.Sales_Register.BidEnded,
                                EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.ActionMails,
                                SUB_OBJECT_ID = new List<int> { iBidId },
                                CONTENT_TYPE = (int)CEnumerator.Mail.SentMailContentType.Temp_Text
                            };
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.mailInternalUsers.Add(new MailInternalUser()
                                                            {
                                                                USER_ID = Convert.ToInt32(oDsBidIdList.Tables[0].Rows[i]["USER_ID"]),
                                                                MAIL_MODE = (int)CEnumerator.Mail.MailMode.MailTo
                                                            });
                            oMailRequest.mailList.Add(oMailList);
                        }
                    }
                    oDsMailDetails = new DataSet();
                    // FrameMailStructure is called even when no bid rows were found, so the
                    // request can carry an empty mail list.
                    if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success)
                    {
                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            CUtility oCUtility = new CUtility(ref moBaton);
                            // The System identity below is set on the baton returned by CopyBaton,
                            // and the mail sender is built on that baton, not on moBaton.
                            CBaton oEmailBaton = oCUtility.CopyBaton(moBaton);
                            oMailThread = new CMail(ref oEmailBaton);
                            oEmailBaton.msLoginName = "System";
                            oEmailBaton.sUserName = "System user";
                            oEmailBaton.iUserId = 1;
                            // The task is started and not awaited, so the method can return
                            // Success before the mails are sent. Exceptions inside the task are
                            // not caught by the catch block here.
                            Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.frame, ref oDsMailDetails, bFailureMailRequired: true, isFromThread: true));
                        }
                    }

                }


                // The status is read after the update and the auto-close, so CATEGORY shows the
                // tender's state after both steps.
                iStatus = -1;
                DataSet oDsTempDataSet1 = new DataSet();
                CSQLManager.MakeParm(ref oDsTempDataSet1, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                oDBManager.GetFieldValue("TENDER_DTL", "EXTENDED_STATUS", ref iStatus, oDsTempDataSet1);
                oUpdateSession.tenderDetails.CATEGORY = iStatus;

                eReturnCode = CEnumerator.ReturnCode.Success;
            }

            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, and eReturnCode remains
                // Failure.
                oMessageParam = new List<string>();
                oMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, oMessageParam), type: CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block.
                oWrenchDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Post);

                oWrenchDiagnosis = null;
                oMessageParam = null;
                oParam = null;
                oSqlList = null;
            }
            // Reached after the try block completes (Success) or after the catch (Failure); the
            // early returns leave before this line.
            return eReturnCode;
        }
    }
}
