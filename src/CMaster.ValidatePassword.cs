/*
 * Decides whether a proposed password may be saved for a user. It returns Success or False and
 * adds error messages to moBaton.Messages. The input is decrypted when flagged as encrypted. If
 * users are changing their own password, their names and stored passwords are then read from the
 * database. For a New password under the strong-password setting, a policy row drives name,
 * length, character-class and history checks, and the first failure returns at once; the later
 * pipe, space and old-password checks only clear bSave, so several messages can build up before
 * False is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Implementations

        /// <summary>
        /// sNewPasswordInput is decrypted only when bIsPasswordEncrypted is true; sOldPassowrdInput
        /// is never decrypted and is compared as given. ePasswordType picks the New or
        /// StampDigitPassword rule set. Any other type passes straight to the final bSave test and
        /// returns Success.
        /// </summary>
        private CEnumerator.ReturnCode ValidatePassword(int iUserID, string sNewPasswordInput, string sOldPassowrdInput, CEnumerator.Masters.PasswordType ePasswordType, bool bIsPasswordEncrypted = true)
        {
            // Starts as False, so every path that does not reach the final bSave test returns
            // False, including the decryption failure and the outer catch.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.False;
            // Start is logged here and End in the finally block, so the pair is closed on every
            // return, early ones included.
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = new CDBManager(ref moBaton);
            CTools moTools = new CTools(ref moBaton);
            CCryptography moCryptography = new CCryptography(ref moBaton);
            List<string> moParameters = null;
            List<string> moParameter = null;
            DataSet moDataSetUserPass = null;
            DataSet moDataSet = null;
            DataSet moDataSet2 = null;
            string sLoginName = string.Empty;
            string sUserName = string.Empty;
            string sDBOldPassword = string.Empty;
            string sStampPassword = string.Empty;
            string sNewPasswordInput_Decrypted = "";
            string sCharacter = "", sSplCharClass = "";
            string[] sWord = null;
            bool bSave = true;
            bool bOld = true;
            // The iIs* flags hold what the policy requires, with 1 meaning required. The iNo*
            // flags record which character classes were found in the password, with 1 meaning
            // found, despite the prefix.
            int iIsStrongPwd = 0, iByte, iIsUpper = 0, iIsLower = 0, iIsNumeric = 0, iIsSpecialChar = 0, iNoCapClass = 0, iNoSmallClass = 0, iNoSpecialClass = 0, iNoNumeric = 0;
            int iDiffPrevPassCount = 0, iIsContainUserName = 0, iCharLengthFrom = 0, iCharLengthTo = 0;

            try
            {
                // Only these five characters count as special; any other symbol, such as '&' or
                // '*', falls into none of the four classes.
                sSplCharClass = "@!$#%";
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Only the value 1 turns on the policy block below; any other value, including 0,
                // skips it.
                moDBManager.GetFieldValue("SYS_CONFIG", "IS_STRONG_PWD", ref iIsStrongPwd);
                // A null or empty input leaves the decrypted copy as "". The length rule then sees
                // 0, and the pipe and space checks are skipped.
                if (sNewPasswordInput != null && sNewPasswordInput.Length > 0)
                {
                    if (bIsPasswordEncrypted)
                    {
                        // A decryption error is handled here with its own message and returns at
                        // once, so it never reaches the outer catch; the finally block still runs.
                        try
                        {
                            sNewPasswordInput_Decrypted = moCryptography.DecryptString(sNewPasswordInput);
                        }
                        catch (Exception oException)
                        {
                            eReturnCode = CEnumerator.ReturnCode.False;
                            moParameters = new List<string>();
                            moParameters.Add("Failed to decrypt password." + "Error:" + oException.Message);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.InformQueryExecutionFail, moParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return eReturnCode;
                        }
                    }
                    else
                        sNewPasswordInput_Decrypted = sNewPasswordInput;
                }

                // Login name, user name and stored passwords are loaded only when users change
                // their own password. When an administrator sets another user's password, these
                // stay empty, and the name checks below pass over them.
                if (iUserID == moBaton.iUserId)
                {
                    // The DataSet created here is replaced at once by the result of GetData.
                    moDataSet = new DataSet();
                    moParameters = new List<string>();
                    moParameters.Add(iUserID.ToString());
                    // The user's SQL is passed through FilterFields with the four column names
                    // read just below; only the first returned row is used.
                    moDataSet = moDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Masters, CEnumerator.QAMasters.SRC_USER_DETAILS, moParameters), "LOGIN_NAME,USER_NAME,PASSWORD,STAMP_PASSWORD"), false);
                    // A missing user row ends validation with QA062 before any type-specific check
                    // runs.
                    if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                    {
                        sLoginName = moDataSet.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                        sUserName = moDataSet.Tables[0].Rows[0]["USER_NAME"].ToString();
                        sDBOldPassword = moDataSet.Tables[0].Rows[0]["PASSWORD"].ToString();
                        sStampPassword = moDataSet.Tables[0].Rows[0]["STAMP_PASSWORD"].ToString();

                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA062, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                        return CEnumerator.ReturnCode.False;
                    }

                }

                // New passwords get the policy checks, pipe and space checks and a check against
                // the stored PASSWORD. Stamp passwords get only the pipe, space and STAMP_PASSWORD
                // checks.
                if (ePasswordType == CEnumerator.Masters.PasswordType.New)
                {
                    if (iIsStrongPwd == 1)
                    {
                        // Only the first policy row is read. A missing row is an error that
                        // returns False; it does not fall back to running without rules.
                        moDataSetUserPass = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Masters, CEnumerator.QAMasters.USERPWD_RESET_PROPERTY), false);
                        if (moDataSetUserPass != null && moDataSetUserPass.Tables.Count > 0 && moDataSetUserPass.Tables[0].Rows.Count > 0)
                        {
                            // A requirement is on only when the column's text is exactly "1";
                            // null, blank, "0" or "true" leave it off. The same pattern applies to
                            // the next four flags.
                            if (moDataSetUserPass.Tables[0].Rows[0]["IS_UPPERCASE"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["IS_UPPERCASE"].ToString() != "" && moDataSetUserPass.Tables[0].Rows[0]["IS_UPPERCASE"].ToString() == "1")
                            {
                                iIsUpper = 1;
                            }
                            if (moDataSetUserPass.Tables[0].Rows[0]["IS_LOWERCASE"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["IS_LOWERCASE"].ToString() != "" && moDataSetUserPass.Tables[0].Rows[0]["IS_LOWERCASE"].ToString() == "1")
                            {
                                iIsLower = 1;
                            }
                            if (moDataSetUserPass.Tables[0].Rows[0]["IS_NUMERIC"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["IS_NUMERIC"].ToString() != "" && moDataSetUserPass.Tables[0].Rows[0]["IS_NUMERIC"].ToString() == "1")
                            {
                                iIsNumeric = 1;
                            }
                            if (moDataSetUserPass.Tables[0].Rows[0]["IS_SPECIALCHAR"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["IS_SPECIALCHAR"].ToString() != "" && moDataSetUserPass.Tables[0].Rows[0]["IS_SPECIALCHAR"].ToString() == "1")
                            {
                                iIsSpecialChar = 1;
                            }
                            if (moDataSetUserPass.Tables[0].Rows[0]["IS_CONTAIN_UNAME_LOGINAME"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["IS_CONTAIN_UNAME_LOGINAME"].ToString() != "" && moDataSetUserPass.Tables[0].Rows[0]["IS_CONTAIN_UNAME_LOGINAME"].ToString() == "1")
                            {
                                iIsContainUserName = 1;
                            }
                            // A blank count or length stays 0. Non-numeric text makes
                            // Convert.ToInt32 throw, which the outer catch turns into an error
                            // message and False.
                            if (moDataSetUserPass.Tables[0].Rows[0]["DIFF_PREV_PASS_COUNT"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["DIFF_PREV_PASS_COUNT"].ToString() != "")
                            {
                                iDiffPrevPassCount = Convert.ToInt32(moDataSetUserPass.Tables[0].Rows[0]["DIFF_PREV_PASS_COUNT"].ToString());
                            }
                            if (moDataSetUserPass.Tables[0].Rows[0]["CHAR_LENGTH_FROM"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["CHAR_LENGTH_FROM"].ToString() != "")
                            {
                                iCharLengthFrom = Convert.ToInt32(moDataSetUserPass.Tables[0].Rows[0]["CHAR_LENGTH_FROM"].ToString());
                            }
                            if (moDataSetUserPass.Tables[0].Rows[0]["CHAR_LENGTH_TO"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["CHAR_LENGTH_TO"].ToString() != "")
                            {
                                iCharLengthTo = Convert.ToInt32(moDataSetUserPass.Tables[0].Rows[0]["CHAR_LENGTH_TO"].ToString());
                            }
                            if (moDataSetUserPass.Tables[0].Rows[0]["PWD_EXPIRY_DAYS"] != DBNull.Value && moDataSetUserPass.Tables[0].Rows[0]["PWD_EXPIRY_DAYS"].ToString() != "")
                            {
                                Convert.ToInt32(moDataSetUserPass.Tables[0].Rows[0]["PWD_EXPIRY_DAYS"].ToString());
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA063, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return CEnumerator.ReturnCode.False;
                        }

                        // The names are filled only when users change their own password, so for
                        // another user these checks find an empty login name and no words, and
                        // pass.
                        if (iIsContainUserName == 1)
                        {
                            // The whole login name is matched case-insensitively by upper-casing
                            // both sides.
                            if (sLoginName.Length > 0 && sNewPasswordInput_Decrypted.ToUpper().Contains(sLoginName.ToUpper()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                                return CEnumerator.ReturnCode.False;
                            }
                            // Spaces and commas both act as separators. For a login name "blue
                            // fox" the words are "blue" and "fox", and a password "Fox#2024" is
                            // rejected because "FOX2024" in upper case contains "FOX".
                            sWord = sLoginName.Replace(" ", ",").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            for (int iCtr = 0; iCtr < sWord.Length; iCtr++)
                            {
                                // One-letter words are skipped. For "a river", only "river" is
                                // tested, so a password holding the letter A is not rejected for
                                // that word.
                                if (sWord[iCtr].ToString().Length > 1 && sNewPasswordInput_Decrypted.ToUpper().Contains(sWord[iCtr].ToString().ToUpper()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                                    return CEnumerator.ReturnCode.False;
                                }
                            }
                            // The same whole-name test is then applied to the display user name.
                            if (sUserName.Length > 0 && sNewPasswordInput_Decrypted.ToUpper().Contains(sUserName.ToUpper()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                                return CEnumerator.ReturnCode.False;
                            }
                            // sUserName is overwritten here; nothing after this point uses its
                            // original value.
                            sUserName = sUserName.Replace(" ", ",");
                            sWord = sUserName.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            for (int iCtr = 0; iCtr < sWord.Length; iCtr++)
                            {
                                if (sWord[iCtr].ToString().Length > 1 && sNewPasswordInput_Decrypted.ToUpper().Contains(sWord[iCtr].ToString().ToUpper()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                                    return CEnumerator.ReturnCode.False;
                                }
                            }
                        }

                        // Both limits default to 0 when the policy row leaves them blank; an empty
                        // CHAR_LENGTH_TO sets no upper limit.
                        if (sNewPasswordInput_Decrypted.Length < iCharLengthFrom || (iCharLengthTo > 0 && sNewPasswordInput_Decrypted.Length > iCharLengthTo))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return CEnumerator.ReturnCode.False;
                        }

                        // Each character is tested against all four classes. Tests use the
                        // decrypted text, so the policy applies to what the user typed.
                        for (int iCtr = 0; iCtr < sNewPasswordInput_Decrypted.Length; ++iCtr)
                        {
                            sCharacter = sNewPasswordInput_Decrypted.Substring(iCtr, 1);
                            if (sCharacter != "")
                            {
                                // The char converts implicitly to its UTF-16 code, so the ranges
                                // below are plain ASCII codes.
                                iByte = Convert.ToChar(sCharacter);
                                // 65–90 is A–Z, 97–122 is a–z and 48–57 is 0–9. Accented or other
                                // non-ASCII letters count as none of these.
                                if (iByte >= 65 && iByte <= 90)
                                {
                                    iNoCapClass = 1;
                                }
                                if (iByte >= 97 && iByte <= 122)
                                {
                                    iNoSmallClass = 1;
                                }
                                if (iByte >= 48 && iByte <= 57)
                                {
                                    iNoNumeric = 1;
                                }
                                if (sSplCharClass.Contains(sCharacter))
                                {
                                    iNoSpecialClass = 1;
                                }
                                // Once all four classes are found, the scan stops. For "Ab1@xyz"
                                // it ends at '@', the fourth character.
                                if (iNoCapClass + iNoSmallClass + iNoNumeric + iNoSpecialClass >= 4)
                                {
                                    break;
                                }
                            }
                        }

                        // Each required class that was not found rejects the password. All these
                        // rules, like the name and length rules, share message code QA064, so the
                        // message alone does not show which rule failed.
                        if (iIsUpper == 1 && iNoCapClass == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return CEnumerator.ReturnCode.False;
                        }

                        if (iIsLower == 1 && iNoSmallClass == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return CEnumerator.ReturnCode.False;
                        }
                        if (iIsNumeric == 1 && iNoNumeric == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return CEnumerator.ReturnCode.False;
                        }
                        if (iIsSpecialChar == 1 && iNoSpecialClass == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return CEnumerator.ReturnCode.False;
                        }

                        if (bOld)
                        {
                            // The query parameters, in order, are the history count from the
                            // policy, the login name and the new password as received, not the
                            // decrypted copy.
                            moParameter = new List<string>();
                            moParameter.Add(iDiffPrevPassCount.ToString());
                            moParameter.Add(sLoginName);
                            moParameter.Add(sNewPasswordInput);
                            moDataSet2 = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Masters, CEnumerator.QAMasters.USERPWD_PASSWORD_CHK, moParameter), false);
                            if (moDataSet2 == null || moDataSet2.Tables.Count == 0 || moDataSet2.Tables[0].Rows.Count == 0)
                            {
                                bSave = true;
                            }
                            // A CNT above zero in the first row of the result rejects the password
                            // with QA064.
                            if (Convert.ToInt32(moDataSet2.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA064, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                                return CEnumerator.ReturnCode.False;
                            }
                        }
                    }
                    // These checks run for New passwords whether or not the strong policy is on.
                    // They clear bSave rather than return, so one password can collect both the
                    // pipe and the space messages.
                    if (sNewPasswordInput_Decrypted.Length > 0)
                    {
                        if (sNewPasswordInput_Decrypted.Contains("|"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA065, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            bSave = false;
                        }
                        if (sNewPasswordInput_Decrypted.Contains(" "))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA066, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            bSave = false;
                        }
                    }

                    // Three rules apply to users changing their own password. If a password is
                    // stored, an old password must be given. If none is stored, none may be given.
                    // If both exist, they must be equal as strings, case included.
                    if (iUserID == moBaton.iUserId)
                    {
                        if (sDBOldPassword.Length > 0)
                        {
                            if (sOldPassowrdInput == null || sOldPassowrdInput.Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA067, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                                bSave = false;
                            }
                        }
                        if (sDBOldPassword.Length == 0 && sOldPassowrdInput != null && sOldPassowrdInput.Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA067, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            bSave = false;
                        }
                        if (sDBOldPassword.Length > 0 && (sOldPassowrdInput != null && sOldPassowrdInput.Length > 0) && sDBOldPassword != sOldPassowrdInput)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA067, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            bSave = false;
                        }
                    }
                }
                else if (ePasswordType == CEnumerator.Masters.PasswordType.StampDigitPassword && sNewPasswordInput.Length > 0)
                {
                    // The stamp branch checks the input as received, never the decrypted copy, and
                    // applies no policy rules; it only checks for a pipe or a space.
                    if (sNewPasswordInput.Contains("|"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA065, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                        bSave = false;
                    }
                    if (sNewPasswordInput.Contains(" "))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA066, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                        bSave = false;
                    }
                    // The same three old-password rules as the New branch, checked against
                    // STAMP_PASSWORD instead of PASSWORD.
                    if (iUserID == moBaton.iUserId)
                    {
                        if (sStampPassword.Length > 0)
                        {
                            if (sOldPassowrdInput == null || sOldPassowrdInput.Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA067, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                                bSave = false;
                            }
                        }
                        if (sStampPassword.Length == 0 && sOldPassowrdInput != null && sOldPassowrdInput.Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA067, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            bSave = false;
                        }
                        if (sStampPassword.Length > 0 && (sOldPassowrdInput != null && sOldPassowrdInput.Length > 0) && sStampPassword != sOldPassowrdInput)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.QA067, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            bSave = false;
                        }
                    }
                }

                // Success needs bSave to be true; any check that cleared it leaves the initial
                // False in place.
                if (bSave)
                    eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // Any other exception, such as a conversion error, is reported with its message,
                // and the method returns the initial False.
                moParameters = new List<string>();
                moParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Masters, CEnumerator.MessageCode.InformQueryExecutionFail, moParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block, so the End
                // diagnosis is always logged.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                moDiagnostics = null;
                moDBManager = null;
                moDataSet = null;
                moDataSet2 = null;
                moDataSetUserPass = null;
                sLoginName = null;
                sUserName = null;
                sDBOldPassword = null;
                sStampPassword = null;
                sCharacter = null;
                sSplCharClass = null;
                moParameter = null;
                moParameters = null;
                sWord = null;
            }
            return eReturnCode;
        }

        #endregion Implementations
    }
}
