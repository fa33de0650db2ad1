/*
 * Certifies a vendor registration by turning it into a vendor origin record.
 * CertifyVendorRegistration first calls ValidateCertifyVendorRegistration, which checks the
 * request, that the registration exists, the caller's certify permission and that the
 * registration's status allows certification. It then reads the registration, its property rows
 * and any guest login data in one batch, builds an OriginMaster with specialisation and location
 * links, and saves it through CMaster.ManageOrigin. The new origin ID is written back to the
 * registration along with Certified status. After that a guest login is created, a credentials
 * mail is queued on a background task and the operation is logged. Both methods report problems
 * through moBaton.Messages and signal success only with GoAhead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using PelvaNix;
using Wrench_DataContract;
using Wrench_DataContract.VendorManagement;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;
using Wrench_DataContract.Mail;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        #region Utilities
        /// <summary>
        /// Gatekeeper for CertifyVendorRegistration. It returns GoAhead only when every check
        /// passes: the request and its input data are valid, the registration header row exists,
        /// the caller may certify it, and its status is Approved or UnCertified. Any failed check,
        /// and any exception, leaves the result at NothingProcessed, because GoAhead is assigned
        /// only as the last step of the try block.
        /// </summary>
        CEnumerator.ReturnCode ValidateCertifyVendorRegistration(CertifyVendorRegistration oManageCertifyVendorRegistration)
        {
            // NothingProcessed is the default failure result, so each early return below reports
            // failure without setting it again.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.NothingProcessed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDs = null;
            int iRegistrationStatus = -1;
            string sTerminalId = string.Empty;
            List<string> oErrorParameters = null;
            List<string> oParameters = null;
            List<SQL> oSQls = null;
            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // A null request is rejected before any database work, with the same message used
                // when the registration row is missing.
                if (oManageCertifyVendorRegistration == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    return nReturnCode;
                }

                CUtility oUtility = new CUtility(ref moBaton);
                // ValidateInputData posts its own messages, so nothing is added here when it
                // fails.
                if (oUtility.ValidateInputData(oManageCertifyVendorRegistration) == CEnumerator.ReturnCode.NothingProcessed)
                    return nReturnCode;

                oParameters = new List<string>();
                // VENDOR_REGISTRATION_ID is nullable; reading .Value throws if it is unset, and
                // the catch block then turns that into error message 1.
                oParameters.Add(oManageCertifyVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                oSQls = new List<SQL>();
                oSQls.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.SQLs.SelectVendorRegistrationHdr),
                    Parameter = oParameters
                });
                oDs = new DataSet();
                oDs = oDBManager.GetData(oSQls, false);
                // A null DataSet, no tables or an empty first table all mean the registration ID
                // matched no header row.
                if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    return nReturnCode;
                }

                // Only the login name "ADMIN" skips the per-object certify permission check. Every
                // other user must get Allow from CheckSecurity for this registration ID, or the
                // method returns without adding a message here.
                if (moBaton.msLoginName != "ADMIN")
                {
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.VENDOR_REGISTRATION,
                        oManageCertifyVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value,
                        CEnumerator.VendorManagement.Security.Certify, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                        return nReturnCode;
                }

                // If STATUS is not numeric, TryParse leaves 0. That value then passes the check
                // below only if Approved or UnCertified has that value.
                int.TryParse(oDs.Tables[0].Rows[0]["STATUS"].ToString(), out iRegistrationStatus);
                // Certification is allowed from Approved or UnCertified. Any other status, for
                // example one already Certified, gets message 38.
                if (iRegistrationStatus != (int)CEnumerator.VendorManagement.RegistrationStatus.Approved && iRegistrationStatus != (int)CEnumerator.VendorManagement.RegistrationStatus.UnCertified)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 38), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return nReturnCode;
                }

                nReturnCode = CEnumerator.ReturnCode.GoAhead;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, so the caller sees the
                // reason without the exception escaping.
                oErrorParameters = new List<string>();
                oErrorParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 1, oErrorParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                
            }
            finally
            {
                // The exit trace is written on every path, including the early returns inside the
                // try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oErrorParameters = null;
                oDs = null;
                oParameters = null;
                oSQls = null;
            }

            return nReturnCode;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Turns a validated vendor registration into a vendor origin and marks the registration
        /// Certified. The steps run in a fixed order. The origin is saved first, because its new ID
        /// is needed by the status update and by the guest login. The guest login and the mail run
        /// only after the update succeeds. GoAhead is returned only when the update, the guest
        /// login step and the logging all complete; earlier steps are not undone when a later one
        /// fails.
        /// </summary>
        public CEnumerator.ReturnCode CertifyVendorRegistration(CertifyVendorRegistration oManageCertifyVendorRegistration)
        {
            CMail oMailThread;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.NothingProcessed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CMaster oMaster = new CMaster(ref moBaton);
            DataSet oUpdateParams = null;
            OriginSpecialistaionLink oOriginSpecialisationLink = null;
            OriginLocationLink oOriginLocationLink = null;
            DataSet oDs = null;
            OriginMaster oOriginMaster = null;
            
            string sUpdateStatement = string.Empty;
            string sLogMemo = string.Empty;
            List<string> oErrorParameters = null;
            List<string> oParameters = null;
            List<string> oUpdateParameters = null;
            List<string> oUpdateSQLs = null;
            List<SQL> oSQLs = null;
            CTools oTools = null;
            int iLovId = -1;
            int iOriginId = -1;
            MailList mailList=null;
            MailRequest mailRequest = null;
            DataSet oDsMailDetails = null;
            CBaton oBaton;
            string sAuthenticationId = string.Empty;
            string sPassword = string.Empty;
            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                if (oManageCertifyVendorRegistration == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    return nReturnCode;
                }

                // Validation repeats the header lookup and the security and status checks. Its
                // messages are already in moBaton, so a failure simply returns here.
                if (ValidateCertifyVendorRegistration(oManageCertifyVendorRegistration) == CEnumerator.ReturnCode.NothingProcessed)
                    return nReturnCode;


                // The header and detail queries share one parameter list holding only the
                // registration ID. A new list is built afterwards for the document query, so the
                // first two SQLs keep their single parameter.
                oParameters = new List<string>();
                oParameters.Add(oManageCertifyVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                oSQLs = new List<SQL>();
                oSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.SQLs.SelectVendorRegistrationHdr),
                    Parameter = oParameters
                });
                oSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.SQLs.SelectVendorRegistrationDtl),
                    Parameter = oParameters
                });
                oParameters = new List<string>();
                oParameters.Add(oManageCertifyVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                // SelectGenericDocs is filtered by both the registration ID and the
                // VENDOR_REGISTRATION object type.
                oParameters.Add(((int)CEnumerator.Objects.VENDOR_REGISTRATION).ToString());
                oSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, (int)CEnumerator.Master.SQLs.SelectGenericDocs),
                    Parameter = oParameters
                });

                oDs = new DataSet();
                oDs = oDBManager.GetData(oSQLs, false);
                if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    return nReturnCode;
                }

                // The renaming relies on GetData returning one table per SQL, in the order the
                // SQLs were added: header, detail, then generic documents. Later code looks the
                // tables up by these names.
                oDs.Tables[0].TableName = "VENDOR_REGISTRATION_DTL";
                oDs.Tables[1].TableName = "PROPERTY_INFO";
                oDs.Tables[2].TableName = "GUEST_USER_AUTHENTICATION";

                #region Vendor Header

                oOriginMaster = new OriginMaster();
                // The origin is created as a new vendor with an empty code. GENERATE_CODE asks for
                // the code to be generated, and SKIP_SECURITY skips the origin-level permission
                // check, since certify permission was already checked during validation.
                oOriginMaster.OPERATION_ID = (int)CEnumerator.Masters.Operations.Add;
                oOriginMaster.PROCESS_ID = (int)CEnumerator.Utilities.Process.Save;

                oOriginMaster.ORIGIN_NAME = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["ORGANISATION_NAME"].ToString();
                oOriginMaster.ORIGIN_CODE = string.Empty;
                oOriginMaster.ORIGIN_TYPE = (int)CEnumerator.Master.Origins.Vendor;
                oOriginMaster.ADDRESS1 = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["ADDRESS_1"].ToString();
                oOriginMaster.ADDRESS2 = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["ADDRESS_2"].ToString();
                oOriginMaster.ADDRESS3 = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["ADDRESS_3"].ToString();
                oOriginMaster.CITY = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["CITY"].ToString();
                oOriginMaster.PHONE = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["PHONE_1"].ToString();
                oOriginMaster.MOBILE = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["PHONE_2"].ToString();
                oOriginMaster.FAX = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["FAX"].ToString();
                oOriginMaster.EMAIL = oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["EMAIL"].ToString();
                oOriginMaster.GENERATE_CODE = (int)CEnumerator.Utilities.Generate.Code;
                oOriginMaster.SKIP_SECURITY = (int)CEnumerator.Utilities.SkipSecurity.Skip;

                // Each property row is sorted by its numeric PROPERTY_TYPE. A Specialisation row
                // becomes a specialisation link and a Location row becomes a location link, both
                // inserted with the origin; rows of any other type are ignored. For example, three
                // rows of type Specialisation, Location and something else give one link of each
                // kind.
                if (oDs.Tables.Count > 1 && oDs.Tables["PROPERTY_INFO"].Rows.Count > 0)
                {
                    oOriginMaster.originSpecialistaionLink = new List<OriginSpecialistaionLink>();
                    oOriginMaster.originLocationLink = new List<OriginLocationLink>();
                    for (int i = 0; i < oDs.Tables["PROPERTY_INFO"].Rows.Count; i++)
                    {
                        // A non-numeric PROPERTY_TYPE leaves iLovId at 0, so that row produces a
                        // link only if one of the two property types has that value.
                        int.TryParse(oDs.Tables["PROPERTY_INFO"].Rows[i]["PROPERTY_TYPE"].ToString(), out iLovId);
                        if (iLovId == (int)CEnumerator.Master.PropertyTypeLov.Specialisation)
                        {
                            oOriginSpecialisationLink = new OriginSpecialistaionLink();
                            oOriginSpecialisationLink.OPERATION_ID = ((int)CEnumerator.MasterOpsCode.Insert);
                            // LOV_ID is cast directly, so the column must come back boxed as an
                            // int. Any other type, or DBNull, throws an InvalidCastException that
                            // ends in the catch block.
                            oOriginSpecialisationLink.SPECIALISATION_ID = (int)oDs.Tables["PROPERTY_INFO"].Rows[i]["LOV_ID"];
                            oOriginMaster.originSpecialistaionLink.Add(oOriginSpecialisationLink);
                        }
                        if (iLovId == (int)CEnumerator.Master.PropertyTypeLov.Location)
                        {
                            oOriginLocationLink = new OriginLocationLink();
                            oOriginLocationLink.OPERATION_ID = ((int)CEnumerator.MasterOpsCode.Insert);
                            oOriginLocationLink.LOCATION_ID = (int)oDs.Tables["PROPERTY_INFO"].Rows[i]["LOV_ID"];
                            oOriginMaster.originLocationLink.Add(oOriginLocationLink);
                        }
                    }
                }
                CMaster cmaster = new CMaster(ref moBaton);
                // ManageOrigin answers eRCError (Failure) when it refuses, never NothingProcessed (its gateway caller, GateWay/CMaster.Origins, reads Success)
                if (cmaster.ManageOrigin(oOriginMaster) == CEnumerator.ReturnCode.eRCError)
                    return nReturnCode;
                // The new origin's ID is read back from the same object that was passed to
                // ManageOrigin. It becomes the VENDOR_ID stored on the registration and the owner
                // of the guest login.
                iOriginId = (int)oOriginMaster.ORIGIN_ID;
                #endregion

                oUpdateParams = new DataSet();
                // Four columns are set in one update: STATUS to Certified, VENDOR_ID to the new
                // origin, CERTIFIED_BY to the current user, and CERTIFIED_ON to the current time
                // at second precision. GetSetStatement turns them into a SET clause using the
                // client's time zone.
                CSQLManager.MakeParm(ref oUpdateParams, "STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.VendorManagement.RegistrationStatus.Certified).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oUpdateParams, "VENDOR_ID", CEnumerator.DBManager.DataTypes.Int, iOriginId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oUpdateParams, "CERTIFIED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oUpdateParams, "CERTIFIED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DATETIME), CEnumerator.DBManager.DBOperators.Equal);
                sUpdateStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oUpdateParams);
                oUpdateParameters = new List<string>();
                oUpdateParameters.Add(sUpdateStatement);
                // The update SQL takes two values: the SET clause, then the registration ID that
                // selects the header row.
                oUpdateParameters.Add(oManageCertifyVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                oUpdateSQLs = new List<string>();

                oUpdateSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.SQLs.UpdateVendorRegistrationHdr, oUpdateParameters));
                // If the update does not return GoAhead, the method returns NothingProcessed even
                // though the origin has already been saved.
                if (oDBManager.ExecuteSQL(oUpdateSQLs) == CEnumerator.ReturnCode.GoAhead)
                {
                    #region Guest Authentication
                    // A guest login is created only when the document query returned a row. Only
                    // its first row's AUTHENTICATION_ID and PASSWORD are used, and they are linked
                    // to the new origin as a VENDOR object.
                    if (oDs.Tables.Count > 2 && oDs.Tables["GUEST_USER_AUTHENTICATION"].Rows.Count > 0)
                    {

                        sAuthenticationId = oDs.Tables["GUEST_USER_AUTHENTICATION"].Rows[0]["AUTHENTICATION_ID"].ToString();
                        sPassword = oDs.Tables["GUEST_USER_AUTHENTICATION"].Rows[0]["PASSWORD"].ToString();
                        CUtility cutility = new CUtility(ref moBaton);
                        // A failure here returns NothingProcessed even though the registration is
                        // already marked Certified and the origin exists.
                        // CreateGuestAuthentication answers Failure, never NothingProcessed (CUtility.CreateGuestPassword compares it with -1)
                        if (cutility.CreateGuestAuthentication(iOriginId, CEnumerator.Objects.VENDOR, sAuthenticationId, sPassword) == CEnumerator.ReturnCode.Failure)
                            return nReturnCode;
                    }
                    #endregion

                    #region Mail
                    CMail cMail = new CMail(ref moBaton);
                    mailList = new MailList();
                    mailRequest = new MailRequest();
                    mailRequest.mailList = new List<MailList>();
                    mailList.PROCESS_ID = (int)CEnumerator.Utilities.Process.Send;
                    // The mail targets this registration ID and uses the vendor-login-registration
                    // view with the send-login-credentials sub-option, sent as a plain-text email
                    // template.
                    mailList.mailHeader = new MailHeader()
                    {
                        OBJECT_ID = new List<int>() { oManageCertifyVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value },
                        OPERATION_ID = (int)CEnumerator.Mail.MailViewType.VendorLoginRegistration,
                        SUB_OPERATION_ID = (int)CEnumerator.Mail.MailViewSubOption.SendIndentLoginCredentials,
                        EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.EmailTemplate,
                        CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Text
                    };
                    mailRequest.mailList.Add(mailList);
                    oDsMailDetails = new DataSet();
                    // FrameMailStructure fills oDsMailDetails. An empty or missing result means no
                    // mail is sent, and certification still succeeds.
                    cMail.FrameMailStructure(mailRequest, ref oDsMailDetails);
                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {
                        CUtility cutility = new CUtility(ref moBaton);
                        // The background task gets its own copy of the baton, so its messages and
                        // state stay apart from moBaton, which this call returns with.
                        oBaton = cutility.CopyBaton(moBaton);
                        oMailThread = new CMail(ref oBaton);
                        // The mail is sent without waiting on the task. Its outcome does not
                        // change the return code, and the method may return before the mail is
                        // sent.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.MailSendManagement, ref oDsMailDetails, true, true);
                        });
                    }
                    #endregion

                    // The memo names the organisation from the first returned table, the same
                    // value used as ORIGIN_NAME.
                    sLogMemo = "Vendor registration of " + oDs.Tables["VENDOR_REGISTRATION_DTL"].Rows[0]["ORGANISATION_NAME"].ToString() + " certified succesfuly";
                    LogOperation(CEnumerator.VendorManagement.Operations.Certified, oManageCertifyVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value, sLogMemo, false, -1);

                    // GoAhead is reached only after the update, the optional guest login and the
                    // logging have all run without throwing.
                    nReturnCode = CEnumerator.ReturnCode.GoAhead;
                }
            }
            catch (Exception ex)
            {
                // An exception at any step is reported as message 1 with its text. Work already
                // committed, such as the saved origin or the updated status, stays in place.
                oErrorParameters = new List<string>();
                oErrorParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 1, oErrorParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                
            }
            finally
            {
                // The exit trace runs on every path, including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oErrorParameters = null;
                oUpdateParams = null;
                oOriginSpecialisationLink = null;
                oOriginLocationLink = null;
                oDs = null;
                oOriginMaster = null;
                oParameters = null;
                oUpdateParameters = null;
                oUpdateSQLs = null;
                oSQLs = null;
                oTools = null;
                mailList = null;
                mailRequest = null;
            }

            return nReturnCode;
        }
        #endregion
    }
}
