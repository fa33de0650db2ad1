/*
 * Turns HTML mail bodies into short plain-text previews, deletes listed messages from the
 * configured POP3 or IMAP mailbox, and expands comma-separated To and Cc fields into recipient
 * rows. Every method follows the same frame: a diagnostics start/end pair, a ReturnCode that stays
 * Failure until the last step succeeds, and errors reported by appending to moBaton.Messages
 * rather than thrown. DeleteMailFromMailServer reads the fetch-server settings and the owning
 * object's mailbox credentials from the database, then passes the input DataSet to the POP3 or
 * IMAP helper. Each helper opens a session, deletes by server UID, and disconnects in both the
 * normal path and its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Linq;

using System.Net.Mail;
using System.Net.Mime;
using System.Net.Sockets;
using System.Net.Security;
using Microsoft.Exchange.WebServices.Data;
using System.Security.Cryptography.X509Certificates;

using MailBee;
using MailBee.Mime;
using MailBee.SmtpMail;
using MailBee.ImapMail;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Builds a preview of at most 250 characters plus "..": it keeps the body part if there is
        /// one, strips style blocks and tags, decodes entities and collapses whitespace. On empty
        /// input it returns Failure without touching sShortMsg or adding a message. A null
        /// sHtmlContent throws on .Length, and the catch turns that into Failure with an exception
        /// message.
        /// </summary>
        public CEnumerator.ReturnCode GetShortMessageFromHtml(ref string sShortMsg, string sHtmlContent)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Failure;

            CFileManager oFileManager = null;

            Regex oRegEx = null;
            List<string> lsBodyContent = null;

            string sString = string.Empty;
            List<string> lsErrorInfo = null;

            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);

                if (sHtmlContent.Length == 0)
                {
                    return eRC;
                }
                oFileManager = new CFileManager(ref moBaton);
                // Here we are preparing the short message from Html Body Content
                sString = sHtmlContent;
                // Without a "<body" marker the whole input is treated as the fragment to clean.
                if (sHtmlContent.Contains("<body"))
                {
                    oFileManager.ExtractContentBetweenStrings(sHtmlContent, ref lsBodyContent, "<body", "</body>");
                    if (lsBodyContent != null && lsBodyContent.Count > 0 && lsBodyContent[0] != null && lsBodyContent[0].ToString().Trim().Length > 0)
                    {
                        // The '<' is put back in front of the extracted text so that whatever
                        // follows the start marker begins as a tag. The tag regex below can then
                        // strip it with the rest of the markup. An extraction that is blank leaves
                        // sString as the full input.
                        sString = '<' + lsBodyContent[0]; 
                    }
                }

                if (sString.Length > 0)
                {
                    // Singleline lets '.' match newlines, so multi-line style blocks are removed.
                    // The lazy .*? stops at the first closing tag, so text between two separate
                    // style blocks survives.
                    oRegEx = new Regex(@"(<style>.*?</style>)", RegexOptions.Singleline);
                    sShortMsg = oRegEx.Replace(sString, " ").Trim();

                    // The second pass also catches opening tags with attributes, such as <style
                    // type=...>, which the exact "<style>" pattern above misses.
                    oRegEx = new Regex(@"(<style.*?</style>)", RegexOptions.Singleline);
                    sShortMsg = oRegEx.Replace(sShortMsg, " ").Trim();

                    // A run of adjacent tags and the whitespace after them becomes one space. For
                    // example, "<p>Hi</p> <b>there</b>" becomes " Hi there ", because "</p> <b>"
                    // matches as a single run.
                    oRegEx = new Regex(@"(<.*?>\s*)+", RegexOptions.Singleline);
                    // These entities are replaced before HtmlDecode. "&nbsp" without its semicolon
                    // is also dropped, so it does not survive into the text.
                    sShortMsg = oRegEx.Replace(sShortMsg, " ").Replace("&nbsp;", " ").Replace("&#8221;", "\"").Replace("&#8217;", "'").Replace("&nbsp", "");

                    // Decoding runs after tag removal, so an encoded "&lt;b&gt;" ends up as
                    // literal "<b>" text instead of being stripped as a tag.
                    sShortMsg = HttpUtility.HtmlDecode(sShortMsg);

                    // Collapses newlines, tabs and repeated spaces into single spaces. No trim
                    // follows, so one leading or trailing space from the tag step can remain.
                    oRegEx = new Regex(@"\s+");
                    sShortMsg = oRegEx.Replace(sShortMsg, " ");
                }

                if (sShortMsg.Length > 0)
                {
                    // Example: a 300-character result becomes its first 250 characters followed by
                    // "..", which is 252 in total. A result of 250 characters or fewer is kept as
                    // is.
                    sShortMsg = sShortMsg.Length > 250 ? sShortMsg.Substring(0, 250) + ".." : sShortMsg;
                }

                eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                lsErrorInfo = new List<string>();
                lsErrorInfo.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, lsErrorInfo, Convert.ToInt32(CEnumerator.MsgSeverity.EXCEP)));
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiagn = null;

                oFileManager = null;
                oRegEx = null;
                lsBodyContent = null;
                lsErrorInfo = null;
            }
            return eRC;
        }

        /// <summary>
        /// Deletes the messages listed in INPUT_MAIL_DETAILS from the mailbox that belongs to the
        /// object named in the input. The first table supplies OBJECT_TYPE and OBJECT_ID. The
        /// mail-settings query decides the protocol and server, and the provider or website record
        /// supplies the login. A server type that is neither POP3 nor IMAP falls through to Success
        /// without deleting anything.
        /// </summary>
        public CEnumerator.ReturnCode DeleteMailFromMailServer(ref DataSet oDsInput)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            CDBManager oDBResource;
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Failure;

            DataSet oDsResult = null;

            List<string> lsErrorInfo = null;
            List<string> lsCriteria = null;

            string sMailServerName = string.Empty;
            string sMailPort = string.Empty;
            string sMailId = string.Empty;
            string sPassword = string.Empty;

            int iMailServerType = -1;
            int iObjectType = -1;
            int iObjectID = -1;

            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);

                oDBResource = new CDBManager(ref moBaton);

                // The input must carry at least two tables, and INPUT_MAIN must have a row, before
                // any database or network work starts.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return eRC;
                }

                if (ValidateDeleteMailFromMailServer(ref oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return eRC;
                }

                // TryParse leaves 0 when a value is not numeric, so a malformed OBJECT_TYPE
                // matches neither branch below.
                int.TryParse(oDsInput.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                int.TryParse(oDsInput.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectID);

                lsErrorInfo = new List<string>();
                oDsResult = new DataSet();

                // lsErrorInfo is reused here as the list of SQL statements for GetData. Only the
                // three server columns are kept from the mail-settings query.
                lsErrorInfo.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.MailSQLType.MAIL_SETTINGS), "MAIL_SERVER_TYPE, MAIL_FETCH_SERVER_NAME, MAIL_FETCH_PORT"));

                oDsResult = oDBResource.GetData(lsErrorInfo, false);

                if (oDsResult == null || oDsResult.Tables.Count <= 0 || oDsResult.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return eRC;
                }

                // Only the first settings row is used. The port is kept as a string and converted
                // in the helper.
                int.TryParse(oDsResult.Tables[0].Rows[0]["MAIL_SERVER_TYPE"].ToString(), out iMailServerType);
                sMailServerName = oDsResult.Tables[0].Rows[0]["MAIL_FETCH_SERVER_NAME"].ToString();
                sMailPort = oDsResult.Tables[0].Rows[0]["MAIL_FETCH_PORT"].ToString();

                // Credentials come from the provider record for interested providers and from the
                // website record for websites. For any other object type they stay empty, and the
                // helpers then reject the call with message 2. If either lookup returns no row,
                // the Rows[0] indexing throws and ends in the catch as Failure.
                if (iObjectType == (int)CEnumerator.Objects.INTERESTED_PROVIDER)
                {
                    lsCriteria = new List<string>();
                    oDsResult = new DataSet();
                    lsErrorInfo = null;

                    lsErrorInfo = new List<string>();

                    lsCriteria.Add(iObjectID.ToString());
                    lsErrorInfo.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROVIDER, (int)CEnumerator.ProviderSQLType.PROVIDER, lsCriteria), "MAIL_ID, MAIL_PASSWORD"));

                    oDsResult = oDBResource.GetData(lsErrorInfo, false);

                    sMailId = oDsResult.Tables[0].Rows[0]["MAIL_ID"].ToString();
                    sPassword = oDsResult.Tables[0].Rows[0]["MAIL_PASSWORD"].ToString();

                    // Stored passwords are decrypted only when non-blank, so an empty password
                    // reaches the helper as empty and is refused there.
                    if (sPassword.Trim().Length > 0)
                    {
                        sPassword = new CCryptography(ref moBaton).DecryptString(sPassword);
                    }
                }
                else if (iObjectType == (int)CEnumerator.Objects.WEBSITE)
                {
                    lsCriteria = new List<string>();
                    oDsResult = new DataSet();
                    lsErrorInfo = null;

                    lsErrorInfo = new List<string>();

                    lsCriteria.Add(iObjectID.ToString());
                    lsErrorInfo.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COMPANY, (int)CEnumerator.CompanySQLType.WEBSITE, lsCriteria), "IN_MAIL_ID, PASSWORD"));

                    oDsResult = oDBResource.GetData(lsErrorInfo, false);

                    sMailId = oDsResult.Tables[0].Rows[0]["IN_MAIL_ID"].ToString();
                    sPassword = oDsResult.Tables[0].Rows[0]["PASSWORD"].ToString();

                    if (sPassword.Trim().Length > 0)
                    {
                        sPassword = new CCryptography(ref moBaton).DecryptString(sPassword);
                    }
                }

                // Any message the helper added explains the failure. This method adds nothing
                // further on that path.
                if (iMailServerType == (int)CEnumerator.MailProtocol.POP3)
                {
                    if (this.DeletePOP3MailsUsingMailBee(ref oDsInput, sMailServerName, sMailPort, sMailId, sPassword) != CEnumerator.ReturnCode.Success)
                    {
                        return eRC;
                    }
                }
                else if (iMailServerType == (int)CEnumerator.MailProtocol.IMAP)
                {
                    if (this.DeleteIMAPMailsUsingMailBee(ref oDsInput, sMailServerName, sMailPort, sMailId, sPassword) != CEnumerator.ReturnCode.Success)
                    {
                        return eRC;
                    }
                }
                eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                lsErrorInfo = new List<string>();
                lsErrorInfo.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, lsErrorInfo, Convert.ToInt32(CEnumerator.MsgSeverity.EXCEP)));
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiagn = null;

                oDBResource = null;

                lsErrorInfo = null;
                lsCriteria = null;
                oDsResult = null;
            }
            return eRC;
        }

        /// <summary>
        /// Opens a POP3 session, maps each MAIL_SERVER_UID to its current message index, and
        /// deletes it. The first delete that throws stops the loop, adds message 44 and returns
        /// Failure. In the POP3 protocol, deletions are only marks until the session ends with
        /// QUIT, which the disconnect below is relied on to send.
        /// </summary>
        private CEnumerator.ReturnCode DeletePOP3MailsUsingMailBee(ref DataSet oDsInput, string sMailServerName, string sMailPort, string sEmailId, string sEmailPassword)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Failure;

            MailBee.Pop3Mail.Pop3 Pop3Server = null;

            int MsgIndex = -1;
            int iIndex = 0;
            bool bConnect = false;

            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);

                // The checks are repeated here because the helper takes the DataSet and
                // credentials as given. Any blank server, port, login or password ends with
                // message 2 before connecting.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return eRC;
                }

                if (sMailServerName == string.Empty || sMailPort == string.Empty || sEmailId == string.Empty || sEmailPassword == string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return eRC;
                }

                MailBee.Pop3Mail.Pop3.LicenseKey = "MAILBEE-LICENSE-KEY-PLACEHOLDER";
                Pop3Server = new MailBee.Pop3Mail.Pop3();

                // 40000 is passed to the library's Timeout setting before Connect, so it applies
                // to the connect and to later commands on this session.
                Pop3Server.Timeout = 40000;
                // A non-numeric port makes Convert.ToInt32 throw, and the outer catch reports that
                // as Failure.
                bConnect = Convert.ToBoolean(Pop3Server.Connect(sMailServerName, Convert.ToInt32(sMailPort)));

                if (bConnect == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 41));
                    return eRC;
                }

                // Message 41 marks a failed connection and 42 a failed login, so callers can tell
                // the two apart.
                if (Pop3Server.Login(sEmailId, sEmailPassword, AuthenticationMethods.Auto) == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 42));
                    return eRC;
                }
                
                if (oDsInput.Tables["INPUT_MAIL_DETAILS"].Rows.Count > 0)
                {
                    for (iIndex = 0; iIndex < oDsInput.Tables["INPUT_MAIL_DETAILS"].Rows.Count; iIndex++)
                    {
                        // POP3 message indexes are per-session positions, so each stored UID is
                        // translated on the live session just before it is used. An exception from
                        // this lookup is not caught by the inner try; it reaches the outer catch
                        // instead.
                        MsgIndex = Pop3Server.GetMessageIndexFromUid(oDsInput.Tables["INPUT_MAIL_DETAILS"].Rows[iIndex]["MAIL_SERVER_UID"].ToString());

                        try
                        {
                            Pop3Server.DeleteMessage(MsgIndex);
                        }
                        catch
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 44));
                            return eRC;
                        }
                    }
                }

                // This will commit the changes made on POP3 Server.
                if (bConnect == true)
                {
                    // After a successful loop the session is closed here. The finally block covers
                    // the early returns and exceptions that leave it connected.
                    Pop3Server.Disconnect();
                }
                eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Here the raw exception text is added, unlike the formatted message 1 that the
                // other public methods use.
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiagn = null;

                // Disconnect errors in cleanup are swallowed so they cannot replace the result
                // already decided above.
                if (Pop3Server != null && Pop3Server.IsConnected)
                {
                    try
                    {
                        Pop3Server.Disconnect();
                    }
                    catch
                    {
                    }
                }
                Pop3Server = null;
            }
            return eRC;
        }

        /// <summary>
        /// Same flow as the POP3 helper, but over IMAP against the Inbox folder. The stored value
        /// is passed straight to DeleteMessages with the UID flag set, so no index lookup is
        /// needed.
        /// </summary>
        private CEnumerator.ReturnCode DeleteIMAPMailsUsingMailBee(ref DataSet oDsInput, string sMailServerName, string sMailPort, string sEmailId, string sEmailPassword)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Failure;

            MailBee.ImapMail.Imap Imap = null;

            long iSearchFromUid = -1;

            int iIndex = 0;
            bool bConnect = false;

            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);

                if (oDsInput == null || oDsInput.Tables.Count <= 0 || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return eRC;
                }

                if (sMailServerName == string.Empty || sMailPort == string.Empty || sEmailId == string.Empty || sEmailPassword == string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return eRC;
                }

                MailBee.ImapMail.Imap.LicenseKey = "MAILBEE-LICENSE-KEY-PLACEHOLDER";
                Imap = new MailBee.ImapMail.Imap();

                bConnect = Convert.ToBoolean(Imap.Connect(sMailServerName, Convert.ToInt32(sMailPort)));

                if (bConnect == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 41));
                    return eRC;
                }

                if (Imap.Login(sEmailId, sEmailPassword, AuthenticationMethods.Auto) == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 42));
                    return eRC;
                }

                // Deletions act on the selected folder, so only Inbox messages are reachable
                // through this method.
                Imap.SelectFolder("Inbox");

                if (oDsInput.Tables["INPUT_MAIL_DETAILS"].Rows.Count > 0)
                {
                    for (iIndex = 0; iIndex < oDsInput.Tables["INPUT_MAIL_DETAILS"].Rows.Count; iIndex++)
                    {
                        // A UID that does not parse leaves iSearchFromUid at 0, and that value is
                        // what gets sent to the server.
                        long.TryParse(oDsInput.Tables["INPUT_MAIL_DETAILS"].Rows[iIndex]["MAIL_SERVER_UID"].ToString(), out iSearchFromUid);

                        try
                        {
                            // The true argument tells the library that the string holds UIDs
                            // rather than sequence numbers. One UID is sent per call, so a failure
                            // identifies the row at which the loop stopped.
                            Imap.DeleteMessages(iSearchFromUid.ToString(), true);
                        }
                        catch
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 44));
                            return eRC;
                        }
                    }
                }

                // This will commit the changes made on IMAP Server.
                if (bConnect == true)
                {
                    Imap.Disconnect();
                }
                eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiagn = null;

                if (Imap != null && Imap.IsConnected)
                {
                    try
                    {
                        Imap.Disconnect();
                    }
                    catch
                    {
                    }
                }
                Imap = null;
            }
            return eRC;
        }

        /// <summary>
        /// Adds one RECIPIENTS row for every valid address in each MAIL_DETAILS row's TO and CC
        /// columns. MAIL_ID links the rows back to their mail, and MAIL_MODE marks them as To or
        /// Cc. NAME and ADDRESS both get the bare address. The checks do not remove duplicates, so
        /// an address listed twice yields two rows.
        /// </summary>
        private CEnumerator.ReturnCode FillRecipients(ref DataSet oDsMailDetails)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Failure;

            List<string> lsAdress = null;
            List<string> lsErrorInfo = null;
            List<string> lsCCAddress = null;
            DataRow oRow = null;

            int iMailID = -1;
            int iIndex = 0;
            int iSubIndex = 0;

            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);

                // Only the table count is checked. A missing MAIL_DETAILS or RECIPIENTS table, or
                // a missing column, throws and is reported through the catch.
                if (oDsMailDetails == null || oDsMailDetails.Tables.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return eRC;
                }
                for (iIndex = 0; iIndex < oDsMailDetails.Tables["MAIL_DETAILS"].Rows.Count; iIndex++)
                {
                    // A non-numeric MAIL_ID gives 0, so that mail's recipients are linked to id 0.
                    int.TryParse(oDsMailDetails.Tables["MAIL_DETAILS"].Rows[iIndex]["MAIL_ID"].ToString(), out iMailID);

                    //Since One mail can have multiple recipients. 
                    lsAdress = new List<string>();
                    lsAdress = oDsMailDetails.Tables["MAIL_DETAILS"].Rows[iIndex]["TO"].ToString().Split(',').Select(s => s.Trim()).ToList();

                    for (iSubIndex = 0; iSubIndex < lsAdress.Count; iSubIndex++)
                    {
                        // ValidateEmailID returns an int, so it is compared with the Success enum
                        // value cast to int.
                        if (this.ValidateEmailID(lsAdress[iSubIndex]) == (int)CEnumerator.ReturnCode.Success)
                        {
                            oRow = oDsMailDetails.Tables["RECIPIENTS"].NewRow();

                            oRow["MAIL_ID"] = iMailID;
                            oRow["NAME"] = lsAdress[iSubIndex];
                            oRow["ADDRESS"] = lsAdress[iSubIndex];
                            oRow["MAIL_MODE"] = (int)CEnumerator.MailModeType.TO;

                            oDsMailDetails.Tables["RECIPIENTS"].Rows.Add(oRow);
                        }
                    }
                    // Check for CC Address
                    if (oDsMailDetails.Tables["MAIL_DETAILS"].Rows[iIndex]["CC"].ToString().Trim().Length > 0)
                    {
                        // CC is split the same way, but only when it holds non-whitespace text, so
                        // a blank CC adds no rows.
                        lsCCAddress = new List<string>();
                        lsCCAddress = oDsMailDetails.Tables["MAIL_DETAILS"].Rows[iIndex]["CC"].ToString().Split(',').Select(s => s.Trim()).ToList();

                        for (iSubIndex = 0; iSubIndex < lsCCAddress.Count; iSubIndex++)
                        {
                            if (this.ValidateEmailID(lsCCAddress[iSubIndex]) == (int)CEnumerator.ReturnCode.Success)
                            {
                                oRow = null;
                                oRow = oDsMailDetails.Tables["RECIPIENTS"].NewRow();

                                oRow["MAIL_ID"] = iMailID;
                                oRow["NAME"] = lsCCAddress[iSubIndex];
                                oRow["ADDRESS"] = lsCCAddress[iSubIndex];
                                oRow["MAIL_MODE"] = (int)CEnumerator.MailModeType.CC;

                                oDsMailDetails.Tables["RECIPIENTS"].Rows.Add(oRow);
                            }
                        }
                    }
                }

                // Rows added before an exception stay in RECIPIENTS even though the method then
                // returns Failure.
                eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                lsErrorInfo = new List<string>();
                lsErrorInfo.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, lsErrorInfo, Convert.ToInt32(CEnumerator.MsgSeverity.EXCEP)));
            }
            finally
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiagn = null;

                oRow = null;
                lsAdress = null;
                lsErrorInfo = null;
                lsCCAddress = null;
            }
            return eRC;
        }
    }
}
