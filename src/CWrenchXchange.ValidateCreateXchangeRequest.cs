/*
 * Validates requests against the Xchange settings row, reserves counter-based identifiers, and
 * sends an enrollment one-time password to the organisation's email. Each method calls
 * WrenchDiagnosis with eInbound on entry and eOutbound in its finally block, so the pair runs even
 * on early returns. The ReturnCode methods start at eDEFAULT, add a message to moBaton.Messages on
 * each failed check, and return eSUCCESS only when every check passes; they turn exceptions into a
 * system-error message instead of rethrowing. GetNextId has no catch, so its failures reach the
 * caller as exceptions. GetEnrollWrenchXchangeOTP runs ValidateGetEnrollWrenchXchangeOTP before it
 * generates and mails the password.
 */
using System;
using System.Data;
using System.Linq;
using System.Timers;
using System.Xml.XPath;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Win32;

using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;


namespace PelvaNix
{
    public partial class CWrenchXchange
    {

        /// <summary>
        /// Checks, in order: the object id, the object type, the settings row and its SYSTEM_ID,
        /// the approval status, and for INCOMINGTRANSMITTAL also the transmittal, its parties and
        /// their enrollment. The first failed check stops the method with eDEFAULT. A caller can
        /// tell success only by eSUCCESS; the reason for a failure is in moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCreateXchangeRequest(Wrench_DataContract.WrenchXchange.XchangeDetail xchangeDetails)
        {
            // Every early return hands back this starting value; only the assignment after all
            // checks passes sets eSUCCESS.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.eDEFAULT;
            CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> asArgs = null;
            DataSet poDS = null;
            DataSet oDSSysConfig = null;
            string sSystemName = string.Empty;
            List<string> asSQLBankArgs = null;
            DataSet oDSVerifyObject = null;
            List<string> asSQLBankArgsICAN = null;
            string osSystemId = string.Empty;
            int oiStatus = 0;
            Wrench_DataContract.Utilities.DataRequest oRequest = null;
            Wrench_DataContract.Utilities.DataResponse oResponse = null;
            Wrench_DataContract.Utilities.DataResponse oResponseXchangeEnrollment = null;
            List<List<BaseDataType>> oRows = null;
            bool IsXchangeAuthenticated = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eInbound);

                // If Object Id is blank or not a number.
                if (xchangeDetails == null || xchangeDetails.OBJECT_ID <= 0)
                {
                    // A null request or an OBJECT_ID of zero or below gets the same message as an
                    // undefined object type.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 2));
                    return eRC;
                }

