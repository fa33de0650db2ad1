/*
 * Checks each configuration entry of a control-setting save against stored authentication data. It
 * returns SUCCESS only when no check fails, FAILURE when one does, and UNKNOWN_ERROR on an
 * exception. A loop dispatches on each entry's CONFIG_ID. OTP source entries at user, server and
 * domain level load the stored row, let values submitted in the same save replace the stored ones,
 * and run queries whose USER_ID rows become sub-objects on error messages. Sign-on and
 * authentication-type entries also need a reply URL, and a whitelist entry needs rights. Each
 * failure adds to moBaton.Messages and clears one shared flag that sets the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Validates the authentication and OTP related control settings before they are saved
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode AdditionalValidationSaveControlSetting(Wrench_DataContract.Utilities.ControlSetting oCtrlLst, DataSet oDsConfigDtls)
        {
            // Starts at FAILURE, so any path that leaves before the success assignment at the end
            // reports FAILURE, including the early return in the whitelist case.
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
            // Each helper is built with a reference to moBaton, whose Messages collection receives
            // every validation error added below; oDiag is used only to record the exit diagnosis
            // in the finally block.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
            // oTools serves the admin-user test in the whitelist case.
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref this.moBaton);
            // oListLog is filled only in the catch block, where it carries the exception text as
            // the message parameter.
            List<string> oListLog = new List<string>();
            // oParamList is replaced with a new list before each query, so parameters from one
            // lookup never reach the next; the position of each entry is the order the SQL bank
            // receives them in.
            List<string> oParamList = new List<string>();
            // oDS holds the result of whichever user query a case runs, oDsRunTime holds the
            // stored user, server or domain row that the case compares against, and oDsAuthConfig
            // carries the filter for the SMS template count.
            DataSet oDS = new DataSet();
            DataSet oDsRunTime = new DataSet();
            DataSet oDsAuthConfig = new DataSet();
            // oDr is refilled by each DataTable.Select call; Select returns an empty array when
            // nothing matches, so the Length tests decide whether a message is added.
            DataRow[] oDr = null;
            // sWhere holds an extra SQL fragment handed to the user queries as their only
            // parameter; sSQL keeps the text built for the user-level queries.
            string sWhere = string.Empty;
            string sSQL = string.Empty;
            // sReplyURL is declared outside the loop, so a URL read while handling one entry is
            // still set when a later entry is checked.
            string sReplyURL = string.Empty;
            // bSSOMandatoryFields is the single pass/fail flag: it starts true, every failed check
            // sets it false and nothing sets it back, so one failure among many entries is enough
            // for a FAILURE result.
            bool bSSOMandatoryFields = true;
            // These five values use -1 for "not read yet". They are declared outside the loop, so
            // a value set while handling one entry is still present when a later entry's lookup
            // finds no row or a null column.
            int nAuth = -1;
            int nOTPSource = -1;
            int nRunTimeSSO = -1;
            int nAuthTypeDB = -1;
            int nOverrideOTPSourceDB = -1;

            // Every conversion below throws on text that is not a whole number; all such
            // exceptions land in the catch block, which turns them into UNKNOWN_ERROR.
            try
            {
                // Entries are visited in list order. A null oCtrlLst or oConfig raises
                // NullReferenceException, which ends in UNKNOWN_ERROR, while an empty list skips
                // the loop and returns SUCCESS.
                for (int i = 0; i < oCtrlLst.oConfig.Count; i++)
                {
                    // Cleared for each entry so a filter built for one entry's query does not
                    // carry into the next.
                    sWhere = string.Empty;
                    // Inside this switch, a break in a nested if leaves only the switch, so the
                    // SMS setup checks after it still run and the loop goes on; an entry whose
                    // CONFIG_ID matches no case goes straight to those checks.
                    switch (oCtrlLst.oConfig[i].CONFIG_ID)
                    {
                        // User-level OTP source: query 114, given the object id as its only
                        // parameter, supplies the override flag and the EXT_MAIL_ID, MOBILE_NO and
                        // MOBILE columns used below.
                        case (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_USER_OTP_SOURCE:
                            oParamList = new List<string>();
                            oParamList.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                            oDsRunTime = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 114, oParamList), false);
                            // Having no stored row for the object is itself a failure; message 406
                            // is added and this entry is not looked at further, though the SMS
                            // setup checks after the switch still apply.
                            if (oDsRunTime == null || oDsRunTime.Tables.Count == 0 || oDsRunTime.Tables[0].Rows.Count == 0)
                            {
                                bSSOMandatoryFields = false;
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, 406, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                            }
                            else
                            {
                                // A null or empty stored override value leaves
                                // nOverrideOTPSourceDB at whatever it held before, -1 if no
                                // earlier entry set it.
                                if (oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"] != DBNull.Value && oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString().Length > 0)
                                {
                                    // The column is read as text and converted, so a stored value
                                    // such as "1" becomes 1, while a non-numeric value throws and
                                    // the save ends with UNKNOWN_ERROR.
                                    nOverrideOTPSourceDB = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString());
                                }
                                // A CONF_USER_OVERRIDE_OTP_SOURCE entry in the same save takes
                                // precedence over the stored column; if that id appears more than
                                // once, ToList()[0] uses the first. A null VALUE on that entry
                                // throws on ToString and ends in UNKNOWN_ERROR.
                                if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_USER_OVERRIDE_OTP_SOURCE).Count() > 0)
                                {
                                    nOverrideOTPSourceDB = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_USER_OVERRIDE_OTP_SOURCE).ToList()[0].VALUE.ToString());
                                }

                                // The entry's own VALUE selects the check: email here, SMS in the
                                // branch below; any other value passes the entry with no check in
                                // this case.
                                if (oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.EMAIL)
                                {
                                    // Only when the effective override flag is NO is a missing
                                    // EXT_MAIL_ID a failure; with any other flag value an empty
                                    // address is let through.
                                    if (nOverrideOTPSourceDB == (int)Wrench_Shared.CEnumerator.NoYesEnum.NO)
                                    {
                                        // DBNull and an empty string are both treated as missing.
                                        if (oDsRunTime.Tables[0].Rows[0]["EXT_MAIL_ID"] == DBNull.Value || oDsRunTime.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString().Length < 1)
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, 462, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                            bSSOMandatoryFields = false;
                                            // This break leaves the switch, not the loop, so the
                                            // query on the address below is skipped and the next
                                            // entry is processed.
                                            break;
                                        }
                                    }
                                    // The address query runs only when EXT_MAIL_ID has more than
                                    // one character; an address of exactly one character passes
                                    // without it.
                                    if (oDsRunTime.Tables[0].Rows[0]["EXT_MAIL_ID"] != DBNull.Value && oDsRunTime.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString().Length > 1)
                                    {
                                        // Query 262 receives the object id first and the stored
                                        // email address second.
                                        oParamList = new List<string>();
                                        oParamList.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                                        oParamList.Add(oDsRunTime.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString());
                                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 262, oParamList);
                                        oDS = oDBManager.GetData(sSQL, false);
                                        // Any row at all from query 262 fails the save, and the
                                        // flag is not consulted here; only the missing-address
                                        // test above depends on it.
                                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                        {
                                            // Select() with no filter returns every row of the
                                            // result.
                                            oDr = oDS.Tables[0].Select();
                                            // The list is built fresh for this message, so it
                                            // names only the users returned by query 262 for this
                                            // entry.
                                            List<Wrench_Shared.SubObject> oSubObjectIds = new List<Wrench_Shared.SubObject>();
                                            if (oDr != null && oDr.Length > 0)
                                            {
                                                for (int k = 0; k < oDr.Length; k++)
                                                {
                                                    Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                    // USER_ID is read as text and converted; a null or
                                                    // non-numeric value throws and ends the save with
                                                    // UNKNOWN_ERROR.
                                                    oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                    oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                    // Each listed user carries the text of message 1426,
                                                    // the same text as the summary message added after
                                                    // the loop.
                                                    oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1426, null);
                                                    oSubObjectIds.Add(oSubObject);
                                                }
                                            }
                                            bSSOMandatoryFields = false;
                                            // This longer overload adds the sub-object list
                                            // together with ERROR type and UNKNOWN_ERROR code,
                                            // unlike the short calls used for single failures.
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1426, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIds);
                                        }
                                    }
                                }
                                else if (oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.SMS)
                                {
                                    // The SMS branch needs both MOBILE_NO and MOBILE filled: if
                                    // either is null or empty, it fails with message 490 only when
                                    // the override flag is NO, and no query runs in either case.
                                    if (oDsRunTime.Tables[0].Rows[0]["MOBILE_NO"] == DBNull.Value || oDsRunTime.Tables[0].Rows[0]["MOBILE_NO"].ToString().Length < 1 ||
                                        oDsRunTime.Tables[0].Rows[0]["MOBILE"] == DBNull.Value || oDsRunTime.Tables[0].Rows[0]["MOBILE"].ToString().Length < 1)
                                    {
                                        if (nOverrideOTPSourceDB == (int)Wrench_Shared.CEnumerator.NoYesEnum.NO)
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, 490, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                            bSSOMandatoryFields = false;
                                        }
                                    }
                                    else if (oDsRunTime.Tables[0].Rows[0]["MOBILE"].ToString().Length > 0)
                                    {
                                        // Reached only when both mobile columns are filled; query
                                        // 263 receives the object id and the MOBILE value, and any
                                        // row it returns fails the save with each USER_ID listed
                                        // under message 1424.
                                        oParamList = new List<string>();
                                        oParamList.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                                        oParamList.Add(oDsRunTime.Tables[0].Rows[0]["MOBILE"].ToString());
                                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 263, oParamList);
                                        oDS = oDBManager.GetData(sSQL, false);
                                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                        {
                                            // As in the email branch, every returned row is
                                            // reported, whatever the override flag.
                                            oDr = oDS.Tables[0].Select();
                                            List<Wrench_Shared.SubObject> oSubObjectIdsLst = new List<Wrench_Shared.SubObject>();
                                            if (oDr != null && oDr.Length > 0)
                                            {
                                                for (int k = 0; k < oDr.Length; k++)
                                                {
                                                    Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                    oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                    oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                    oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1424, null);
                                                    oSubObjectIdsLst.Add(oSubObject);
                                                }
                                            }
                                            bSSOMandatoryFields = false;
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1424, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                        }
                                    }
                                }
                            }
                            // The user-level case ends here; the SMS provider and template checks
                            // after the switch still apply to this entry.
                            break;

                        
                        // Server-level OTP source: the stored row comes from query 329 keyed by
                        // moBaton.iServerId rather than the object id, and supplies the
                        // authentication mode and override flag.
                        case (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OTP_SOURCE:

                            oParamList = new List<string>();
                            oParamList.Add(moBaton.iServerId.ToString());
                            oDsRunTime = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 329, oParamList), false);
                            // A missing server row fails the entry with message 217.
                            if (oDsRunTime == null || oDsRunTime.Tables.Count == 0 || oDsRunTime.Tables[0].Rows.Count == 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 217), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                bSSOMandatoryFields = false;
                            }
                            else
                            {
                                // Null or empty mode and override columns keep the earlier values
                                // of nAuth and nOverrideOTPSourceDB instead of throwing.
                                if (oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"] != DBNull.Value && oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString().Length > 0)
                                {
                                    nAuth = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString());
                                }
                                if (oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"] != DBNull.Value && oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString().Length > 0)
                                {
                                    nOverrideOTPSourceDB = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString());
                                }

                                
                                // Submitted CONF_AUTH_RUN_TIME and
                                // CONF_OVERRIDE_OTP_SOURCE_BY_USER entries replace the stored mode
                                // and override flag, the first match winning; if the row holds
                                // another mode but this save submits SMS_OTP, the user checks
                                // below run for SMS_OTP.
                                if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTH_RUN_TIME).Count() > 0)
                                {
                                    nAuth = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTH_RUN_TIME).ToList()[0].VALUE.ToString());
                                }
                                if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OVERRIDE_OTP_SOURCE_BY_USER).Count() > 0)
                                {
                                    nOverrideOTPSourceDB = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OVERRIDE_OTP_SOURCE_BY_USER).ToList()[0].VALUE.ToString());
                                }

                                // The user queries run only when the effective mode is SMS_OTP;
                                // with any other mode this entry is accepted with no further check
                                // in this case.
                                if (nAuth == (int)Wrench_Shared.CEnumerator.AuthModes.SMS_OTP)
                                {
                                    if (oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.EMAIL)
                                    {
                                        if (nAuth == (int)Wrench_Shared.CEnumerator.AuthModes.SMS_OTP)
                                        {
                                            // The fragment limits query 395 to rows whose O.ORIGIN
                                            // equals the integer value of
                                            // AuthenticationAllfactors.DATABASE, and it is the
                                            // query's only parameter.
                                            sWhere = " AND O.ORIGIN = " + (int)Wrench_Shared.CEnumerator.AuthenticationAllfactors.DATABASE;
                                            oDS = new DataSet();

                                            oParamList = new List<string>();
                                            oParamList.Add(sWhere);
                                            oDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 395, oParamList), false);
                                            if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                            {
                                                List<Wrench_Shared.SubObject> oSubObjectIdsLst = new List<Wrench_Shared.SubObject>();
                                                // Rows with ERR_TYPE 0 are reported only when the
                                                // effective override flag is NO.
                                                if (nOverrideOTPSourceDB == (int)Wrench_Shared.CEnumerator.NoYesEnum.NO)
                                                {
                                                    // The ERR_TYPE filter is a DataTable expression, so
                                                    // the result must have an ERR_TYPE column or Select
                                                    // throws.
                                                    oDr = oDS.Tables[0].Select("ERR_TYPE = 0");
                                                    if (oDr != null && oDr.Length > 0)
                                                    {
                                                        for (int k = 0; k < oDr.Length; k++)
                                                        {
                                                            Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                            oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                            oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                            oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1425, null);
                                                            oSubObjectIdsLst.Add(oSubObject);
                                                        }
                                                        // Once ERR_TYPE 0 users are reported, the break
                                                        // leaves the switch, so ERR_TYPE 1 rows of the same
                                                        // result go unreported for this entry.
                                                        bSSOMandatoryFields = false;
                                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1425, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                        break;
                                                    }
                                                }

                                                // ERR_TYPE 1 rows are reported whatever the override
                                                // flag; the shared list holds no ERR_TYPE 0 entries
                                                // at this point, because the case already left the
                                                // switch whenever it added any.
                                                oDr = oDS.Tables[0].Select("ERR_TYPE = 1");
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    for (int k = 0; k < oDr.Length; k++)
                                                    {
                                                        Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                        oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                        oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                        oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1426, null);
                                                        oSubObjectIdsLst.Add(oSubObject);
                                                    }
                                                    bSSOMandatoryFields = false;
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1426, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                }
                                            }
                                        }
                                    }
                                    else if (oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.SMS)
                                    {
                                        // SMS counterpart of the email check: same ORIGIN filter
                                        // but query 394, with message 1423 for ERR_TYPE 0 rows and
                                        // 1424 for ERR_TYPE 1 rows.
                                        sWhere = " AND O.ORIGIN = " + (int)Wrench_Shared.CEnumerator.AuthenticationAllfactors.DATABASE;
                                        oDS = new DataSet();

                                        oParamList = new List<string>();
                                        oParamList.Add(sWhere);
                                        oDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 394, oParamList), false);
                                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                        {
                                            List<Wrench_Shared.SubObject> oSubObjectIdsLst = new List<Wrench_Shared.SubObject>();
                                            // As in the email branch, ERR_TYPE 0 rows count only
                                            // under an override flag of NO, and reporting them
                                            // ends the case before ERR_TYPE 1 rows are looked at.
                                            if (nOverrideOTPSourceDB == (int)Wrench_Shared.CEnumerator.NoYesEnum.NO)
                                            {
                                                oDr = oDS.Tables[0].Select("ERR_TYPE = 0");
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    for (int k = 0; k < oDr.Length; k++)
                                                    {
                                                        Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                        oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                        oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                        oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1423, null);
                                                        oSubObjectIdsLst.Add(oSubObject);
                                                    }
                                                    bSSOMandatoryFields = false;
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1423, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                    break;
                                                }
                                            }

                                            // Reached when the flag is not NO or no ERR_TYPE 0
                                            // rows exist, so this message lists only ERR_TYPE 1
                                            // users.
                                            oDr = oDS.Tables[0].Select("ERR_TYPE = 1");
                                            if (oDr != null && oDr.Length > 0)
                                            {
                                                for (int k = 0; k < oDr.Length; k++)
                                                {
                                                    Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                    oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                    oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                    oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1424, null);
                                                    oSubObjectIdsLst.Add(oSubObject);
                                                }
                                                bSSOMandatoryFields = false;
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1424, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // Both configuration ids share this case; the condition below tells which
                        // one was submitted and whether its value is SAML2 sign-on or the
                        // OID_AND_SMS_OTP authentication type.
                        case (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_METHOD:
                        case (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_TYPE:
                            if ((oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_METHOD
                                && oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.SSOType.SAML2)
                                || (oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_TYPE
                                && oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.AuthenticationType.OID_AND_SMS_OTP)
                                || oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OTP_SOURCE
                                && oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.EMAIL)
                            {
                                // Loads the server row through query 329, keyed by
                                // moBaton.iServerId, the same lookup the server OTP source case
                                // uses.
                                oParamList = new List<string>();
                                oParamList.Add(moBaton.iServerId.ToString());
                                oDsRunTime = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 329, oParamList), false);
                                // A missing server row fails the entry with message 217 and skips
                                // every check below.
                                if (oDsRunTime == null || oDsRunTime.Tables.Count == 0 || oDsRunTime.Tables[0].Rows.Count == 0)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 217), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                    bSSOMandatoryFields = false;
                                }
                                else
                                {
                                    // These three columns are converted without a DBNull test: a
                                    // null column gives an empty string, Convert.ToInt32 throws,
                                    // and the save ends with UNKNOWN_ERROR.
                                    nAuth = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString());
                                    nOTPSource = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString());
                                    nRunTimeSSO = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["SINGLE_SIGN_ON_TYPE"].ToString());
                                    // Submitted CONF_AUTH_RUN_TIME, CONF_OTP_SOURCE and
                                    // CONF_AUTHENTICATION_METHOD entries replace the stored mode,
                                    // OTP source and sign-on type, so the checks below judge the
                                    // settings as they would be after the save.
                                    if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTH_RUN_TIME).Count() > 0)
                                    {
                                        nAuth = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTH_RUN_TIME).ToList()[0].VALUE.ToString());
                                    }
                                    if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OTP_SOURCE).Count() > 0)
                                    {
                                        nOTPSource = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OTP_SOURCE).ToList()[0].VALUE.ToString());
                                    }
                                    if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_METHOD).Count() > 0)
                                    {
                                        nRunTimeSSO = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_METHOD).ToList()[0].VALUE.ToString());
                                    }

                                    // An unset mode together with a DISABLED sign-on type fails
                                    // with message 1411; nAuth is -1 here only when the stored
                                    // column or a submitted CONF_AUTH_RUN_TIME holds -1, since it
                                    // was converted above.
                                    if (nAuth == -1 && nRunTimeSSO == (int)Wrench_Shared.CEnumerator.SSOType.DISABLED)
                                    {
                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1411), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                        bSSOMandatoryFields = false;
                                    }
                                    else
                                    {
                                        // SAML2 needs a reply URL: the stored REPLY_URL is used
                                        // unless this save submits CONF_REPLY_URL, so a filled
                                        // stored URL with a submitted empty value still fails.
                                        if (nRunTimeSSO == (int)Wrench_Shared.CEnumerator.SSOType.SAML2)
                                        {
                                            sReplyURL = oDsRunTime.Tables[0].Rows[0]["REPLY_URL"].ToString();
                                            if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_REPLY_URL).Count() > 0)
                                            {
                                                sReplyURL = oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_REPLY_URL).ToList()[0].VALUE.ToString();
                                            }
                                            if (sReplyURL == null || sReplyURL.Length == 0)
                                            {
                                                // Message 1410 is added, and the break leaves the
                                                // switch, so the user queries below are skipped for
                                                // this entry.
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1410), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                                bSSOMandatoryFields = false;
                                                break;
                                            }
                                        }
                                        // TryParse sets nAuthTypeDB to 0 when AUTHENTICATION_TYPE
                                        // is null or not a number, so a bad stored value does not
                                        // throw here, unlike the three columns above.
                                        Int32.TryParse(oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_TYPE"].ToString(), out nAuthTypeDB);
                                        if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_TYPE).Count() > 0)
                                        {
                                            // A submitted CONF_AUTHENTICATION_TYPE wins over the
                                            // stored one, the first match being used.
                                            nAuthTypeDB = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_TYPE).ToList()[0].VALUE.ToString());
                                        }
                                        // Query 328 runs when SAML2 is paired with
                                        // OID_AND_SMS_OTP, or when SMS_OTP mode is paired with
                                        // email as the OTP source; for example, a submitted SAML2
                                        // method with a stored OID_AND_SMS_OTP type meets the
                                        // first clause.
                                        if ((nRunTimeSSO == (int)Wrench_Shared.CEnumerator.SSOType.SAML2 && nAuthTypeDB == (int)Wrench_Shared.CEnumerator.AuthenticationType.OID_AND_SMS_OTP)
                                            || (nAuth == (int)Wrench_Shared.CEnumerator.AuthModes.SMS_OTP && nOTPSource == (int)Wrench_Shared.CEnumerator.OTPSource.EMAIL))
                                        {
                                            oDS = new DataSet();
                                            // Query 328 takes no parameters, and its rows are
                                            // reported without regard to any override flag.
                                            oDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 328), false);
                                            if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                            {
                                                List<Wrench_Shared.SubObject> oSubObjectIdsLst = new List<Wrench_Shared.SubObject>();
                                                // ERR_TYPE 0 rows get the per-user message 1408 and
                                                // ERR_TYPE 1 rows 1409, both under summary message
                                                // 1407 fetched in ENGLISH; there is no break between
                                                // the two groups here.
                                                oDr = oDS.Tables[0].Select("ERR_TYPE = 0");
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    for (int k = 0; k < oDr.Length; k++)
                                                    {
                                                        Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                        oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                        oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                        oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1408, null);
                                                        oSubObjectIdsLst.Add(oSubObject);
                                                    }
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1407, null, (int)CEnumerator.Languages.ENGLISH), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                    bSSOMandatoryFields = false;
                                                }

                                                // The list is reused without clearing, so when both
                                                // groups exist the second summary message carries
                                                // the ERR_TYPE 0 users again along with the ERR_TYPE
                                                // 1 users.
                                                oDr = oDS.Tables[0].Select("ERR_TYPE = 1");
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    for (int k = 0; k < oDr.Length; k++)
                                                    {
                                                        Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                        oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                        oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                        oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1409, null);
                                                        oSubObjectIdsLst.Add(oSubObject);
                                                    }
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1407, null, (int)CEnumerator.Languages.ENGLISH), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                    bSSOMandatoryFields = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OTP_SOURCE
                                && oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.SMS)
                            {
                                // This SMS branch reads the same server row and applies the same
                                // submitted overrides as the branch above, but has no reply URL
                                // check.
                                oParamList = new List<string>();
                                oParamList.Add(moBaton.iServerId.ToString());
                                oDsRunTime = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 329, oParamList), false);
                                if (oDsRunTime == null || oDsRunTime.Tables.Count == 0 || oDsRunTime.Tables[0].Rows.Count == 0)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 217), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                    bSSOMandatoryFields = false;
                                }
                                else
                                {
                                    // As above, a null mode, OTP source or sign-on column throws
                                    // during conversion and ends the save with UNKNOWN_ERROR.
                                    nAuth = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString());
                                    nOTPSource = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString());
                                    nRunTimeSSO = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["SINGLE_SIGN_ON_TYPE"].ToString());
                                    if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTH_RUN_TIME).Count() > 0)
                                    {
                                        nAuth = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTH_RUN_TIME).ToList()[0].VALUE.ToString());
                                    }
                                    if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OTP_SOURCE).Count() > 0)
                                    {
                                        nOTPSource = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OTP_SOURCE).ToList()[0].VALUE.ToString());
                                    }
                                    if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_METHOD).Count() > 0)
                                    {
                                        nRunTimeSSO = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_METHOD).ToList()[0].VALUE.ToString());
                                    }

                                    // The same unset-mode and DISABLED test as above, failing with
                                    // message 1411.
                                    if (nAuth == -1 && nRunTimeSSO == (int)Wrench_Shared.CEnumerator.SSOType.DISABLED)
                                    {
                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1411), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                        bSSOMandatoryFields = false;
                                    }
                                    else
                                    {
                                        // A non-numeric stored AUTHENTICATION_TYPE gives 0 through
                                        // TryParse; a submitted CONF_AUTHENTICATION_TYPE replaces
                                        // it.
                                        Int32.TryParse(oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_TYPE"].ToString(), out nAuthTypeDB);
                                        if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_TYPE).Count() > 0)
                                        {
                                            nAuthTypeDB = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_AUTHENTICATION_TYPE).ToList()[0].VALUE.ToString());
                                        }

                                        // Query 394 is called here without parameters when SMS_OTP
                                        // mode meets SMS as the OTP source.
                                        if (nAuth == (int)Wrench_Shared.CEnumerator.AuthModes.SMS_OTP && nOTPSource == (int)Wrench_Shared.CEnumerator.OTPSource.SMS)
                                        {
                                            oDS = new DataSet();
                                            oDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 394), false);
                                            if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                            {
                                                List<Wrench_Shared.SubObject> oSubObjectIdsLst = new List<Wrench_Shared.SubObject>();
                                                // ERR_TYPE 0 and ERR_TYPE 1 rows get messages 1408
                                                // and 1409 under 1407, with no override flag check
                                                // and no break between the groups.
                                                oDr = oDS.Tables[0].Select("ERR_TYPE = 0");
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    for (int k = 0; k < oDr.Length; k++)
                                                    {
                                                        Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                        oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                        oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                        oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1408, null);
                                                        oSubObjectIdsLst.Add(oSubObject);
                                                    }
                                                    bSSOMandatoryFields = false;
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1407, null, (int)CEnumerator.Languages.ENGLISH), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                }

                                                // The list still holds any ERR_TYPE 0 users added
                                                // just above, so this message can name both groups.
                                                oDr = oDS.Tables[0].Select("ERR_TYPE = 1");
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    for (int k = 0; k < oDr.Length; k++)
                                                    {
                                                        Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                        oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                        oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                        oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1409, null);
                                                        oSubObjectIdsLst.Add(oSubObject);
                                                    }
                                                    bSSOMandatoryFields = false;
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1407, null, (int)CEnumerator.Languages.ENGLISH), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // Domain-level OTP source: the stored row comes from query 381, keyed by
                        // the object id.
                        case (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_OTP_SOURCE:
                            oParamList = new List<string>();
                            oParamList.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                            oDsRunTime = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 381, oParamList), false);
                            // Unlike the other cases, an empty result table is not a failure; only
                            // a null result or one with no tables is.
                            if (oDsRunTime == null || oDsRunTime.Tables.Count == 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 217), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                bSSOMandatoryFields = false;
                            }
                            else
                            {
                                // With no domain row, nAuth and the override flag keep their
                                // earlier values unless the submitted domain entries below replace
                                // them.
                                if (oDsRunTime.Tables[0].Rows.Count > 0)
                                {
                                    if (oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"] != DBNull.Value && oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString().Length > 0)
                                    {
                                        nAuth = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString());
                                    }
                                    if (oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"] != DBNull.Value && oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString().Length > 0)
                                    {
                                        nOverrideOTPSourceDB = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString());
                                    }
                                }
                                // Domain-specific submitted keys override here,
                                // CONF_DOMAIN_AUTH_RUN_TIME and CONF_DOMAIN_OVERRIDE_OTP_SOURCE,
                                // not the server-level ones.
                                if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTH_RUN_TIME).Count() > 0)
                                {
                                    nAuth = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTH_RUN_TIME).ToList()[0].VALUE.ToString());
                                }
                                if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_OVERRIDE_OTP_SOURCE).Count() > 0)
                                {
                                    nOverrideOTPSourceDB = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_OVERRIDE_OTP_SOURCE).ToList()[0].VALUE.ToString());
                                }

                                // As at server level, only an effective SMS_OTP mode leads to user
                                // queries.
                                if (nAuth == (int)Wrench_Shared.CEnumerator.AuthModes.SMS_OTP)
                                {
                                    // Only the submitted value chooses between the email and SMS
                                    // checks; any other value passes the entry in this case.
                                    if (oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_OTP_SOURCE
                                        && oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.EMAIL)
                                    {
                                        // The email check passes the fixed fragment " AND O.ORIGIN
                                        // = 0 " to query 395.
                                        sWhere = " AND O.ORIGIN = 0 ";
                                        oDS = new DataSet();

                                        oParamList = new List<string>();
                                        oParamList.Add(sWhere);
                                        oDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 395, oParamList), false);
                                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                        {
                                            List<Wrench_Shared.SubObject> oSubObjectIdsLst = new List<Wrench_Shared.SubObject>();
                                            // ERR_TYPE 0 rows count only under an override flag of
                                            // NO; reporting them with message 1425 ends the case,
                                            // so ERR_TYPE 1 rows are not looked at.
                                            if (nOverrideOTPSourceDB == (int)Wrench_Shared.CEnumerator.NoYesEnum.NO)
                                            {
                                                oDr = oDS.Tables[0].Select("ERR_TYPE = 0");
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    for (int k = 0; k < oDr.Length; k++)
                                                    {
                                                        Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                        oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                        oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                        oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1425, null);
                                                        oSubObjectIdsLst.Add(oSubObject);
                                                    }
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1425, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                    bSSOMandatoryFields = false;
                                                    break;
                                                }
                                            }

                                            // ERR_TYPE 1 rows are reported with message 1426
                                            // whatever the override flag.
                                            oDr = oDS.Tables[0].Select("ERR_TYPE = 1");
                                            if (oDr != null && oDr.Length > 0)
                                            {
                                                for (int k = 0; k < oDr.Length; k++)
                                                {
                                                    Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                    oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                    oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                    oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1426, null);
                                                    oSubObjectIdsLst.Add(oSubObject);
                                                }
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1426, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                bSSOMandatoryFields = false;
                                            }
                                        }
                                    }
                                    else if (oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_OTP_SOURCE
                                        && oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.SMS)
                                    {
                                        // The SMS check filters on O.ORIGIN_ID equal to the
                                        // domain's object id rather than on origin; an OBJECT_ID
                                        // of 42 gives " AND O.ORIGIN_ID = 42", passed to query
                                        // 394.
                                        sWhere = " AND O.ORIGIN_ID = " + oCtrlLst.oControlSettingMain.OBJECT_ID;
                                        oDS = new DataSet();

                                        oParamList = new List<string>();
                                        oParamList.Add(sWhere);
                                        oDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 394, oParamList), false);
                                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                        {
                                            List<Wrench_Shared.SubObject> oSubObjectIdsLst = new List<Wrench_Shared.SubObject>();
                                            // ERR_TYPE 0 rows get message 1423 only when the flag
                                            // is NO and end the case; otherwise ERR_TYPE 1 rows
                                            // get 1424.
                                            if (nOverrideOTPSourceDB == (int)Wrench_Shared.CEnumerator.NoYesEnum.NO)
                                            {
                                                oDr = oDS.Tables[0].Select("ERR_TYPE = 0");
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    for (int k = 0; k < oDr.Length; k++)
                                                    {
                                                        Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                        oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                        oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                        oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1423, null);
                                                        oSubObjectIdsLst.Add(oSubObject);
                                                    }
                                                    bSSOMandatoryFields = false;
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1423, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                    break;
                                                }
                                            }

                                            oDr = oDS.Tables[0].Select("ERR_TYPE = 1");
                                            if (oDr != null && oDr.Length > 0)
                                            {
                                                for (int k = 0; k < oDr.Length; k++)
                                                {
                                                    Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                    oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                    oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                    oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1424, null);
                                                    oSubObjectIdsLst.Add(oSubObject);
                                                }
                                                bSSOMandatoryFields = false;
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1424, null), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // Domain counterpart of the server authentication case: the row comes from
                        // query 381 by object id, and the submitted CONF_DOMAIN_* keys override
                        // it.
                        case (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTHENTICATION_METHOD:
                        case (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTHENTICATION_TYPE:
                            if ((oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTHENTICATION_METHOD
                                && oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.SSOType.SAML2)
                                || (oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTHENTICATION_TYPE
                                && oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.AuthenticationType.OID_AND_SMS_OTP))
                            {
                                oParamList = new List<string>();
                                oParamList.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                                oDsRunTime = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 381, oParamList), false);
                                // With no domain row, all five values, including sReplyURL, keep
                                // what earlier entries set, so a URL read while handling an
                                // earlier entry can satisfy the reply URL test below.
                                if (oDsRunTime != null && oDsRunTime.Tables.Count > 0 && oDsRunTime.Tables[0].Rows.Count > 0)
                                {
                                    // Mode, OTP source and sign-on type are converted without a
                                    // DBNull test and throw on a null column, while
                                    // AUTHENTICATION_TYPE goes through TryParse and becomes 0 on
                                    // bad text.
                                    nAuth = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString());
                                    nOTPSource = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString());
                                    nRunTimeSSO = Convert.ToInt32(oDsRunTime.Tables[0].Rows[0]["SINGLE_SIGN_ON_TYPE"].ToString());
                                    Int32.TryParse(oDsRunTime.Tables[0].Rows[0]["AUTHENTICATION_TYPE"].ToString(), out nAuthTypeDB);
                                    sReplyURL = oDsRunTime.Tables[0].Rows[0]["REPLY_URL"].ToString();
                                }
                                // Submitted domain mode, OTP source and sign-on type replace the
                                // stored values, the first match of each id being used.
                                if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTH_RUN_TIME).Count() > 0)
                                {
                                    nAuth = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTH_RUN_TIME).ToList()[0].VALUE.ToString());
                                }
                                if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_OTP_SOURCE).Count() > 0)
                                {
                                    nOTPSource = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_OTP_SOURCE).ToList()[0].VALUE.ToString());
                                }
                                if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTHENTICATION_METHOD).Count() > 0)
                                {
                                    nRunTimeSSO = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTHENTICATION_METHOD).ToList()[0].VALUE.ToString());
                                }

                                // An unset mode with a DISABLED sign-on type fails with message
                                // 1411, as at server level.
                                if (nAuth == -1 && nRunTimeSSO == (int)Wrench_Shared.CEnumerator.SSOType.DISABLED)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1411), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                    bSSOMandatoryFields = false;
                                }
                                else
                                {
                                    // SAML2 needs a reply URL: a submitted CONF_DOMAIN_REPLY_URL
                                    // replaces the stored one, and an empty result fails with
                                    // message 1410 and leaves the switch.
                                    if (nRunTimeSSO == (int)Wrench_Shared.CEnumerator.SSOType.SAML2)
                                    {
                                        if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_REPLY_URL).Count() > 0)
                                        {
                                            sReplyURL = oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_REPLY_URL).ToList()[0].VALUE.ToString();
                                        }
                                        if (sReplyURL == null || sReplyURL.Length == 0)
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1410), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                            bSSOMandatoryFields = false;
                                            break;
                                        }
                                    }
                                    // A domain authentication type submitted in this save wins
                                    // over the stored domain row.
                                    if (oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTHENTICATION_TYPE).Count() > 0)
                                    {
                                        nAuthTypeDB = Convert.ToInt32(oCtrlLst.oConfig.Where(x => x.CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_AUTHENTICATION_TYPE).ToList()[0].VALUE.ToString());
                                    }

                                    // Only SAML2 paired with OID_AND_SMS_OTP leads to query 328
                                    // here; the email-source clause used at server level does not
                                    // appear.
                                    if (nRunTimeSSO == (int)Wrench_Shared.CEnumerator.SSOType.SAML2 && nAuthTypeDB == (int)Wrench_Shared.CEnumerator.AuthenticationType.OID_AND_SMS_OTP)
                                    {
                                        oDS = new DataSet();
                                        oDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 328), false);
                                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                        {
                                            List<Wrench_Shared.SubObject> oSubObjectIdsLst = new List<Wrench_Shared.SubObject>();
                                            // Only ERR_TYPE 1 rows are reported in this case, each
                                            // with message 1409 under summary 1407.
                                            oDr = oDS.Tables[0].Select("ERR_TYPE = 1");
                                            if (oDr != null && oDr.Length > 0)
                                            {
                                                for (int k = 0; k < oDr.Length; k++)
                                                {
                                                    Wrench_Shared.SubObject oSubObject = new Wrench_Shared.SubObject();
                                                    oSubObject.SubObjectId = Convert.ToInt32(oDr[k]["USER_ID"].ToString());
                                                    oSubObject.SubObjectType = (int)Wrench_Shared.CEnumerator.Objects.User;
                                                    oSubObject.oErrorMessage = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1409, null);
                                                    oSubObjectIdsLst.Add(oSubObject);
                                                }
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1407, null, (int)CEnumerator.Languages.ENGLISH), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR, oSubObjectIdsLst);
                                                bSSOMandatoryFields = false;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // Whitelist addition: a user saving their own user object passes without a
                        // rights check.
                        case (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_WHITELIST_ADD_TO_WHITE_LIST:
                            if (this.moBaton.iUserId != oCtrlLst.oControlSettingMain.OBJECT_ID || oCtrlLst.oControlSettingMain.OBJECT_TYPE_ID != (int)Wrench_Shared.CEnumerator.Objects.User)
                            {
                                // Anyone else must be an admin user or hold GRANTED write access
                                // from security check 88 on USER objects.
                                if (!oTools.IsAdminUser(moBaton.msLoginName) && new CSecurity(ref this.moBaton).CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.USER, 88, CEnumerator.Masters.Security.W, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.GRANTED)
                                {
                                    // Returns FAILURE at once with no message added here; later
                                    // entries are not examined, and the finally block still
                                    // records the exit.
                                    return eRetVal;
                                }
                            }                            
                            break;
                    }

                    // After the switch, every user, server or domain OTP source set to SMS also
                    // needs SMS setup, whatever the case decided and even if it already added
                    // failures.
                    if (oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_USER_OTP_SOURCE
                        || oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_OTP_SOURCE
                        || oCtrlLst.oConfig[i].CONFIG_ID == (int)Wrench_Shared.CEnumerator.MasterObjectConfig.CONF_DOMAIN_OTP_SOURCE)
                    {
                        if (oCtrlLst.oConfig[i].VALUE != null && Convert.ToInt32(oCtrlLst.oConfig[i].VALUE) == (int)Wrench_Shared.CEnumerator.OTPSource.SMS)
                        {
                            // With no filter, GetRowCount counts SMS_PROVIDER_DETAILS rows; a
                            // count below 1 fails with message 1427.
                            if (oDBManager.GetRowCount("SMS_PROVIDER_DETAILS", "SMS_PROVIDER_ID", null) < 1)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1427), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                bSSOMandatoryFields = false;
                                // This break is outside the switch, so it ends the loop: later
                                // entries are never validated, and the result is FAILURE because
                                // the flag was just cleared.
                                break;
                            }

                            // A new DataSet is used for each entry, so only this one filter is
                            // passed to the count.
                            oDsAuthConfig = new DataSet();
                            // The filter targets SMS_OPERATION_ID as a VARCHAR equal to the
                            // MFA_OTP value as text, with the EQUALS operator.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsAuthConfig, "SMS_OPERATION_ID", CEnumerator.DBManager.DataTypes.VARCHAR, ((int)CEnumerator.SMSOperation.MFA_OTP).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // No template row for that operation fails with message 1428 and, like
                            // the provider check, ends the loop.
                            if (oDBManager.GetRowCount("SMS_TEMPLATE_MASTER", "SMS_OPERATION_ID", oDsAuthConfig) < 1)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1428), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                                bSSOMandatoryFields = false;
                                break;
                            }
                        }
                    }
                }                                      

                // Return
                if (bSSOMandatoryFields == true)
                {
                    // Reached only when the loop finished or was ended by one of the loop-level
                    // breaks; the flag alone decides between SUCCESS and the initial FAILURE.
                    eRetVal = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception expE)
            {
                // The exception text becomes the only parameter of message 1, and the result
                // becomes UNKNOWN_ERROR whatever the flag held.
                oListLog = new List<string>();
                oListLog.Add(expE.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, oListLog), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.Languages.ENGLISH, null);
                eRetVal = CEnumerator.ReturnCode.UNKNOWN_ERROR;
            }
            finally
            {
                // The finally block runs on every exit, including the early whitelist return and
                // the exception path, so the exit diagnosis is always recorded before the helpers
                // are released.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDBManager = null;
                oTools = null;
                oListLog = null;
                oDiag = null;
            }

            // Returns SUCCESS, FAILURE or UNKNOWN_ERROR; the detail of each failure is only in
            // moBaton.Messages.
            return eRetVal;
        }//End of function
    }
}
