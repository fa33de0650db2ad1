/*
 * Checks a personal-settings change request for one user and returns Success or Failure, adding a
 * message to moBaton.Messages for each rule broken. It reads one INPUT_MAIN row and runs the
 * business-rule check first, then the email format check. When a password or stamp password is
 * given, it loads the stored user row and the strong-password switch. The password is then checked
 * against name parts, length and character classes, and both passwords are checked for "|", spaces
 * and a matching existing password. The checks do not stop at the first error, so one call can add
 * several messages, and lbContinue turns any of them into Failure at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CUtility
    {
        //=========================================================================
        // Validate Manage Personal Settings Password
        //=========================================================================
        public Wrench_Shared.CEnumerator.ReturnCode ValidateManagePersonalSettings(DataSet oDsInput)
        {
            // Records method entry and exit, with the exit written in the finally block so it runs
            // on every path.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode liRetVal = CEnumerator.ReturnCode.Success;

            CDBManager loDBMgr = null;
            CTools loTools = null;

            string lsLoginName = string.Empty;
            string lsUserName = string.Empty;
            string lsExtMailId = string.Empty;
            string lsPwd = string.Empty;
            string lsStampPwd = string.Empty;
            string lsExistingPwd = string.Empty;
            string lsExistingStampPwd = string.Empty;
            string lsPwdValidChars = string.Empty;
            string lsPwdEnc = string.Empty;
            string lsOldExistingPwdEnc = string.Empty;
            string lsOldStampPwdEnc = string.Empty;
            string lsEncryptInfo = string.Empty;
            string lsOldChar = string.Empty;
            string[] strarray = null;

            List<string> loSQLParmList = null;
            List<string> loBadLogonUserNames = null;
            List<string> loErrorMessage = null;

            DataSet loDs = null;
            DataSet loDsOut = null;

            bool lbContinue = true;
            bool lbIgnoreCheckRecentlyUsed = false;
            int liPwdStrength = 0;
            // Holds the character code of the password character being examined, not a count.
            int liTotalEditCount = -1;
            // These four are 0/1 flags, not counts, so their sum is the number of character
            // classes present, from 0 to 4.
            int liCapitalCount = 0;
            int liSmallCharCount = 0;
            int liDigitCount = 0;
            int liSpecCharCount = 0;

            try
            {
                // Set the special password characters
                lsPwdValidChars = ("@!$#%");

                // Created before the input checks but used only to escape values placed in SQL
                // text.
                loTools = new CTools(ref moBaton);

                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // The exception thrown here is caught by this method's own catch block, which
                // turns it into Failure plus message 1 with the exception text.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Throw an exception
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2, null)));
                }

                // Validate input details - Business Rule
                if (ValidateDataManagePersonalSettings(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // Returning here still runs the finally block, so the exit diagnosis is
                    // written and no other checks or messages are added by this method.
                    liRetVal = CEnumerator.ReturnCode.Failure;
                    return liRetVal;
                }

                loDBMgr = new CDBManager(ref moBaton);

                // A DBNull cell becomes an empty string through ToString, so a null column behaves
                // like an empty entry in every later length check.
                lsLoginName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString();
                lsExtMailId = oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_ID"].ToString();
                lsPwd = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PASSWORD"].ToString();
                lsStampPwd = oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAMP_PASSWORD"].ToString();

                // An empty email is accepted. Only a non-empty value is format-checked, and
                // failure adds message 20.
                if (lsExtMailId.Length > 0)
                {
                    if (ValidateEmailID(lsExtMailId) != CEnumerator.ReturnCode.Success)
                    {
                        // If the email id is invalid, flag the failure
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 20, null), "");
                        lbContinue = false;
                    }
                }

                // Proceed further checking only if the password or the stamp password is entered
                if (lsPwd.Length > 0 || lsStampPwd.Length > 0)
                {
                    // The stored user row and the strength setting are loaded only when a new
                    // password or stamp password is present, so liPwdStrength stays 0 otherwise.
                    loDs = new DataSet();
                    loBadLogonUserNames = new List<string>();
                    loBadLogonUserNames.Add(lsLoginName);

                    // The query is filtered by login name and limited to the three columns read
                    // below.
                    loDs = loDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2, loBadLogonUserNames), "USER_NAME,PASSWORD,STAMP_PASSWORD"), false);

                    // If no row comes back, the stored name and passwords stay empty. In that case
                    // the name-part check sees no parts, and any typed existing password is
                    // rejected with message 24.
                    if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                    {
                        // Only the first returned row is used.
                        lsUserName = loDs.Tables[0].Rows[0]["USER_NAME"].ToString();
                        lsExistingPwd = loDs.Tables[0].Rows[0]["PASSWORD"].ToString();
                        lsExistingStampPwd = loDs.Tables[0].Rows[0]["STAMP_PASSWORD"].ToString();
                    }

                    //Get the strong password setting value
                    loDBMgr.GetFieldValue<int>("SYS_CONFIG", "IS_STRONG_PWD", ref liPwdStrength);

                }

                // Password validation - first check
                if (lsPwd.Length > 0 && liPwdStrength == 1)
                {
                    //Login name or user name parts shouldn't be there in password
                    if (lsPwd == lsLoginName)
                    {
                        // Every strong-password rule reports the same message 21, so a caller
                        // cannot tell which rule failed from the text alone.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 21, null), "");
                        lbContinue = false;
                    }

                    // The login name is split on single spaces, and any part found in the
                    // password, ignoring case, adds message 21. For example, login "ab cd" with
                    // password "xCDx9999" matches "CD".
                    strarray = lsLoginName.Split(' ');
                    if (strarray != null && strarray.Length != 0)
                    {
                        for (int i = 0; i < strarray.Length; i++)
                        {
                            if (lsPwd.ToUpper().Contains(strarray[i].ToUpper()))
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 21, null), "");
                                lbContinue = false;
                                break;
                            }
                        }
                    }
                    // Empty parts, such as those from an empty stored name or double spaces, are
                    // skipped here, so they cannot match every password.
                    strarray = lsUserName.Split(' ');
                    if (strarray != null && strarray.Length != 0)
                    {
                        for (int i = 0; i < strarray.Length; i++)
                        {
                            if (strarray[i].Length > 0 && lsPwd.ToUpper().Contains(strarray[i].ToUpper()))
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 21, null), "");
                                lbContinue = false;
                                break;
                            }
                        }
                    }

                    //Password minimum length of 8 characters is maximum of 16 character.
                    if (lsPwd.Length < 8 || lsPwd.Length > 16)
                    {
                        // The accepted length is 8 to 16 characters inclusive. For example, "abc"
                        // fails here and also fails the class check below, which adds message 21
                        // twice.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 21, null), "");
                        lbContinue = false;
                    }

                    //check password validation
                    for (int liIndex = 0; liIndex < lsPwd.Length; liIndex++)
                    {
                        lsOldChar = lsPwd.Substring(liIndex, 1);
                        if (lsOldChar != "")
                        {
                            // The class ranges below use ASCII codes, so letters outside A-Z and
                            // a-z count as no class, and only the five characters in
                            // lsPwdValidChars count as special.
                            liTotalEditCount = (Convert.ToChar(lsOldChar));

                            //Capital Alphabets A - Z
                            if (liTotalEditCount >= 65 && liTotalEditCount <= 90)
                            {
                                liCapitalCount = 1;
                            }
                            //Smallcase Alphabets a - z
                            if (liTotalEditCount >= 97 && liTotalEditCount <= 122)
                            {
                                liSmallCharCount = 1;
                            }
                            // Numbers 0 - 9
                            if (liTotalEditCount >= 48 && liTotalEditCount <= 57)
                            {
                                liDigitCount = 1;
                            }

                            // Special characters
                            if (lsPwdValidChars.Contains(lsOldChar))
                            {
                                liSpecCharCount = 1;
                            }

                            // The scan stops once three classes are seen. For example, in
                            // "Abc12345" the flags fill at 'A', 'b' and '1', and the loop breaks
                            // at '1'.
                            if ((liCapitalCount + liSmallCharCount + liDigitCount + liSpecCharCount) >= 3)
                            {
                                break;
                            }
                        }

                    }
                    if ((liCapitalCount + liSmallCharCount + liDigitCount + liSpecCharCount) >= 3 && lbIgnoreCheckRecentlyUsed != false)
                    {
                        //check with recently used password
                        loSQLParmList = new List<string>(1);

                        Wrench_Utilities.CCryptography.Encrypt_String(lsPwd, ref lsPwdEnc, ref lsEncryptInfo);

                        loSQLParmList.Add(" *,SELECT COUNT(PASSWORD) CNT FROM USER_RECENT_PASSWORD WHERE LOGIN_NAME='" + loTools.CompileSQL(lsLoginName) + "' AND PASSWORD='" + loTools.CompileSQL(lsPwdEnc) + "'");

                        loDsOut = loDBMgr.GetData(loSQLParmList, false);
                        if (loDsOut == null || loDsOut.Tables.Count == 0 || loDsOut.Tables[0].Rows.Count == 0)
                        {
                            lbContinue = true;
                        }

                        if (Convert.ToInt32(loDsOut.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 21, null), "");
                            lbContinue = false;
                        }

                    }
                    else if ((liCapitalCount + liSmallCharCount + liDigitCount + liSpecCharCount) < 3 || lbIgnoreCheckRecentlyUsed)
                    {
                        // A password with fewer than three of the four classes adds message 21.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 21, null), "");
                        lbContinue = false;
                    }

                }

                // Password validation - second check (spaces, invalid characters, etc...)
                if (lsPwd.Length > 0)
                {
                    // This check and the ones after it apply to any entered password, whether or
                    // not the strong-password setting is on.
                    if (lsPwd.Contains("|"))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 22, null), "");
                        lbContinue = false;
                    }

                    if (lsPwd.Contains(" "))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 23, null), "");
                        lbContinue = false;
                    }

                    // The stored password and the typed existing password must be both empty or
                    // both present. A mismatch in either direction adds message 24.
                    if (lsExistingPwd.Length > 0
                        && Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXISTING_PASSWORD"]).Length == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 24, null), "");
                        lbContinue = false;
                    }

                    if (lsExistingPwd.Length == 0
                        && Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXISTING_PASSWORD"]).Length > 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 24, null), "");
                        lbContinue = false;
                    }

                    if (lsExistingPwd.Length > 0
                        && Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXISTING_PASSWORD"]).Length > 0)
                    {

                        // The typed existing password is encrypted and compared as text with the
                        // stored value, so the stored column is compared in its encrypted form and
                        // never decrypted.
                        Wrench_Utilities.CCryptography.Encrypt_String(Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXISTING_PASSWORD"]), ref lsOldExistingPwdEnc, ref lsEncryptInfo);

                        if (lsOldExistingPwdEnc != lsExistingPwd)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 24, null), "");
                            lbContinue = false;
                        }
                    }
                }

                // Stamp password validation - second check (spaces, invalid characters, etc...)
                if (lsStampPwd.Length > 0)
                {
                    // The stamp password gets the same "|", space and existing-value checks as the
                    // password, but no strength checks.
                    if (lsStampPwd.Contains("|"))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 22, null), "");
                        lbContinue = false;
                    }

                    if (lsStampPwd.Contains(" "))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 23, null), "");
                        lbContinue = false;
                    }

                    // The stamp password is matched against EXISTING_STAMP_PASSWORD and the stored
                    // STAMP_PASSWORD, independently of the password checks.
                    if (lsExistingStampPwd.Length > 0
                        && Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXISTING_STAMP_PASSWORD"]).Length == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 24, null), "");
                        lbContinue = false;
                    }

                    if (lsExistingStampPwd.Length == 0
                        && Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXISTING_STAMP_PASSWORD"]).Length > 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 24, null), "");
                        lbContinue = false;
                    }

                    if (lsExistingStampPwd.Length > 0
                        && Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXISTING_STAMP_PASSWORD"]).Length > 0)
                    {

                        // lsEncryptInfo is reused across the encrypt calls and is not read
                        // afterwards in this method.
                        Wrench_Utilities.CCryptography.Encrypt_String(Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXISTING_STAMP_PASSWORD"]), ref lsOldStampPwdEnc, ref lsEncryptInfo);

                        if (lsOldStampPwdEnc != lsExistingStampPwd)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 24, null), "");
                            lbContinue = false;
                        }
                    }
                }

                // Every failed check above only sets lbContinue to false, so Failure is decided
                // here, after all messages have been collected.
                if (!lbContinue)
                {
                    liRetVal = CEnumerator.ReturnCode.Failure;
                }
            }
            catch (Exception exc)
            {
                // Method failure
                liRetVal = CEnumerator.ReturnCode.Failure;
                // The exception text is passed as the single argument of message 1.
                loErrorMessage = new List<string>();
                loErrorMessage.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, loErrorMessage), "");
            }
            finally
            {
                // The locals are cleared after the exit diagnosis. liRetVal is a value type and is
                // unaffected, so the return below still sees the result.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                loDiag = null;

                loDBMgr = null;
                loTools = null;
                loDs = null;
                loDsOut = null;

                lsLoginName = null;
                lsUserName = null;
                lsExtMailId = null;
                lsPwd = null;
                lsStampPwd = null;
                lsExistingPwd = null;
                lsExistingStampPwd = null;
                lsPwdValidChars = null;
                lsPwdEnc = null;
                lsOldExistingPwdEnc = null;
                lsOldStampPwdEnc = null;
                lsEncryptInfo = null;
                lsOldChar = null;
                strarray = null;
                loBadLogonUserNames = null;
                loErrorMessage = null;
                strarray = null;
                loSQLParmList = null;
            }

            // Success is returned only when no check cleared lbContinue and no exception occurred.
            return liRetVal;
        }

    }
}
