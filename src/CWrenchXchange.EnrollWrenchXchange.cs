/*
 * Enrolls this system in the exchange service and reports its enrollment state, working as a
 * client of a remote Web API. EnrollWrenchXchange first calls ValidateEnrollWrenchXchange, which
 * checks the organisation email and the user's OTP. It then reads the system id and organisation
 * name, asks the API for the current enrollment record, and posts either a manage request or an
 * enrollment request. After the API accepts, it fetches the exchange server's email address, may
 * start an approval mail on a background task, and sets WRENCH_XCHANGE_ENABLED to 1 in SYS_CONFIG.
 * GetWrenchXchangeDetails copies the API's status into that flag and then returns the locally
 * stored details. Every API call carries a token from GenerateToken, and failures are reported as
 * messages on the shared moBaton.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WrenchXchange;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
namespace PelvaNix
{ 
    public partial class CWrenchXchange
    {
        
        #region Variables
        #endregion Variables



        #region Enrollment & Activation of logged in company in Wrench Exchange
        /// <summary>
        /// Runs the steps in a fixed order: validation, local config read, enrollment lookup,
        /// enroll or manage post, response check, server config fetch, mail, flag update. Each
        /// failing step adds at most one message to moBaton and leaves the method early, except the
        /// config read at 78, which leaves without adding a message.
        /// </summary>
        public CEnumerator.ReturnCode EnrollWrenchXchange(EnrollWrenchXchange poEnrollWrenchXchange)
        {
            CMail oMailThread;
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Unknown;
            // Every helper gets moBaton by ref, so messages, the user name and the client time
            // zone are shared with the caller.
            CWebAPIManager poWebAPIManager = new CWebAPIManager(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabaseManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);

            CMail oMail = new CMail(ref moBaton);
            CBaton oBaton = null;
            ProcessResponse oProcessResponse = null;
            DataResponse oDataResponse = null;
            DataRequest oDataRequest = null;
            XchangeEnrollmentRequest oXchangeEnrollmentRequest;
            MailList oMailList = new MailList();

            MailRequest oMailRequest = new MailRequest();
            DataSet oDsMailDetails = null;
            DataSet dsConfig = new DataSet();
            DataSet oParms;

            List<List<BaseDataType>> lstWrenchXchangeConfig = null;
            List<string> errorParameters = null;
            List<string> errorParameters2 = null;
            string sMessageToken = string.Empty;
            string sOrganisationName = string.Empty;
            string sOrganisationEmail = string.Empty;
            string sSQLQuery = string.Empty;
            string sErrorDetails = string.Empty;

            // Stays -1 when the lookup returns no XchangeEnrollments entry. Only the value 0
            // selects the manage endpoint below.
            Int64 lEnrollStatus = -1;
           
            
   
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // On failure the validator has already added its own message, so its code is
                // passed straight back.
                lReturnCode = ValidateEnrollWrenchXchange(poEnrollWrenchXchange);
                if (lReturnCode != CEnumerator.ReturnCode.Successfull)
                {
                    return lReturnCode;
                }

                // Query 1 of the module must yield SYSTEM_ID and ORGANISATION_NAME columns. Only
                // the first row is read.
                dsConfig = oDatabaseManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, 1), false);
                if(dsConfig == null || dsConfig.Tables.Count == 0 || dsConfig.Tables[0].Rows.Count == 0)
                {
                    return lReturnCode;
                }

                // SYSTEM_ID is used as the API row key and as the token code. A DBNull converts to
                // an empty string, which makes the lookup below return null.
                sMessageToken = dsConfig.Tables[0].Rows[0]["SYSTEM_ID"].ToString();
                sOrganisationName = dsConfig.Tables[0].Rows[0]["ORGANISATION_NAME"].ToString();

                // The lookup throws on a missing response or on reported errors, and the outer
                // catch turns that into a user message. It returns null only when the system id is
                // empty, and the method then stops with the message that this system has no id.
                oDataResponse = GetWrenchXchangeEnrollmentDetails(sMessageToken);
                if (oDataResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 7));
                    return CEnumerator.ReturnCode.Unknown;
                }
                // DataList maps a result name to rows, and each row is a list of BaseDataType
                // values read by column index.
                if (oDataResponse.DataList != null && oDataResponse.DataList.Count > 0 && oDataResponse.DataList.ContainsKey("XchangeEnrollments"))
                {
                    lstWrenchXchangeConfig = oDataResponse.DataList["XchangeEnrollments"];
                    // Column 1 of the first enrollment row is taken as the status. An empty row
                    // list makes the index throw, and the catch below reports it.
                    lEnrollStatus = lstWrenchXchangeConfig[0][1].Value;
                }

				// Status 0 posts to ManageWrenchXchangeEnrollment. Any other value, including -1
				// when no record came back, posts to EnrollWrenchXchange. Both branches send the
				// same single record: partition key "s1", the system id as row key, status 1, the
				// current user and the local time.
				if (lEnrollStatus == 0)
                {
                    oXchangeEnrollmentRequest = new XchangeEnrollmentRequest();
                    oXchangeEnrollmentRequest.xchangeEnrollment = new List<XchangeEnrollment>();
                    // Type 2 is the token type used for every API call in this file. The login id
                    // keeps its default of -1.
                    oXchangeEnrollmentRequest.Token = GenerateToken(sMessageToken,2);
                    oXchangeEnrollmentRequest.xchangeEnrollment.Add(new XchangeEnrollment {partitionKey = "s1", rowKey = sMessageToken, organisationName = sOrganisationName,
                                                                    status = 1, requestedBy = moBaton.sUserName, requestedOn = DateTime.Now
                                                                    });
                    oProcessResponse = poWebAPIManager.Post<XchangeEnrollmentRequest, ProcessResponse>("Enrollment/ManageWrenchXchangeEnrollment", oXchangeEnrollmentRequest);
                       
                }
                else
                {
                    // Call Web API to enroll company in Wrench-Xchange
                    oXchangeEnrollmentRequest = new XchangeEnrollmentRequest();
                    oXchangeEnrollmentRequest.xchangeEnrollment = new List<XchangeEnrollment>();
                    oXchangeEnrollmentRequest.Token = GenerateToken(sMessageToken,2);
                    oXchangeEnrollmentRequest.xchangeEnrollment.Add(new XchangeEnrollment {partitionKey = "s1", rowKey = sMessageToken, organisationName = sOrganisationName, 
                                                                    status = 1, requestedBy = moBaton.sUserName, requestedOn = DateTime.Now 
                                                                    }); 
                    oProcessResponse = poWebAPIManager.Post<XchangeEnrollmentRequest, ProcessResponse>("Enrollment/EnrollWrenchXchange", oXchangeEnrollmentRequest);

               }
                    // Show error details msg if req/res has error
                    if (oProcessResponse == null || oProcessResponse.ProcessDetails == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 6));
                        return lReturnCode;
                    }
                    // Only the first process detail is checked, and any status other than 1 counts
                    // as a rejection. Its errors are joined with ";", so ["A","B"] becomes "A;B".
                    // With no errors listed, message 1 gets an empty parameter.
                    if(oProcessResponse.ProcessDetails != null && oProcessResponse.ProcessDetails.Count > 0 && oProcessResponse.ProcessDetails[0].ProcessStatus != 1)
                    {
                        if (oProcessResponse.ProcessDetails[0].Errors != null && oProcessResponse.ProcessDetails[0].Errors.Count > 0)
                        {
                            sErrorDetails = string.Join(";", oProcessResponse.ProcessDetails[0].Errors.ToArray());
                        }
                        errorParameters = new List<string>();
                        errorParameters.Add(sErrorDetails);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 1, errorParameters, 1));
                        return lReturnCode;
                    }

                // Get server configuration to obtain the Wrench-Xchange email address
                
                oDataRequest = new DataRequest();
                // A fresh token is built because each one embeds the current time.
                oDataRequest.Token = GenerateToken(sMessageToken,2);
                oDataRequest.sortByProperties = new List<string>();
                // The server configuration request carries no filter, only an empty sort list.
                oDataResponse = poWebAPIManager.Post<DataRequest, DataResponse>("Enrollment/GetXchangeServerConfiguration", oDataRequest);
                if (oDataResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 6));
                    return lReturnCode;
                }
                
                // The email is column 0 of the first XchangeConfig row. If that key is absent,
                // sOrganisationEmail stays empty and the mail is still framed with it.
                if (oDataResponse.DataList != null && oDataResponse.DataList.Count > 0 && oDataResponse.DataList.ContainsKey("XchangeConfig"))
                {
                    lstWrenchXchangeConfig = oDataResponse.DataList["XchangeConfig"];
                    sOrganisationEmail = lstWrenchXchangeConfig[0][0].Value;
                }

                // Send an email to Wrench-Xchange email address for approval
                
                CMail oMail2 = new CMail(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                DataSet oDsMailDetails2 = new DataSet();

                MailList oMailList2 = new MailList();

                MailRequest oMailRequest2 = new MailRequest();
                oMailRequest2.mailList = new List<MailList>();
                oMailList2.PROCESS_ID = 1;

                Dictionary<string, List<string>> oMailInterfaceDetails = new Dictionary<string, List<string>>();
                // OBJECT_ID -1 ties the mail to no object. ADDITIONAL_INFORMATION is an empty
                // dictionary, and the operation is CONFIGURE_WRENCH_MARKET.
                oMailList2.mailHeader = new MailHeader
                {
                    OBJECT_ID = new List<int> { -1 },
                    OPERATION_ID = (int)CEnumerator.Mail.Operations.CONFIGURE_WRENCH_MARKET,
                    SUB_OPERATION_ID = 1,
                    EXT_MAIL_TYPE = 1,
                    CONTENT_TYPE = 1,
                    ADDITIONAL_INFORMATION = oMailInterfaceDetails,
                };

                oMailList2.mailExternalUsers = new List<MailExternalUser>();

                // The exchange server's own address, read above, is the only TO recipient.
                oMailList2.mailExternalUsers.Add(new MailExternalUser { EXTERNAL_EMAIL_ID = sOrganisationEmail, MAIL_MODE = (Int32)CEnumerator.Mail.Modes.TO });

                oMailRequest2.mailList.Add(oMailList2);

                // FrameMailStructure fills oDsMailDetails2 through the ref parameter. A send is
                // started only if its first table has rows.
                oMail2.FrameMailStructure(oMailRequest2, ref oDsMailDetails2);

                if (oDsMailDetails2 != null && oDsMailDetails2.Tables.Count > 0 && oDsMailDetails2.Tables[0].Rows.Count > 0)
                {
                    // The background CMail is built on the baton returned by CopyBaton, not on
                    // moBaton.
                    oBaton = oUtility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref oBaton);



                    // The task is not awaited. The method goes on to update SYS_CONFIG and returns
                    // without waiting for the mail, and an exception inside the task does not
                    // reach the catch below.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.UPDATE, ref oDsMailDetails2, true, true);
                    });
                }
                
                #region Enable Wrench Xhange flag in SYSCONFIG

                // Enable Wrench Xchange configuration flag in SYS_CONFIG

                oParms = new DataSet();
                // Builds a single parameter that sets WRENCH_XCHANGE_ENABLED to the integer 1.
                CSQLManager.MakeParm(ref oParms, "WRENCH_XCHANGE_ENABLED", CEnumerator.DBManager.DataTypes.INT, 1.ToString(), CEnumerator.DBManager.DBOperators.EQ);

                errorParameters = new List<string>();
                // The list only carries the statement text built from oParms and the client time
                // zone into SQL template 1001.
                errorParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms));
                sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, 1001, errorParameters);
                // The result of ExecuteSQL is not checked, so the method still reaches the success
                // code below.
                oDatabaseManager.ExecuteSQL(sSQLQuery);

                #endregion

                lReturnCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of message 1, the same message
                // used for API error lists.
                errorParameters2 = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 1, errorParameters2, 1));
            }
            finally
            {
                // The finally block also runs on every early return, so each Start call is paired
                // with a Finnish call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finnish);
            }
            return lReturnCode;
        }

        /// <summary>
        /// Returns Successfull only when SYS_CONFIG holds a non-empty ORG_EMAIL and ValidateOTP
        /// returns anything other than Failed. Otherwise it returns Unknown. A null argument throws
        /// in the try block and is reported as message 1.
        /// </summary>
        private CEnumerator.ReturnCode ValidateEnrollWrenchXchange(EnrollWrenchXchange poEnrollWrenchXchange)
        {
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Unknown;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabaseManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
  
            OTPAuthentication oOTPAuthentication = null;

            
            List<string> errorParameters = null;
            // Receives the ORG_EMAIL value, which later serves as the OTP authentication id.
            string sOrganisationName = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Check if organisation details present in CONFIGURATION
                if(oDatabaseManager.GetFieldValue<string>("SYS_CONFIG", "ORG_EMAIL", ref sOrganisationName) != CEnumerator.ReturnCode.Successfull || sOrganisationName == null || sOrganisationName.Length == 0 )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 3));
                    return lReturnCode;
                }

                // Validate OTP
                CUtility oUtilities = new CUtility(ref moBaton);

                oOTPAuthentication = new OTPAuthentication();

                oOTPAuthentication.OTP = poEnrollWrenchXchange.OTP;
                oOTPAuthentication.OBJECT_ID = -1;
                oOTPAuthentication.OBJECT_TYPE = (int)CEnumerator.ProcessType.WRENCHXCHANGE_ENROLLMENT;
                // The OTP is checked against the organisation email, object -1 and the enrollment
                // process type, with UPDATE_STATUS set to SUCCESS.
                oOTPAuthentication.AUTHENTICATION_ID = sOrganisationName;
                oOTPAuthentication.UPDATE_STATUS = (int)CEnumerator.Status.SUCCESS;


                // Only a Failed result blocks enrollment. No message is added here, so any message
                // comes from ValidateOTP.
                if (oUtilities.ValidateOTP(oOTPAuthentication) == CEnumerator.ReturnCode.Failed)
                {
                    return lReturnCode;
                }


                lReturnCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                errorParameters = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 1, errorParameters, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finnish);
            }

            return lReturnCode;
        }

        /// <summary>
        /// Returns Unknown if SYSTEM_ID cannot be read. With an empty system id it skips the API
        /// sync and only reads local details. dataResponse must not be null, because its DataList
        /// is assigned directly; a null makes the catch report message 1.
        /// </summary>
        public CEnumerator.ReturnCode GetWrenchXchangeDetails(DataRequest dataRequest, ref DataResponse dataResponse) 
        {
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Unknown;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabaseManager = new CDBManager(ref moBaton);
            CWebAPIManager oWebAPIManager = new CWebAPIManager(ref moBaton);
            DataResponse oEnrollmentResponse;
            DataSet oParms;

            Dictionary<string, string> lDictionary;

            List<string> errorParameters = null;
            List<List<BaseDataType>> lstWrenchXchangeConfig = null;
            string sSQLQuery = string.Empty;
            string sSystemID = string.Empty;
            Int64 lEnrollStatus = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Get System ID
                if (oDatabaseManager.GetFieldValue<string>("SYS_CONFIG", "SYSTEM_ID", ref sSystemID) != CEnumerator.ReturnCode.Successfull)
                {
                    return lReturnCode;
                }

                if (sSystemID != null && sSystemID.Length > 0)
                {
                    // check for status
                    oEnrollmentResponse = GetWrenchXchangeEnrollmentDetails(sSystemID);
                    if (oEnrollmentResponse.DataList != null && oEnrollmentResponse.DataList.Count > 0 && oEnrollmentResponse.DataList.ContainsKey("XchangeEnrollments"))
                    {
                        lstWrenchXchangeConfig = oEnrollmentResponse.DataList["XchangeEnrollments"];
                        lEnrollStatus = lstWrenchXchangeConfig[0][1].Value;

                        // Update Sys config enable status
                        oParms = new DataSet();
                        // The API status is written to the flag as it is. For example, status 1
                        // stores 1 and status 0 stores 0, so the local flag follows the remote
                        // record.
                        CSQLManager.MakeParm(ref oParms, "WRENCH_XCHANGE_ENABLED", CEnumerator.DBManager.DataTypes.INT, lEnrollStatus.ToString(), CEnumerator.DBManager.DBOperators.EQ);

                        errorParameters = new List<string>();
                        errorParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms));
                        sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, 1001, errorParameters);
                        oDatabaseManager.ExecuteSQL(sSQLQuery);
                    }
               }
                // Fetch details of Wrench Xhange Enabled flage in SYSCONFIG 
                lDictionary = new Dictionary<string, string>();
                // Query 2 runs under the result key WRENCH_XCHANGE_DETAILS, and its DataList is
                // handed back through the ref argument.
                lDictionary.Add("WRENCH_XCHANGE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, 2));
                dataResponse.DataList = oDatabaseManager.GetData(lDictionary, false).DataList;
                lReturnCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                errorParameters = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 1, errorParameters, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finnish);
            }

            return lReturnCode;
        }

        /// <summary>
        /// Performs only the diagnosis Start and Finnish calls and returns Unknown.
        /// </summary>
        private CEnumerator.ReturnCode ValidateGetWrenchXchangeDetails()
        {
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Unknown;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabaseManager = new CDBManager(ref moBaton);
            List<string> errorParameters = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
            }
            catch (Exception ex)
            {
                errorParameters = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 1, errorParameters, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finnish);
            }
            return lReturnCode;
        }

        /// <summary>
        /// Returns null without any API call for a null or empty id. Otherwise it posts a RowKey
        /// filter and returns the response. It throws NucleusException with message 6 when the
        /// response, ProcessDetails or DataList is missing, and with message 1 plus the joined
        /// errors when the first detail reports errors. With no catch, these exceptions reach the
        /// caller after the finally block runs.
        /// </summary>
        public DataResponse GetWrenchXchangeEnrollmentDetails(String sSytemID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabaseManager = new CDBManager(ref moBaton);
            CWebAPIManager oWebAPIManager = new CWebAPIManager(ref moBaton);
            DataResponse oDataResponse = null;
            DataRequest oDataRequest;
            List<string> errorParameters = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (sSytemID != null && sSytemID.Length > 0)
                {
                    // Get current enrollment status of the system from the API
                    oDataRequest = new DataRequest();
                    oDataRequest.Token = GenerateToken(sSytemID, 2);
                    oDataRequest.filterCriteria = new List<FilterCriteria>();
                    // A single condition compares RowKey with the system id. The empty start and
                    // end strings add no grouping around it.
                    oDataRequest.filterCriteria.Add(new FilterCriteria { SL_NO = 0, CONDITION_START1 = "", CONDITION_START2 = "", PROPERTY = "RowKey", PROPERTY_VALUE = sSytemID, DATA_TYPE = 1, OPERATOR = 0, CONDITION_END1 = "", CONDITION_END2 = "" });
                    oDataRequest.sortByProperties = new List<string>() { "RowKey" };
                    oDataResponse = oWebAPIManager.Post<DataRequest, DataResponse>("Enrollment/GetWrenchXchangeEnrollmentDetails", oDataRequest);
                    if (oDataResponse == null  || oDataResponse.ProcessDetails == null || oDataResponse.DataList == null)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 6));
                    }

                    // Indexes ProcessDetails[0] directly, so an empty ProcessDetails list throws
                    // an index exception to the caller.
                    if (oDataResponse.ProcessDetails[0].Errors != null && oDataResponse.ProcessDetails[0].Errors.Count > 0)
                    {
                        errorParameters = new List<string>();
                        errorParameters.Add(string.Join(";", oDataResponse.ProcessDetails[0].Errors.ToArray()));
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, 1, errorParameters, 1));
                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finnish);
            }
            return oDataResponse;
        }

        // Generate token
        private string GenerateToken(string sCode, int iType, int iLoginId = -1)
        {
            string sToken = string.Empty;
            string sLoginId = string.Empty;
            string sTime = string.Empty;
            string sSubLoginId = string.Empty;
            try
            {
                CCryptography moCryptography = new CCryptography(ref moBaton);
                string sUserID = iType.ToString().PadLeft(16);
                sSubLoginId = iLoginId.ToString().PadLeft(16);
                sCode = sCode.PadLeft(64);
                sToken = sUserID + sSubLoginId + sCode;
                // In a .NET custom format "/" is replaced by the current culture's date separator,
                // so the text depends on the thread culture.
                sTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                // The timestamp is passed as the second argument of EncryptString. The same
                // timestamp is then prepended in clear text, and the whole string is encrypted
                // again with the one-argument overload.
                sToken = moCryptography.EncryptString(sToken, sTime);
                sToken = sTime + sToken;
                sToken = moCryptography.EncryptString(sToken);
            }
            finally
            {
            }
            return sToken;
        }

        #endregion

    }
}
