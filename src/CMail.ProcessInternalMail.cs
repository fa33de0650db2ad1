/*
 * Validates a mail request held in a DataSet and queues the statements that store it: one mail box
 * row, a row per internal or external recipient, and a row per attachment, followed by a stored
 * procedure call that receives the mail id. The statements are collected in a list and run
 * together by one ExecuteSQL call only after every check has passed, so an early return leaves the
 * queued rows unwritten. After a successful run, the new mail id is written back into the caller's
 * first INPUT_MAIN row, and follow-up steps may run: a scheduled process request, document origin
 * access, and address book entries for some operations.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Enumerator = Wrench_Shared.CEnumerator;
using Utility = Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using System.Text.RegularExpressions;
using System.Linq;


namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Method to Process InternalMail
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Enumerator.ReturnCode ProcessInternalMail(ref DataSet oDsInput,bool bFailureMailRequired=true)
        {
            // The StartMethod diagnosis below is paired with the EndMethod call in the finally
            // block, so it is logged on every exit path.
            Utility.CDiagnostics oDiag = new Utility.CDiagnostics(ref moBaton);
            Utility.CDBManager oDBManager;
            Utility.CTools oTools;
            CUtility oCUtil;
            CDocument oCDocument=null;
            // Starting at GeneralFailure means every early "return rc" reports GeneralFailure.
            // Only the branch after a successful ExecuteSQL sets Success, and later steps can
            // lower that again.
            Enumerator.ReturnCode rc = Enumerator.ReturnCode.GeneralFailure;
            DataColumn oDcMail = null;
            DataSet dsIn = null;
            List<string> oSQLs, lstParams;
            List<string> oTOAddress = null;
            List<string> oTOAddressTo = new List<string>();
            // The -1 defaults stand until a parse or lookup replaces them. A failed int.TryParse
            // writes 0, not -1, so an unparsable OBJECT_ID ends up as 0.
            int iOperationId = -1;
            int iObjectId = -1;
            int iObjectType = -1;
            int iPriority = -1;
            int iMailId = -1;
            int iMailAddress = -1;
            int iMailSettingSys = -1;
            // Holds the system-level external flag at first. Each per-recipient IsMailRequired
            // call in the internal loop overwrites it with that user's value.
            int iSendExternalMail = -1;
            int iExternalMailSys = -1;
            int iEnableSubjectPrefix = -1;
            bool bAttachment = false;
            DataSet dsMailSettings = null;
            DataSet dsOut = null;
            DataRow myRow;
            // Default subject prefix. It is used only when ENABLE_SUBJECT_PREFIX is 1, and the
            // MAIL SQL 32 lookup may replace it with a non-null SUBJECT_PREFIX.
            string prefix = "WRENCH : ";
            String sToEmail = "";
            String sCompany = "";
            // Used only after the batch succeeds, to raise the scheduled process request for the
            // new mail.
            CUtility oUtility = new CUtility(ref moBaton);

            Match mHtmlBodyEnd;

            try
            {
                //2011-06-06 Diagnostic Code
                string sMessageContent =string.Empty;
                DataSet dsExists = new DataSet();
                DataRow[] foundRows=null;

                Int32 iRoutingId =0;
                string sMailOptions= string.Empty;
                int intmessagecontentId = 0;
                bool isintegermessageid = true;
                // Running sequence for recipient rows when callers give no SL_NO. Internal and
                // external rows share it, so numbering carries on from internal rows into external
                // rows.
                int SL_NO = 1;
                // True when any internal or external recipient row carries its own SL_NO. In that
                // case every recipient row takes the caller's value instead of the counter.
                bool DATE_TO_SL_NO = false;
                string sSQL = string.Empty;
                DataSet dsOutput = null;
                // Order or project id resolved from the mail's object. It stays -1 when nothing
                // resolves, and the project resource checks then do not run.
                int iOrderId = -1;

                //2011-06-06 Diagnostic Code
                oDiag.WrenchDiagnosis(Enumerator.DiagnosisTrigger.StartMethod);
                // At least four tables are required: INPUT_MAIN, the internal and external
                // recipient tables, and the attachment table. Only the count is checked here, and
                // message 2 is reported otherwise.
                if (null == oDsInput || oDsInput.Tables.Count < 4)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.MAIL, 2, null));
                    return rc;
                }
                // Only the first INPUT_MAIN row is read, here and throughout. OPERATION_ID drives
                // the settings lookups and the address book switch, so a non-numeric value stops
                // processing with message 2.
                if (!int.TryParse(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.CommonFieldNames.OPERATION_ID.ToString()].ToString(), out iOperationId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.MAIL, 2, null));
                    return rc;
                }

                //check whether atleast subject or message is available
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["SUBJECT"].ToString().Trim().Length == 0 && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"].ToString().Trim().Length == 0)
                {
                    //Added subject message is mandatory message instead of alll
                    if (!moBaton.Messages.Contains(CMsgManager.GetMessage(Enumerator.Modules.MAIL, 32, null)))
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.MAIL, 32, null));
                    // A request is rejected only when SUBJECT and MESSAGE are both blank after
                    // trimming. Either one alone is enough. The Contains check keeps message 32
                    // from being added twice.
                    return rc;
                }

                //check whether send  mail required or not based on settings
                if (IsMailRequired((Enumerator.Mail.MailOperationList)iOperationId, ref iMailSettingSys, ref iSendExternalMail, Enumerator.Mail.MailSettings.SYSTEM) == Enumerator.ReturnCode.GeneralFailure)
                {
                    return rc;
                }
                // Captured now because the internal recipient loop overwrites iSendExternalMail
                // per user. The external recipient block must still follow the system setting.
                iExternalMailSys = iSendExternalMail;
                oDBManager = new Utility.CDBManager(ref moBaton);
                //2011-08-03 To display prefix in subject based on setting
                dsMailSettings = null;
                CSQLManager.MakeParm(ref dsMailSettings, CEnumerator.MailSettings.OPERATION_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iOperationId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                // ENABLE_SUBJECT_PREFIX for this operation is read from MAIL_SETTINGS_SYS. Only
                // the value 1 turns the prefix on, so a missing setting that leaves -1 keeps the
                // subject unprefixed.
                oDBManager.GetFieldValue<int>(CEnumerator.TableNames.MAIL_SETTINGS_SYS.ToString(), CEnumerator.MailSettings.ENABLE_SUBJECT_PREFIX.ToString(), ref iEnableSubjectPrefix, dsMailSettings);

                // The id is taken before the body is built because the body embeds it. It is also
                // the key for every recipient, attachment and stored procedure statement queued
                // below.
                iMailId = GetNextId(CEnumerator.Mail.Identifier.MAIL, 1);
                oSQLs = new List<string>();


                //2011-08-03 To display prefix in subject based on setting
                try
                {
                    DataSet dsCurSubject = new DataSet();
                    // A missing row, a missing column or any other exception here is swallowed by
                    // the empty catch, and the default prefix is kept.
                    dsCurSubject = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, 32), false);
                    // A DBNull SUBJECT_PREFIX also keeps the default. A non-null but empty value
                    // replaces it with an empty prefix.
                    if (dsCurSubject.Tables[0].Rows[0]["SUBJECT_PREFIX"] != DBNull.Value)
                    {
                        prefix = dsCurSubject.Tables[0].Rows[0]["SUBJECT_PREFIX"].ToString();
                    }
                }
                catch
                {

                }

                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Columns.Contains("ROUTING_ID") == true)
                {
                    // ROUTING_ID is optional. Absent or unparsable, it stays 0 and is passed as
                    // such to the approve/reject button builder.
                    Int32.TryParse(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                }

                Int32.TryParse(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                Int32.TryParse(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);

                // sMailOptions receives markup that replaces the "<docN></docN>" placeholder in
                // the body, where N is the object id. For object 42, the text "<doc42></doc42>" is
                // swapped out.
                GetMailSendApproveRejectButton(iObjectId, iObjectType, iRoutingId, ref sMailOptions);

                sMessageContent = string.Empty;


                //2011-10-05 Email Address book required ID
                intmessagecontentId = 0;
                isintegermessageid = true;

                // MESSAGE_CONTENT_ID is considered only for a non-null MESSAGE longer than 100
                // characters and only when the column exists. An 80-character message leaves
                // isintegermessageid true and ignores any content id.
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"]!=DBNull.Value && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"].ToString().Length>100 && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Columns.Contains("MESSAGE_CONTENT_ID"))
                {                    
                        Int32.TryParse(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out intmessagecontentId);                    
                    // A zero or unparsable content id leaves isintegermessageid true. A positive
                    // id makes it false unless that id is found in the default content table.
                    if(intmessagecontentId>0)
                    {
                        isintegermessageid = false; //this may be updated during checking integer message id is global one or default one

                        dsIn = null;
                        CSQLManager.MakeParm(ref dsIn, CEnumerator.MessageContents.MESSAGE_CONTENT_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, intmessagecontentId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // When the id exists in MESSAGE_CONTENT_MASTER_DEFAULT, the flag goes back
                        // to true. The mail box row then omits MESSAGE_CONTENT_ID, and the
                        // scheduled process request is raised after success.
                        if (oDBManager.GetRowCount("MESSAGE_CONTENT_MASTER_DEFAULT", CEnumerator.MessageContents.MESSAGE_CONTENT_ID.ToString(), dsIn) > 0)
                        {
                            isintegermessageid = true;
                        }      


                    }
                }
                //2011-09-03 New Method checks whether the message body is in html format or not
                    
                //2011-10-29 Checking html or ordinary message to insert message id
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"] != DBNull.Value && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"].ToString().ToUpper().StartsWith("<HTML") == true && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"].ToString().ToUpper().Contains("</BODY>") == true)
                {
                    //2011-10-29 Inserting the email identifier 
                    //2011-10-11 Insert id in hidden row at end of message
                    mHtmlBodyEnd = Regex.Match(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"].ToString(), "</BODY>", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
                    // The match runs right to left and ignores case, so it finds the last closing
                    // body tag even when the markup is lower-case. The ToUpper checks above also
                    // accept lower-case markup.
                    if (mHtmlBodyEnd.Success)
                    {
                        // The identifier paragraph is spliced in just before the last closing body
                        // tag. For "<html><body>Hi</body></html>" and mail 57, the result is
                        // "<html><body>Hi<p …>Mail Identifier: 57</p></body></html>".
                        sMessageContent = oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"].ToString().Substring(0, mHtmlBodyEnd.Index) + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iMailId.ToString() + "</p>" + oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"].ToString().Substring(mHtmlBodyEnd.Index);
                        // In this HTML branch, the placeholder is replaced after the identifier is
                        // inserted. For non-HTML bodies, the other branch replaces it first and
                        // then appends the paragraph at the end.
                        sMessageContent = sMessageContent.Replace("<doc" + iObjectId + "></doc" + iObjectId + ">", sMailOptions);
                    }
                }
                else
                {
                    //2011-10-29 Inserting the email identifier 
                    //2011-10-11 Insert id in hidden row at end of message
                    sMessageContent = oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MESSAGE"].ToString().Replace("<doc" + iObjectId + "></doc" + iObjectId + ">", sMailOptions) + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iMailId.ToString() + "</p>";
                }

                // Parameters for the single MAIL_BOX row are built here. MAIL_FROM is the current
                // session login, not a value from the input.
                dsOut = new DataSet();
                CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.MAIL_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iMailId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.MAIL_FROM.ToString(), Enumerator.DBManager.DataTypes.varchar, moBaton.msLoginName, Enumerator.DBManager.DBOperators.Equal);

                //2011-10-21 Subject line change
                if (iEnableSubjectPrefix == 1)//2011-08-03 To display prefix in subject based on setting
                {
                    // With the prefix enabled, the stored subject is the prefix followed directly
                    // by the input subject. A prefix "ABC: " and subject "Report" give "ABC:
                    // Report". The input SUBJECT itself is left unchanged.
                    CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.SUBJECT.ToString(), Enumerator.DBManager.DataTypes.varchar, prefix + oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.MailQueue.SUBJECT.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                }
                else
                {
                    CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.SUBJECT.ToString(), Enumerator.DBManager.DataTypes.varchar, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.MailQueue.SUBJECT.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                }

                // MESSAGE is added only when a body was produced. An HTML body whose closing tag
                // fails to match leaves sMessageContent empty, and the column is then left out of
                // the insert.
                if (sMessageContent.Length > 0)
                {
                    CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.MESSAGE.ToString(), Enumerator.DBManager.DataTypes.varchar, sMessageContent.ToString(), Enumerator.DBManager.DBOperators.Equal);
                }


                // DATE_SENT is taken at minute accuracy in the date-only custom format from
                // CTools, not from the input.
                oTools = new Utility.CTools(ref moBaton);
                //Date condition added for getting date in required format for oracle db
                CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.DATE_SENT.ToString(), Enumerator.DBManager.DataTypes.date, oTools.GetDate(Enumerator.TimeAccuracy.Minute, false, Enumerator.Utilities.CustomDateFormat.DATEONLY), Enumerator.DBManager.DBOperators.Equal);
                // OBJECT_ID and OBJECT_TYPE record the values parsed from the input, which are 0
                // when unparsable. The later DOC_CLASSIFICATION lookup changes the locals only
                // after these parameters are fixed.
                CSQLManager.MakeParm(ref dsOut, "OBJECT_ID", Enumerator.DBManager.DataTypes.numeric, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsOut, "OBJECT_TYPE", Enumerator.DBManager.DataTypes.numeric, iObjectType.ToString(), Enumerator.DBManager.DBOperators.Equal);
                // An unparsable PRIORITY becomes 0, and that 0 is stored.
                int.TryParse(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.MailQueue.PRIORITY.ToString()].ToString(), out iPriority);


                CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.PRIORITY.ToString(), Enumerator.DBManager.DataTypes.numeric, iPriority.ToString(), Enumerator.DBManager.DBOperators.Equal);
                // When the ROUTING_ID column exists, it always supplies OBJECT_SUB_ID, even as 0.
                // Only when the column is absent is a non-null OBJECT_SUB_ID from the input used.
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Columns.Contains("ROUTING_ID") == true)
                {
                    Int32.TryParse(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);

                    CSQLManager.MakeParm(ref dsOut, "OBJECT_SUB_ID", Enumerator.DBManager.DataTypes.numeric, iRoutingId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                }
                else if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["OBJECT_SUB_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsOut, "OBJECT_SUB_ID", Enumerator.DBManager.DataTypes.numeric, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["OBJECT_SUB_ID"].ToString(), Enumerator.DBManager.DBOperators.Equal);
                }

                //2011-10-03 U4.1 Methods
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()].Select(CEnumerator.MailAttachment.PROCESS_ID.ToString() + "=" + oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.MailAttachment.PROCESS_ID.ToString()].ToString()).Length != 0)
                {
                    // At least one attachment row whose PROCESS_ID equals the main row's
                    // PROCESS_ID marks the mail as having attachments. bAttachment then enables
                    // the attachment loop, which walks every row of the attachment table.
                    CSQLManager.MakeParm(ref dsOut, "HAS_ATTACHMENT", Enumerator.DBManager.DataTypes.numeric, "1", Enumerator.DBManager.DBOperators.Equal);
                    bAttachment = true;
                }
                else
                {
                    CSQLManager.MakeParm(ref dsOut, "HAS_ATTACHMENT", Enumerator.DBManager.DataTypes.numeric, "0", Enumerator.DBManager.DBOperators.Equal);
                }
                // OPERATION_ID comes next, and SERVER_ID from the session is stored with the row
                // so scheduled work can tell which server queued it.
                CSQLManager.MakeParm(ref dsOut, "POP_STATUS", Enumerator.DBManager.DataTypes.numeric, "0", Enumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.OPERATION_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iOperationId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                //2012-05-04 Server ID entry for scheduler checks
                CSQLManager.MakeParm(ref dsOut, "SERVER_ID", Enumerator.DBManager.DataTypes.numeric, moBaton.iServerId.ToString(), Enumerator.DBManager.DBOperators.Equal);

                // SUB_OPERATION_ID is copied only when present. A DBNull leaves the column out of
                // the insert.
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.MailQueue.SUB_OPERATION_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.SUB_OPERATION_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.MailQueue.SUB_OPERATION_ID.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                }
                // Only a positive content id that is not one of the defaults is stored on the mail
                // box row.
                if (isintegermessageid == false)
                {
                    CSQLManager.MakeParm(ref dsOut, CEnumerator.MessageContents.MESSAGE_CONTENT_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, intmessagecontentId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                }
                // The MAIL_BOX statement is queued first, ahead of the recipient, attachment and
                // stored procedure statements that refer to the same mail id.
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.MAIL_BOX.ToString(), dsOut));
                // Reset so the next MakeParm call starts a fresh parameter set for the next
                // statement.
                dsOut = null;


                #region Get Project Resource for Internal Recipients

                // Duplicate recipients are detected by comparing the distinct LOGIN_NAME and
                // MAIL_MODE pair count with the row count. User A twice in mode 1 gives 1 against
                // 2 rows and fails with message 63. A in modes 1 and 2 passes.
                if (oDsInput.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].DefaultView.ToTable(true, "LOGIN_NAME", "MAIL_MODE").Rows.Count != oDsInput.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.MAIL, 63, null));
                    return rc;
                }

                // One non-null SL_NO on any internal row switches the whole mail to caller
                // numbering. The external table is checked the same way just below.
                if (oDsInput.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].AsEnumerable().Where(x => x.Field<int?>("SL_NO") != null).Select(r => r.Field<int?>("SL_NO")).ToList().Count() > 0)
                {
                    DATE_TO_SL_NO = true;
                }

                //Checking SL_NO for Email Count based on time in recipients internal

                if (oDsInput.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].AsEnumerable().Where(x => x.Field<int?>("SL_NO") != null).Select(r => r.Field<int?>("SL_NO")).ToList().Count() > 0)
                {
                    // Either table can set the flag. Once set, internal and external rows both
                    // take SL_NO from their input rows instead of the shared counter.
                    DATE_TO_SL_NO = true;
                }  

                Enumerator.Objects ObjectType = (Enumerator.Objects)iObjectType;
                // An order or project id is resolved only for a positive object id. The lookup
                // used depends on the object type, and unknown types leave iOrderId at -1.
                if (iObjectId > 0)
                {
                    if (ObjectType == Enumerator.Objects.DOC_INFO)
                    {
                        dsExists = new DataSet();
                        CSQLManager.MakeParm(ref dsExists, CEnumerator.DocInfo.IDOC_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // For documents, ORDER_ID comes from DOC_INFO by IDOC_ID. A failed lookup
                        // adds the not-found message but does not stop the mail.
                        if (oDBManager.GetFieldValue<int>(CEnumerator.Project.DOC_INFO.ToString(), CEnumerator.DocInfo.ORDER_ID.ToString(), ref iOrderId, dsExists) != Enumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.EMAIL, (int)Enumerator.RecipientCheck.DOCORDER_NOT_FOUND, null));
                        }
                    }
                    else if (ObjectType == Enumerator.Objects.TRANSMITTAL)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(iObjectId.ToString());

                        // For transmittals, TRANSMITTAL SQL 4 is run with the object id and
                        // narrowed to ORDER_ID. An empty result adds no message and leaves
                        // iOrderId unchanged.
                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 4, lstParams), CEnumerator.TransmittalMaster.ORDER_ID.ToString());
                        dsOutput = new DataSet();
                        dsOutput = oDBManager.GetData(sSQL, false);
                        if (dsOutput != null && dsOutput.Tables.Count > 0 && dsOutput.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsOutput.Tables[0].Rows[0][CEnumerator.TransmittalMaster.ORDER_ID.ToString()].ToString(), out iOrderId);
                        }
                    }
                    else if (ObjectType == Enumerator.Objects.BIZ_TRANSMITTAL)
                    {
                        dsExists = new DataSet();
                        CSQLManager.MakeParm(ref dsExists, CEnumerator.BizTransmittalMaster.TRANS_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // For business transmittals, the PROJECT_ID column of TRANSMITTAL_MST is
                        // what goes into iOrderId.
                        if (oDBManager.GetFieldValue<int>(CEnumerator.Project.TRANSMITTAL_MST.ToString(), CEnumerator.BizTransmittalMaster.PROJECT_ID.ToString(), ref iOrderId, dsExists) != Enumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.EMAIL, (int)Enumerator.RecipientCheck.DOCORDER_NOT_FOUND, null));
                        }
                    }
                    else if (ObjectType == Enumerator.Objects.SUBMITTAL)
                    {
                        dsExists = new DataSet();
                        CSQLManager.MakeParm(ref dsExists, CEnumerator.SubmittalMaster.SUBMITTAL_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // For submittals, ORDER_ID is read from SUBMITTAL_MST by SUBMITTAL_ID. A
                        // failure is reported the same way and processing continues.
                        if (oDBManager.GetFieldValue<int>(CEnumerator.Project.SUBMITTAL_MST.ToString(), CEnumerator.SubmittalMaster.ORDER_ID.ToString(), ref iOrderId, dsExists) != Enumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.EMAIL, (int)Enumerator.RecipientCheck.DOCORDER_NOT_FOUND, null));
                        }
                    }
                    else if (ObjectType == Enumerator.Objects.PACKAGE)
                    {
                        dsExists = new DataSet();
                        CSQLManager.MakeParm(ref dsExists, CEnumerator.Project.PACKAGE_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // For packages, ORDER_ID is read from PACKAGE_HDR by PACKAGE_ID.
                        if (oDBManager.GetFieldValue<int>(CEnumerator.Project.PACKAGE_HDR.ToString(), CEnumerator.PackageHeader.ORDER_ID.ToString(), ref iOrderId, dsExists) != Enumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.EMAIL, (int)Enumerator.RecipientCheck.DOCORDER_NOT_FOUND, null));
                        }
                    }
                    else if (ObjectType == Enumerator.Objects.DOC_CLASSIFICATION)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(iObjectId.ToString());

                        // For classifications, COMMON SQL 154 finds the object the classification
                        // belongs to, and the order is then resolved from that object.
                        // Classification 9 on document 120 of type DOC_INFO yields document 120's
                        // ORDER_ID.
                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 154, lstParams), CEnumerator.DocClassification.OBJECT_ID.ToString() + "," + CEnumerator.DocClassification.OBJECT_TYPE.ToString());
                        dsExists = new DataSet();
                        dsExists = oDBManager.GetData(sSQL, false);
                        if (dsExists != null && dsExists.Tables.Count > 0 && dsExists.Tables[0].Rows.Count > 0)
                        {
                            // The locals are overwritten with the underlying object here. The mail
                            // box parameters already hold the original values, so only the nested
                            // lookup below sees the new ones.
                            int.TryParse(dsExists.Tables[0].Rows[0][CEnumerator.DocClassification.OBJECT_ID.ToString()].ToString(), out iObjectId);
                            int.TryParse(dsExists.Tables[0].Rows[0][CEnumerator.DocClassification.OBJECT_TYPE.ToString()].ToString(), out iObjectType);

                            // Only underlying documents and business transmittals are resolved.
                            // Any other underlying type leaves iOrderId unset.
                            if (iObjectType == (int)CEnumerator.Objects.DOC_INFO)
                            {
                                dsExists = new DataSet();
                                CSQLManager.MakeParm(ref dsExists, CEnumerator.DocInfo.IDOC_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                if (oDBManager.GetFieldValue<int>(CEnumerator.Project.DOC_INFO.ToString(), CEnumerator.DocInfo.ORDER_ID.ToString(), ref iOrderId, dsExists) != Enumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.EMAIL, (int)Enumerator.RecipientCheck.DOCORDER_NOT_FOUND, null));
                                }
                            }
                            else if (iObjectType == (int)CEnumerator.Objects.BIZ_TRANSMITTAL)
                            {
                                dsExists = new DataSet();
                                CSQLManager.MakeParm(ref dsExists, CEnumerator.BizTransmittalMaster.TRANS_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iObjectId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                                if (oDBManager.GetFieldValue<int>(CEnumerator.Project.TRANSMITTAL_MST.ToString(), CEnumerator.BizTransmittalMaster.PROJECT_ID.ToString(), ref iOrderId, dsExists) != Enumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.EMAIL, (int)Enumerator.RecipientCheck.DOCORDER_NOT_FOUND, null));
                                }
                            }
                        }

                    }
                }

                // Collects distinct login names for the project resource check. Every internal
                // recipient is included, even those whose settings give them no recipient row.
                oTOAddress = new List<string>();
                for (Int32 iRecipientCtr = 0; iRecipientCtr < oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Count; iRecipientCtr++)
                {
                    if (!(oTOAddress.Contains(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows[iRecipientCtr]["LOGIN_NAME"].ToString())))
                    {
                        oTOAddress.Add(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows[iRecipientCtr]["LOGIN_NAME"].ToString());
                    }
                    // The USER-scope call overwrites iMailSettingSys and iSendExternalMail for
                    // this login. A GeneralFailure aborts the whole mail while the queued
                    // statements are still unexecuted.
                    if (IsMailRequired((Enumerator.Mail.MailOperationList)iOperationId, ref iMailSettingSys, ref iSendExternalMail, Enumerator.Mail.MailSettings.USER, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows[iRecipientCtr]["LOGIN_NAME"].ToString()) == Enumerator.ReturnCode.GeneralFailure)
                    {
                        return rc;
                    }
                    // Only recipients whose setting is 1 get a MAIL_RECIPIENTS row. If none
                    // qualify and no external rows are queued, the statement count check below
                    // returns NoRecordsFound.
                    if (iMailSettingSys == 1)
                    {
                        // The folder is chosen per recipient, with the sender's login also passed
                        // in, and stored as FOLDER_ID.
                        iMailAddress = GetMailFolder(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows[iRecipientCtr]["LOGIN_NAME"].ToString(), moBaton.msLoginName);

                        dsOut = new DataSet();

                        //2011-10-03 U4.1 Methods
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipients.MAIL_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iMailId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipients.MAIL_TO.ToString(), Enumerator.DBManager.DataTypes.varchar, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows[iRecipientCtr][CEnumerator.MailRecipients.LOGIN_NAME.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipients.FOLDER_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iMailAddress.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipients.MAIL_MODE.ToString(), Enumerator.DBManager.DataTypes.numeric, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows[iRecipientCtr][CEnumerator.MailRecipients.MAIL_MODE.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // Each recipient row starts with MAIL_STATUS 0 and NOTIFICATION_STATUS 0.
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipients.MAIL_STATUS.ToString(), Enumerator.DBManager.DataTypes.numeric, "0", Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipients.NOTIFICATION_STATUS.ToString(), Enumerator.DBManager.DataTypes.numeric, 0.ToString(), Enumerator.DBManager.DBOperators.Equal);

                        // For one fixed login name with this user's external flag at 1,
                        // EXT_MAIL_PENDING is stored as 2. Every other case stores the user's own
                        // iSendExternalMail value.
                        if (moBaton.msLoginName == "Wrench Admin" && iSendExternalMail == 1)
                        {
                            CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.EXT_MAIL_PENDING.ToString(), Enumerator.DBManager.DataTypes.numeric, "2", Enumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.EXT_MAIL_PENDING.ToString(), Enumerator.DBManager.DataTypes.numeric, iSendExternalMail.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        }

                        // With generated numbering, rows are numbered in loop order. Two
                        // qualifying internal recipients get 1 and 2, and the first external row
                        // then gets 3.
                        if (DATE_TO_SL_NO == false)
                        {
                            CSQLManager.MakeParm(ref dsOut, CEnumerator.Common.SL_NO.ToString(), Enumerator.DBManager.DataTypes.numeric, SL_NO.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            SL_NO = SL_NO + 1;

                        }
                        else
                        {
                            // With caller numbering, the row's SL_NO is copied as text. A DBNull
                            // on this row passes as an empty string.
                            CSQLManager.MakeParm(ref dsOut, CEnumerator.Common.SL_NO.ToString(), Enumerator.DBManager.DataTypes.numeric, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows[iRecipientCtr][CEnumerator.Common.SL_NO.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                        }


                        // One recipient insert is queued per qualifying internal recipient.
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.MAIL_RECIPIENTS.ToString(), dsOut));
                        dsOut = null;
                    }
                }
                #endregion Get Project Resource for Internal Recipients

                // oTOAddressTo gathers the internal logins here and the external addresses later,
                // as one combined recipient list.
                if (oTOAddress != null && oTOAddress.Count > 0)
                {
                    oTOAddressTo.AddRange(oTOAddress);
                }

                if (oTOAddress != null && oTOAddress.Count > 0 && iOrderId > 0)
                {
                    // When an order or project was resolved, every internal login must be a
                    // resource of it. Otherwise the method returns GeneralFailure before anything
                    // is executed.
                    if (!new CProjects(ref moBaton).IsProjectResource(oTOAddress, iOrderId))
                        return rc;
                }

                #region Get Project Resource for External Recipients

                // External recipients are processed only when the system-level flag captured
                // earlier is 1. Per-user values set in the internal loop do not affect this.
                if (iExternalMailSys == 1)
                {
                    var oExteralMailRecipients = (from row in oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].AsEnumerable()
                                                  select
                                                      new
                                                      {
                                                          EXTERNAL_MAIL_ID = row.Field<string>(CEnumerator.Common.EXTERNAL_MAIL_ID.ToString()).ToLower(),//converting mail address to lower case to remove duplication
                                                          MAIL_MODE = row.Field<int>(CEnumerator.Common.MAIL_MODE.ToString()),
                                                          SL_NO = row.Field<int?>(CEnumerator.Common.SL_NO.ToString())
                                                      }).Distinct().ToList();

                    oTOAddress = new List<string>();
                    for (Int32 iCtr = 0; iCtr < oExteralMailRecipients.Count; iCtr++)
                    {
                        sToEmail = oExteralMailRecipients[iCtr].EXTERNAL_MAIL_ID;

                        // The row filter uses the lower-cased address and the mode, with the
                        // address passed through CompileSQL. Under DataTable's default
                        // case-insensitive comparison it finds the original row.
                        foundRows = oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Select(CEnumerator.Common.EXTERNAL_MAIL_ID.ToString() + " = '" + oTools.CompileSQL(oExteralMailRecipients[iCtr].EXTERNAL_MAIL_ID) + "'" + " AND " + CEnumerator.Common.MAIL_MODE.ToString() + "=" + oExteralMailRecipients[iCtr].MAIL_MODE.ToString());
                        if ((foundRows != null) && (foundRows.Length != 0))
                        {
                            sToEmail = foundRows[0]["EXTERNAL_MAIL_ID"].ToString();

                            if (!(oTOAddress.Contains(sToEmail)))
                            {
                                oTOAddress.Add(sToEmail);
                            }
                        }

                        dsOut = new DataSet();

                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipients.MAIL_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iMailId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipientsExternal.EXTERNAL_EMAIL_ID.ToString(), Enumerator.DBManager.DataTypes.varchar, sToEmail, Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailRecipients.MAIL_MODE.ToString(), Enumerator.DBManager.DataTypes.numeric, oExteralMailRecipients[iCtr].MAIL_MODE.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // Every external recipient row is stored with EXT_MAIL_PENDING 1,
                        // regardless of the per-user values used for internal rows.
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailQueue.EXT_MAIL_PENDING.ToString(), Enumerator.DBManager.DataTypes.numeric, "1", Enumerator.DBManager.DBOperators.Equal);

                        if (DATE_TO_SL_NO == false)
                        {
                            CSQLManager.MakeParm(ref dsOut, CEnumerator.Common.SL_NO.ToString(), Enumerator.DBManager.DataTypes.numeric, SL_NO.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            SL_NO = SL_NO + 1;
                        }
                        else
                        {
                            // With caller numbering, an external row with no SL_NO gets no SL_NO
                            // column at all, unlike internal rows.
                            if (oExteralMailRecipients[iCtr].SL_NO != null)
                            {
                                CSQLManager.MakeParm(ref dsOut, CEnumerator.Common.SL_NO.ToString(), Enumerator.DBManager.DataTypes.numeric, oExteralMailRecipients[iCtr].SL_NO.ToString(), Enumerator.DBManager.DBOperators.Equal);
                            }
                        }



                        // One MAIL_RECIPIENTS_EXTERNAL insert is queued per distinct address and
                        // mode pair.
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.MAIL_RECIPIENTS_EXTERNAL.ToString(), dsOut));
                        dsOut = null;
                    }

                    if (oTOAddress != null && oTOAddress.Count > 0)
                    {
                        oTOAddressTo.AddRange(oTOAddress);

                    }

                    if (oTOAddress != null && oTOAddress.Count > 0 && iOrderId > 0)
                    {
                        // The same project resource check is applied to the external addresses. A
                        // false result returns GeneralFailure with nothing executed.
                        if (!new CProjects(ref moBaton).IsProjectResource(oTOAddress, iOrderId))
                            return rc;
                    }

                }
                #endregion Get Project Resource for External Recipients

                // Fewer than two statements means only the MAIL_BOX insert was queued, with no
                // recipients. NoRecordsFound is returned and nothing is executed.
                if (oSQLs.Count < 2)
                {
                    return Enumerator.ReturnCode.NoRecordsFound;
                }

                // Added to identify document having class attribute 
                if (bAttachment == true)
                {
                    // The attachment loop checks and queues every row of the attachment table. The
                    // PROCESS_ID match above only decided whether this loop runs.
                    oCDocument = new CDocument(ref moBaton);

                    for (Int32 iAttachCtr = 0; iAttachCtr < oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()].Rows.Count; iAttachCtr++)
                    {
                        // Added Logic to send mail with attachment class attribute
                        if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()].Rows[iAttachCtr][CEnumerator.MailAttachment.DOC_ASSODOC.ToString()].ToString().Equals("0") && !oCDocument.IsDocumentAccessibleToExternalUsers(Convert.ToInt32(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()].Rows[iAttachCtr][CEnumerator.MailAttachment.IDOC_ID.ToString()]), moBaton.msLoginName))
                        {
                            List<string> key02 = new List<string>();
                            key02.Add("send mail");
                            moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.DMS, (int)Enumerator.DMSMessageList.ACCESS_NOTFOUND, key02));
                            return rc;
                        }

                        dsOut = new DataSet();

                        //2011-10-03 U4.1 Methods
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailAttachment.MAIL_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, iMailId.ToString(), Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailAttachment.IDOC_ID.ToString(), Enumerator.DBManager.DataTypes.numeric, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()].Rows[iAttachCtr][CEnumerator.MailAttachment.IDOC_ID.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailAttachment.REV_NO.ToString(), Enumerator.DBManager.DataTypes.numeric, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()].Rows[iAttachCtr][CEnumerator.MailAttachment.REV_NO.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                        // WRENCH_DOC is stored from the input's DOC_ASSODOC value.
                        CSQLManager.MakeParm(ref dsOut, CEnumerator.MailAttachment.WRENCH_DOC.ToString(), Enumerator.DBManager.DataTypes.numeric, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()].Rows[iAttachCtr][CEnumerator.MailAttachment.DOC_ASSODOC.ToString()].ToString(), Enumerator.DBManager.DBOperators.Equal);
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.MAIL_ATTACHMENTS.ToString(), dsOut));
                        dsOut = null;
                    }
                }

                // A new manager instance runs the batch.
                oDBManager = new Utility.CDBManager(ref moBaton);

                // to update the mail box table with thread id
                lstParams = new List<string>();
                lstParams.Add(iMailId.ToString());

                // The stored procedure gets the mail id and is queued last. It therefore follows
                // the MAIL_BOX row it updates in the statement list.
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, 1012, lstParams));//stored procedure call
                // If the database step fails, a message is added and the return code stays
                // GeneralFailure. The origin-access and address-book steps below are skipped.
                if (oDBManager.ExecuteSQL(oSQLs) != Enumerator.ReturnCode.Success)
                {
                    //Execute SQL Failed - Database Error
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.COMMON, 26, null));
                    return rc;
                }
                else
                {
                    // The scheduled process request is raised for the default or absent content id
                    // case, not when a custom content id was stored.
                    if (isintegermessageid == true)
                    {
                        oUtility.ScheduledProcessRequest(iMailId, Enumerator.Objects.MAIL, 4, 0);
                    }

                    // The MAIL_ID column is added to INPUT_MAIN if missing. The new id is written
                    // into the first row so the caller can read it through the ref DataSet.
                    if (!oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Columns.Contains("MAIL_ID"))
                    {
                        oDcMail = new DataColumn("MAIL_ID", Type.GetType("System.Int32"));
                        oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Columns.Add(oDcMail);
                    }

                    oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["MAIL_ID"] = iMailId;
                    // AcceptChanges marks the written id as the row's original value, so the
                    // caller sees no pending modification.
                    oDsInput.AcceptChanges();
                    rc = Enumerator.ReturnCode.Success;
                }

                //2011-09-06 Added object type condition to create message user origin access for message object
                if (bAttachment == true)
                {
                    if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()] != null && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_ATTACHMENT.ToString()].Rows.Count > 0 && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()] != null && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Count > 0)
                    {
                        oCDocument = new CDocument(ref moBaton);
                        // Origin access is created only when both attachment rows and internal
                        // recipients exist. A failure turns rc back to GeneralFailure, although
                        // the mail rows are already stored.
                        if (oCDocument.CreateDocUserOriginAccess(iMailId, (int)CEnumerator.Objects.MAIL) == Enumerator.ReturnCode.GeneralFailure)
                        {
                            rc = Enumerator.ReturnCode.GeneralFailure;
                        }
                    }
                }

                //Creates Company Entries ,if mail is sent to external users
                //Changes done to send mail to contractor if task is created for contractor SECUREMAIL & WORKFLOW
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()] != null && oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Count > 0)
                {
                    // Only these five operations add address book entries when external recipients
                    // exist. Any other operation skips this step.
                    switch (iOperationId)
                    {
                        case (int)Enumerator.Mail.MailOperationList.SECUREFILESHARETRANS:
                        case (int)Enumerator.Mail.MailOperationList.TRANS_DOCS_SENT:
                        case (int)Enumerator.Mail.MailOperationList.SUBMITTAL_REPLIED:
                        case (int)Enumerator.Mail.MailOperationList.SUBMITTAL_APPROVED:
                        case (int)Enumerator.Mail.MailOperationList.FILE_SHARING_MAIL:
                            {

                                List<Wrench_DataContract.Utilities.SQL> oSqlList = new List<Wrench_DataContract.Utilities.SQL>();//This stores list of sql to be executed

                                List<string> lstKeys = new List<string>();
                                lstKeys.Add(iMailId.ToString());
                                lstKeys.Add(moBaton.msLoginName.ToString());
                                // The third query key is the object type tied to the operation:
                                // business transmittal for the two transmittal operations,
                                // submittal for the two submittal operations, and file sharing for
                                // the last.
                                if (iOperationId == (int)Enumerator.Mail.MailOperationList.SECUREFILESHARETRANS || iOperationId == (int)Enumerator.Mail.MailOperationList.TRANS_DOCS_SENT)
                                {
                                    lstKeys.Add(((int)Enumerator.Objects.BIZ_TRANSMITTAL).ToString());
                                }
                                else if (iOperationId == (int)Enumerator.Mail.MailOperationList.SUBMITTAL_REPLIED || iOperationId == (int)Enumerator.Mail.MailOperationList.SUBMITTAL_APPROVED)
                                {
                                    lstKeys.Add(((int)Enumerator.Objects.SUBMITTAL).ToString());
                                }
                                else if (iOperationId == (int)Enumerator.Mail.MailOperationList.FILE_SHARING_MAIL)
                                {
                                    lstKeys.Add(((int)Enumerator.Objects.FILE_SHARING).ToString());
                                }
                                else
                                {
                                    lstKeys.Add((-1).ToString());
                                }

                                // The GET_MAIL_ADDRESS query is wrapped by MakeDistinct and run
                                // with the mail id, the sender's login and the object type as its
                                // parameters.
                                oSqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)(CEnumerator.EmailProcess.GET_MAIL_ADDRESS)), 0, ""), Parameter = lstKeys });
                                dsOut = oDBManager.GetData(oSqlList, false);
                                if (dsOut != null && dsOut.Tables.Count > 0 && dsOut.Tables[0].Rows.Count > 0)
                                {
                                    DataSet dsInch = new DataSet();
                                    oCUtil = new CUtility(ref moBaton);
                                    // The address book schema supplies INPUT_MAIN and
                                    // INPUT_ADD_EMAIL_ADDRESS. The main row ties the entries to
                                    // the sender's login as a USER object.
                                    dsInch = oCUtil.GetSchemaManageAddressBook();
                                    myRow = dsInch.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].NewRow();
                                    myRow[CEnumerator.CommonFieldNames.PROCESS_ID.ToString()] = oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.CommonFieldNames.PROCESS_ID.ToString()].ToString();
                                    myRow["OBJECT_TYPE"] = ((int)Enumerator.Objects.USER).ToString();
                                    myRow["OBJECT_ID"] = moBaton.msLoginName;
                                    //for message id is 12 or 63 we are selecting transmittal users so transmittal id should be passed
                                    if (iOperationId == (int)Enumerator.Mail.MailOperationList.SECUREFILESHARETRANS || iOperationId == (int)Enumerator.Mail.MailOperationList.TRANS_DOCS_SENT)
                                    {
                                        myRow["OBJECT_SUB_TYPE"] = ((int)Enumerator.Objects.BIZ_TRANSMITTAL).ToString();
                                    }
                                    else if (iOperationId == (int)Enumerator.Mail.MailOperationList.SUBMITTAL_REPLIED || iOperationId == (int)Enumerator.Mail.MailOperationList.SUBMITTAL_APPROVED)
                                    {
                                        myRow["OBJECT_SUB_TYPE"] = ((int)Enumerator.Objects.SUBMITTAL).ToString();
                                    }
                                    else if (iOperationId == (int)Enumerator.Mail.MailOperationList.FILE_SHARING_MAIL)
                                    {
                                        myRow["OBJECT_SUB_TYPE"] = ((int)Enumerator.Objects.FILE_SHARING).ToString();
                                    }
                                    else
                                    {
                                        myRow["OBJECT_SUB_TYPE"] = (-1).ToString();
                                    }

                                    dsInch.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows.Add(myRow);

                                    for (Int32 iMailAddCtrl = 0; iMailAddCtrl < dsOut.Tables[0].Rows.Count; iMailAddCtrl++)
                                    {
                                        sToEmail = "";
                                        sCompany = "";
                                        //email validation is checked and user name wiath company name are separated 
                                        if (oCUtil.GetEmailName(dsOut.Tables[0].Rows[iMailAddCtrl][CEnumerator.AddressBook.EMAIL_ADDRESS.ToString()].ToString(), ref sToEmail, ref sCompany) == Enumerator.ReturnCode.Success)
                                        {
                                            myRow = dsInch.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();
                                            myRow[CEnumerator.CommonFieldNames.PROCESS_ID.ToString()] = oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0][CEnumerator.CommonFieldNames.PROCESS_ID.ToString()].ToString();

                                            if (dsOut.Tables[0].Rows[iMailAddCtrl][CEnumerator.AddressBook.EMAIL_ADDRESS.ToString()] != DBNull.Value)
                                                myRow["EMAIL_ADDRESS"] = dsOut.Tables[0].Rows[iMailAddCtrl][CEnumerator.AddressBook.EMAIL_ADDRESS.ToString()].ToString();
                                            if (sToEmail.Length > 0)
                                                myRow["EMAIL_NAME"] = sToEmail;

                                            if (sCompany.Length > 0)
                                                myRow["COMPANY"] = sCompany;

                                            dsInch.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(myRow);
                                        }
                                    }


                                    // ManageAddressBook is called only when at least one address
                                    // passed. Its GeneralFailure sets rc to Failure, a value
                                    // distinct from GeneralFailure, while the stored mail is kept.
                                    if (dsInch.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0)
                                    {
                                        if (oCUtil.ManageAddressBook(ref dsInch) == Enumerator.ReturnCode.GeneralFailure)
                                        {
                                            rc = Enumerator.ReturnCode.Failure;
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception records only its message, and rc keeps whatever value it had. An
                // exception thrown in the address book step after the batch succeeded still
                // returns Success.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(Enumerator.DiagnosisTrigger.EndMethod);
                //2011-08-03 To Destroy objects
                dsMailSettings = null;
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oSQLs = null;
                oCDocument = null;
                lstParams = null;
                dsOut = null;
                mHtmlBodyEnd = null;
            }
            // Returns GeneralFailure for rejections, NoRecordsFound for a mail without recipients,
            // Success after a stored batch, or Failure when only the address book update failed.
            return rc;
        }
    }
}
