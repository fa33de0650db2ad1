/*
 * Closes bidding and notifies the people involved for tenders, working through CSQLManager
 * queries, CDBManager and the shared moBaton, which carries the current user id, messages and
 * process status. ExitBidRoom reads a TENDER_ID from the request properties and runs query 2023
 * with that id and the current user id. ProcessReverseBidAutoClose lists the tenders due for
 * closing and calls AutoCloseBid for each one. For every tender that closes, it adds one mail per
 * bid, addressed to that bid's user, into a single MailRequest. Once every tender has been
 * handled, the batch is framed and then sent on a background task under a system identity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using PelvaNix;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Mail;


namespace PelvaNix
{
    public partial class CTender
    {

        /// <summary>
        /// The outcome is reported only through moBaton.Messages.ProcessStatus, 1 on success and -1
        /// on failure; the returned DataResponse is always the empty object created at the start,
        /// so callers must read the status.
        /// </summary>
        public DataResponse ExitBidRoom(DataRequest oDataRequest)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);

            CDBManager oDBManager = null;
            List<string> lostrParameters = null;
            List<string> lostrQueries = null;

            DataResponse oResponse = new DataResponse();

            CTools oTools = new CTools(ref this.moBaton);

            List<string> lostrSQLParameters = null;
            long lnTENDER_ID = -1;

            try
            {
                oCDiagnostics.WrenchDiagnosis();

                // A null request or a null property list logs message 2 and sets status -1 without
                // touching the database; the finally block still runs on this early return.
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                oDBManager = new CDBManager(ref this.moBaton);

                //ALWAYS GET ID FROM PROPERTIES 
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // The name match ignores case, and the string test skips properties with a
                    // null name; if several TENDER_ID properties are present, the last one holding
                    // a long wins.
                    if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "TENDER_ID")
                    {
                        // Only a boxed long is accepted, so an int-typed value is ignored and
                        // lnTENDER_ID stays -1, which is then passed to the query as "-1".
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lnTENDER_ID = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                }

                // Parameters go to GetSQL in this order: tender id first, then the user id taken
                // from the baton.
                lostrParameters = new List<string>();
                lostrParameters.Add(lnTENDER_ID.ToString());
                lostrParameters.Add(this.moBaton.iUserId.ToString());
                lostrSQLParameters = new List<string>();
                lostrSQLParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 2023, lostrParameters));


                // The return code of ExecuteSQL alone decides the status; no rows or data are read
                // back.
                if (oDBManager.ExecuteSQL(lostrSQLParameters) == CEnumerator.ReturnCode.SUCCESS)
                {
                    this.moBaton.Messages.ProcessStatus = 1;
                }
                else
                {
                    this.moBaton.Messages.ProcessStatus = -1;
                }
            }
            catch (Exception oException)
            {
                // An exception is logged as a message and reported as a failure.
                lostrParameters = new List<string>();
                // The exception text is the single parameter for message 1.
                lostrParameters.Add(oException.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, lostrParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                this.moBaton.Messages.ProcessStatus = -1;

            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oCDiagnostics = null;
                oDBManager = null;
                lostrParameters = null;
                lostrQueries = null;
            }
            return oResponse;
        }


        /// <summary>
        /// Returns SUCCESS whenever no exception escapes, even when no tender is due, some
        /// AutoCloseBid calls fail or mail framing fails; FAILURE comes only through the catch
        /// block.
        /// </summary>
        public CEnumerator.ReturnCode ProcessReverseBidAutoClose()
        {
            CEnumerator.ReturnCode enRetCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            List<string> lostrParameters = null, lostrQueries = null;

            DataSet oDsMailDetails = null;

            MailList oMailList;
            MailRequest oMailRequest = null;

            CMail oMail = new CMail(ref this.moBaton);

            int lnBID_ID = -1, lnPROCESS_ID = 1;

            CUtility oCUtility = new CUtility(ref this.moBaton);


            try
            {
                oCDiagnostics.WrenchDiagnosis();

                oDBManager = new CDBManager(ref this.moBaton);

                CTools oTools = new CTools(ref this.moBaton);
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();

                lostrQueries = new List<string>();
                DataSet oDsData = new DataSet();

                lostrQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Query.BID_AUTO_CLOSE_GETLIST)); // GET THE LIST OF TENDER TO BE CLOSED 
                oDsData = oDBManager.GetData(lostrQueries, false);
                // With no tenders due, nothing is closed and no mail is built, yet the method
                // still reports SUCCESS.
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    int TENDER_ID = -1;
                    for (int rCount = 0; rCount < oDsData.Tables[0].Rows.Count; rCount++)
                    {
                        // int.TryParse sets TENDER_ID to 0 when the value does not parse, so an
                        // unreadable id reaches AutoCloseBid as 0.
                        int.TryParse(oDsData.Tables[0].Rows[rCount]["TENDER_ID"].ToString(), out TENDER_ID);
                        // Only tenders whose bids closed successfully get notification mails; a
                        // failed close is skipped silently and the loop moves on.
                        if (AutoCloseBid(false, TENDER_ID) == CEnumerator.ReturnCode.SUCCESS) // CLOSE THE BIDS FOR THE TENDER 
                        {
                            //GET THE DETAILS OF BIDR ARITICIPATING FOR THE REVERSE TENDER 
                            lostrQueries = new List<string>();
                            List<string> parameters = new List<string>();
                            parameters.Add(TENDER_ID.ToString());
                            DataSet oDsBidDetails = new DataSet();

                            lostrQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.Query.BID_DETAILS_GET_BIDSBYTENDER, parameters));
                            // Each returned row must supply BID_ID and USER_ID columns, which the
                            // loop below reads.
                            oDsBidDetails = oDBManager.GetData(lostrQueries, false);
                            if (oDsBidDetails != null && oDsBidDetails.Tables.Count > 0 && oDsBidDetails.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < oDsBidDetails.Tables[0].Rows.Count; j++)
                                {
                                    // The id is the 1-based position of this mail in the request,
                                    // so every tender/bid pair in the batch gets a distinct id.
                                    lnPROCESS_ID = oMailRequest.mailList.Count + 1;

                                    lnBID_ID = -1;
                                    // A failed parse leaves lnBID_ID at 0, not -1, because
                                    // TryParse overwrites its out value.
                                    int.TryParse(oDsBidDetails.Tables[0].Rows[j]["BID_ID"].ToString(), out lnBID_ID);

                                    //set the mail which is to be sent to the vendors 
                                    oMailList = new MailList();
                                    // For example, a first tender with two bids and a second with
                                    // one yield PROCESS_IDs 1, 2 and 3.
                                    oMailList.PROCESS_ID = lnPROCESS_ID;
                                    oMailList.mailHeader = new MailHeader();
                                    // OBJECT_ID carries the tender and SUB_OBJECT_ID the bid, so
                                    // each mail is tied to one tender/bid pair.
                                    oMailList.mailHeader.OBJECT_ID = new List<Int32>() { TENDER_ID }; //CONTENT_TABLE_ID
                                    oMailList.mailHeader.OPERATION_ID = (int)CEnumerator.MenuEnum.TENDER;
                                    oMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.SubMenu.TENDER_BID_AUTOCLOSE;
                                    oMailList.mailHeader.EXT_MAIL_TYPE = (int)CEnumerator.ExtMailsFor.VENDOR;

                                    oMailList.mailHeader.SUB_OBJECT_ID = new List<int>() { lnBID_ID };

                                    oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.CONTENT_TYPE.HTML;

                                    //set the user TO WHOM THE MAIL IS TO BE SENT 
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    // Convert.ToInt32 throws on a DBNull USER_ID, which aborts the
                                    // whole run through the catch block: no mail is framed or
                                    // sent, while tenders already closed stay closed.
                                    oMailList.mailInternalUsers.Add(new MailInternalUser()
                                    {
                                        //set internal user id
                                        USER_ID = Convert.ToInt32(oDsBidDetails.Tables[0].Rows[j]["USER_ID"]),
                                        //MAIl TO TYPE IS REQUIRED FOR
                                        //TO - 0
                                        //CC - 1
                                        //BCC - 2
                                        MAIL_MODE = 0

                                    });
                                    // Mails collect across all tenders into one request, so
                                    // framing and sending happen once per run.
                                    oMailRequest.mailList.Add(oMailList);
                                }
                            }
                        }
                    }

                    oDsMailDetails = new DataSet();
                    // Framing runs only when the tender list had rows, but it runs even if no
                    // tender closed and mailList is empty.
                    if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        //Send the mail THREADED 
                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            // The send uses the baton returned by CopyBaton, whose login, name and
                            // user id are then set to the system values; this.moBaton itself is
                            // not reassigned here.
                            var orgBaton = oCUtility.CopyBaton(this.moBaton);
                            var oMailThread = new CMail(ref orgBaton);
                            orgBaton.msLoginName = "System";
                            orgBaton.sUserName = "System user";
                            orgBaton.iUserId = 1;

                            // The task is not awaited, so the method returns before the mails are
                            // sent, and exceptions thrown inside the task never reach the catch
                            // block below.
                            Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.ADD, ref oDsMailDetails, true, true);
                            }
                            );
                        }
                    }
                }
                // Reached regardless of how many tenders closed or whether any mail was framed.
                enRetCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oException)
            {
                lostrParameters = new List<string>();
                lostrParameters.Add(oException.Message);
                // Unlike ExitBidRoom, this path logs the error but leaves ProcessStatus unchanged;
                // the failure is signalled by the FAILURE return code.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, lostrParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                // Runs on every path, closing the diagnostics entry started at the top of the
                // method.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oCDiagnostics = null;
                oDBManager = null;
                lostrParameters = null;
                lostrQueries = null;
            }

            return enRetCode;
        }
    }
}
