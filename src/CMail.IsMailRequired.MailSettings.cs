/*
 * Decides, for one mail operation, whether internal and external mail should be sent. It writes 0
 * or 1 into the two ref flags and returns Successful once a decision is reached. It layers three
 * sources: user-table allow flags, the operation's SMTP setup enable flags, and, for System or
 * Event settings, the named user's external and deny flags plus that user's per-operation
 * SMTP_USER_MAILS flags. A zero at any layer denies that channel, and a 1 at the operation or
 * user-SMTP layer grants it. Failures add a message to moBaton.Messages and return InitialValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CMail
    {
        #region IsMailRequired

        private CEnumerator.ReturnCode IsMailRequired(CEnumerator.Mail.MailOperationList eOperation, ref int iNeedInternalMail, ref int iNeedExternalMail, CEnumerator.Mail.MailSettings eMailSettings, string sLoginName = "")
        {
            // Entry here is paired with the exit call in the finally block, so every return path,
            // early ones included, logs both.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDataAccess;
            // Stays InitialValue on every early failure return and on exceptions; only the two
            // deny shortcuts and the end of the try block set Successful.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.InitialValue;
            List<string> lsLoginNames;
            List<string> lsValues;
            DataSet dsRes;
            DataSet dsTemp = null;
            string sParmQuery = string.Empty;
            int iDenyExtMail = 2;               // assumption that no data found for user indicates deny
            int iAllowExternalMailUser = 0;     // 0-No
            int iAllowInternalMail = 0;         // 0-No
            // The 2 defaults survive when no SMTP_SETUP or SMTP_USER_MAILS row is found, so a
            // missing row is treated as neither a grant nor a deny.
            int iEnableInternalMail = 2;        // 2-yes
            int iEnableExternalMail = 2;        // 2-yes
            int iSMTPAllowInternalMail = 2;     // 2-yes
            int iSMTPAllowExternalMail = 2;     // 2-allow external mail is YES
            List<SQL> loSQL = null;             // query object

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // validation
                if (eMailSettings == CEnumerator.Mail.MailSettings.System || eMailSettings == CEnumerator.Mail.MailSettings.Event)
                {
                    // System and Event settings need a login, because the user-specific checks
                    // further down query by it; other settings may pass an empty name and skip
                    // those checks. A null name throws here and is handled by the catch block.
                    if (sLoginName.Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EMAIL, 2));
                        return iRetCode;
                    }
                }

                oDataAccess = new CDBManager(ref moBaton);

                // Check login name is present in user table
                if (sLoginName.Length > 0)
                {
                    // dsTemp starts as null and is filled by MakeParm through the ref, giving the
                    // single LOGIN_NAME equality filter for the row count.
                    CSQLManager.MakeParm(ref dsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StringType, sLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    if (oDataAccess.GetRowCount("USER_MSTR", "LOGIN_NAME", dsTemp) < 1)
                    {
                        lsLoginNames = new List<string>();
                        lsLoginNames.Add(sLoginName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USRMGT, 12, lsLoginNames));
                        // Unknown users are the only failure that overwrites the caller's flags,
                        // setting both to -1 so they differ from a valid 0 or 1.
                        iNeedExternalMail = -1;
                        iNeedInternalMail = -1;
                        return iRetCode;
                    }
                }

                // "Select max(ALLOW_INTERNAL_MAIL) ALLOW_INTERNAL_MAIL, max(ALLOW_EXTERNAL_MAIL) ALLOW_EXTERNAL_MAIL FROM USER_MSTR"
                sParmQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.EMAIL, 11), "ALLOW_INTERNAL_MAIL,ALLOW_EXTERNAL_MAIL");
                dsRes = oDataAccess.GetData(sParmQuery);

                // in case of no data found
                if (dsRes == null || dsRes.Tables.Count <= 0 || dsRes.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EMAIL, 64));
                    return iRetCode;
                }

                // get values from dataset
                int.TryParse(dsRes.Tables[0].Rows[0]["ALLOW_INTERNAL_MAIL"].ToString(), out iAllowInternalMail);
                // TryParse sets the value to 0 when the column holds DBNull or text, so an
                // unreadable flag counts as not allowed.
                int.TryParse(dsRes.Tables[0].Rows[0]["ALLOW_EXTERNAL_MAIL"].ToString(), out iAllowExternalMailUser);

                // if neither internal nor external mail allowed
                if (iAllowInternalMail == 0 && iAllowExternalMailUser == 0)
                {
                    // Both values are 0 here, so both outputs are set to 0 and the remaining
                    // queries are skipped.
                    iNeedInternalMail = iAllowInternalMail;
                    iNeedExternalMail = iAllowExternalMailUser;
                    iRetCode = CEnumerator.ReturnCode.Successful;
                    return iRetCode;
                }

                // check for  values in SMTP_SETUP "Select * from SMTP_SETUP where SMTP_STP_ID = (?)"
                loSQL = new List<SQL>();
                lsValues = new List<string>();
                // The operation's numeric value is the only parameter of the SMTP setup query.
                lsValues.Add(Convert.ToString((int)eOperation));
                loSQL.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.EMAIL, 2), "ENABLE_INT_MAIL, ENABLE_EXT_MAIL"), Parameter = lsValues });

                dsRes = new DataSet();
                dsRes = oDataAccess.GetData(loSQL);

                // With no matching row, both enable flags keep their default of 2.
                if (dsRes != null && dsRes.Tables.Count > 0 && dsRes.Tables[0].Rows.Count > 0)
                {
                    // get values from dataset
                    int.TryParse(dsRes.Tables[0].Rows[0]["ENABLE_INT_MAIL"].ToString(), out iEnableInternalMail);
                    int.TryParse(dsRes.Tables[0].Rows[0]["ENABLE_EXT_MAIL"].ToString(), out iEnableExternalMail);
                }

                // if EnableIntMail and EnableExtMail are 0 - deny
                if (iEnableInternalMail == 0 && iEnableExternalMail == 0)
                {
                    // Both values are 0 here, so the operation is denied for both channels
                    // regardless of any user setting.
                    iNeedInternalMail = iEnableInternalMail;
                    iNeedExternalMail = iEnableExternalMail;
                    iRetCode = CEnumerator.ReturnCode.Successful;
                    return iRetCode;
                }

                // single user must send mail checking logic
                if (eMailSettings == CEnumerator.Mail.MailSettings.System || eMailSettings == CEnumerator.Mail.MailSettings.Event)
                {
                    // if external mail allowed for user
                    if (iAllowExternalMailUser != 0)
                    {
                        // query user where LOGIN_NAME = (?)
                        lsValues = new List<string>();
                        lsValues.Add(sLoginName);
                        loSQL = new List<SQL>();
                        loSQL.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.USRMGT, 2), "ALLOW_EXTERNAL_MAIL,DENY_EXT_MAIL"), Parameter = lsValues });
                        dsRes = oDataAccess.GetData(loSQL);

                        if (dsRes == null || dsRes.Tables.Count <= 0 || dsRes.Tables[0].Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USRMGT, 237));
                            return iRetCode;
                        }

                        // re-assign iAllowExternalMailUser
                        int.TryParse(dsRes.Tables[0].Rows[0]["ALLOW_EXTERNAL_MAIL"].ToString(), out iAllowExternalMailUser);
                        if (iAllowExternalMailUser != 0)
                        {
                            int.TryParse(dsRes.Tables[0].Rows[0]["DENY_EXT_MAIL"].ToString(), out iDenyExtMail);

                            // Only a deny value of exactly 1 revokes external mail; any other
                            // stored value leaves the user's allow flag as read.
                            if (iDenyExtMail == 1)
                            {
                                iAllowExternalMailUser = 0;      // allowExtMail is YES, denyMail check for "EQUAL - 1", for everything else set ALLOW_EXTERNAL_MAIL to 0
                            }
                        }
                    }

                    // SMTP_USER_MAILS - Check based on the User
                    // "Select * from SMTP_USER_MAILS where SMTP_USER_NAME = (?)  and SMTP_STP_ID = (?)"
                    lsValues = new List<string>();
                    lsValues.Add(sLoginName);
                    lsValues.Add(Convert.ToString((int)eOperation));
                    loSQL = new List<SQL>();
                    loSQL.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.EMAIL, 4), "ENABLE_INT_MAIL, ENABLE_EXT_MAIL"), Parameter = lsValues });
                    oDataAccess = new CDBManager(ref moBaton);
                    // When no user row exists for this operation, both SMTP user flags stay 2 and
                    // the decision falls back to the operation-level flags.
                    dsRes = oDataAccess.GetData(loSQL);

                    // get values from dataset
                    if (dsRes != null && dsRes.Tables.Count > 0 && dsRes.Tables[0].Rows.Count > 0)
                    {
                        // The per-user flag is read only when the allow flag is exactly 1; any
                        // other non-zero value leaves it at 2.
                        if (iAllowInternalMail == 1)
                        {
                            int.TryParse(dsRes.Tables[0].Rows[0]["ENABLE_INT_MAIL"].ToString(), out iSMTPAllowInternalMail);
                        }

                        if (iAllowExternalMailUser == 1)
                        {
                            int.TryParse(dsRes.Tables[0].Rows[0]["ENABLE_EXT_MAIL"].ToString(), out iSMTPAllowExternalMail);
                        }
                    }
                }

                // Any single zero denies. For example, allow 1, enable 2 and SMTP user 1 reach the
                // second branch and give 1, while enable 2 with SMTP user 2 reaches the third
                // branch and gives 0. A combination of values outside 0, 1 and 2 matches no branch
                // and leaves the ref flag as passed in.
                if (iAllowInternalMail == 0 || iEnableInternalMail == 0 || iSMTPAllowInternalMail == 0)
                {
                    iNeedInternalMail = 0;
                }
                else if (iEnableInternalMail == 1 || iSMTPAllowInternalMail == 1)
                {
                    iNeedInternalMail = 1;
                }
                else if (iEnableInternalMail == 2 && iSMTPAllowInternalMail == 2)
                {
                    iNeedInternalMail = 0;
                }

                // deny mail when iAllowExternalMail == 0 || iEnableExternalMail == 0 || iSMTPAllowExternalMail == 0
                if (iAllowExternalMailUser == 0 || iEnableExternalMail == 0 || iSMTPAllowExternalMail == 0)
                {
                    iNeedExternalMail = 0;
                }
                else if (iEnableExternalMail == 1 || iSMTPAllowExternalMail == 1)
                {
                    iNeedExternalMail = 1;
                }
                else if (iEnableExternalMail == 2 && iSMTPAllowExternalMail == 2)
                {
                    iNeedExternalMail = 0;
                }

                iRetCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception exc)
            {
                // The exception text goes into the message list instead of propagating, and the
                // caller sees InitialValue.
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                // Runs after every return inside the try block as well, closing the diagnosis
                // started on entry.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                dsRes = null;
                oDiagnostics = null;
                oDataAccess = null;
                lsValues = null;
                lsLoginNames = null;
                loSQL = null;
            }

            // Reached only after the try or catch block completes without returning early.
            return iRetCode;
        }

        #endregion IsMailRequired

    }
}
