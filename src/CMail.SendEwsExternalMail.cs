/*
 * Sends a MailBee message through Exchange Web Services using an app-only OAuth token, and records
 * the attempt in the database. When the mail has a positive MAIL_ID, a log row is inserted before
 * sending. Afterwards the recipient status is set to 1 on success or 0 on failure, with the error
 * text as remarks. The code gets a token through a client-credentials flow, impersonates the From
 * address and sends the message, saving a copy to Sent Items. On failure it adds a Mail error to
 * moBaton.Messages and writes the truncated exception text to the log row. Diagnostics Start and
 * End calls bracket the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Mail;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using MailBee.Mime;
using MailBee.EwsMail;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using MailEnum = Wrench_Shared.CEnumerator.Mail;
using DBManagerEnum = Wrench_Shared.CEnumerator.DBManager;
using MailMessage = MailBee.Mime.MailMessage;

namespace PelvaNix
{
    /// <summary>
	/// (BL) Business Logic classes for Mail
	/// </summary>
	#region "CMail Class"
	public partial class CMail
    {
        #region "Send"

        /// <summary>
        /// The outcome is reported through moBaton.Messages and database rows, not a return value;
        /// because it is async void, callers cannot await it.
        /// </summary>
        private async void SendEwsExternalMail(MailMessage msg, ExternalMail oExternalMail)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CTools moTools = new CTools(ref moBaton);
            // Gets a real id only when MAIL_ID > 0, and the error update that uses it runs only
            // under that same condition.
            int iLogId = -1;
            DataSet oDsLog = null;
            string sMailTo = string.Empty;
            CMessage oMessage = null;
            string sError = string.Empty;
            // Set only by the inner catch; later it selects MAIL_STATUS 0 instead of 1.
            bool bFailed = false;
            string sMailFrom = string.Empty;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Read before the inner try so the error message can still name the recipients if
                // any later step throws.
                sMailTo = msg.To.AsString;
                CDBManager moDBManager = new CDBManager(ref moBaton);

                try
                {
                    // Mails without a positive MAIL_ID are still sent, but get no log row and no
                    // recipient status update.
                    if (oExternalMail.MAIL_ID > 0)
                    {
                        // log the outgoing mail
                        iLogId = GetNextId(MailEnum.Identifier.MailLog, 1);
                        oDsLog = new DataSet();
                        // Each call adds a named, typed parameter to oDsLog, and GetSQL then turns
                        // them into the "EXT_MAIL_LOG" statement.
                        CSQLManager.MakeParm(ref oDsLog, "LOG_ID", DBManagerEnum.DataTypes.Int, iLogId.ToString(), DBManagerEnum.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsLog, "MAIL_ID", DBManagerEnum.DataTypes.Int, oExternalMail.MAIL_ID.ToString(), DBManagerEnum.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsLog, "MAIL_FROM", DBManagerEnum.DataTypes.Varchar, msg.From.ToString(), DBManagerEnum.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsLog, "MAIL_TO", DBManagerEnum.DataTypes.Varchar, sMailTo, DBManagerEnum.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsLog, "SUBJECT", DBManagerEnum.DataTypes.Varchar, msg.Subject, DBManagerEnum.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsLog, "SEND_DATE", DBManagerEnum.DataTypes.DateTime, moTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.None), DBManagerEnum.DBOperators.Equal);
                        moDBManager.ExecuteSQL(CSQLManager.GetSQL("EXT_MAIL_LOG", oDsLog));
                    }

                    // An app-only token needs no user sign-in, so sending as a given mailbox
                    // depends on the impersonation set below.
                    IConfidentialClientApplication oClientApp = ConfidentialClientApplicationBuilder.Create(oExternalMail.OAuth.CLIENT_ID)
                                                                                                    .WithClientSecret(oExternalMail.OAuth.CLIENT_SECRET)
                                                                                                    .WithTenantId(oExternalMail.OAuth.TENANT_ID)
                                                                                                    .Build();
                    string[] scopes = new string[] { oExternalMail.OAuth.SCOPE };
                    // ServicePointManager is process-wide, so forcing TLS 1.2 here also affects
                    // other connections in the same process.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    AuthenticationResult authenticationResult = await oClientApp.AcquireTokenForClient(scopes).ExecuteAsync();

                    // Connect to EWS
                    OAuthCredentials oCredentialsEWS = new OAuthCredentials(authenticationResult.AccessToken);
                    MailBee.Global.LicenseKey = "YOUR_MAILBEE_LICENSE_KEY";
                    Ews oEws = new Ews();
                    oEws.InitEwsClient(ExchangeVersion.Exchange2010_SP1, TimeZoneInfo.Utc);
                    oEws.SetServerUrl(oExternalMail.OAuth.EWS_SERVER_URL);
                    oEws.SetCredentials(oCredentialsEWS);

                    // Impersonating the From address makes Exchange send from that mailbox and
                    // save the copy in its Sent Items.
                    oEws.Service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, (string)msg.From);
                    sMailFrom = (string)msg.From;

                    // Setting the header if present, or adding it otherwise, avoids the
                    // duplicate-key exception that Add would throw on an existing key.
                    if (oEws.Service.HttpHeaders.ContainsKey("X-AnchorMailbox"))
                    {
                        oEws.Service.HttpHeaders["X-AnchorMailbox"] = sMailFrom;
                    }
                    else
                    {
                        oEws.Service.HttpHeaders.Add("X-AnchorMailbox", sMailFrom);
                    }

                    // Gives the message a fresh Message-ID before it is sent.
                    msg.SetUniqueMessageID(null);
                    // A receipt is requested only when the flag equals exactly 1, and it goes back
                    // to the From address.
                    if (oExternalMail.READ_RECEIPT_REQUIRED == 1)
                    {
                        msg.Headers["Disposition-Notification-To"] = msg.From.ToString();
                    }

                    oEws.SendMessageAndSaveCopy(msg, WellKnownFolderName.SentItems);
                }
                catch (Exception ex)
                {
                    // Catches any exception from the log insert, token request, client setup or
                    // send.
                    bFailed = true;
                    List<string> liMessageParams = new List<string>();
                    liMessageParams.Add(sMailTo);
                    // Uses Mail message 22 with the recipient list as its parameter, followed by
                    // the full exception details.
                    oMessage = new CMessage(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 22, liMessageParams, 1) + "\n\r" + CustomizedException(ex));
                    oMessage.Code = CMsgManager.GetErrorCode(CEnumerator.Modules.Mail, 22);
                    moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);

                    // Caps the stored text, so a 1500-character message keeps its first 1000
                    // characters.
                    sError = ex.Message.Length > 1000 ? ex.Message.Substring(0, 1000) : ex.Message;

                    if (oExternalMail.MAIL_ID > 0)
                    {
                        // store the error against the log entry
                        oDsLog = new DataSet();
                        CSQLManager.MakeParm(ref oDsLog, "ERROR", DBManagerEnum.DataTypes.Varchar, sError, DBManagerEnum.DBOperators.Equal);
                        List<string> liSqlParams = new List<string>();
                        // Template 1009 takes the SET clause built from ERROR as its first
                        // parameter and the log id as its second.
                        liSqlParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsLog));
                        liSqlParams.Add(iLogId.ToString());
                        moDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Mail, 1009, liSqlParams));
                    }
                }

                // Runs after both success and handled failure; on success REMARKS stays empty.
                if (oExternalMail.MAIL_ID > 0)
                {
                    ReceipientDetails oReceipientDetails = new ReceipientDetails();
                    oReceipientDetails.MAIL_ID = oExternalMail.MAIL_ID;
                    oReceipientDetails.MAIL_STATUS = bFailed ? 0 : 1;
                    oReceipientDetails.REMARKS = sError;
                    UpdateRecepientStatus(oReceipientDetails);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the status update or from the error logging end here and are
                // kept only in the local sError.
                sError = ex.Message;
            }
            finally
            {
                // Runs in finally, so every Start is paired with an End.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
        }
        #endregion
    }
    #endregion
}