                // Checking if the Object type is valid. Only validate the transmittal id.
                if(!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Objects), xchangeDetails.OBJECT_TYPE))
                {
                    // Any OBJECT_TYPE that is not a defined value of CEnumerator.Objects is
                    // rejected here, before any database call.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 2));
                    return eRC;
                }

                oDSSysConfig = new DataSet();
                // The first row of this query supplies both SYSTEM_ID and WRENCH_XCHANGE_ENABLED,
                // which later checks read.
                oDSSysConfig = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CSQLManager.SQL.ValidateXchangeEnabled));

                if (oDSSysConfig == null || oDSSysConfig.Tables.Count == 0 || oDSSysConfig.Tables[0].Rows.Count == 0)
                {
                    // With no settings row the method returns eDEFAULT without adding any message,
                    // unlike the other failures.
                    return eRC;
                }

                // System id
                sSystemName = oDSSysConfig.Tables[0].Rows[0]["SYSTEM_ID"].ToString();
                // A database NULL becomes an empty string through ToString, so a NULL SYSTEM_ID
                // also fails this check.
                if (sSystemName.Length == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 7));
                    return eRC;
                }

                // Validate at the API level if the xchange is entitled at the system level.
                oRequest = new Wrench_DataContract.Utilities.DataRequest();
                oResponse = new Wrench_DataContract.Utilities.DataResponse();
                GetWrenchXchangeDetails(oRequest, ref oResponse);

                // If the value cannot be parsed, TryParse leaves oiStatus at 0. The check below
                // then passes only if STATUS_WRENCH_XCHANGE_APPROVED also equals 0.
                Int32.TryParse(oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"].ToString(), out oiStatus);

                if (oiStatus != ((int)CEnumerator.State.STATUS_WRENCH_XCHANGE_APPROVED))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 18));
                    return eRC;
                }

                // Validate enrollment for all type of xchange. In the current scope its INCOMINGTRANSMITTAL only.
                asSQLBankArgs = new List<string>();
                asSQLBankArgsICAN = new List<string>();

                // Only incoming transmittals get the checks below; any other defined object type
                // goes straight to eSUCCESS.
                if (xchangeDetails.OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Objects.INCOMINGTRANSMITTAL)
                {
                    oDSVerifyObject = new DataSet();
                    asSQLBankArgs = new List<string>();
                    asSQLBankArgs.Add(xchangeDetails.OBJECT_ID.ToString());

                    oDSVerifyObject = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WRENCH_XCHANGE
                        , (int)CSQLManager.SQL.ValidateXchangeTransmittalActive, asSQLBankArgs));
                    // Only a returned but empty table fails here. A null result or a result with
                    // no tables falls through to the row count below.
                    if (oDSVerifyObject != null && oDSVerifyObject.Tables.Count > 0 && oDSVerifyObject.Tables[0].Rows.Count == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 11));
                        return eRC;
                    }

                    DataSet oDSTransmittal = new DataSet();
                    CSQLManager.MakeParm(ref oDSTransmittal, "TRANS_ID",
                        Wrench_Shared.CEnumerator.DBManager.DataTypes.T_INT,
                        xchangeDetails.OBJECT_ID.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);

                    // Counts TRANSMITTAL_MST rows whose TRANS_ID equals the object id; a count
                    // below MIN_EXISTENCE fails. The message comes from the INCOMING_TRANSMITTAL
                    // module, not WRENCH_XCHANGE.
                    if (oDBManager.GetRowCount("TRANSMITTAL_MST", "TRANS_ID", oDSTransmittal)
                        < Convert.ToInt32(CEnumerator.Validations.MIN_EXISTENCE))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.INCOMING_TRANSMITTAL
                            , (int)CEnumerator.Validations.TRANSMITTAL_VERIFY));

                        return eRC;
                    }

                    asSQLBankArgs = new List<string>();
                    oDSVerifyObject = new DataSet();
                    asSQLBankArgsICAN = new List<string>();
                    asSQLBankArgs.Add(xchangeDetails.OBJECT_ID.ToString());
                    // The parties query takes the object id and this system's SYSTEM_ID as
                    // arguments. It is passed to GetData as a one-item list of statements.
                    asSQLBankArgs.Add(sSystemName);

                    asSQLBankArgsICAN.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CSQLManager.SQL.ValidateXchangePartiesSecureTransmittal, asSQLBankArgs));

                    oDSVerifyObject = oDBManager.GetData(asSQLBankArgsICAN, false);

                    // A transmittal with no party rows fails here, before any enrollment is
                    // checked.
                    if (oDSVerifyObject == null || oDSVerifyObject.Tables.Count == 0 || oDSVerifyObject.Tables[0].Rows.Count == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, (int)CWrenchXchange.Validations.NO_INCOMING_TRANS_PARTIES));

                        return eRC;
                    }

                    // Each party's SYSTEM_ID is checked in turn. If any party's enrollment query
                    // returns an empty table, the whole validation stops with message 10.
                    for (int iIndex = 0; iIndex < oDSVerifyObject.Tables[0].Rows.Count; iIndex++)
                    {
                        osSystemId = oDSVerifyObject.Tables[0].Rows[iIndex]["SYSTEM_ID"].ToString();

                        asSQLBankArgsICAN = new List<string>();
                        oDSSysConfig = new DataSet();
                        asSQLBankArgs = new List<string>();

                        asSQLBankArgs.Add(xchangeDetails.OBJECT_ID.ToString());
                        asSQLBankArgs.Add(osSystemId);

                        asSQLBankArgsICAN.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CSQLManager.SQL.ValidateXchangeEnrollmentSecureTransmittalByType, asSQLBankArgs));

                        oDSSysConfig = oDBManager.GetData(asSQLBankArgsICAN, false);

                        if (oDSSysConfig != null && oDSSysConfig.Tables.Count > 0 && oDSSysConfig.Tables[0].Rows.Count == 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 10));
                            return eRC;
                        }

                        // Enrollment details are looked up by the party's system id, and only the
                        // first row of XchangeEnrollments is inspected.
                        oResponseXchangeEnrollment = GetWrenchXchangeEnrollmentDetails(osSystemId);

                        if (oResponseXchangeEnrollment != null && oResponseXchangeEnrollment.DataList != null && oResponseXchangeEnrollment.DataList.Count > 0
                            && oResponseXchangeEnrollment.DataList.ContainsKey("XchangeEnrollments") && oResponseXchangeEnrollment.DataList["XchangeEnrollments"].Count > 0)
                        {
                            oRows = oResponseXchangeEnrollment.DataList["XchangeEnrollments"];

                            // The second column of that row must unbox as a long. Any other boxed
                            // type throws InvalidCastException, which the catch turns into a
                            // system-error message. The flag is never reset inside the loop, so
                            // one party with an ACTIVE status is enough to pass.
                            if ((long)oRows[0][1].Value == (int)CEnumerator.State.STATUS_ACTIVE)
                            {
                                IsXchangeAuthenticated = true;
                            }
                        }
                    }

                    // Reached only after every party passed the enrollment query; it fails when no
                    // party's first enrollment row was ACTIVE.
                    if (IsXchangeAuthenticated == false)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 19));
                        return eRC;
                    }
                }
                
                // Reached for every request that passed all checks, including object types other
                // than INCOMINGTRANSMITTAL.
                eRC = CEnumerator.ReturnCode.eSUCCESS;
            }
            catch (Exception oExp)
            {
                // The exception text is passed as the single argument of the SYSTEM_ERROR_TMPL
                // message template.
                asArgs = new List<string>();
                asArgs.Add(oExp.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                    , (int)CEnumerator.SystemMessages.SYSTEM_ERROR_TMPL, asArgs));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eOutbound);

                oDBManager = null;
                asSQLBankArgsICAN = null;
                asArgs = null;
                oDSVerifyObject = null;
                poDS = null;
                oDSSysConfig = null;
                asSQLBankArgs = null;
                oRequest = null;
                oResponse = null;
                oResponseXchangeEnrollment = null;
            }

            return eRC;
        }

        /// <summary>
        /// To get the next id for the xchange process.
        /// </summary>
        /// <param name="eIdentifiers">enum of the id type</param>
        /// <param name="iIdentifierCount">Count of super identifiers to be reserved.</param>
        /// <returns></returns>
        public int GetNextId(CEnumerator.WrenchXchange.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            // No catch block: every NucleusException below, and any database exception, propagates
            // to the caller after the finally block has run.
            CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);

            int iReturn = -1;
            int iID = -1;
            int iInstallationID = -1;
            DataTable oDtID = new DataTable();
            List<string> asArgs = null;
            string sSQL = string.Empty;
            string sID = string.Empty;
            string sUnit = string.Empty;
            string sColumnName = string.Empty;
            string sXchangeSubType = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eInbound);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                // A count of zero or below is treated as a request for one identifier.
                if (iIdentifierCount <= 0) {
                    iIdentifierCount = 1;
                }

                // Every identifier kind uses the same counter sub type; only the column differs.
                sXchangeSubType = "COUNTERS_WRENCH_XCHANGE";

                // Maps the identifier kind to its counter column. A value outside these four
                // leaves sColumnName empty, and the SQL is still built with it.
                if (eIdentifiers == CEnumerator.WrenchXchange.Identifiers.PROPERTY_MAP_ID)
                {
                    sColumnName = "NEXT_PROPERTY_MAP_ID";
                }
                else if (eIdentifiers == CEnumerator.WrenchXchange.Identifiers.MAP_DTL_ID)
                {
                    sColumnName = "NEXT_MAP_DTL_ID";
                }
                else if (eIdentifiers == CEnumerator.WrenchXchange.Identifiers.XCHANGE_ID)
                {
                    sColumnName = "NEXT_XCHANGE_ID";
                }
                else if (eIdentifiers == CEnumerator.WrenchXchange.Identifiers.XCHANGE_OBJECT_LINK_ID)
                {
                    sColumnName = "NEXT_XCHANGE_OBJECT_LINK_ID";
                }

                asArgs = new List<string>();
                asArgs.Add(sXchangeSubType);
                asArgs.Add(sColumnName);
                asArgs.Add(iIdentifierCount.ToString());
                // The statement receives the sub type, the column and the number of identifiers to
                // reserve, in that order.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.SYSMGMT, (int)CSQLManager.SQL.SetCounterAndIdentifier, asArgs);

                oDtID = new DataTable();
                // A non-success return code is turned into an ERR_ID_GEN exception rather than a
                // return value.
                CEnumerator.ReturnCode eRC = oDBManager.SQLOutOfTrans(sSQL, ref oDtID);

                if (eRC != CEnumerator.ReturnCode.eSUCCESS)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SYSMGMT
                       , (int)CEnumerator.SystemMessages.ERR_ID_GEN));
                }

                // A result with no rows means no identifier was produced and raises ZERO_ID_GEN.
                if (oDtID == null || oDtID.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SYSMGMT
                        , (int)CEnumerator.SystemMessages.ZERO_ID_GEN));
                }

                // Only the first cell of the first row is read. A value that cannot be parsed
                // leaves iID at 0.
                Int32.TryParse(oDtID.Rows[0][0].ToString(), out iID);

                // The reserved count is subtracted from the returned value; for example, a
                // returned 105 with a count of 5 gives 100.
                iID = iID - iIdentifierCount;

                // A failed read of NATIVE_SERVER_ID or a value of zero or below stops the method
                // with INST_ID_VERIFY.
                if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iInstallationID) == CEnumerator.ReturnCode.eFAILURE
                    || iInstallationID <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SYSMGMT
                        , (int)CEnumerator.SystemMessages.INST_ID_VERIFY));
                }

                // Joins the digits of the installation id, a literal 0 and iID into one string, so
                // 3 and 100 give "30100", which parses to 30100. If iID is negative or the joined
                // digits exceed the Int32 range, TryParse fails and iReturn becomes 0.
                Int32.TryParse(iInstallationID + "" + 0 + "" + iID, out iReturn);

                // Rejects a result below 1, which covers the failed parse above.
                if (iReturn < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SYSMGMT
                        , (int)CEnumerator.SystemMessages.ZERO_ID));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eOutbound);

                oDiag = null;
                asArgs = null;
                oDtID = null;
            }

            return iReturn;
        }

        /// <summary>
        /// Validates the Xchange settings, reads the organisation email from SYS_CONFIG, generates
        /// a six-character one-time password for it and queues an email carrying it. The mail is
        /// sent on a background task that is not awaited. eSUCCESS therefore means the mail was
        /// queued, or that framing produced no mail rows; it does not mean the mail was delivered.
        /// </summary>
        public CEnumerator.ReturnCode GetEnrollWrenchXchangeOTP()
        {
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.eDEFAULT;
            CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CMail oMail = new CMail(ref moBaton);
            CMail oMailThread;
            CBaton oBaton = null;

            WrenchOTP oOTP = null;

            List<string> asArgs = null;
            string sEmailAddress = string.Empty;
            MailList oMailList = new Wrench_DataContract.Mail.MailList();
            MailRequest oMailRequest = new MailRequest();
            DataSet oDsMailDetails = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eInbound);

                // Validate this request.
                if (ValidateGetEnrollWrenchXchangeOTP() != CEnumerator.ReturnCode.eSUCCESS)
                {
                    return eRC;
                }

                // Get the sys config details.
                if (oDBManager.GetFieldValue<string>("SYS_CONFIG", "ORG_EMAIL", ref sEmailAddress) != CEnumerator.ReturnCode.eSUCCESS
                    || sEmailAddress == null || sEmailAddress.Length == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                      , (int)CWrenchXchange.Validations.GENERATE_OTP_FAILED));
                    return eRC;
                }

                // Generate the OTP.
                oOTP = new WrenchOTP();
                // The password is tied to the Xchange object type with no specific object id, and
                // its authentication id is the organisation email read above.
                oOTP.OBJECT_ID = (int)CEnumerator.Objects.NONE;
                oOTP.OBJECT_TYPE = (int)CEnumerator.Objects.WRENCH_XCHANGE;
                oOTP.AUTHENTICATION_TYPE = (int)CEnumerator.OtpAuthenticationType.phoneNumber;
                oOTP.AUTHENTICATION_ID = sEmailAddress;
                oOTP.OTP_LENGTH = 6;

                string sOTP = string.Empty;

                // Only an eFAILURE result stops the method; sOTP is filled by reference and is
                // later placed in the mail data.
                if (oUtility.GenerateOTP(oOTP, ref sOTP) == CEnumerator.ReturnCode.eFAILURE)
                {
                    return eRC;
                }

                // Send OTP to Email.
                CMail oMailInstance = new CMail(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                oDsMailDetails = new DataSet();
                oMailList = new MailList();

                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();

                ((ProcessRequest)oMailList).PROCESS_ID = (int)Wrench_Shared.CEnumerator.IncomingTransmittal.Process.OTP_PROCESS;

                Dictionary<string, List<string>> loAdditionalInformation = new Dictionary<string, List<string>>();
                // The generated password travels to the mail template under the key "OTP".
                loAdditionalInformation.Add("OTP", new List<string>() { sOTP });

                oMailList.mailHeader = new MailHeader
                {
                    OBJECT_ID = new List<int>() { oOTP.OBJECT_ID },
                    OPERATION_ID = 128,
                    SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.IncomingTransmittal.Emails.OTP_MAIL_EXTERNAL,
                    EXT_MAIL_TYPE = (int)Wrench_Shared.CEnumerator.Mail.BodyType.ExternalBody,
                    CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.Mail.ContentType.TransmittalEmailTemplateContents,
                    ADDITIONAL_INFORMATION = loAdditionalInformation
                };

                oMailList.mailExternalUsers = new List<MailExternalUser>();
                // The only recipient is the organisation email, in TO mode.
                oMailList.mailExternalUsers.Add(new MailExternalUser
                {
                    EXTERNAL_EMAIL_ID = oOTP.AUTHENTICATION_ID,
                    MAIL_MODE = (int)Wrench_Shared.CEnumerator.Mail.EmailMode.TO
                });

                oMailRequest.mailList.Add(oMailList);

                // Fetching out Email Sub Object Collection and Email Details.
                oMailInstance.FrameMailStructure(oMailRequest, ref oDsMailDetails);

                // Mail is queued only when framing produced at least one row. Otherwise nothing is
                // sent, and the method still returns eSUCCESS.
                if (oDsMailDetails != null 
                    && oDsMailDetails.Tables.Count > 0 
                    && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    // The background mail object is given the baton returned by CopyBaton, not
                    // moBaton itself.
                    oBaton = oUtility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref oBaton);

                    // The task is not awaited, so errors raised while sending never reach this
                    // method's catch block. The method may also return before the send starts.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SEND
                            , ref oDsMailDetails
                            , bFailureMailRequired: true
                            , isFromThread: true);
                    });
                }

                eRC = CEnumerator.ReturnCode.eSUCCESS;
            }
            catch (Exception oExp)
            {
                asArgs = new List<string>();
                asArgs.Add(oExp.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                    , (int)CEnumerator.SystemMessages.SYSTEM_ERROR_TMPL, asArgs));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eOutbound);
            }

            return eRC;
        }

        /// <summary>
        /// Passes only when the settings row exists, SYSTEM_ID and ORG_EMAIL are non-empty, and
        /// WRENCH_XCHANGE_ENABLED is empty or equals STATUS_WRENCH_XCHANGE_NOTAPPROVED. The
        /// in-approval and denied statuses each have their own message; any other status gets
        /// XCHANGE_ENABLED.
        /// </summary>
        private CEnumerator.ReturnCode ValidateGetEnrollWrenchXchangeOTP()
        {
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.eDEFAULT;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            DataSet oDSSysConfig = null;
            List<string> asArgs = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eInbound);

                // Get the sys config details.
                oDSSysConfig = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE
                    , (int)CSQLManager.SQL.ValidateXchangeEnabled));

                // A missing settings row and an empty SYSTEM_ID both report
                // VALIDATE_XCHANGE_ENABLED.
                if (oDSSysConfig == null || oDSSysConfig.Tables.Count == 0 
                    || oDSSysConfig.Tables[0].Rows.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                       , (int)CWrenchXchange.Validations.VALIDATE_XCHANGE_ENABLED));
                    return eRC;
                }

                // System name.
                if (oDSSysConfig.Tables[0].Rows[0]["SYSTEM_ID"] == null
                    || oDSSysConfig.Tables[0].Rows[0]["SYSTEM_ID"].ToString().Length == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                     , (int)CWrenchXchange.Validations.VALIDATE_XCHANGE_ENABLED));
                    return eRC;
                }

                // A NULL column becomes an empty string through ToString, so the length test
                // catches it.
                if (oDSSysConfig.Tables[0].Rows[0]["ORG_EMAIL"] == null
                    || oDSSysConfig.Tables[0].Rows[0]["ORG_EMAIL"].ToString().Length == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                        , (int)CWrenchXchange.Validations.XCHANGE_ENABLED_ORG_EMAIL));
                    return eRC;
                }

                // Validate if Xchange has been turned on.
                if (oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"] != null
                    && oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"].ToString().Length > 0
                    && Convert.ToInt32(oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"].ToString())
                        == (int)CEnumerator.State.STATUS_WRENCH_XCHANGE_IN_APPROVAL)
                {
                    // The length check comes first so that an empty column skips all three status
                    // branches instead of reaching Convert.ToInt32. A non-numeric value throws
                    // FormatException there, which the catch reports as a system error.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                      , (int)CWrenchXchange.Validations.XCHANGE_ENABLED_APPROVAL_PENDING));
                    return eRC;
                }
                // Check if request for xchange was declined. Request him to re-initiate the xchange feature.
                else if (oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"] != null
                    && oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"].ToString().Length > 0
                   && Convert.ToInt32(oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"].ToString()) 
                        == (int)CEnumerator.State.STATUS_WRENCH_XCHANGE_DENIED)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                       , (int)CWrenchXchange.Validations.XCHANGE_ENABLED_REQUEST_DECLINED));
                    return eRC;
                }
                // If its neither 4 or 0, mark it that there has been some issue with the Xchange.
                else if (oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"] != null
                    && oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"].ToString().Length > 0
                   && Convert.ToInt32(oDSSysConfig.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"].ToString())
                        != (int)CEnumerator.State.STATUS_WRENCH_XCHANGE_NOTAPPROVED)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                        , (int)CWrenchXchange.Validations.XCHANGE_ENABLED));
                    return eRC;
                }

                // Reached when the status is empty or equals STATUS_WRENCH_XCHANGE_NOTAPPROVED.
                eRC = CEnumerator.ReturnCode.eSUCCESS;
            }
            catch (Exception oExp)
            {
                asArgs = new List<string>();
                asArgs.Add(oExp.Message);

                // As in the other methods, the exception text becomes the argument of
                // SYSTEM_ERROR_TMPL, and eRC stays eDEFAULT.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE
                    , (int)CEnumerator.SystemMessages.SYSTEM_ERROR_TMPL, asArgs));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eOutbound);
            }

            return eRC;
        }
    }
}
