/*
 * Issues a temporary password for a forgotten login and reads user and licence data, with every
 * helper built on the shared moBaton, which also collects the user-facing messages.
 * GetTemporaryPassword switches the baton to the System user and the native server id. It then
 * optionally resolves an email or mobile identifier to a real login name and calls
 * ValidateGetTemporaryPassword. Only after that does it generate, encrypt and store a random
 * eight-character password and mail the plain text to the user. The methods that return a code
 * start from Failure and turn exceptions into a module message instead of rethrowing, while
 * GetOTPValues lets exceptions reach its caller. TerminateIdleAdminLicense releases the licence
 * for the login id found for ADMIN, and GetLoggedinUserDetails loads user detail rows for the
 * current server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Data.SqlClient;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        /// <summary>
        /// Splits an encrypted one-time token into its parts using two decryption layers and
        /// fixed-width fields, returning them through the ref arguments. Nothing is caught here, so
        /// a blank token, a short decrypted string or a decryption error surfaces as an exception
        /// in the caller, and the ref values are then left unassigned by this call.
        /// </summary>
        private void GetOTPValues(string sOTP, ref string rsLoginName, ref string rsPassword, ref string rsDateTime)
        {
            string sDecryptedOTP = string.Empty;
            string sEncryptedSymmKey = string.Empty;
            Wrench_Utilities.CDiagnostics oDiagnose = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            try
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnteringAMethod);
                // A whitespace-only token is rejected with a NucleusException; a null token fails
                // earlier with a NullReferenceException from Trim.
                if (sOTP.Trim().Length == 0)
                {
                    throw (new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 52)));
                }
                Wrench_Utilities.CCryptography oCrypt = new Wrench_Utilities.CCryptography(ref this.moBaton);
                // The outer layer is decrypted with the single-argument DecryptString, that is,
                // without a key passed by this code.
                sDecryptedOTP = oCrypt.DecryptString(sOTP);
                // The first 19 characters of the outer plain text are kept as the key text for the
                // second decryption; a result shorter than 19 characters makes Substring throw.
                sEncryptedSymmKey = sDecryptedOTP.Substring(0, 19);
                sDecryptedOTP = sDecryptedOTP.Remove(0, 19);
                // Only the characters after the 19-character key are decrypted again, this time
                // with that key.
                sDecryptedOTP = oCrypt.DecryptString(sDecryptedOTP, sEncryptedSymmKey);
                // The inner plain text is read as fixed-width fields, and for a 70-character
                // string the date/time is taken from 0–31 and the login name from 32–63, both
                // trimmed. The password is the remaining 6 characters.
                rsDateTime = sDecryptedOTP.Substring(0, 32).Trim();
                rsLoginName = sDecryptedOTP.Substring(32, 32).Trim();
                // The password is everything after position 64 and is not trimmed, so leading or
                // trailing spaces stay part of it; an inner text shorter than 64 characters
                // throws.
                rsPassword = sDecryptedOTP.Substring(64);
            }
            finally
            {
                // Runs whether the method returned or threw, so the exit diagnosis is always
                // logged.
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitingAMethod);
                oDiagnose = null;
                sDecryptedOTP = null;
            }
        }

        /// <summary>
        /// Checks that a temporary password may be issued for sLoginName: the user must be valid,
        /// the ADMIN row (when returned) must have an external mail id, and the user's own row must
        /// have a mail id with mail enabled for lost passwords. Most refusals leave the same
        /// AccessControl message 71, so callers cannot tell the reasons apart from the message.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateGetTemporaryPassword(string sLoginName)
        {
            Wrench_Utilities.CDiagnostics oDiagnose = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oDS = null;
            DataRow[] oDataRow = null;
            List<string> oErrors = null;
            string sQry = string.Empty;
            List<string> oQryCols = null;
            int iMsgCount = -1;
            int iPrevMsgCount = -1;
            int iMsgStartCount = -1;
            try
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnteringAMethod);

                // A blank name gets message 2; a null name throws here and is reported through the
                // catch block as message 1.
                if (sLoginName.Trim().Length == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 2));
                    return iRetVal;
                }
                CUtility oCUtles = new CUtility(ref this.moBaton);
                // The message count is noted before IsValidUser so that any messages it adds can
                // be removed afterwards.
                iMsgStartCount = moBaton.Messages.Count;
                if (!oCUtles.IsValidUser(sLoginName))
                {
                    // Removes from the end back to the saved count so that earlier messages keep
                    // their indexes. Only the single message 71 is then left for an invalid user,
                    // hiding the detail IsValidUser gave.
                    if (moBaton.Messages.Count > iMsgStartCount)
                    {
                        for (int i = moBaton.Messages.Count - 1; i >= iMsgStartCount; i--)
                        {
                            moBaton.Messages.RemoveAt(i);
                        }
                    }
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71));
                    return iRetVal;
                }

                oQryCols = new List<string>();
                // One parameter string carries both the user's login name and ADMIN, each wrapped
                // in the same token and joined by a comma, so a single query can return both rows.
                oQryCols.Add("N*_NCS_SINGLE_QUOTES_*" + sLoginName + "*_NCS_SINGLE_QUOTES_*" + "," + "*_NCS_SINGLE_QUOTES_*"
                    + "ADMIN" + "*_NCS_SINGLE_QUOTES_*");
                // SQL 69 of the Security module is filtered to LOGIN_NAME and EXT_MAIL_ID, the two
                // columns read below.
                sQry = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Security, 69, oQryCols),
                    "LOGIN_NAME,EXT_MAIL_ID");
                oDS = new DataSet();
                oDS = new Wrench_Utilities.CDBManager(ref this.moBaton).GetData(sQry);
                // When the query gives no rows at all, the Security message 237 branch below is
                // taken.
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // If an ADMIN row is returned with an empty EXT_MAIL_ID, the request is
                    // refused. If no ADMIN row comes back, this check is skipped.
                    oDataRow = oDS.Tables[0].Select(" LOGIN_NAME = 'ADMIN' ");
                    if (oDS != null && oDataRow.Length > 0 && oDataRow[0]["EXT_MAIL_ID"].ToString().Length <= 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71));
                        return iRetVal;
                    }
                    // Single quotes are doubled for the DataTable expression syntax, so O'Neil is
                    // searched as 'O''Neil'.
                    oDataRow = oDataRow = oDS.Tables[0].Select("LOGIN_NAME ='" + sLoginName.Replace("'", "''") + "'");
                    // When no row matches the login name, none of the mail checks below run, and
                    // the method reaches Success.
                    if (oDS != null && oDataRow.Length > 0)
                    {
                        if (oDataRow[0]["EXT_MAIL_ID"].ToString().Length > 0)
                        {
                            CMail oMail = new CMail(ref this.moBaton);
                            // Asks the mail module whether an internal lost-password mail applies
                            // to this user; it also fills iMsgCount and iPrevMsgCount, which are
                            // checked next.
                            if (oMail.IsMailRequired((int)Wrench_Shared.CEnumerator.Mail.Setting.AccessLostPassword, ref iMsgCount, ref iPrevMsgCount, (int)Wrench_Shared.CEnumerator.MailType.Internal, sLoginName) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                // Success from IsMailRequired is not enough: a zero in either
                                // count also refuses the request.
                                if (iMsgCount == 0 || iPrevMsgCount == 0)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71));
                                    return iRetVal;
                                }
                            }
                            else
                            {
                                // No message is added on this path, so the caller sees only what
                                // IsMailRequired itself left on the baton.
                                return iRetVal;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71));
                            return iRetVal;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Security, 237));
                    return iRetVal;
                }
                iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception, including a null login name, becomes AccessControl message 1
                // carrying the exception text, and the method returns Failure.
                oErrors = new List<string>();
                oErrors.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 1, oErrors));
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitingAMethod);
                oDiagnose = null;
                oDS = null;
                oDataRow = null;
                oErrors = null;
                oQryCols = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Resets a user's password to a random temporary one and mails it. The order is fixed:
        /// baton identity, then identifier resolution, then validation, then the database update,
        /// then the mail. Because the update is executed before the mail is sent, a failed send
        /// leaves the new temporary password stored. Returns Success only when the send reports
        /// Success.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetTemporaryPassword(string sLoginName)
        {
            Wrench_Utilities.CDiagnostics oDiagnose = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            Wrench_Utilities.CDBManager oDBManager = null;
            CMail oMail = null;
            DataSet oDS = null;
            DataSet oDS_tmp = null;
            DataSet oDSMailContent = null;
            DataRow oRow = null;
            List<string> oErrors = null;
            List<string> oQryCols = null;
            string sTemporaryPwd = string.Empty;
            string sQry = string.Empty;
            string sTempPWD = string.Empty;
            string sSetStatement = string.Empty;
            string sSubject = string.Empty;
            string sBody = string.Empty;
            int iLoginId = 0;
            int iPrevMsgCount = -1;
            int iTmpGlobalAccessLogId = -1;
            int iAllowWithEmail = -1;
            int iAllowWithMobileNo = -1;
            int iMailTmpId= -1;
            try
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnteringAMethod);
                // A blank name is refused with message 2 before any database access.
                if (sLoginName.Trim().Length == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 2));
                    return iRetVal;
                }
                oDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
                // The server id is read from SYS_CONFIG.NATIVE_SERVER_ID; if it cannot be read,
                // the method stops with Security message 238.
                if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iTmpGlobalAccessLogId) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Security, 238));
                    return iRetVal;
                }
                // From here on, the shared baton carries the System user's enum name and the
                // native server id. Nothing in this method restores them, so they stay changed for
                // later callers of moBaton.
                moBaton.msLoginName = Enum.GetName(typeof(Wrench_Shared.CEnumerator.User), Wrench_Shared.CEnumerator.User.System);
                moBaton.iServerId = iTmpGlobalAccessLogId;

                // Login with mobile / Email validation.
                oDS_tmp = new DataSet();
                // Security SQL 10 supplies the two login-mode flags; without a row, the method
                // stops with Administration message 217.
                oDS_tmp = oDBManager.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Security, 10),
                    "ALLOW_LOGIN_WITH_EMAIL,ALLOW_LOGIN_WITH_MOBILE_NO"));
                if (oDS_tmp == null || oDS_tmp.Tables.Count < 1 || oDS_tmp.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Administration, 217));
                    return iRetVal;
                }
                // Convert.ToInt32 throws on a DBNull or non-numeric flag, which ends in the catch
                // block as message 1.
                iAllowWithEmail = Convert.ToInt32(oDS_tmp.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_EMAIL"]);
                iAllowWithMobileNo = Convert.ToInt32(oDS_tmp.Tables[0].Rows[0]["ALLOW_LOGIN_WITH_MOBILE_NO"]);
                // When either flag is 1, sLoginName is treated as an identifier and must be
                // resolved to exactly one LOGIN_NAME. With both flags 0, the text entered is used
                // as the login name as it stands.
                if (iAllowWithEmail == 1 || iAllowWithMobileNo == 1)
                {
                    oQryCols = new List<string>();
                    oQryCols.Add(sLoginName);
                    // The flags choose the query: email only selects SQL 106, mobile only selects
                    // 132, and both enabled selects 133.
                    if (iAllowWithEmail == 1 && iAllowWithMobileNo == 0)
                    {
                        sQry = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Security, 106, oQryCols);
                    }
                    else if (iAllowWithEmail == 0 && iAllowWithMobileNo == 1)
                    {
                        sQry = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Security, 132, oQryCols);
                    }
                    else if (iAllowWithEmail == 1 && iAllowWithMobileNo == 1)
                    {
                        sQry = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Security, 133, oQryCols);
                    }

                    oDS = new DataSet();
                    oDS = oDBManager.GetData(sQry);
                    // No matching user gives message 71 under every flag combination.
                    if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                    {
                        if (iAllowWithEmail == 1 && iAllowWithMobileNo == 0)
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71));
                        if (iAllowWithEmail == 0 && iAllowWithMobileNo == 1)
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71));
                        if (iAllowWithEmail == 1 && iAllowWithMobileNo == 1)
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71));
                        return iRetVal;
                    }
                    // An identifier that matches more than one user is refused rather than
                    // guessing which account to reset.
                    if (oDS.Tables[0].Rows.Count > 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71));
                        return iRetVal;
                    }
                    // The resolved login name replaces the entered text, so validation, the update
                    // and the mail recipient all use the real login name.
                    sLoginName = oDS.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                }
                // Validation adds its own messages, so none is added here.
                if (ValidateGetTemporaryPassword(sLoginName) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return iRetVal;
                }
                // Path.GetRandomFileName returns a random name in 8.3 form, such as
                // "k3d9xq2a.b7f", and only the eight characters before the dot are kept.
                sTemporaryPwd = Path.GetRandomFileName();
                sTemporaryPwd = sTemporaryPwd.Substring(0, 8);

                // Any '.' is replaced with 'a', so the password holds only letters and digits.
                if (sTemporaryPwd.Contains("."))
                {
                    sTemporaryPwd = sTemporaryPwd.Replace(".", "a");
                }

                oQryCols = new List<string>();
                oQryCols.Add(sLoginName);
                // Security SQL 02 is filtered to the columns used below: LOGIN_ID for the mail,
                // and PASSWORD and TEMP_PASSWORD for the overwrite rule.
                sQry = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Security, 02, oQryCols),
                    "EXT_MAIL_ID,LOGIN_ID,PASSWORD,TEMP_PASSWORD");
                oDS = new DataSet();
                oDS = oDBManager.GetData(sQry);
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // A blank or unparsable LOGIN_ID leaves iLoginId at 0, and that value is still
                    // sent as the mail's OBJECT_ID.
                    if (oDS.Tables[0].Rows[0]["LOGIN_ID"].ToString().Length > 0)
                    {
                        Int32.TryParse(oDS.Tables[0].Rows[0]["LOGIN_ID"].ToString(), out iLoginId);
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Security, 237));
                    return iRetVal;
                }
                // Only the encrypted form is written to the database. The plain text stays in
                // sTemporaryPwd for the mail body.
                sTempPWD = new Wrench_Utilities.CCryptography(ref this.moBaton).EncryptString(sTemporaryPwd);
                oDS_tmp = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDS_tmp, "TEMP_PASSWORD", Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
                    sTempPWD, Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                // PASSWORD is also overwritten when it is non-blank and equal to TEMP_PASSWORD.
                // For example, PASSWORD "X" with TEMP_PASSWORD "X" gets both columns set to the
                // new value. PASSWORD "Y" with TEMP_PASSWORD "X" changes only TEMP_PASSWORD.
                if (oDS.Tables[0].Rows[0]["PASSWORD"].ToString().Trim().Length > 0 && oDS.Tables[0].Rows[0]["PASSWORD"].ToString().Equals(oDS.Tables[0].Rows[0]["TEMP_PASSWORD"].ToString()))
                {
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDS_tmp, "PASSWORD", Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
                        sTempPWD, Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                }
                // The SET clause is built from the parameter rows in oDS_tmp together with the
                // client time zone, and SQL 1005 applies it to the row for sLoginName.
                sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS_tmp);
                oQryCols = new List<string>();
                oQryCols.Add(sSetStatement);
                oQryCols.Add(sLoginName);
                sQry = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Security, 1005, oQryCols);

                // If the update fails, the method stops before any mail is prepared.
                if (oDBManager.ExecuteSQL(sQry) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return iRetVal;
                }

                oMail = new CMail(ref this.moBaton);
                // The return code is not checked here; if the template id cannot be read,
                // iMailTmpId stays -1 and the built-in subject and body are used.
                oDBManager.GetFieldValue<int>("CONFIG_ACCESS_CONTROL", "MAIL_TEMPLATE_ID_FORGOT_PASSWORD", ref iMailTmpId);
                if (iMailTmpId > 0)  // There is a mail template to get
                {
                    Dictionary<string, List<string>> oContextItems = new Dictionary<string, List<string>>();
                    // The template receives the plain temporary password under the USER_PWD
                    // context key.
                    oContextItems.Add("USER_PWD", new List<string>() { sTemporaryPwd });
                    List<int> oSpecificReports = new List<int>();
                    // Get the mail from Mail template
                    if (oMail.GetConfiguredMail(iMailTmpId, Wrench_Shared.CEnumerator.Objects.AccessControl, 0, oSpecificReports, ref sSubject, ref sBody, oContextItems) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        // If the configured template cannot be produced, the same built-in text as
                        // the no-template branch is used.
                        sSubject = "Your password has been reset.";
                        sBody = "Greetings," + "\n" + sSubject + "\n" + "New password :" + "" + sTemporaryPwd;
                    }
                }
                else// Own Mail content
                {
                    sSubject = "Your password has been reset.";
                    sBody = "Greetings," + "\n" + sSubject + "\n" + "New password :" + "" + sTemporaryPwd;
                }
                oDSMailContent = new DataSet();
                // The send schema supplies the INPUT_MAIN and INPUT_MAIL_RECIPIENTS_INTERNAL
                // tables that are filled below; without it, nothing is sent.
                if (oMail.GetInputSchema(Wrench_Shared.CEnumerator.Mail.Operations.Send, ref oDSMailContent) !=
                    Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    return iRetVal;
                }
                // The main row and the recipient row both use PROCESS_ID 1.
                oRow = oDSMailContent.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["SUBJECT"] = sSubject;
                oRow["MESSAGE"] = sBody;
                // The mail is tied to the user object through the LOGIN_ID read earlier, which is
                // 0 if that id could not be parsed.
                oRow["OBJECT_ID"] = iLoginId;
                oRow["OBJECT_TYPE"] = (int)Wrench_Shared.CEnumerator.Objects.User;
                oRow["PRIORITY"] = 0;
                oRow["OPERATION_ID"] = (int)Wrench_Shared.CEnumerator.Mail.Setting.AccessLostPassword;
                oRow["EXT_MAIL_TYPE"] = (int)Wrench_Shared.CEnumerator.MailType.Internal;
                oDSMailContent.Tables["INPUT_MAIN"].Rows.Add(oRow);

                oRow = oDSMailContent.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["LOGIN_NAME"] = sLoginName;
                oRow["MAIL_MODE"] = (int)Wrench_Shared.CEnumerator.Mail.Recipient.To;
                oDSMailContent.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                // AcceptChanges marks both added rows as Unchanged before the DataSet is passed to
                // MailOperations.
                oDSMailContent.AcceptChanges();
                // Messages from the send are counted from here, so that they can be stripped
                // whichever way the send ends.
                iPrevMsgCount = moBaton.Messages.Count;
                if (oMail.MailOperations(Wrench_Shared.CEnumerator.Mail.Operations.Send, ref oDSMailContent, true) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    // The send's own messages are removed from the end back to the saved count and
                    // replaced by message 71.
                    if (moBaton.Messages.Count > iPrevMsgCount)
                    {
                        for (int iCount = moBaton.Messages.Count - 1; iCount >= iPrevMsgCount; iCount--)
                        {
                            moBaton.Messages.RemoveAt(iCount);
                        }
                    }
                    // oErrors is still null at this point, so message 71 is built without tokens.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71, oErrors));
                    return iRetVal;
                }
                else
                {
                    if (moBaton.Messages.Count > iPrevMsgCount)
                    {
                        for (int iCount = moBaton.Messages.Count - 1; iCount >= iPrevMsgCount; iCount--)
                        {
                            moBaton.Messages.RemoveAt(iCount);
                        }
                    }

                    // The same message 71 is left after a successful send as after a failed one,
                    // so only the return code tells the two outcomes apart.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 71, oErrors));
                }
                iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                oErrors = new List<string>();
                oErrors.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 1, oErrors));
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitingAMethod);
                oDiagnose = null;
                oDBManager = null;
                oMail = null;
                oDS = null;
                oDS_tmp = null;
                oDSMailContent = null;
                oRow = null;
                oErrors = null;
                oQryCols = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Releases the licence of the login id found for ADMIN on iServerId, with
        /// InactivityTimeOut as the logout type. It acts only for the ADMIN login and only when
        /// SYS_CONFIG.ALLOW_TERMINATE_USER is not 0. It returns Failure without a message when the
        /// name is not ADMIN, the setting cannot be read or is 0, or the release fails.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode TerminateIdleAdminLicense(string sLoginName, int iServerId)
        {
            Wrench_Utilities.CDiagnostics oDiagnose = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> oErrors = null;
            List<string> oQryCols = null;
            int iLoginID = -1;
            int iAllowTerminateUser = -1;
            DataSet oDS = null;
            List<Wrench_DataContract.Utilities.SQL> lstSQL = null;

            try
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnteringAMethod);
                // Only ADMIN is accepted, matched after trimming and upper-casing, so " admin "
                // also qualifies.
                if (sLoginName.Trim().Length == 0 || !sLoginName.Trim().ToUpper().Equals("ADMIN"))
                {
                    return iRetVal;
                }
                oDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
                if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "ALLOW_TERMINATE_USER", ref iAllowTerminateUser) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return iRetVal;
                }
                // Only 0 disables termination; any other value read goes on to the query.
                if (iAllowTerminateUser == 0)
                {
                    return iRetVal;
                }
                oQryCols = new List<string>();
                oQryCols.Add(sLoginName);
                oQryCols.Add(iServerId.ToString());
                lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                // AccessControl SQL 18 is passed with the login name and server id as a parameter
                // list instead of being built into the text.
                lstSQL.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.AccessControl, 18),
                    Parameter = oQryCols
                });
                oDS = new DataSet();

                oDS = oDBManager.GetData(lstSQL);
                // When no row or no parsable LOGIN_ID is found, nothing is released, yet the
                // method still returns Success.
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    if (oDS.Tables[0].Rows[0]["LOGIN_ID"].ToString().Length > 0)
                    {
                        if (Int32.TryParse(oDS.Tables[0].Rows[0]["LOGIN_ID"].ToString(), out iLoginID))
                        {
                            // ReleaseUsedLicense receives the parsed login id with the
                            // InactivityTimeOut logout type.
                            if (ReleaseUsedLicense(iLoginID, Wrench_Shared.CEnumerator.AccessControl.LogOutType.InactivityTimeOut) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                            {
                                return iRetVal;
                            }
                        }
                    }
                }
                iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                oErrors = new List<string>();
                oErrors.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, 1, oErrors));
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitingAMethod);
                oDiagnose = null;
                oDBManager = null;
                lstSQL = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Loads user detail rows for the server id held on the baton into roDsUserDetails, either
        /// for one login or for the whole server.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetLoggedinUserDetails(ref DataSet roDsUserDetails, int iLoginID = -1)
        {
            Wrench_Utilities.CDiagnostics oDiagnose = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> oQySqls = null;
            List<string> oQryCols = null;
            List<string> oErrors = null;

            try
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnteringAMethod);

                // A negative baton server id stops the method with Administration message 2 before
                // roDsUserDetails is touched.
                if (moBaton.iServerId < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Administration, 2));
                    return iRetVal;
                }

                oDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
                oQySqls = new List<string>();
                // The caller's DataSet is replaced before the query runs, so it never keeps its
                // old contents once past the server check.
                roDsUserDetails = new DataSet();
                // A positive iLoginID selects SQL 19, filtered by server and login; the default of
                // -1 and also 0 select SQL 21, which takes only the server id.
                if (iLoginID > 0)
                {
                    oQryCols = new List<string>();
                    oQryCols.Add(moBaton.iServerId.ToString());
                    oQryCols.Add(iLoginID.ToString());
                    oQySqls.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.AccessControl, 19, oQryCols));
                }
                else
                {
                    oQryCols = new List<string>();
                    oQryCols.Add(moBaton.iServerId.ToString());
                    oQySqls.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.AccessControl, 21, oQryCols));
                }

                // Success is returned whatever GetData gives back, so callers must check
                // roDsUserDetails for null or empty tables themselves.
                roDsUserDetails = oDBManager.GetData(oQySqls);
                iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                oErrors = new List<string>();
                oErrors.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Administration, 1, oErrors));
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitingAMethod);
                oDiagnose = null;
                oDBManager = null;
                oQySqls = null;
                oQryCols = null;
                oErrors = null;
            }
            return iRetVal;
        }
    }
}
