/*
 * Builds SMS notifications and sends them to an HTTP SMS gateway, reporting every problem by
 * appending to the shared moBaton.Messages list and returning a ReturnCode that starts as FAILED.
 * SendSMS is the public entry: for INITIATION operations it replaces the message with a database
 * template from GetSmsContent, then hands off to ManageSMSUsingGupShup. That method runs
 * ValidateManageSMSUsingGupShup (the ALLOW_SMS flag, a declared operation id, digits-only
 * recipients), loads the primary provider's account settings, and calls SendSMSUsingGupShup.
 * SendSMSUsingGupShup builds a percent-encoded query string and calls the web API. When the
 * gateway rejects a send, its raw reply becomes the last entry in Messages, and
 * ManageSMSUsingGupShup reads that entry back, so the order of these calls matters.
 */
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Wrench_DataContract.Notifications;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix
{
    /// <summary>
    ///  Class has methods which are to manage Notifications
    /// </summary>
    public partial class CNotifications
    {

        /// <summary>
        /// Reads the template for iOperationId and fills in its placeholder. Returns SUCCESS only
        /// when a first row with non-empty SMS_CONTENT exists, the id is 1 or 2, and the filled
        /// text is non-empty. Any other id finds the template but leaves sContent empty, so the
        /// method returns FAILED without adding a message.
        /// </summary>
        public ReturnCode GetSmsContent(int iOperationId, string sReplacingContent, ref string sContent)
        {
            ReturnCode iReturnValue = ReturnCode.FAILED;
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lstParameters = null;
            DataSet dsData = new DataSet();
            List<string> lstSMSOperationIds = null;
            DataSet dsSMSProvider = null;
            int iSMSProviderID = -1;
            DataSet dsSMSContent = null;
            try
            {
                // Cleared before anything can throw, so a caller sees an empty string on every
                // failure path, including the catch.
                sContent = string.Empty;
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                CDBManager objDB = new CDBManager(ref moBaton);  // Database manager

                dsSMSProvider = new DataSet();
                dsSMSProvider = objDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.PVM.GET_SMS_PRIMARY_PROVIDER_DET), false);
                if (dsSMSProvider != null && dsSMSProvider.Tables.Count > 0 && dsSMSProvider.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsSMSProvider.Tables[0].Rows[0]["SMS_PROVIDER_ID"].ToString(), out iSMSProviderID);
                }

                dsSMSContent = new DataSet();
                lstSMSOperationIds = new List<string>();
                // The operation id is the only parameter passed to the GET_SMS_CONTENT query.
                lstSMSOperationIds.Add(iOperationId.ToString());
                dsSMSContent = objDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.PVM.GET_SMS_CONTENT, lstSMSOperationIds), false);
                // Only the first row is used, and its SMS_CONTENT must be non-empty text; an empty
                // template counts the same as a missing one.
                if (dsSMSContent != null && dsSMSContent.Tables.Count > 0 && dsSMSContent.Tables[0].Rows.Count > 0 && dsSMSContent.Tables[0].Rows[0]["SMS_CONTENT"] != null && dsSMSContent.Tables[0].Rows[0]["SMS_CONTENT"].ToString().Length > 0)
                {
                    if (iOperationId == 1)
                    {
                        // Replace swaps every occurrence of the placeholder for the current user's
                        // name. A template without the placeholder is returned unchanged.
                        sContent = dsSMSContent.Tables[0].Rows[0]["SMS_CONTENT"].ToString().Replace("<<username of initiator>>", moBaton.sUserName);
                    }
                    else if (iOperationId == 2)
                    {
                        // The template "Your code is <<code>>" with sReplacingContent "4821" gives
                        // "Your code is 4821". An empty sReplacingContent removes the placeholder.
                        sContent = dsSMSContent.Tables[0].Rows[0]["SMS_CONTENT"].ToString().Replace("<<code>>", sReplacingContent);
                    }
                    // Ids other than 1 and 2 skip both branches above, leave sContent empty and
                    // end as FAILED here.
                    if (!string.IsNullOrEmpty(sContent))
                    {
                        iReturnValue = ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // A missing template adds a message only for ids 1 and 2. Any other id fails
                    // without one.
                    if (iOperationId == 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.NotificationMessage.Sms_content_not_available_initiate, null, (int)CMessages.Attributes.IS_WRENCH));
                    }
                    else if (iOperationId == 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.NotificationMessage.Sms_content_not_available_approve, null, (int)CMessages.Attributes.IS_WRENCH));
                    }
                }
            }
            catch (System.Exception oException)
            {
                // Any exception becomes a generic notification error carrying the exception text,
                // and the return value stays FAILED.
                lstParameters = new List<string>();
                lstParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION_HANDLING, (int)CEnumerator.NotificationHandlingMessages.NOTIFICATION_GENERIC_ERROR, lstParameters, (int)CMessages.Attributes.IS_WRENCH));
            }
            finally  // Code which always gets executed 
            {
                // Runs on every exit, so each START diagnosis is paired with an END.
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                objDiagnostics = null;
                lstParameters = null;
                dsSMSContent = null;
                dsSMSProvider = null;
                lstSMSOperationIds = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Public send entry. The id is parsed from OPERATION_ID's text, and TryParse sets it to 0
        /// when that text does not parse. For INITIATION the message body comes from the database
        /// template, and the caller's MESSAGE is used only as a fallback. Every other operation
        /// sends MESSAGE as supplied.
        /// </summary>
        public ReturnCode SendSMS(Wrench_DataContract.Notifications.Sms oSms)
        {
            ReturnCode iReturnValue = ReturnCode.FAILED;
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lstParameters = null;
            DataSet dsData = new DataSet();
            string sContent = string.Empty;
            int iSmsOperationid = -1;
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                CDBManager objDB = new CDBManager(ref moBaton);  // Database manager
                List<string> lstSmsContent = new List<string>();
                CUtility objUtil = new CUtility(ref moBaton);  // Object for Utility methods

                int.TryParse(oSms.OPERATION_ID.ToString(), out iSmsOperationid);
                if (iSmsOperationid == (int)CEnumerator.ShortMessage.SmsOperations.INITIATION)
                {

                    // GetSmsContent must run first. The caller's text is kept only if the template
                    // lookup failed, returned no text, and the caller actually supplied a message.
                    // The empty replacement matters only to the <<code>> branch of GetSmsContent.
                    if (GetSmsContent(iSmsOperationid, "", ref sContent) == ReturnCode.FAILED && sContent.Length == 0 && oSms.MESSAGE != null && oSms.MESSAGE.Length > 0)
                    {
                        sContent = oSms.MESSAGE;
                    }
                    // MESSAGE is overwritten even when sContent is empty. An INITIATION with no
                    // template and no caller text therefore reaches the check below with an empty
                    // message.
                    oSms.MESSAGE = sContent;
                }

                // An empty or null message returns FAILED without adding a message of its own. The
                // finally block still runs on this early return.
                if (oSms.MESSAGE != null && oSms.MESSAGE.Length > 0)
                {
                    // The result of validation, provider lookup and the HTTP call is returned
                    // unchanged.
                    iReturnValue = ManageSMSUsingGupShup(oSms);
                }
                else
                {
                    return iReturnValue;
                }
            }
            catch (System.Exception oException)
            {
                lstParameters = new List<string>();
                lstParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION_HANDLING, (int)CEnumerator.NotificationHandlingMessages.NOTIFICATION_GENERIC_ERROR, lstParameters, (int)CMessages.Attributes.IS_WRENCH));
            }
            finally  // Code which always gets executed 
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                objDiagnostics = null;
                lstParameters = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Runs its checks in a fixed order: null request, the ALLOW_SMS setting, a declared
        /// operation id, then each recipient. It stops at the first failure after adding a single
        /// message. SUCCESS is returned only when every check passes.
        /// </summary>
        private ReturnCode ValidateManageSMSUsingGupShup(Wrench_DataContract.Notifications.Sms oSms)
        {
            ReturnCode iReturnValue = ReturnCode.FAILED;
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lstParameters = null;
            DataSet dsData = new DataSet();
            CDBManager objDB = null;  // Database manager
            int iSMSOperationTypeId = -1;
            List<string> lstMobileNumber = new List<string>();
            DataSet dsSMS = null;
            int iSMSAllow = -1;

            string sRandomMessageCode = string.Empty;
            CCryptography objCrypt = new CCryptography(ref moBaton);
            int iAllowSMS = 0;
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                objDB = new CDBManager(ref moBaton);  // Database manager

                CUtility objUtil = new CUtility(ref moBaton);  // Object for Utility methods

                if (oSms == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION_HANDLING, (int)CEnumerator.NotificationHandlingMessages.Null_Reference, null, (int)CMessages.Attributes.IS_WRENCH));
                    return iReturnValue;
                }

                // Without an operation id the value stays -1, and it must then pass the IsDefined
                // check below.
                if (oSms.OPERATION_ID != null)
                    iSMSOperationTypeId = (int)oSms.OPERATION_ID;

                // A failed read of CONFIG_MAIL.ALLOW_SMS counts as disabled. Only a non-zero value
                // lets sending continue.
                if (objDB.GetFieldValue("CONFIG_MAIL", "ALLOW_SMS", ref iAllowSMS, null) != CEnumerator.ReturnCode.SUCCESS) { iAllowSMS = 0; }
                if (iAllowSMS == 0)
                {
                    // The disabled message names the operation only for APPROVE or INITIATION.
                    // Other ids still fail here, but without a message.
                    if (iSMSOperationTypeId == (int)CEnumerator.ShortMessage.SmsOperations.APPROVE)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.NotificationMessage.Unable_Send_Sms_Approve_Sms_Disabled, null, (int)CMessages.Attributes.IS_WRENCH));
                    }
                    else if (iSMSOperationTypeId == (int)CEnumerator.ShortMessage.SmsOperations.INITIATION)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.NotificationMessage.Unable_Send_Sms_Initiate_Sms_Disabled, null, (int)CMessages.Attributes.IS_WRENCH));
                    }
                    return iReturnValue;
                }

                dsSMS = new DataSet();
                dsSMS = objDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.PVM.GET_SMS_PRIMARY_PROVIDER_DET), false);
                if (dsSMS != null && dsSMS.Tables.Count > 0 && dsSMS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsSMS.Tables[0].Rows[0]["SMS_PROVIDER_ID"].ToString(), out iSMSAllow);
                }

                // IsDefined compares the integer against the enum's declared values. Any id that
                // is not declared, including the -1 fallback if it is not declared, is rejected.
                if (!System.Enum.IsDefined(typeof(CEnumerator.ShortMessage.SmsOperations), iSMSOperationTypeId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION_HANDLING, (int)CEnumerator.NotificationHandlingMessages.Unable_Send_SMS_Wrong_Operation_id, null, (int)CMessages.Attributes.IS_WRENCH));
                    return iReturnValue;
                }

                // SEND_TO is a comma-separated list. A null SEND_TO throws here and is reported by
                // the catch as a generic error.
                lstMobileNumber = oSms.SEND_TO.Split(',').ToList();
                for (int iindex = 0; iindex < lstMobileNumber.Count; iindex++)
                {
                    // The pattern matches any single character other than 0-9, so one bad entry
                    // rejects the whole batch. For example, "9876543210,98765 43210" fails on the
                    // space in the second entry. An empty entry, such as the one after a trailing
                    // comma, contains no such character and passes.
                    if (Regex.IsMatch(lstMobileNumber[iindex], "[^0-9]"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION_HANDLING, (int)CEnumerator.NotificationHandlingMessages.Unable_Send_SMS_Wrong_mobile_number, null, (int)CMessages.Attributes.IS_WRENCH));
                        return iReturnValue;
                    }
                }

                iReturnValue = ReturnCode.SUCCESS;
            }
            catch (System.Exception oException)
            {
                lstParameters = new List<string>();
                lstParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION_HANDLING, (int)CEnumerator.NotificationHandlingMessages.NOTIFICATION_GENERIC_ERROR, lstParameters, (int)CMessages.Attributes.IS_WRENCH));
            }
            finally  // Code which always gets executed 
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                objDiagnostics = null;
                objDB = null;
                lstParameters = null;
                dsSMS = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Validates the request, then looks up the provider in two steps: the primary provider id,
        /// then that provider's account row. It copies the row into an SmsGupShup with MSG_TYPE
        /// fixed to "Text" and sends it. If no account row is found, it returns FAILED without
        /// adding a message. On a send failure it wraps the gateway's reason in an
        /// operation-specific message.
        /// </summary>
        private ReturnCode ManageSMSUsingGupShup(Wrench_DataContract.Notifications.Sms oSms)
        {
            ReturnCode iReturnValue = ReturnCode.FAILED;
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lstParameters = null;
            DataSet dsData = new DataSet();
            CDBManager objDB = null;  // Database manager
            List<string> lstSMSIDs = null;
            DataSet dsSMSProvider = null;
            int iSMSProviderID = -1;
            SmsGupShup objSmsGupShup = null;
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                objDB = new CDBManager(ref moBaton);  // Database manager

                // Validation has already posted its own message, so none is added here.
                if (ValidateManageSMSUsingGupShup(oSms) == ReturnCode.FAILED)
                {
                    return iReturnValue;
                }

                dsSMSProvider = new DataSet();
                dsSMSProvider = objDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.PVM.GET_SMS_PRIMARY_PROVIDER_DET), false);
                if (dsSMSProvider != null && dsSMSProvider.Tables.Count > 0 && dsSMSProvider.Tables[0].Rows.Count > 0)
                {
                    // With no primary-provider row the id stays -1, and if the text does not parse
                    // TryParse sets it to 0. Either way the value is still passed to the detail
                    // query below.
                    int.TryParse(dsSMSProvider.Tables[0].Rows[0]["SMS_PROVIDER_ID"].ToString(), out iSMSProviderID);
                }

                lstSMSIDs = new List<string>();
                lstSMSIDs.Add(iSMSProviderID.ToString());
                // The same variable now holds the account details. The primary-provider result is
                // no longer needed after its id was read.
                dsSMSProvider = objDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.PVM.GET_SMS_PROVIDER_DET, lstSMSIDs), false);
                if (dsSMSProvider != null && dsSMSProvider.Tables.Count > 0 && dsSMSProvider.Tables[0].Rows.Count > 0)
                {
                    objSmsGupShup = new SmsGupShup();
                    objSmsGupShup.USER_ID = dsSMSProvider.Tables[0].Rows[0]["SMS_ACCOUNT_USER_NAME"].ToString();
                    // The stored password is copied as-is and is passed through DecryptString only
                    // in SendSMSUsingGupShup.
                    objSmsGupShup.PASSWORD = dsSMSProvider.Tables[0].Rows[0]["SMS_ACCOUNT_PASSWORD"].ToString();
                    objSmsGupShup.METHOD = dsSMSProvider.Tables[0].Rows[0]["SMS_METHOD"].ToString();
                    objSmsGupShup.VERSION = dsSMSProvider.Tables[0].Rows[0]["SMS_VERSION"].ToString();
                    objSmsGupShup.FORMAT = dsSMSProvider.Tables[0].Rows[0]["SMS_FROMAT"].ToString();
                    objSmsGupShup.MSG_TYPE = "Text";
                    objSmsGupShup.AUTH_SCHEMA = dsSMSProvider.Tables[0].Rows[0]["SMS_AUTH_SCHEME"].ToString();
                    objSmsGupShup.PRINCIPLE_ENTITY_ID = dsSMSProvider.Tables[0].Rows[0]["SMS_PRINCIPLE_ENTITY_ID"].ToString();

                    objSmsGupShup.SEND_TO = oSms.SEND_TO;
                    objSmsGupShup.MESSAGE = oSms.MESSAGE;
                    if (SendSMSUsingGupShup(objSmsGupShup) == ReturnCode.FAILED)
                    {
                        lstParameters = new List<string>();
                        int iMessageCount = 0;
                        // This relies on SendSMSUsingGupShup having appended its failure reason
                        // last, whether the gateway reply or a generic error, so Messages[Count -
                        // 1] reads that reason. If the list is empty, the wrapping message gets no
                        // parameter.
                        if (moBaton.Messages != null && moBaton.Messages.Count > 0)
                        {
                            iMessageCount = moBaton.Messages.Count;
                            lstParameters.Add(moBaton.Messages[iMessageCount - 1]);
                        }
                        // Only INITIATION and APPROVE get a wrapping message. Other ids return
                        // FAILED with just the raw reason already in the list.
                        if (oSms.OPERATION_ID == (int)CEnumerator.ShortMessage.SmsOperations.INITIATION)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.NotificationMessage.Unable_Send_SMS_Initiation, lstParameters, (int)CMessages.Attributes.IS_WRENCH));
                        }
                        else
                        {
                            if (oSms.OPERATION_ID == (int)CEnumerator.ShortMessage.SmsOperations.APPROVE)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATIONS, (int)CEnumerator.NotificationMessage.Unable_Send_SMS_Approvel, lstParameters, (int)CMessages.Attributes.IS_WRENCH));
                            }
                        }
                        return iReturnValue;
                    }
                    else
                    {
                        iReturnValue = ReturnCode.SUCCESS;
                    }
                }
            }
            catch (System.Exception oException)
            {
                lstParameters = new List<string>();
                lstParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION_HANDLING, (int)CEnumerator.NotificationHandlingMessages.NOTIFICATION_GENERIC_ERROR, lstParameters, (int)CMessages.Attributes.IS_WRENCH));
            }
            finally  // Code which always gets executed 
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                objDiagnostics = null;
                objDB = null;
                lstParameters = null;
                objSmsGupShup = null;
                lstSMSIDs = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Sends one request by appending the query string to the gateway address and calling
        /// ExecuteAPI. It counts as sent when the reply text contains "success". Any other reply is
        /// appended to Messages as-is, where ManageSMSUsingGupShup reads it back as the last entry.
        /// </summary>
        public ReturnCode SendSMSUsingGupShup(SmsGupShup oSmsGupShup)
        {
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lstParameters = null;
            ReturnCode iReturnValue = ReturnCode.FAILED;

            string sURL = string.Empty, sParams = string.Empty;
            CWebAPIManager objWebApi = null;
            string sMessage = string.Empty;
            string sPassword = string.Empty;
            CCryptography objEncrypt = new CCryptography(ref moBaton);
            string sPrincipleEntityID = string.Empty;
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                objWebApi = new CWebAPIManager(ref moBaton);
                sMessage = oSmsGupShup.MESSAGE;
                // The PASSWORD field holds an encrypted value, and only the decrypted text goes
                // into the query.
                sPassword = objEncrypt.DecryptString(oSmsGupShup.PASSWORD);
                sPrincipleEntityID = oSmsGupShup.PRINCIPLE_ENTITY_ID;

                // Every value goes through EncodeQueryValue. A null or empty field still produces
                // its key with an empty value, such as "&v=". For example, the message "Code 4821
                // & more" is sent as "msg=Code%204821%20%26%20more", so an ampersand in the text
                // cannot split the query.
                sParams = "method=" + EncodeQueryValue(oSmsGupShup.METHOD) + "&send_to=" + EncodeQueryValue(oSmsGupShup.SEND_TO) + "&msg=" + EncodeQueryValue(sMessage) + "&userid=" + EncodeQueryValue(oSmsGupShup.USER_ID) +
                       "&password=" + EncodeQueryValue(sPassword) + "&v=" + EncodeQueryValue(oSmsGupShup.VERSION) + "&msg_type=" + EncodeQueryValue(oSmsGupShup.MSG_TYPE) + "&auth_scheme=" + EncodeQueryValue(oSmsGupShup.AUTH_SCHEMA);

                // principalEntityId is added only when the provider row has a non-empty value.
                if (sPrincipleEntityID.Length > 0)
                {
                    sParams = sParams + "&principalEntityId=" + EncodeQueryValue(sPrincipleEntityID);
                }

                // The host setting SmsGatewayUrl, when set, takes the place of the provider's address.
                sURL = (System.Configuration.ConfigurationManager.AppSettings["SmsGatewayUrl"] ?? "https://enterprise.smsgupshup.com/GatewayAPI/rest") + "?" + sParams;

                string sSMSResult = objWebApi.ExecuteAPI(sURL);
                // Contains is a case-sensitive ordinal search, so only lowercase "success"
                // anywhere in the reply counts as sent.
                if (sSMSResult != null && sSMSResult.Contains("success"))
                {
                    iReturnValue = (ReturnCode.SUCCESS);

                }
                else
                {
                    // The raw reply is added as the newest message so the caller can quote it in
                    // its own failure message.
                    moBaton.Messages.Add(sSMSResult.ToString());
                    iReturnValue = ReturnCode.FAILED;
                }
            }
            catch (System.Exception oException)
            {
                lstParameters = new List<string>();
                lstParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION_HANDLING, (int)CEnumerator.NotificationHandlingMessages.NOTIFICATION_GENERIC_ERROR, lstParameters, (int)CMessages.Attributes.IS_WRENCH));
            }
            finally  // Code which always gets executed 
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                objDiagnostics = null;
                lstParameters = null;
                objWebApi = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Null or empty input becomes an empty string and is not passed to EscapeDataString. Other
        /// text has every character outside the unreserved set (letters, digits, '-', '.', '_',
        /// '~') percent-encoded.
        /// </summary>
        private static string EncodeQueryValue(string sValue)
        {
            return string.IsNullOrEmpty(sValue) ? string.Empty : System.Uri.EscapeDataString(sValue);
        }
    }
}
