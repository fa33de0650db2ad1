/*
 * Issues one-time passwords and reads them back, with every outcome recorded as messages on the
 * shared moBaton. GenerateOTP checks the caller's credentials through ValidateLogin and settles
 * the OTP source: from the request, else from common configuration, refined by origin-level
 * multi-factor settings in custom authentication mode. It then reads the user's mail id and
 * mobile, has CUtility create the OTP against the user, and delivers it by mail on a background
 * task, by SMS, or both, returning a masked contact. GetOTP looks up stored OTP rows by a
 * registration code and optional filter criteria. Both bracket their work with ENTRY and EXIT
 * diagnosis calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract.Mail;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Mail;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Notifications;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.LDAP;
using System.DirectoryServices;
using static Wrench_Shared.CEnumerator.ProviderConstants;
using System.Net.Mail;
using MailRequest = Wrench_DataContract.Mail.MailRequest;
using SQL = Wrench_DataContract.Utilities.SQL;
using OTPSource = Wrench_Shared.CEnumerator.OTPSource;
using Task = System.Threading.Tasks.Task;
using DataRequest = Wrench_DataContract.Utilities.DataRequest;
using DataResponse = Wrench_DataContract.Utilities.DataResponse;
using Operations = Wrench_Shared.CEnumerator.Mail.Operations;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        /// <summary>
        /// To Generate OTP and Send Mail
        /// </summary>
        /// <param name="oWrenchOTP"> Wrench OTP Model Instance</param>
        /// <param name="sMaskedData">Output Parameter with Masked Mail ID OR Mobile Number</param>
        /// <returns><see cref="CEnumerator.ReturnCode"/> as Section of <see cref="Int32"/></returns>
        public ReturnCode GenerateOTP(WrenchOTP oWrenchOTP, ref string sMaskedData)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as RunTimeError and becomes Success only at the end of the try, so every
            // early return reports a failure.
            ReturnCode oReturnCode = ReturnCode.RunTimeError;
            string sOTP = string.Empty;
            List<string> oParameters;
            DataSet oDsUsers = null;
            List<Wrench_DataContract.Utilities.SQL> oSQLList = null;
            CDBManager oDBManager = null;
            DataSet oDsSplRec;
            DataSet oDsMailDetails = null;
            CUtility oCUtility = null;
            MailList oMailList;
            Wrench_DataContract.Mail.MailRequest oMailRequest;
            MailInternalUser oMailInternalUser;
            int iOTPSource = -1;
            int iAuthenticationMode = -1;
            int iOriginId = -1;
            DataSet oOriginDs = null;
            CMail oMailThread;
            CBaton moMailThread;
            string sPassword=string.Empty;
            string sUser=string.Empty;
            int iUserId = -1;
            int iGroupId = -1;
            List<string> Parameters = null;
            // Built before the try, so an exception from this constructor escapes the method
            // instead of becoming an unhandled-exception message.
            CNotifications manager = new CNotifications(ref moBaton);
            string Text=string.Empty;
            Sms oSms =new Sms();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                if (oWrenchOTP == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.API, (int)CEnumerator.AccessControl.MessageCodes.API_REQUEST_MISSING, null, 1));
                    return oReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                sUser = oWrenchOTP.AUTHENTICATION_ID.ToString();
                if (oWrenchOTP.AUTHENTICATION_PASSWORD != null)
                {
                    sPassword = oWrenchOTP.AUTHENTICATION_PASSWORD.ToString(); //To make use of existing method ValidateLogin
                }
                // The password is encrypted here only when the request flags it as plain
                // (IS_PASSWORD_ENCRYPTED is 0) and non-blank; otherwise it is passed to
                // ValidateLogin as given.
                if (oWrenchOTP.IS_PASSWORD_ENCRYPTED !=null && oWrenchOTP.IS_PASSWORD_ENCRYPTED == 0 && oWrenchOTP.AUTHENTICATION_PASSWORD != null && oWrenchOTP.AUTHENTICATION_PASSWORD.Trim().Length > 0)
                {
                    sPassword = new CCryptography(ref moBaton).EncryptString(oWrenchOTP.AUTHENTICATION_PASSWORD.ToString());

                }
                // ValidateLogin takes sUser by ref and can rewrite it; the rewritten value keys
                // both user lookups below.
                if (ValidateLogin(ref sUser, sPassword, ref iUserId, ref iGroupId) != ReturnCode.Success)
                {//Returning False If Authentication Fails
                    return oReturnCode;
                }
                oDsUsers = new DataSet();
                oParameters = new List<string>();
                if (oWrenchOTP.OTP_SOURCE != null)
                {
                    iOTPSource = (int)oWrenchOTP.OTP_SOURCE;
                }
                // A source the request leaves out (iOTPSource stays -1) or one OTPSource does not
                // define falls back to the configured source.
                if (!Enum.IsDefined(typeof(OTPSource), iOTPSource))
                {
                    oParameters.Add(sUser);
                    oSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                    oSQLList.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.COMMON_CONFIG_SQL),
                        Parameter = oParameters
                    });
                    oDsUsers = oDBManager.GetData(oSQLList);
                    if (oDsUsers != null && oDsUsers.Tables.Count > 0 && oDsUsers.Tables[0].Rows.Count > 0)
                    {
                        // TryParse writes 0, not -1, when a column value does not parse, so an
                        // unparsable source becomes 0 here.
                        int.TryParse(oDsUsers.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString(), out iOTPSource);
                        int.TryParse(oDsUsers.Tables[0].Rows[0]["AUTHENTICATION_MODE"].ToString(), out iAuthenticationMode);
                        int.TryParse(oDsUsers.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
                        // Only custom authentication mode consults origin-level settings; other
                        // modes keep the source from common configuration.
                        if (iAuthenticationMode == (int)AuthenticationMode.CUSTOM)
                        {
                            oOriginDs = new DataSet();
                            CSQLManager.MakeParm(ref oOriginDs, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, iOriginId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oOriginDs, CEnumerator.Table.ORIGIN.ToString(), CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Origin.SYSTEM_IDENTIFIER).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            // A matching origin row selects the origin MFA settings query, which
                            // takes no parameters; otherwise the default MFA settings query is
                            // built with the origin id.
                            if (oDBManager.GetRowCount(CEnumerator.Table.ORIGIN.ToString(), "ORIGIN_ID", oOriginDs) > 0)
                            {
                                oDsUsers = new DataSet();
                                oSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                                oSQLList.Add(new Wrench_DataContract.Utilities.SQL
                                {
                                    Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AccessControl.SEL_ORIGIN_MFA_SETTINGS_SQL)
                                });
                                oDsUsers = oDBManager.GetData(oSQLList);
                            }
                            else
                            {
                                oDsUsers = new DataSet();
                                oParameters = new List<string>();
                                oParameters.Add(iOriginId.ToString());
                                oSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                                oSQLList.Add(new Wrench_DataContract.Utilities.SQL
                                {
                                    Query = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AccessControl.SEL_DEFAULT_MFA_SETTINGS_SQL, oParameters)
                                });
                                oDsUsers = oDBManager.GetData(oSQLList);
                            }
                            // If the chosen settings query returns no rows, the source read from
                            // common configuration stands.
                            if (oDsUsers != null && oDsUsers.Tables.Count > 0 && oDsUsers.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDsUsers.Tables[0].Rows[0]["MULTI_FACTOR_AUTH_OTP_SOURCE"].ToString(), out iOTPSource);
                            }
                        }
                    }
                }
                oParameters = new List<string>();
                oParameters.Add(sUser);
                oDsSplRec = new DataSet();
                oSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                // FilterFields narrows the user query to the three columns used below: USER_ID,
                // EXT_MAIL_ID and MOBILE.
                oSQLList.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ACCESS_CONTROL, (int)CEnumerator.AccessControl.SEL_USER_SQL), "USER_ID,EXT_MAIL_ID,MOBILE"),
                    Parameter = oParameters
                });
                oDsSplRec = oDBManager.GetData(oSQLList);
                if (oDsSplRec != null && oDsSplRec.Tables.Count > 0 && oDsSplRec.Tables[0].Rows.Count > 0)
                {
                    // A mail id is required both for a mail source and for a FORGET OTP, because a
                    // FORGET OTP is always mailed.
                    if (oDsSplRec.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString().Length == 0 && (iOTPSource == (int)OTPSource.MAIL ||oWrenchOTP.OTP_TYPE ==(int)OTPType.FORGET))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.OTP_SOURCE_CONFIGURATION_MISSING, null, 1));
                        return oReturnCode;
                    }
                    // A mobile number is required only when the source is SMS.
                    if (oDsSplRec.Tables[0].Rows[0]["MOBILE"].ToString().Length == 0 && iOTPSource == (int)OTPSource.SMS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.USER_MOBILE_NO_MISSING, null, 1));
                        return oReturnCode;
                    }
                }
                oCUtility = new CUtility(ref moBaton);
                // OBJECT_ID and OBJECT_TYPE tie the generated OTP to this user.
                oWrenchOTP.OBJECT_ID = int.Parse(oDsSplRec.Tables[0].Rows[0]["USER_ID"].ToString());
                oWrenchOTP.OBJECT_TYPE = (int)CEnumerator.Utilities.OTPObjectType.USER;
                // Length is fixed at 4 whatever the request asked for.
                oWrenchOTP.OTP_LENGTH = 4;
                oWrenchOTP.AUTHENTICATION_TYPE = (int)CEnumerator.AuthenticationTypes.LOGIN;
                if (oWrenchOTP.OTP_TYPE == null)
                {
                    oWrenchOTP.OTP_TYPE = (int)OTPType.LOGIN;
                }
                // Only a Failure return stops here; any other code from CUtility.GenerateOTP
                // carries on to delivery.
                if (oCUtility.GenerateOTP(oWrenchOTP, ref sOTP) == ReturnCode.Failure)
                {
                    return oReturnCode;
                }
                // With a FORGET OTP and an SMS source, both this block and the SMS block run, so
                // the OTP is sent twice.
                if (iOTPSource == (int)OTPSource.MAIL || oWrenchOTP.OTP_TYPE == (int)OTPType.FORGET)
                {
                    oMailThread = new CMail(ref moBaton);
                    oCUtility = new CUtility(ref moBaton);
                    oDsMailDetails = new DataSet();
                    Dictionary<string, List<string>> additionalInformation = new Dictionary<string, List<string>>();
                    additionalInformation.Add("OTP", new List<string> { sOTP });
                    oMailList = new MailList();
                    oMailRequest = new Wrench_DataContract.Mail.MailRequest();
                    oMailRequest.mailList = new List<MailList>();
                    oMailList.PROCESS_ID = 1;
                    oMailList.mailHeader = new MailHeader
                    {
                        OBJECT_ID = new List<int> { oWrenchOTP.OBJECT_ID },
                        OPERATION_ID = (int)AccessControl.OPERATION_ID.TWO_FACTOR_AUTH,
                        SUB_OPERATION_ID = (int)AccessControl.SUB_OPERATION_ID.OTP_MAIL,
                        EXT_MAIL_TYPE = 1,
                        CONTENT_TYPE = 1,
                        ADDITIONAL_INFORMATION = additionalInformation
                    };
                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    oMailInternalUser = new MailInternalUser
                    {
                        USER_ID = int.Parse(oDsSplRec.Tables[0].Rows[0]["USER_ID"].ToString()),
                        MAIL_MODE = (int)BlObjectType.BLEnumerator.To
                    };
                    oMailList.mailInternalUsers.Add(oMailInternalUser);
                    oMailRequest.mailList.Add(oMailList);
                    // FrameMailStructure fills oDsMailDetails by ref; no rows means no mail is
                    // queued, yet the method can still return Success.
                    oMailThread.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {
                        // The send runs on a baton from CopyBaton, not moBaton. The task is never
                        // awaited, so Success is returned before the mail is sent.
                        moMailThread = oCUtility.CopyBaton(moBaton);
                        oMailThread = new CMail(ref moMailThread);
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            oMailThread.MailOperationsBulk(Operations.CREATE, ref oDsMailDetails);
                        });
                    }
                    string headString = oDsSplRec.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString();
                    try
                    {
                        // The masked value keeps the first character, then four asterisks, then
                        // everything from the character just before '@'. Example: seven characters
                        // before '@' become the first, four asterisks and the seventh, followed by
                        // the domain. Without '@', Substring gets -2 and throws; that error is
                        // swallowed, leaving sMaskedData unchanged.
                        sMaskedData = string.Format("{0}****{1}", headString[0], headString.Substring(headString.LastIndexOf('@') - 1));
                    }
                    catch { }
                }
                if (iOTPSource == (int)OTPSource.SMS)
                {
                    // GetSmsContent fills Text for the OTP authentication event; a non-Success
                    // result returns RunTimeError with no SMS sent.
                    if (manager.GetSmsContent((int)EventsIndex.OTP_AUTHENTICATION, sOTP, ref Text) == ReturnCode.Success)
                    {
                        oSms.OPERATION_ID = (int)CNotifications.Operations.SMS;
                        oSms.PROCESS_ID = (int)StorageType.DB;
                        oSms.MESSAGE = Text;
                        oSms.SEND_TO = oDsSplRec.Tables[0].Rows[0]["MOBILE"].ToString(); ;
                      // Only Failure stops; other return codes from SendSMS count as sent.
                      if (manager.SendSMS(oSms) == ReturnCode.Failure)
                         {
                             return oReturnCode;
                         }
                        try
                        {
                            // Each digit followed by more than three further digits before the end
                            // becomes '*', so the last four digits show. Example: 0123456789
                            // becomes ******6789. Non-digit characters are kept.
                            sMaskedData = Regex.Replace(oDsSplRec.Tables[0].Rows[0]["MOBILE"].ToString(), @"\d(?!\d{0,3}$)", "*");
                        }
                        catch { }
                    }
                    else
                    {
                       return oReturnCode;
                    }
                }
                oReturnCode = ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception's message becomes a parameter of the unhandled-exception message;
                // the method still returns RunTimeError.
                Parameters = new List<string>();
                Parameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COMMON, (int)Common.UNHANDLED_EXCEPTION_OCCURRED, Parameters, 1));
            }
            finally
            {
                // The finally block also runs on every early return above, so EXIT is logged once
                // for each ENTRY.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDsUsers = null;
                oDsSplRec = null;
                Parameters = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// To Get the OTP for a Registration Code
        /// </summary>
        /// <param name="ogetOTPRequest">Data Request with the Registration Code and Filter Criteria</param>
        /// <returns>Data Response with the OTP Details</returns>
        public DataResponse GetOTP(DataRequest ogetOTPRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oParameters = null;
            List<string> oSQLParameters = null;
            Dictionary<string, string> oQueries = null;
            DataResponse oDataResponse = null;
            string sFilterCondition = string.Empty;
            string sRegistrationCode = string.Empty;
            CUtility oCUtility = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                // A null request or property list gives a null response, ProcessStatus -1 and an
                // API_REQUEST_MISSING message.
                if (ogetOTPRequest == null || ogetOTPRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COMMON, (int)Common.API_REQUEST_MISSING, null, 1));
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                for (int iIndex = 0; iIndex < ogetOTPRequest.objectProperties.Count; iIndex++)
                {
                    // The property name is matched case-insensitively and must be a string, as
                    // must its value; when several properties match, the last one wins.
                    if (ogetOTPRequest.objectProperties[iIndex].PROPERTY is string && ogetOTPRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "REGISTRATION_CODE" && ogetOTPRequest.objectProperties[iIndex].PROPERTY_VALUE is string)
                    {
                        sRegistrationCode = ogetOTPRequest.objectProperties[iIndex].PROPERTY_VALUE;
                    }
                }
                oCUtility = new CUtility(ref moBaton);
                if (ogetOTPRequest.filterCriteria != null && ogetOTPRequest.filterCriteria.Count > 0)
                {
                    // A non-empty filter is wrapped as " AND ( ... )", ready to be appended to the
                    // query's conditions.
                    sFilterCondition = oCUtility.MakeFilterCondition(ogetOTPRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }
                // This check comes after filter building, so a missing code returns null even when
                // filters were given.
                if (string.IsNullOrEmpty(sRegistrationCode))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COMMON, (int)Common.API_REQUEST_MISSING, null, 1));
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                oQueries = new Dictionary<string, string>();
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oSQLParameters = new List<string>();
                // Single quotes are doubled, the usual escape for a value placed inside a quoted
                // SQL literal.
                oSQLParameters.Add(sRegistrationCode.Replace("'", "''"));
                // A second parameter is always added, an empty string when there is no filter, so
                // the SEL_OTP_SQL template always receives two parameters.
                if (sFilterCondition.Length > 0)
                {
                    oSQLParameters.Add(sFilterCondition);
                }
                else
                {
                    oSQLParameters.Add(string.Empty);
                }
                // The result is keyed "OTP", which names the table in the returned response.
                oQueries.Add("OTP", CSQLManager.GetSQL(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.SEL_OTP_SQL, oSQLParameters));
                oDataResponse = oDBManager.GetData(oQueries);
                // ProcessStatus is set to 1 only on this path; after an exception it is left
                // untouched and the response is null.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                oParameters = new List<string>();
                oParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COMMON, (int)Common.UNHANDLED_EXCEPTION_OCCURRED, oParameters, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oParameters = null;
                oSQLParameters = null;
                oQueries = null;
                oCUtility = null;
            }
            return oDataResponse;
        }
    }
}
