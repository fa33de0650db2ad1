/*
 * Checks and carries out per-user profile actions: the checks before a user is removed, whether a
 * user can be removed permanently, the checks before a password reset, and the update of a user's
 * display picture. Each method pairs a ProcessStart diagnosis with a ProcessEnd in its finally
 * block and reports failures through moBaton.Messages. Each returns GenericErrorCode unless every
 * check passes. Four of the methods fetch the user row with statement 114 by USER_ID before doing
 * anything else. UpdateUserProfileDisplayPicture runs its validator first, then works out an image
 * id, writes it with statement 1014 and logs the change, and the log result becomes its return
 * code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract;
using System.IO;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Remove User / Reset Password / Update Display Picture

        /// <summary>
        /// Enable User
        /// Disable User
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveUser(Wrench_DataContract.Master.User oUser)
        {
            // Starts as a failure, so every early return below reports GenericErrorCode. Only the
            // assignment at the end of the try block can change it.
            Wrench_Shared.CEnumerator.ReturnCode enmRetVal = Wrench_Shared.CEnumerator.ReturnCode.GenericErrorCode;
            Wrench_Utilities.CDiagnostics objCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager objCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools objUtilities = new Wrench_Utilities.CTools(ref moBaton);
            PelvaNix.CSecurity objCSecurity = new PelvaNix.CSecurity(ref moBaton);
            DataSet dstData = new DataSet();
            List<string> olstError = null;
            List<string> olstSQLs = null;
            List<CMessage> olstMessages = new List<CMessage>();
            string strLoginName = string.Empty;
            string strUserName = string.Empty;
            string strCreatedBy = string.Empty;
            bool blnSuccess = true;

            try
            {
                // The matching ProcessEnd call sits in the finally block, so the diagnosis is
                // closed on every path, including the early returns inside this try block.
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessStart);
                // Generic input validation runs first. Its messages are copied to moBaton.Messages
                // only when the validator produced some, so a failed check with an empty list adds
                // nothing.
                if (objUtilities.ValidateInputData(oUser, ref olstMessages) == false)
                {
                    if (olstMessages != null && olstMessages.Count > 0)
                        moBaton.Messages.AddRange(olstMessages);
                    return enmRetVal;
                }

                // USER_ID is required because it is the only key used for the lookup below.
                if (oUser == null || oUser.userInfo == null || oUser.userInfo.USER_ID == null)
                {
                    blnSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2, null));
                    return enmRetVal;
                }

                // Get login name for the login to be enabled
                olstSQLs = new List<string>();
                olstSQLs.Add(oUser.userInfo.USER_ID.ToString());
                // The row is looked up by USER_ID alone. Whatever login name the request carried
                // is ignored and is overwritten from the stored row further down.
                dstData = objCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, 114, olstSQLs)); // Get User (by User_ID)
                if (dstData == null || dstData.Tables.Count == 0 || dstData.Tables[0].Rows.Count == 0)
                {
                    blnSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 406));
                    return enmRetVal;
                }
                // These reads assume the row from statement 114 has LOGIN_NAME, USER_NAME and
                // CREATED_BY columns. A missing column throws and ends in the catch block as
                // message 1.
                strLoginName = dstData.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
                strUserName = dstData.Tables[0].Rows[0]["USER_NAME"].ToString();
                strCreatedBy = dstData.Tables[0].Rows[0]["CREATED_BY"].ToString();
                // Writes the stored login name back into the caller's object, so the caller can
                // read it once validation returns.
                oUser.userInfo.LOGIN_NAME = strLoginName;

                // The value is trimmed and upper-cased before the comparison, so " system" and
                // "System" are also refused, with message 458.
                if (strLoginName.ToUpper().Trim() == "SYSTEM")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 458));
                    return enmRetVal;
                }

                // Administrators skip both checks below. Any other user needs EditRemove rights on
                // UserLoginProfile and must be the creator of the target login. A CheckSecurity
                // refusal returns without adding a message here.
                if (objUtilities.IsAdminUser(moBaton.msLoginName) == false)
                {
                    PelvaNix.CSecurity oCSecurity = new PelvaNix.CSecurity(ref moBaton);
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Objects.UserLoginProfile, CEnumerator.Masters.Security.EditRemove, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed) return enmRetVal;
                    // string.Equals compares ordinally and with case, so "ab" and "AB" count as
                    // different creators.
                    if (moBaton.msLoginName.Equals(strCreatedBy) == false) // current user did not create the login id to be enabled/disabled
                    {
                        // olstError is still null at this point, so message 230 is built with no
                        // arguments.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 230, olstError));
                        return enmRetVal;
                    }
                }

                // blnSuccess is set to false only on paths that have already returned, so reaching
                // this line means every check passed.
                if (blnSuccess) enmRetVal = CEnumerator.ReturnCode.GoodReturnCode;
            }
            catch (Exception oEx)
            {
                // The exception text becomes the argument of message 1, and the return code stays
                // GenericErrorCode.
                olstError = new List<string>();
                olstError.Add(oEx.Message);                
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, olstError));
            }
            finally
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                objCDiagnostics = null;
                objCDBManager = null;
                objUtilities = null;
                olstError = null;
                olstSQLs = null;
                dstData = null;
                olstMessages = null;
            }

            return enmRetVal;
        }
        /// <summary>
        /// Check if a user/employee has been assigned in any DAR or in Task Assisgnment, if so user cant be removed, instead its login is to be disabled
        /// </summary>
        /// <param name="iUserID"></param>
        /// <returns></returns>
        private bool CanRemoveUserPermanently(int iUserID)
        {
            Wrench_Utilities.CDiagnostics objCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Defaults to false, so "cannot remove permanently" is the answer unless both
            // reference queries come back empty.
            bool blnRetVal = false;
            Wrench_Utilities.CDBManager objCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools objUtilities = new Wrench_Utilities.CTools(ref moBaton);
            PelvaNix.CSecurity objCSecurity = new PelvaNix.CSecurity(ref moBaton);
            DataSet dstData4 = new DataSet();
            DataSet dstData5 = new DataSet();
            List<string> olstError = null;
            string strLoginName = string.Empty;
            bool blnSuccess = true;

            // There is no catch block. A missing user throws NucleusException with message 406,
            // and database exceptions also reach the caller after the finally block closes the
            // diagnosis.
            try
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessStart);
                olstError = new List<string>();
                // Despite its name, olstError holds query arguments in this method, not error
                // text.
                olstError.Add(iUserID.ToString());
                dstData4 = objCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, 114, olstError));
                if (dstData4 == null || dstData4.Tables.Count == 0 || dstData4.Tables[0].Rows.Count == 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Master, 406));
                strLoginName = dstData4.Tables[0].Rows[0]["LOGIN_NAME"].ToString();

                olstError = new List<string>();
                olstError.Add(strLoginName);
                olstError.Add(iUserID.ToString());
                // Statement 271 takes the login name first and the user id second. Any row it
                // returns means the login is still referenced, so permanent removal is refused.
                dstData5 = objCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, 271, olstError));
                if (dstData5 != null && dstData5.Tables.Count > 0 && dstData5.Tables[0].Rows.Count > 0) blnSuccess = false; // login is there in DCR/TEMPERATURE
                olstError = new List<string>();
                olstError.Add(iUserID.ToString());
                // Both queries always run, even after the first one has set blnSuccess to false.
                // For example, rows from 271 and none from 278 still give false. The result is
                // true only when both return no rows.
                dstData5 = objCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, 278, olstError));
                if (dstData5 != null && dstData5.Tables.Count > 0 && dstData5.Tables[0].Rows.Count > 0) blnSuccess = false; // login is there in Task Assignment List

                blnRetVal = blnSuccess;
            }
            finally
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                objCDiagnostics = null;
                objCDBManager = null;
                olstError = null;
                dstData4 = null;
                dstData5 = null;
            }

            return blnRetVal;
        }

        /// <summary>
        /// Checks a password reset request: permissions when the target is another user, that the
        /// user row exists, the strong-password setting, a mail address for automatic creation, and
        /// the new password when users reset their own.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateResetPassword(Wrench_DataContract.Master.UserPassword oUserPwd)
        {
            Wrench_Shared.CEnumerator.ReturnCode enmRetVal = Wrench_Shared.CEnumerator.ReturnCode.GenericErrorCode;
            Wrench_Utilities.CDiagnostics objCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager objCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools objUtilities = new Wrench_Utilities.CTools(ref moBaton);
            PelvaNix.CSecurity objCSecurity = new PelvaNix.CSecurity(ref moBaton);
            DataSet dstData = new DataSet();
            List<string> olstError = null;
            List<string> olstSQLs = null;
            List<CMessage> olstMessages = new List<CMessage>();
            bool blnSuccess = true;
            bool blnIsAdminUser = false;
            int iStrongPassword = -1;

            try
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessStart);
                if (objUtilities.ValidateInputData(oUserPwd, ref olstMessages) == false)
                {
                    if (olstMessages != null && olstMessages.Count > 0)
                        moBaton.Messages.AddRange(olstMessages);
                    return enmRetVal;
                }

                // Users resetting their own password skip the permission checks. For another user,
                // the caller must be logged in as "ADMIN" (in any case), be an admin user, or hold
                // EditRemove rights on UserLoginProfile.
                if (moBaton.iUserId != oUserPwd.USER_ID)
                {
                    blnIsAdminUser = objUtilities.IsAdminUser(moBaton.msLoginName);
                    // The single "|" evaluates both operands, and the IsAdminUser result was
                    // already taken on the previous line, so no database call is saved by the
                    // order.
                    if ((moBaton.msLoginName.ToUpper().Equals("ADMIN") | blnIsAdminUser) == false)
                    {
                        PelvaNix.CSecurity oCSecurity = new PelvaNix.CSecurity(ref moBaton);
                        // A refused security check returns GenericErrorCode without adding a
                        // message here.
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Objects.UserLoginProfile, CEnumerator.Masters.Security.EditRemove, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed) return enmRetVal;
                    }
                }

                olstSQLs = new List<string>();
                olstSQLs.Add(oUserPwd.USER_ID.ToString());
                dstData = objCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, 114, olstSQLs)); // Get User (by User_ID)
                // The user row must exist. It stays in dstData because the mail and password
                // checks below read its columns.
                if (dstData == null || dstData.Tables.Count == 0 || dstData.Tables[0].Rows.Count == 0)
                {
                    blnSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 406));
                    return enmRetVal;
                }

                // verify if strong password is required from settings
                objCDBManager.GetFieldValue("SYS_CONFIG", "IS_STRONG_PWD", ref iStrongPassword);
                // The IS_STRONG_PWD value was read on the line above. When it is 1, an empty or
                // null new password passes only if CREATE_PASSWORD_AUTOMATICALLY is exactly 1,
                // otherwise message 468 is added. Any other setting skips this block.
                if (iStrongPassword == 1)
                {
                    if (oUserPwd.NEW_PASSWORD == null || oUserPwd.NEW_PASSWORD.Length == 0)
                    {
                        if (oUserPwd.CREATE_PASSWORD_AUTOMATICALLY == null || oUserPwd.CREATE_PASSWORD_AUTOMATICALLY != 1)
                        {
                            blnSuccess = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 468));
                            return enmRetVal;
                        }
                    }
                }

                // Automatic creation requires a stored EXT_MAIL_ID. A DBNull or empty value adds
                // message 469 and fails the check without returning, and the else branch below is
                // then skipped.
                if (oUserPwd.CREATE_PASSWORD_AUTOMATICALLY == 1)
                {
                    if (dstData.Tables[0].Rows[0]["EXT_MAIL_ID"] == DBNull.Value || dstData.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 469));
                        blnSuccess = false;
                    }
                }
                // verify user is not entering currnet password as new password while changing password
                else if (oUserPwd.USER_ID == moBaton.iUserId) // Reset password/phone no is allowed when a user is resetting his/her own password
                {
                    // This branch runs only when users reset their own password without automatic
                    // creation. Other users' resets without automatic creation skip it.
                    // PASSWORD_TYPE.Value throws when PASSWORD_TYPE is null, which ends in the
                    // catch block as message 1.
                    oUserPwd.CURRENT_PASSWORD = dstData.Tables[0].Rows[0]["PASSWORD"].ToString(); // added just to pass the verification
                    if (ValidatePassword(oUserPwd.USER_ID, oUserPwd.NEW_PASSWORD, oUserPwd.CURRENT_PASSWORD, (CEnumerator.Masters.PasswordType)oUserPwd.PASSWORD_TYPE.Value, true) != CEnumerator.ReturnCode.GoodReturnCode)
                        blnSuccess = false;
                }

                if (blnSuccess) enmRetVal = CEnumerator.ReturnCode.GoodReturnCode;
            }
            catch (Exception oEx)
            {
                olstError = new List<string>();
                olstError.Add(oEx.Message);                
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, olstError));
            }
            finally
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                objCDiagnostics = null;
                objCDBManager = null;
                objUtilities = null;
                olstError = null;
                olstSQLs = null;
                olstMessages = null;
                dstData = null;
            }

            return enmRetVal;
        }

        /// <summary>
        /// Sets, clears or leaves unchanged a user's display picture, always stamps the last editor
        /// and edit time, and logs the outcome. Only a successful validation, update and log write
        /// returns GoodReturnCode.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateUserProfileDisplayPicture(Wrench_DataContract.Master.UserDisplayPicture oUserDisplayPicture)
        {
            Wrench_Shared.CEnumerator.ReturnCode enmRetVal = Wrench_Shared.CEnumerator.ReturnCode.GenericErrorCode;
            Wrench_Utilities.CDiagnostics objCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager objCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools objUtilities = new Wrench_Utilities.CTools(ref moBaton);
            PelvaNix.CUtility objUtility = new PelvaNix.CUtility(ref moBaton);
            PelvaNix.CDocument oDocument = new PelvaNix.CDocument(ref moBaton);
            DataSet dstData2 = new DataSet();
            DataSet dstMasters = new DataSet();
            List<string> olstError = null;
            List<string> olstSQLs = new List<string>();
            List<string> olstParams = null;
            int iUserID = -1;
            // The value -1 means "no change": no IMAGE_FILE_ID parameter is added then, and only
            // the editor and date are written.
            int iImageID = -1;
            string strUserName = string.Empty;

            try
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessStart);
                // Only GenericErrorCode from the validator stops the update. Any other return code
                // lets it go ahead.
                if (ValidateUpdateUserProfileDisplayPicture(oUserDisplayPicture) == CEnumerator.ReturnCode.GenericErrorCode) return enmRetVal;
                iUserID = oUserDisplayPicture.USER_ID;

                // get user name of the user whose display picture is updated
                olstParams = new List<string>();
                olstParams.Add(iUserID.ToString());
                dstData2 = objCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, 114, olstParams)); // Get User (by User_ID)
                if (dstData2 == null || dstData2.Tables.Count == 0 || dstData2.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 406));
                    return enmRetVal;
                }
                // The user name is used only in the log text at the end.
                strUserName = dstData2.Tables[0].Rows[0]["USER_NAME"].ToString();

                // A null URL with OPERATION_ID 2 gives 0 (clear). An empty URL gives 0 as well. A
                // non-empty URL with a file name gets its id from ManageFile. A non-empty URL with
                // an empty file name keeps -1. Any other case keeps -1 (unchanged).
                if (oUserDisplayPicture.IMAGE_FILE_URL != null)
                {
                    if (oUserDisplayPicture.IMAGE_FILE_URL == string.Empty) // to delete Image that might be there
                        iImageID = 0;
                    else
                    {
                        // A non-empty URL with a null or empty file name is refused by the
                        // validator, so this read follows a check that already passed.
                        if (oUserDisplayPicture.IMAGE_FILE_NAME.Length > 0)
                        {
                            // ManageFile stores the file as a UserPhoto and passes the new file id
                            // back through ref iImageID. On failure, message 1 carries fixed text
                            // and the method returns before any SQL runs.
                            if (oDocument.ManageFile(CEnumerator.Document.DocumentType.UserPhoto, oUserDisplayPicture.IMAGE_FILE_NAME, oUserDisplayPicture.IMAGE_FILE_URL, "", 0, ref iImageID, "") != CEnumerator.ReturnCode.GoodReturnCode)
                            {
                                olstParams = new List<string>();
                                olstParams.Add("Failed to update image file");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, olstParams));
                                return enmRetVal;
                            }
                        }
                    }
                }
                else if (oUserDisplayPicture.OPERATION_ID == 2) iImageID = 0; // remove

                olstSQLs = new List<string>();

                dstMasters = new DataSet();
                // An id above 0 writes that id. An id of 0 writes a null IMAGE_FILE_ID to clear
                // the picture. An id of -1 leaves the column out of the SET clause.
                if (iImageID > 0) CSQLManager.MakeParm(ref dstMasters, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Number, iImageID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                else if (iImageID == 0) CSQLManager.MakeParm(ref dstMasters, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Number, null, CEnumerator.DBManager.DBOperators.Equal);

                // The editor and edit time are always added, so the SET clause is never empty,
                // even when the picture does not change.
                CSQLManager.MakeParm(ref dstMasters, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dstMasters, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, objUtilities.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);

                olstParams = new List<string>();
                // Statement 1014 takes the SET clause first and the user id second. The order of
                // olstParams must match its placeholders.
                olstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dstMasters));
                olstParams.Add(iUserID.ToString());
                olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 1014, olstParams));

                if (olstSQLs.Count > 0)
                {
                    // A failed update returns GenericErrorCode without adding a message here, and
                    // the log entry is not written.
                    if (objCDBManager.ExecuteSQL(olstSQLs) != CEnumerator.ReturnCode.GoodReturnCode) return enmRetVal;
                }
                else
                    return enmRetVal;

                // The return code comes from LogOperation, so a failed log write makes the call
                // fail even though the update has already run. For example, iImageID 12 logs
                // "display image updated", 0 logs "removed" and -1 logs "unchanged".
                enmRetVal = LogOperation(CEnumerator.Masters.Operations.Modify, (int)CEnumerator.Objects.UserLoginProfile, iUserID, "User " + strUserName + ((iImageID > 0) ? " display image updated" : ((iImageID == 0) ? " display image removed" : " display image unchanged")));
            }
            catch (Exception oEx)
            {
                olstError = new List<string>();
                olstError.Add(oEx.Message);                
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, olstError));
            }
            finally
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                objCDiagnostics = null;
                objCDBManager = null;
                objUtilities = null;
                olstError = null;
                dstData2 = null;
                dstMasters = null;
                olstSQLs = null;
            }

            return enmRetVal;
        }

        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateUserProfileDisplayPicture(Wrench_DataContract.Master.UserDisplayPicture oUserDisplayPicture)
        {
            Wrench_Shared.CEnumerator.ReturnCode enmRetVal = Wrench_Shared.CEnumerator.ReturnCode.GenericErrorCode;
            Wrench_Utilities.CDiagnostics objCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager objCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools objUtilities = new Wrench_Utilities.CTools(ref moBaton);
            PelvaNix.CDocument oDocument = new PelvaNix.CDocument(ref moBaton);

            List<string> olstError = null;
            List<CMessage> olstMessages = new List<CMessage>();
            string strExt = string.Empty;
            bool blnSuccess = true;

            try
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessStart);
                if (objUtilities.ValidateInputData(oUserDisplayPicture, ref olstMessages) == false)
                {
                    if (olstMessages != null && olstMessages.Count > 0)
                        moBaton.Messages.AddRange(olstMessages);
                    return enmRetVal;
                }

                // Same permission rule as the password reset: users changing their own picture
                // skip it, and anyone else must be "ADMIN", an admin user, or hold EditRemove
                // rights on UserLoginProfile.
                if (moBaton.iUserId != oUserDisplayPicture.USER_ID)
                {
                    if ((moBaton.msLoginName.ToUpper().Equals("ADMIN") | objUtilities.IsAdminUser(moBaton.msLoginName)) == false)
                    {
                        PelvaNix.CSecurity oCSecurity = new PelvaNix.CSecurity(ref moBaton);
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Objects.UserLoginProfile, CEnumerator.Masters.Security.EditRemove, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed) return enmRetVal;
                    }
                }

                // File checks apply only to a non-empty URL. A null or empty URL passes, which is
                // what lets a removal request through.
                if (oUserDisplayPicture.IMAGE_FILE_URL != null && oUserDisplayPicture.IMAGE_FILE_URL.Length > 0)
                {
                    // A missing file name and a bad extension are in exclusive branches, so at
                    // most one of messages 322 and 90 is added.
                    if (oUserDisplayPicture.IMAGE_FILE_NAME == null || oUserDisplayPicture.IMAGE_FILE_NAME.Length == 0)
                    {
                        blnSuccess = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 322));
                    }
                    else
                    {
                        // Path.GetExtension returns the extension with its dot, for example
                        // "me.Png" gives ".Png", which upper-cases to ".PNG" and is accepted. A
                        // name without an extension gives an empty string and is refused with
                        // message 90.
                        strExt = Path.GetExtension(oUserDisplayPicture.IMAGE_FILE_NAME);
                        if (strExt.ToUpper().Equals(".JPG") == false && strExt.ToUpper().Equals(".JIF") == false && strExt.ToUpper().Equals(".BMP") == false && strExt.ToUpper().Equals(".PNG") == false && strExt.ToUpper().Equals(".HEIF") == false && strExt.ToUpper().Equals(".HEVC") == false && strExt.ToUpper().Equals(".JPEG") == false)
                        {
                            blnSuccess = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 90));
                        }
                    }
                }

                // blnSuccess stays true only when neither file check failed, and only then does
                // the method return GoodReturnCode.
                if (blnSuccess) enmRetVal = CEnumerator.ReturnCode.GoodReturnCode;
            }
            catch (Exception oEx)
            {
                olstError = new List<string>();
                olstError.Add(oEx.Message);                
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, olstError));
            }
            finally
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                objCDiagnostics = null;
                objUtilities = null;
                olstError = null;
                olstMessages = null;
            }

            return enmRetVal;
        }
        #endregion
    }
}
