/*
 * Two parts of the mail class live here. NotifyCertificateOfPayment turns a certificate-of-payment
 * mail request into rows of a mail input-schema dataset: one main row with the default subject and
 * message, internal recipients resolved from user IDs to login names through a database query, and
 * external addresses as given. SendMailUsingSMTP sends a prepared MailBee message through the SMTP
 * server described by an ExternalMail and records the attempt in a mail log table when the mail
 * has an ID. Both methods report problems through the shared moBaton message list and wrap their
 * work in diagnostics entry and exit calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MailBee.Mime;
using Wrench_Utilities;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_MessageBank;
using MailBee.SmtpMail;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using DataSet = System.Data.DataSet;
using MailMessage = MailBee.Mime.MailMessage;
using Smtp = MailBee.SmtpMail.Smtp;


namespace PelvaNix
{
    public partial class CMail
    {
        #region notify coPMailers
        /// <summary>
        /// Fills oDsMailSchema for the send-mail operation and returns Success or Failed; the
        /// caller gets its result only through the ref dataset and the messages added to moBaton.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode NotifyCertificateOfPayment(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // The diagnostics object records entry in the try block and exit in the finally block,
            // so the exit call runs on every return path, including the early validation return.
            CDiagnostics oDiag= new CDiagnostics(ref moBaton);
            CDBManager? moDBManager = null; 
            List<String> lstStrParameters = new List<String>();
            List<String> lstEmails = new List<String>();
            List<String> lstUserDetails = new List<String>();
            // Starts as Failed and becomes Success only just before the normal return, so any
            // early return or caught exception reports failure.
            Wrench_Shared.CEnumerator.ReturnCode nRC = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            int nOperationID = -1;
            String sSubject = string.Empty;
            String sFormat = string.Empty;

            // Overwritten from the request's PROCESS_ID once validation passes; every row added
            // below carries this value so the tables can be joined on it.
            int nProcessID = 1;
            DataRow? oRow = null;

            String sLoginName = string.Empty;


            DataSet mdsMain = null;
            string[] sArrValue = new string[2];
            List<Int32> lstUserIds = null;
            List<String> lstEmailIds = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                moDBManager = new CDBManager(ref moBaton);
                CUtility? moUtilities = new CUtility(ref moBaton);
                CTools? moTools = new CTools(ref moBaton);
                DataSet oDsOutPut = new DataSet();
                List<int> nUserIds = new List<int>();

                // Datasets, data rows, datatables are used for BizLogics
                if ((oMailList == null || oMailList.mailHeader == null
                    || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0
                    || oMailList.mailHeader.SUB_OPERATION_ID < 1))
                {
                    //None of the functions' parameter should be null
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Mail,(int)Wrench_Shared.CEnumerator.MailMessage.NullValues)
                        , "", -1, -1, "" ,1, null, Wrench_Shared.CEnumerator.MessageType.ERROR);
                     // nRC is still Failed here; a null request, header or OBJECT_ID list, an
                     // empty OBJECT_ID list, or a SUB_OPERATION_ID below 1 all end the call before
                     // any row is written.
                     return nRC;  
                }

                // The null-forgiving operator only silences the compiler; a request with no
                // PROCESS_ID throws here, and the catch block reports it as a custom exception and
                // returns Failed.
                nProcessID = oMailList.PROCESS_ID!.Value;

                nOperationID = oMailList.mailHeader.OPERATION_ID;


                // Only the four sub-operations listed fill the schema; any other value skips the
                // switch body and the method still returns Success with the dataset unchanged.
                switch ((Wrench_Shared.CEnumerator.CertificateOfPayment.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID)
                {
                    //In these cases user can either do override mail message or cancel that notification
                    case Wrench_Shared.CEnumerator.CertificateOfPayment.MailSubOperations.NotifyAnotherRoleToMakePayment:

                    case Wrench_Shared.CEnumerator.CertificateOfPayment.MailSubOperations.NotifyAnotherRoleToMakePaymentPlusAdhoc:

                    case Wrench_Shared.CEnumerator.CertificateOfPayment.MailSubOperations.ProcessFailure:

                    case Wrench_Shared.CEnumerator.CertificateOfPayment.MailSubOperations.NotifyPaymentCompletion:

                        // Content type 1 is the only case that builds rows; for any other content
                        // type these sub-operations also return Success without touching
                        // oDsMailSchema.
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            //get input schema for sending mail
                            GetInputSchema(Wrench_Shared.CEnumerator.Mail.Operations.SendMail, ref oDsMailSchema);

                            //get default subject and message and update in dataset
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sFormat) == CEnumerator.ReturnCode.Failed) { return nRC; }


                            // GetInputSchema must have run first, since the INPUT_MAIN and
                            // recipient tables are looked up by name and a missing table would
                            // throw into the catch block.
                            oRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            oRow["PROCESS_ID"] = nProcessID;
                            oRow["SUBJECT"] = sSubject;
                            oRow["MESSAGE"] = sFormat;
                            oRow["OPERATION_ID"] = nOperationID;
                            oRow["SUB_OPERATION_ID"] = (int)oMailList.mailHeader.SUB_OPERATION_ID;
                            oRow["PRIORITY"] = 0;
                            // Only the first object ID is stored, even when the header lists
                            // several; the object type is fixed to the certificate-of-payment
                            // module.
                            oRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            oRow["OBJECT_TYPE"] = (int)CEnumerator.MODULE.COP;
                            oRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;


                            // Exactly one main row is added per call, whereas the recipient tables
                            // below get one row per resolved login or address.
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);


                            //get user ids from mails recipients list
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                lstUserIds = new List<Int32>();
                                // MAIL_MODE 0, 1 and 2 map to TO, CC and BCC in the three blocks
                                // below. Distinct removes repeated IDs within a mode, but a user
                                // listed under two modes gets a row in each.
                                lstUserIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.USER_ID).Distinct().ToList();
                                if (lstUserIds.Count > 0)
                                {
                                    mdsMain = new DataSet();
                                    lstUserDetails = new List<String>();
                                    // All IDs go into one comma-joined parameter, so a single
                                    // query resolves the whole mode; for example, TO users 7, 3
                                    // and 7 become the single string "7,3".
                                    lstUserDetails.Add(string.Join(",", lstUserIds.ToList()));
                                    //get user login names from user ids
                                    mdsMain = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Operation, (int)CEnumerator.Mail.Operations.GetloginNames, lstUserDetails), false);

                                    if (mdsMain != null && mdsMain.Tables.Count > 0)
                                    {
                                        // One recipient row is added per row the query returns, so
                                        // IDs with no matching login produce no recipient rather
                                        // than an error.
                                        for (int nCount = 0; nCount < mdsMain.Tables[0].Rows.Count; nCount++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = nProcessID;
                                            oRow["LOGIN_NAME"] = mdsMain.Tables[0].Rows[nCount]["LOGIN_NAME"].ToString();
                                            oRow["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.TO;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                        }
                                    }
                                }


                                //get cc email users
                                lstUserIds = new List<Int32>();
                                // This is the same lookup as the TO block but for MAIL_MODE 1, and
                                // each resolved login is tagged as CC.
                                lstUserIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.USER_ID).Distinct().ToList();
                                if (lstUserIds.Count > 0)
                                {
                                    mdsMain = new DataSet();
                                    lstUserDetails = new List<String>();
                                    lstUserDetails.Add(string.Join(",", lstUserIds.ToList()));
                                    //get user login names from user ids
                                    mdsMain = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Operation, (int)CEnumerator.Mail.Operations.GetloginNames, lstUserDetails), false);

                                    if (mdsMain != null && mdsMain.Tables.Count > 0)
                                    {
                                        for (int nCount = 0; nCount < mdsMain.Tables[0].Rows.Count; nCount++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = nProcessID;
                                            oRow["LOGIN_NAME"] = mdsMain.Tables[0].Rows[nCount]["LOGIN_NAME"].ToString();
                                            oRow["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.CC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                        }
                                    }
                                }


                                //get bcc email users
                                lstUserIds = new List<Int32>();
                                // This is the same lookup for MAIL_MODE 2, tagged as BCC; an empty
                                // selection skips the database call altogether.
                                lstUserIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.USER_ID).Distinct().ToList();
                                if (lstUserIds.Count > 0)
                                {
                                    mdsMain = new DataSet();
                                    lstUserDetails = new List<String>();
                                    lstUserDetails.Add(string.Join(",", lstUserIds.ToList()));
                                    //get user login names from user ids
                                    mdsMain = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Operation, (int)CEnumerator.Mail.Operations.GetloginNames, lstUserDetails), false);

                                    if (mdsMain != null && mdsMain.Tables.Count > 0)
                                    {
                                        for (int nCount = 0; nCount < mdsMain.Tables[0].Rows.Count; nCount++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = nProcessID;
                                            oRow["LOGIN_NAME"] = mdsMain.Tables[0].Rows[nCount]["LOGIN_NAME"].ToString();
                                            oRow["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.BCC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                        }
                                    }
                                }
                            }



                            //get external recipients
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                lstEmailIds = new List<String>();
                                // External addresses are used as given with no database lookup,
                                // and Distinct compares them as exact strings, so the same address
                                // in different letter case yields two rows.
                                lstEmailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int nCount = 0; nCount < lstEmailIds.Count; nCount++)
                                {
                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oRow["PROCESS_ID"] = nProcessID;
                                    oRow["EXTERNAL_MAIL_ID"] = lstEmailIds[nCount];
                                    oRow["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.TO;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                }


                                lstEmailIds = new List<String>();
                                // This collects the CC external addresses with MAIL_MODE 1, one
                                // row each.
                                lstEmailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int nCount = 0; nCount < lstEmailIds.Count; nCount++)
                                {
                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oRow["PROCESS_ID"] = nProcessID;
                                    oRow["EXTERNAL_MAIL_ID"] = lstEmailIds[nCount];
                                    oRow["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.CC;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                }


                                lstEmailIds = new List<String>();
                                // This collects the BCC external addresses with MAIL_MODE 2, one
                                // row each; entries with any other MAIL_MODE value are ignored in
                                // all three blocks.
                                lstEmailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int nCount = 0; nCount < lstEmailIds.Count; nCount++)
                                {
                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oRow["PROCESS_ID"] = nProcessID;
                                    oRow["EXTERNAL_MAIL_ID"] = lstEmailIds[nCount];
                                    oRow["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.BCC;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                }

                            }
                        }

                        // Every listed sub-operation shares this single break, so they all run the
                        // same schema-building body above.
                        break;
                }

                //return with success
                nRC = CEnumerator.ReturnCode.Success;

                // The finally block still runs after this return, logging diagnostics exit and
                // clearing the local lists.
                return nRC;
            }
            catch (Exception oEx)
            {
                lstStrParameters = new List<String>();
                lstStrParameters.Add(oEx.Message);

                // The exception text is passed as the message parameter, and nRC stays Failed,
                // which the return after the finally block hands back.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CEnumerator.MailMessage.CustomException, lstStrParameters)
                    , "", -1, -1, "" ,1, null, Wrench_Shared.CEnumerator.MessageType.ERROR);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                lstStrParameters = null;
                lstUserDetails = null;
            }
            //return with failed
            return nRC;
        }

        #endregion

        #region Send Internal mail

        //Function to send an external mail through the configured SMTP server
        public CEnumerator.ReturnCode SendMailUsingSMTP(ExternalMail oExternalMail, MailMessage msg, ref String sError)
        {
            // Returns Success only when the MailBee Send call completes; sError receives the
            // failure text for the caller, truncated to 1000 characters when the send itself
            // fails.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.Failed;
            CDBManager? moDBManager;
            CTools? moTools = new CTools(ref moBaton);
            Smtp oSmtpMail = null;
            SmtpServer oServer;
            int nSSLState=-1;
            int nLogID = -1;
            DataSet mdsData = null;
            List<String> lstParameters;
            String sTo = string.Empty;
            CMessage oMessage = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Smtp License key
                MailBee.SmtpMail.Smtp.LicenseKey = "MAILBEE-LICENSE-KEY-PLACEHOLDER";
                // A new Smtp instance is built on each call, so no server list, message or
                // notification setting carries over from an earlier send.
                oSmtpMail = new MailBee.SmtpMail.Smtp();
                // Clearing both lists leaves only the server added below as the delivery target.
                oSmtpMail.DnsServers.Clear();
                oSmtpMail.SmtpServers.Clear();

                // The caller's message object is attached directly, so the ConfirmRead setting
                // below changes the message the caller passed in.
                oSmtpMail.Message = msg;
                //Mail Server
                oServer = oSmtpMail.SmtpServers.Add(oExternalMail.SMTP.SMTP_SERVER_NAME);
                //Mail port 
                oServer.Port = oExternalMail.SMTP.SMTP_PORT;

                // Authentication starts off and is switched to SASL PLAIN below only when the SMTP
                // settings require it.
                oServer.AuthMethods = MailBee.AuthenticationMethods.None;
                nSSLState = oExternalMail.SMTP.SSL_MODE;
                // SSL_MODE 1 to 4 selects connect-time TLS, STARTTLS, manual, or
                // STARTTLS-if-supported; any other value leaves the library's default mode in
                // place.
                if (nSSLState == 1)
                {
                    oServer.SslMode = MailBee.Security.SslStartupMode.OnConnect;
                }
                else if (nSSLState == 2)
                {
                    oServer.SslMode = MailBee.Security.SslStartupMode.UseStartTls;

                }
                else if (nSSLState == 3)
                {
                    oServer.SslMode = MailBee.Security.SslStartupMode.Manual;
                }
                else if (nSSLState == 4)
                {
                    oServer.SslMode = MailBee.Security.SslStartupMode.UseStartTlsIfSupported;
                }
                // Chunked transfer is turned off for this server.
                oServer.SmtpOptions = MailBee.SmtpMail.ExtendedSmtpOptions.NoChunking;

                oServer.AuthMethods = MailBee.AuthenticationMethods.None;

                // Only the value 1 turns on credentials; the account name and password come from
                // the SMTP settings and are sent with the PLAIN mechanism.
                if (oExternalMail.SMTP.AUTHENTICATION_REQUIRED == 1)
                {
                    oServer.AccountName = oExternalMail.SMTP.AUTHENTICATION_EMAIL_ID;
                    oServer.Password = oExternalMail.SMTP.AUTHENTICATION_EMAIL_PWD;
                    oServer.AuthMethods = MailBee.AuthenticationMethods.SaslPlain;
                }

                // The recipient string is captured before the inner try so that the inner catch
                // can name the recipients in its error message.
                sTo = (msg.To).AsString.ToString();
                moDBManager = new CDBManager(ref moBaton);

                try
                {
                    // The log row is written only for mails with a positive MAIL_ID, and before
                    // sending, so an attempt is recorded even if Send later throws.
                    if (oExternalMail.MAIL_ID > 0)
                    {
                        // A fresh log ID is taken per attempt; the inner catch reuses this same ID
                        // to update the row when the send fails.
                        nLogID = GetNextId(CEnumerator.Mail.Identifier.EXT_MAIL_LOG, 1);

                        //Insert into Log table
                        mdsData = new DataSet();
                        // Each MakeParm call appends a named, typed parameter to mdsData, and
                        // GetSQL then builds the insert for the EXT_MAIL_LOG table from those
                        // parameters.
                        CSQLManager.MakeParm(ref mdsData, "LOG_ID", CEnumerator.DBManager.DataTypes.Int, nLogID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref mdsData, "MAIL_ID", CEnumerator.DBManager.DataTypes.Int, oExternalMail.MAIL_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        
                        CSQLManager.MakeParm(ref mdsData, "MAIL_FROM", CEnumerator.DBManager.DataTypes.String, (msg.From).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref mdsData, "MAIL_TO", CEnumerator.DBManager.DataTypes.String, sTo, CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref mdsData, "SUBJECT", CEnumerator.DBManager.DataTypes.String, msg.Subject, CEnumerator.DBManager.DBOperators.Equal);
                        // The send date comes from the tools helper at date-time accuracy rather
                        // than from the message itself.
                        CSQLManager.MakeParm(ref mdsData, "SEND_DATE", CEnumerator.DBManager.DataTypes.DateTime, moTools!.GetDate(CEnumerator.TimeAccuracy.DateTime), CEnumerator.DBManager.DBOperators.Equal);
                        moDBManager.ExecuteSQL(CSQLManager.GetSQL("EXT_MAIL_LOG", mdsData));
                    }

                    // The server configured above is added to the server list here, before
                    // delivery options are set.
                    oSmtpMail.SmtpServers.Add(oServer);
                    //Mail read receipt required
                    if (oExternalMail.READ_RECEIPT_REQUIRED == 1)
                    {
                        // When a read receipt is requested, delivery status notification is asked
                        // for in all cases and read confirmation goes to the sender's address.
                        oSmtpMail.DeliveryNotification.NotifyCondition = MailBee.SmtpMail.DsnNotifyCondition.Always;
                        oSmtpMail.Message.ConfirmRead = (msg.From).ToString();
                    }
                    else
                    {
                        // Without a read receipt, delivery status notification is explicitly
                        // turned off.
                        oSmtpMail.DeliveryNotification.NotifyCondition = MailBee.SmtpMail.DsnNotifyCondition.Never;
                    }

                    // This is the only step that sets nRetVal to Success; an exception here skips
                    // that assignment and goes to the inner catch.
                    oSmtpMail.Send();

                    nRetVal = CEnumerator.ReturnCode.Success;
                }
                catch (Exception oMailEx)
                {
                    // The recipient string is the parameter of the invalid-mail message, so the
                    // user sees which addresses failed.
                    lstParameters = new List<String>();
                    lstParameters.Add(sTo);
                    // The localized message and the detail from CustomizedException are joined
                    // with a "\n\r" separator, and the error code comes from the same message ID.
                    oMessage = new CMessage((string)CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CEnumerator.MailMessage.InvalidMail, lstParameters) + "\n\r" + CustomizedException(oMailEx));
                    oMessage.Code = CMsgManager.GetErrorCode(CEnumerator.Modules.Mail, (int)CEnumerator.MailMessage.InvalidMail);
                    moBaton.Messages.Add(oMessage, "", -1, -1, "" ,1, null, Wrench_Shared.CEnumerator.MessageType.ERROR);
                    // sError is capped at 1000 characters; for example, a 1200-character exception
                    // message is cut to its first 1000, and the same text goes into the log row.
                    sError = oMailEx.Message.Length > 1000 ? oMailEx.Message.Substring(0, 1000) : oMailEx.Message;

                    //Update Log table with failed
                    if (oExternalMail.MAIL_ID > 0)
                    {

                        // The update only sets the ERROR column; GetSetStatement builds its SET
                        // clause using the client's time zone from moBaton.
                        mdsData = new DataSet();
                        CSQLManager.MakeParm(ref mdsData, "ERROR", CEnumerator.DBManager.DataTypes.String, sError, CEnumerator.DBManager.DBOperators.Equal);

                        lstParameters = new List<String>();
                        lstParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, mdsData));
                        lstParameters.Add(nLogID.ToString());
                        // The parameter order matters: the SET clause comes first and the log ID
                        // second, matching the order the UpdateMail statement is built from.
                        moDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Internal.Operations.UpdateMail, lstParameters));
                    }
                }
            }
            catch (Exception oEx)
            {
                // Failures outside the inner try, such as building the server settings or the
                // logging database manager, only set sError; no moBaton message is added and
                // nRetVal stays Failed.
                sError = oEx.Message;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
            }
            // The result is Success only if Send completed; a logged failure and an outer
            // exception both return Failed.
            return nRetVal;
        }

        #endregion


    }
}
