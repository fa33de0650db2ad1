/*
 * Resets either a user's login password or their stamp password, depending on PASSWORD_TYPE. For a
 * login password it reads the user, picks or generates the new encrypted password, and queues SQL
 * statements. A self-change also records the new password in a rotating recent-password history,
 * while an admin reset also stores it as a temporary password. The queued statements run in one
 * ExecuteSQL call. An admin reset then mails the plain password to the user's external mail
 * address, and every successful reset is logged. Each failure adds a message to moBaton.Messages
 * and returns a ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_FileManager;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

using Wrench_DataContract.Master;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region "UserPwd"

        public CEnumerator.ReturnCode ResetPassword(UserPassword oUserPwd)
        {
            Int32 iUserId;
            string sNewPassWd = string.Empty;
            string sUserName;
            string sLogInName;
            Int32 iPsswrdChngDt;
            DataSet oDataSet = new DataSet();
            DataSet oPwdDataSet = new DataSet();
            DataSet oParamDSet = new DataSet();

            List<string> lOParams = null;
            List<string> lOSQLs = new List<string>();
            Dictionary<string, List<string>> dicParms = null;

            Int32 iSlNo;
            var iIsStrongPwd = -1;
            string sTemPassWd = string.Empty;

            // Starts as FunctionFailure, so any early return reports failure unless this is
            // changed to FunctionPartiallySuccessful or Success first.
            ReturnCode rReturnValue = ReturnCode.FunctionFailure;

            // All helpers receive moBaton by reference, so they share the current caller's context
            // and message list with this method.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oWTools = new CTools(ref moBaton);
            CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
            CUtility oFileUtility = new CUtility(ref moBaton);
            CMail oCMail = new CMail(ref moBaton);

            Wrench_DataContract.Utilities.Config oConfig = new Wrench_DataContract.Utilities.Config();
            try
            {
                // Paired with the Stop call in finally, which runs on every return path because
                // all early returns are inside this try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A failed validation returns before any database read or write.
                if (ValidateResetPassword(oUserPwd) == ReturnCode.FunctionFailure) return rReturnValue;

                iUserId = oUserPwd.USER_ID;
                lOSQLs = new List<string>();
                // With any PASSWORD_TYPE other than 0 or STAMP_PASSWORD, no statement is queued,
                // and the method returns FunctionFailure once it reaches the empty-list check.
                if (oUserPwd.PASSWORD_TYPE == 0) // 0 - User, 1 - Stamp
                {
                    lOParams = new List<string>();
                    lOParams.Add(iUserId.ToString());
                    // Only LOGIN_NAME, USER_NAME and EXT_MAIL_ID are selected. EXT_MAIL_ID is read
                    // later in the Mail region.
                    lOSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Master, (Int32)CEnumerator.MasterSQLs.TaskMaster_Sel_Users, lOParams), "LOGIN_NAME,USER_NAME,EXT_MAIL_ID"));
                    oDataSet = oDBManager.GetData(lOSQLs, false);

                    #region "Validate_UserDtls"

                    if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                    {
                        lOParams = new List<string>();
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (Int32)CEnumerator.Validation.User_Not_Found, lOParams, (Int32)CEnumerator.MessageType.Error));
                        return ReturnCode.FunctionFailure;
                    }

                    sLogInName = oDataSet.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                    sUserName = oDataSet.Tables[0].Rows[0]["USER_NAME"].ToString();

                    // Reads the IS_STRONG_PWD setting into iIsStrongPwd, which starts at -1. The
                    // value is written back to the user row only on a self-change.
                    var retCode = oDBManager.GetFieldValue<int>("SYS_CONFIG", "IS_STRONG_PWD", ref iIsStrongPwd);
                    if (retCode != ReturnCode.Success)
                    {
                        lOParams = new List<string>();
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (Int32)CEnumerator.TMValidations.Generate_Password_Config_Not_Defined, lOParams, (Int32)CEnumerator.MessageType.Error));
                        return ReturnCode.FunctionFailure;
                    }
                    var isAutoCreatePassWd = oUserPwd.CREATE_PASSWORD_AUTOMATICALLY;
                    if (isAutoCreatePassWd.HasValue && oUserPwd.CREATE_PASSWORD_AUTOMATICALLY == 1)
                    {
                        // The generated password is encrypted for storage. sTemPassWd keeps the
                        // plain form so it can be mailed.
                        sTemPassWd = CreatePassword(5);
                        sNewPassWd = (new CCryptography(ref moBaton)).EncryptString(sTemPassWd);
                    }
                    else
                    {
                        // NEW_PASSWORD arrives already encrypted. It is decrypted only to get the
                        // plain text for the mail.
                        sNewPassWd = oUserPwd.NEW_PASSWORD;
                        if (sNewPassWd != null && sNewPassWd.Length > 0)
                            sTemPassWd = (new CCryptography(ref moBaton)).DecryptString(sNewPassWd);
                    }


                    #endregion "Validate_UserDtls"

                    #region "Last_User_Wd"

                    // Replaces the list so that the user select queued above is not sent to
                    // ExecuteSQL.
                    lOSQLs = new List<string>();

                    // Compares the target user with the caller. Equal ids mean a self-change; any
                    // other id is handled as an admin reset.
                    if (iUserId == moBaton.iUserId)
                    {
                        if (sNewPassWd.Length > 0)
                        {
                            lOParams = new List<string>();
                            lOParams.Add(sLogInName);
                            lOSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, (Int32)CEnumerator.MasterSQLs.TaskMaster_Get_Old_User_Information, lOParams));
                            lOSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, (Int32)CEnumerator.MasterSQLs.TaskMaster_Get_PasswordChanging_Configuration));
                            // The two queries come back as tables 0 and 1, in the order they were
                            // added.
                            oParamDSet = oDBManager.GetData(lOSQLs, false);

                            if (oParamDSet == null || oParamDSet.Tables.Count == 0 || oParamDSet.Tables[0].Rows.Count == 0)
                            {
                                lOParams = new List<string>();
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (Int32)CEnumerator.Validation.User_Not_Found, lOParams, (Int32)CEnumerator.MessageType.Error));
                                return ReturnCode.FunctionFailure;
                            }

                            // SL_NO is taken from the user's history row and DIFF_PREV_PASS_COUNT
                            // from the configuration row.
                            iSlNo = Convert.ToInt32(oParamDSet.Tables[0].Rows[0]["SL_NO"].ToString());
                            iPsswrdChngDt = Convert.ToInt32(oParamDSet.Tables[1].Rows[0]["DIFF_PREV_PASS_COUNT"].ToString());


                            // Clears the read queries so that only write statements are executed
                            // later.
                            lOSQLs = new List<string>();
                            // For example, with SL_NO 2 and a count of 5, the slot simply becomes
                            // 3. With SL_NO 5 and a count of 5, the least-assigning-date query and
                            // the delete of previous passwords are queued first, and the slot
                            // becomes 6.
                            if (iSlNo < iPsswrdChngDt)
                            {
                                iSlNo = iSlNo + 1;
                            }
                            else
                            {
                                lOParams = new List<string>();
                                lOParams.Add(sLogInName);

                                lOSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, (Int32)CEnumerator.MasterSQLs.TaskMaster_Get_Least_AssigningDate, lOParams));
                                lOSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, (Int32)CEnumerator.MasterSQLs.TaskMaster_Del_PreviousPasswords, lOParams));
                                iSlNo = iSlNo + 1;
                            }

                            oParamDSet = new DataSet();
                            CSQLManager.MakeParm(ref oParamDSet, "SL_NO", CEnumerator.DBManager.DataTypes.tNUMBER, iSlNo.ToString(), CEnumerator.DBManager.DBOperators.opEQUALS);
                            CSQLManager.MakeParm(ref oParamDSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.tSTRING, sLogInName, CEnumerator.DBManager.DBOperators.opEQUALS);
                            CSQLManager.MakeParm(ref oParamDSet, "PASSWORD", CEnumerator.DBManager.DataTypes.tSTRING, sNewPassWd, CEnumerator.DBManager.DBOperators.opEQUALS);
                            CSQLManager.MakeParm(ref oParamDSet, "USER_ID", CEnumerator.DBManager.DataTypes.tNUMBER, iUserId.ToString(), CEnumerator.DBManager.DBOperators.opEQUALS);

                            // Inserts the new encrypted password into the recent-password history
                            // under the computed slot number.
                            lOSQLs.Add(CSQLManager.GetSQL(CEnumerator.SQL_INSERTS.USER_RECENT_PASSWORD, oParamDSet));

                        }

                        oParamDSet = new DataSet();

                        CSQLManager.MakeParm(ref oParamDSet, "PASSWORD", CEnumerator.DBManager.DataTypes.tSTRING, sNewPassWd, CEnumerator.DBManager.DBOperators.opEQUALS);
                        // On a self-change, TEMP_PASSWORD is cleared. An admin reset below instead
                        // sets it to the new encrypted password.
                        CSQLManager.MakeParm(ref oParamDSet, "TEMP_PASSWORD", CEnumerator.DBManager.DataTypes.tSTRING, string.Empty, CEnumerator.DBManager.DBOperators.opEQUALS);
                        CSQLManager.MakeParm(ref oParamDSet, "IS_STRONG_PWD", CEnumerator.DBManager.DataTypes.tNUMBER, iIsStrongPwd.ToString(), CEnumerator.DBManager.DBOperators.opEQUALS);

                    }
                    else  //if the password is being changed by the admin.
                    {
                        oParamDSet = new DataSet();

                        CSQLManager.MakeParm(ref oParamDSet, "PASSWORD", CEnumerator.DBManager.DataTypes.tSTRING, sNewPassWd, CEnumerator.DBManager.DBOperators.opEQUALS);
                        CSQLManager.MakeParm(ref oParamDSet, "TEMP_PASSWORD", CEnumerator.DBManager.DataTypes.tSTRING, sNewPassWd, CEnumerator.DBManager.DBOperators.opEQUALS);
                    }

                    // The user update is queued only when at least one parameter row was built.
                    if (oParamDSet != null && oParamDSet.Tables.Count > 0 && oParamDSet.Tables[0].Rows.Count > 0)
                    {
                        // Stamps the change date at day precision in yyyy_MM_dd form, alongside
                        // the other SET columns.
                        CSQLManager.MakeParm(ref oParamDSet, "PWD_LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.tDATETIME, oWTools.GetDate(CEnumerator.TimeAccuracy.tDAYS, false, CEnumerator.Utilities.CustomDateFormat.yyyy_MM_dd), CEnumerator.DBManager.DBOperators.opEQUALS);

                        lOParams = new List<string>();
                        // The SET clause is built from the parameter rows using the client time
                        // zone. It is passed with the user id to the update template.
                        lOParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParamDSet));
                        lOParams.Add(iUserId.ToString());
                        lOSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, (Int32)CEnumerator.MasterSQLs.Task_Update_For_Password_Change, lOParams));

                    }

                    #endregion "Last_User_Wd"
                }
                else if (oUserPwd.PASSWORD_TYPE == (int)CEnumerator.UserPasswordType.STAMP_PASSWORD)
                {
                    oParamDSet = new DataSet();
                    lOSQLs = new List<string>();
                    sNewPassWd = oUserPwd.NEW_PASSWORD;
                    // Only STAMP_PASSWORD is updated, taken as given from NEW_PASSWORD. No
                    // history, temp password or mail applies to this type.
                    CSQLManager.MakeParm(ref oParamDSet, "STAMP_PASSWORD", CEnumerator.DBManager.DataTypes.tSTRING, sNewPassWd, CEnumerator.DBManager.DBOperators.opEQUALS);
                    if (oParamDSet != null && oParamDSet.Tables.Count > 0 && oParamDSet.Tables[0].Rows.Count > 0)
                    {
                        lOParams = new List<string>();
                        lOParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParamDSet));
                        lOParams.Add(iUserId.ToString());
                        lOSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, (Int32)CEnumerator.MasterSQLs.Task_Update_For_Password_Change, lOParams));

                    }
                }

                if (lOSQLs.Count > 0)
                {
                    // Every queued statement runs in this single call. A failure returns before
                    // any mail is sent or anything is logged.
                    if (oDBManager.ExecuteSQL(lOSQLs) != ReturnCode.Success)
                    {
                        return ReturnCode.FunctionFailure;
                    }
                }
                else
                {
                    return ReturnCode.FunctionFailure;
                }

                #region "Mail"

                // Mail goes out only for an admin reset of a login password, never for a
                // self-change or a stamp password.
                if (oUserPwd.PASSWORD_TYPE == 0 && iUserId != moBaton.iUserId)
                {
                    if (oDataSet.Tables[0].Rows[0]["EXT_MAIL_ID"] == null || oDataSet.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString().Length == 0)
                    {
                        // A missing mail address does not undo the reset. The result is marked
                        // partial, and that mark survives to the end.
                        rReturnValue = ReturnCode.FunctionPartiallySuccessful;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (Int32)CEnumerator.Validation.Task_UnSuccessful, null, (Int32)CEnumerator.MessageType.Error));
                    }
                    else
                    {
                        dicParms = new Dictionary<string, List<string>>();
                        // The plain password is passed to SendMail under the USER_PWD key.
                        dicParms.Add("USER_PWD", new List<string>() { sTemPassWd });
                        SendMail(CEnumerator.Masters.MasterItems.USER, iUserId, CEnumerator.Masters.MailSubOperations.PASSWORD_RESET, dicParms);
                    }
                }

                #endregion "Mail"

                #region "LOG"

                if (oUserPwd.PASSWORD_TYPE == 0)
                {
                    // A logging failure returns the current rReturnValue. That is FunctionFailure,
                    // or FunctionPartiallySuccessful if the mail was skipped, even though the
                    // password is already saved.
                    if (LogOperation(CEnumerator.Masters.Operations.PasswordReset, (int)CEnumerator.Masters.MasterItems.USER, iUserId, "Password has been reset") != ReturnCode.Success)
                    {
                        return rReturnValue;
                    }
                }
                else if (oUserPwd.PASSWORD_TYPE == (int)CEnumerator.UserPasswordType.STAMP_PASSWORD)
                {
                    if (LogOperation(CEnumerator.Masters.Operations.PasswordReset, (int)CEnumerator.Masters.MasterItems.USER, iUserId, "Stamp Password has been reset") != ReturnCode.Success)
                    {
                        return rReturnValue;
                    }
                }

                #endregion "LOG"

                // Success is set only here, and a partial result from the Mail region is kept.
                if (rReturnValue != ReturnCode.FunctionPartiallySuccessful) rReturnValue = ReturnCode.Success;
            }
            catch (Exception exc)
            {
                lOParams = new List<string>();
                lOParams.Add(exc.Message);
                // The exception text is added as a System_Exception message. The return value
                // stays whatever it was when the exception was thrown.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (Int32)CEnumerator.Validation.System_Exception, lOParams, (Int32)CEnumerator.MessageType.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiag = null;
                oDBManager = null;
                oWTools = null;
                lOParams = null;
                oDataSet = null;
                oPwdDataSet = null;
                oParamDSet = null;
                lOSQLs = null;

            }

            return rReturnValue;
        }
        #endregion "UserPwd"
    }
}
