/*
 * Groups further access-control operations that share the moBaton message list and the database
 * helpers. They cover a module licence check, a counter-based id generator, a three-step flow for
 * ending a login session, a lookup of a session's expiry time, and issuing a one-time password for
 * a Windows domain user. Ending a session uses GetSchemaTerminateUserLogin to build the input
 * dataset, ValidateDataTerminateUserLogin to check it, and TerminateUserLogin to pass the login id
 * to ReleaseUsedLicense. The OTP path checks a key, the application credentials and the domain
 * account, then builds the OTP with GenerateOTP and stores it under an id taken from GetNextId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
namespace PelvaNix
{
    public partial class CAccessControl
    {
        //validate license key for the module
        public Wrench_Shared.CEnumerator.ReturnCode ValidateModuleLicense(Wrench_Shared.CEnumerator.Modules eModule, Wrench_Shared.CEnumerator.SubModules eSubModule)
        {

            // The result is Success when the module needs no licence check or when the stored
            // licence lists any of its codes. It stays Failed otherwise, including after an
            // exception.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet oDsMain = null;
            List<string> oParms = null;
            List<string> oLicenseModules = null;
            string sUserId = string.Empty;
            Boolean bModuleLicense = false;
            try
            {
                // With no module given, the module is inferred from the class name of the method
                // two frames up the call stack, which is the caller of whoever called this method.
                // Class names not in this list leave the module Unknown, and an Unknown module
                // later needs no licence.
                if (eModule == Wrench_Shared.CEnumerator.Modules.Unknown)
                {
                    switch (new StackTrace().GetFrame(2).GetMethod().ReflectedType.Name)//CMeeting; CCost; CRiskManagement ; CDefectManagement ; BillOfQuantity ; VendorManagement
                    {
                        case "CMeeting":
                            eModule = Wrench_Shared.CEnumerator.Modules.Meeting;
                            break;
                        case "CCost":
                            eModule = Wrench_Shared.CEnumerator.Modules.Cost;
                            break;
                        case "CRiskManagement":
                            eModule = Wrench_Shared.CEnumerator.Modules.RiskManagement;
                            break;
                        case "CDefectManagement":
                            eModule = Wrench_Shared.CEnumerator.Modules.DefectManagement;
                            break;
                        case "BillOfQuantity":
                            eModule = Wrench_Shared.CEnumerator.Modules.BillOfQuantity; 
                            break;
                        case "VendorManagement":
                            eModule = Wrench_Shared.CEnumerator.Modules.VendorManagement;
                            break;
                        case "Tender":
                            eModule = Wrench_Shared.CEnumerator.Modules.Tender;
                            break;
                        case "CDocument":
                        case "Document":
                            eModule = Wrench_Shared.CEnumerator.Modules.Document;
                            break;
                        case "JointMeasurementSheet":
                            eModule = Wrench_Shared.CEnumerator.Modules.JMS;
                            break;
                        case "RequestForInformation":
                            eModule = Wrench_Shared.CEnumerator.Modules.RFI;
                            break;
                    }
                }

                // Only the listed modules are checked against the licence, and Document is checked
                // only for the meeting attendance sheet sub-module. Any other module, including
                // Meeting even when inferred above, returns Success without reading licence data.
                switch (eModule)
                {
                    case Wrench_Shared.CEnumerator.Modules.Cost:
                    case Wrench_Shared.CEnumerator.Modules.BillOfQuantity:
                    case Wrench_Shared.CEnumerator.Modules.RiskManagement:
                    case Wrench_Shared.CEnumerator.Modules.DefectManagement:
                    case Wrench_Shared.CEnumerator.Modules.VendorManagement:
                    case Wrench_Shared.CEnumerator.Modules.Tender:
                    case Wrench_Shared.CEnumerator.Modules.JMS:
                    case Wrench_Shared.CEnumerator.Modules.RFI:
                        bModuleLicense = true;
                        break;
                    case Wrench_Shared.CEnumerator.Modules.Document:
                        if (eSubModule == Wrench_Shared.CEnumerator.SubModules.MeetingAttendanceSheet)
                        {
                            bModuleLicense = true;
                        }
                        break;
                    default:
                        bModuleLicense = false;
                        break;
                }
                if (bModuleLicense)
                {
                    // The candidate codes are the module's numeric value and, if one is given, the
                    // sub-module's numeric value. For DefectManagement with no sub-module, the
                    // three RM sub-module codes are added instead, so a licence listing any of
                    // them also passes.
                    oLicenseModules = new List<string>();
                    if (eModule != Wrench_Shared.CEnumerator.Modules.Unknown)
                    {
                        oLicenseModules.Add(((int)eModule).ToString());
                    }
                    if (eSubModule != Wrench_Shared.CEnumerator.SubModules.Unknown)
                    {
                        oLicenseModules.Add(((int)eSubModule).ToString());
                    }
                    else
                    {
                        if (eModule == Wrench_Shared.CEnumerator.Modules.DefectManagement) //RISK ASPECT, EFFECT, IMPACT
                        {
                            oLicenseModules.Add(Wrench_Shared.CEnumerator.SubModules.RM_ASPECT.GetHashCode().ToString());
                            oLicenseModules.Add(Wrench_Shared.CEnumerator.SubModules.RM_EFFECT.GetHashCode().ToString());
                            oLicenseModules.Add(Wrench_Shared.CEnumerator.SubModules.RM_IMPACT.GetHashCode().ToString());
                        }
                    }

                    // LICENSED_MODULES is split on commas, and its parts are compared as exact
                    // strings with the candidate codes; one shared code is enough. For example,
                    // candidates "12" and "40" against "5,12" succeed, while a stored " 12" with a
                    // leading space would not match.
                    if ((ReadModuleLicenseDetails(ref oDsMain) == Wrench_Shared.CEnumerator.ReturnCode.Success) &&
                        (oDsMain != null) && (oDsMain.Tables.Count > 0) && (oDsMain.Tables[0].Rows.Count > 0) &&
                        oDsMain.Tables[0].Rows[0]["LICENSED_MODULES"].ToString().Split(',').ToList().Intersect(oLicenseModules).Any())
                    {
                        return Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                    // On a failed check the message list is replaced by a new one. Earlier
                    // messages are discarded, so only the licence message remains.
                    moBaton.Messages = new Wrench_Shared.CMessages();
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreAppMsg.AA1054));
                }
                else
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception eException)
            {
                // An exception is reported as a data exception message with its text, and the
                // method returns Failed.
                oParms = new List<string>();
                oParms.Add(eException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreAppMsg.DataEx1, oParms));
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Leave);
                oDiagnosis = null;
                oParms = null;
                oDsMain = null;
            }
            return eReturnCode;
        }//meth

 
        //internal
        //Get next id for the identifier
        public int GetNextId(Wrench_Shared.CEnumerator.AccessControl.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            // Hands out a server-prefixed id from a SYS_COUNTERS column and holds oLock for the
            // whole call. iIdentifierCount reserves that many values, and a count of zero or less
            // is treated as 1. Exceptions are not caught here; they reach the caller after the
            // lock is released in finally.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataTable oDt = new System.Data.DataTable();
            string sSQL = string.Empty;
            string sColumnName = string.Empty;
            string sNextColumnName = string.Empty;
            string sReturnedValue = string.Empty;
            string sTableName = string.Empty;
            List<string> oParms = null;
            int iNextId = -1;
            int iServerId = -1;
            int iReturnedId = -1;
            try
            {
                // The mutex is taken before any work and released in finally, so only one caller
                // at a time runs the counter query and builds the id.
                oLock.WaitOne();//lock thread for now

                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }
                sTableName = Wrench_Shared.CEnumerator.DBTables.SYS_COUNTERS.ToString();
                // Each identifier kind maps to its own counter column in SYS_COUNTERS, and that
                // column name is passed as a parameter to the counter query.
                if (eIdentifiers == Wrench_Shared.CEnumerator.AccessControl.Identifiers.Token)
                {
                    sColumnName = Wrench_Shared.CEnumerator.DBColumns.NEXT_TOKEN_ID.ToString();
                }
                else if (eIdentifiers == Wrench_Shared.CEnumerator.AccessControl.Identifiers.UserLog)
                {
                    sColumnName = Wrench_Shared.CEnumerator.DBColumns.NEXT_USER_LOG_ID.ToString();
                }
                else if (eIdentifiers == Wrench_Shared.CEnumerator.AccessControl.Identifiers.OTP)
                {
                    sColumnName = Wrench_Shared.CEnumerator.DBColumns.NEXT_OTP_ID.ToString();
                }
                else if (eIdentifiers == Wrench_Shared.CEnumerator.AccessControl.Identifiers.GuestUser)
                {
                    sColumnName = Wrench_Shared.CEnumerator.DBColumns.NEXT_GUEST_USER_ID.ToString();
                }
                else if (eIdentifiers == Wrench_Shared.CEnumerator.AccessControl.Identifiers.GuestLogin)
                {
                    sColumnName = Wrench_Shared.CEnumerator.DBColumns.NEXT_GUEST_LOGIN_ID.ToString();
                }

                oParms = new List<string>();
                oParms.Add(sTableName);
                oParms.Add(sColumnName);
                oParms.Add(iIdentifierCount.ToString());

                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_SQLBank.CEnumerator.AASQL.GetNextId, oParms);

                oDt = new System.Data.DataTable();
            
                // The counter query runs outside a transaction. A failed run or an empty result
                // table throws.
                if (oDBManager.SQLOutOfTrans(sSQL, ref oDt) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA026));
                }
                if (oDt == null || oDt.Rows.Count <= 0)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA032));
                }

                // Subtracting the requested count from the returned value gives the id used. For
                // example, a returned 1250 with a count of 1 gives 1249. A value that does not
                // parse becomes 0 before the subtraction.
                int.TryParse(oDt.Rows[0][0].ToString(), out iNextId);

                iNextId = iNextId - iIdentifierCount;

                // The native server id must be read from SYS_CONFIG without failure and must be
                // positive; otherwise the call throws.
                if (oDBManager.GetFieldValue<int>(TableName: Wrench_Shared.CEnumerator.DBTables.SYS_CONFIG.ToString(), FieldName: Wrench_Shared.CEnumerator.DBColumns.NATIVE_SERVER_ID.ToString(), FieldValue: ref iServerId) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA041));
                }
                else
                {
                    if (iServerId <= 0)
                    {
                        throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA041));
                    }
                }

                // The id is built as text from the server id, a "0" separator and the counter
                // value, then parsed back to an int. Server id 3 and counter 1249 give 301249. A
                // negative counter or a result beyond the int range fails to parse and yields 0,
                // which the check below turns into an exception.
                int.TryParse(iServerId.ToString() + "0" + iNextId, out iReturnedId);

                if (iReturnedId < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA200));
                }
            }
            finally
            {
                oLock.ReleaseMutex();//release thread

                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Leave);
                oDiagnosis = null;
                oDt = null;
                oParms = null;
            }

            return iReturnedId;
        }//meth

        //Interface for end user
        public System.Data.DataSet GetSchemaTerminateUserLogin()
        {
            // Builds the empty input dataset that TerminateUserLogin expects. It holds one
            // INPUT_MAIN table with an integer PROCESS_ID column and a string LOGIN_ID column. The
            // caller adds rows before passing the dataset on.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataTable oDtMain = null;
            System.Data.DataSet oDsInput = null;
            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                //input dataset
                oDtMain = new System.Data.DataTable();
                oDsInput = new System.Data.DataSet();

                oDtMain.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(
                        oDataTable: ref oDtMain
                        , strColumnName: Wrench_Shared.CEnumerator.DBColumns.PROCESS_ID.ToString()
                        , oType: Wrench_Shared.CEnumerator.DBManager.DataTypes.INT
                        , true
                        , true
                        );

                oTools.AddInputDataColumn(
                        oDataTable: ref oDtMain
                        , strColumnName: Wrench_Shared.CEnumerator.DBColumns.LOGIN_ID.ToString()
                        , oType: Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING
                        , true
                        , false
                        );

                oDsInput.Tables.Add(oDtMain);

                // Making PROCESS_ID the primary key means the table rejects two rows with the same
                // process id.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns[Wrench_Shared.CEnumerator.DBColumns.PROCESS_ID.ToString()] };
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Leave);
                oDiagnosis = null;
                oDtMain = null;
            }
            return oDsInput;
        }//meth
        //validate data for terminate user login
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataTerminateUserLogin(System.Data.DataSet oDsInput)
        {
            // Returns Success only when ValidateInputDataTable accepts INPUT_MAIN with PROCESS_ID
            // and LOGIN_ID as both mandatory and key columns. Messages from that validator are
            // collected separately and appended to moBaton in finally, on every path.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;

            string sTableName = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sExistenceColumns = string.Empty;

            List<Wrench_Shared.CMessage> oValidationMessages = null;

            List<string> oParms = null;


            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                //validate input dataset is not null and have data
                if (oDsInput != null)
                {
                    oValidationMessages = new List<Wrench_Shared.CMessage>();
                    // A dataset with no tables only records a message here; the decision still
                    // comes from ValidateInputDataTable below.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA036));
                    }

                    Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sMandatoryColumns = Wrench_Shared.CEnumerator.DBColumns.PROCESS_ID.ToString() + "," +
                        Wrench_Shared.CEnumerator.DBColumns.LOGIN_ID.ToString();
                    sExistenceColumns = Wrench_Shared.CEnumerator.DBColumns.PROCESS_ID.ToString() + "," +
                        Wrench_Shared.CEnumerator.DBColumns.LOGIN_ID.ToString();

                    if ((oTools.ValidateInputDataTable(eModule: Wrench_Shared.CEnumerator.Modules.Core, rlstMessages: ref oValidationMessages, roInput: ref oDsInput, sTableNames: sTableName, sMandatoryColumns: sMandatoryColumns, sKeyColumns: sExistenceColumns)))
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null dataset is reported, and the method returns Failed without calling
                    // the validator.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreAppMsg.DataEx2));
                }
            }
            catch (System.Exception eException)
            {
                oParms = new List<string>();
                oParms.Add(eException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreAppMsg.DataEx1, oParms));
            }
            finally
            {
                if ((oValidationMessages != null) && (oValidationMessages.Count > 0))
                {
                    moBaton.Messages.AddRange(oValidationMessages);
                }
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Leave);
                oDiagnosis = null;
                oValidationMessages = null;
                oParms = null;
            }
            return eReturnCode;
        }//meth

        //UI Mechanics
        //terminate user login
        public Wrench_Shared.CEnumerator.ReturnCode TerminateUserLogin(System.Data.DataSet oDsInput)
        {
            // Ends one login session. The input must hold a non-empty INPUT_MAIN table that passes
            // ValidateDataTerminateUserLogin. The LOGIN_ID of the first row is then handed to
            // ReleaseUsedLicense as a user-invoked logout, and any further rows are not read.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            int iLoginId = -1;

            List<string> oParms = null;
            string sColumnName = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA002));
                    return (eReturnCode);
                }

                //validate data in input dataset
                if (ValidateDataTerminateUserLogin(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }

                // A LOGIN_ID that does not parse becomes 0, because TryParse sets its output to 0
                // on failure.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][Wrench_Shared.CEnumerator.DBColumns.LOGIN_ID.ToString()].ToString(), out iLoginId);

                // Success depends only on ReleaseUsedLicense reporting Success.
                if (ReleaseUsedLicense(iLoginId, Wrench_Shared.CEnumerator.AccessControl.LogOutType.UserInvocation) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception eException)
            {
                oParms = new List<string>();
                oParms.Add(eException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA001, oParms));
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Leave);
                oDiagnosis = null;
                oParms = null;
            }
            return eReturnCode;
        }//meth

        //Internal
        public Wrench_Shared.CEnumerator.ReturnCode GetLoginExpiryTime(int iLoginId, ref DateTime dtLoginExpiryTime)
        {
            // Reads LOGIN_EXPIRY_TIME for a login id into dtLoginExpiryTime. An id below 1 or a
            // missing row adds a message and returns Failed without changing the output.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> oParms = null;
            List<string> oSQL = null;
            string sSQL = string.Empty;
            System.Data.DataSet oDs = null;
            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                if (iLoginId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA002));
                    return (eReturnCode);
                }

                oParms = new List<string>();
                oSQL = new List<string>();

                oDs = new System.Data.DataSet();

                oParms.Add(iLoginId.ToString()); //Login Id
                oSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_SQLBank.CEnumerator.UserSQL.GetLoginExpiryTime, oParms));

                oDs = oDBManager.GetData(oSQL, false);
                if (oDs == null ||
                    oDs.Tables.Count < 1 ||
                    oDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA056));
                    return eReturnCode;
                }
                // The column is converted through its string form, so an empty or unreadable value
                // throws before the assignment. The catch block reports it, and the result stays
                // Failed.
                dtLoginExpiryTime = Convert.ToDateTime(oDs.Tables[0].Rows[0][Wrench_Shared.CEnumerator.DBColumns.LOGIN_EXPIRY_TIME.ToString()].ToString());
                if (dtLoginExpiryTime.ToString("yyyy/MM/dd HH:mm:ss").Length > 0)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception eException)
            {
                oParms = new List<string>();
                oParms.Add(eException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.AccessControl, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA001, oParms));
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Leave);
                oDiagnosis = null;
                oDBManager = null;
                oParms = null;
                oSQL = null;
                oDs = null;
            }
            return eReturnCode;
        }//meth
        #region "Windows Login"

        //UI-Login for windows user
        //Internal -- Get OTP for login for windows user
        public Wrench_Shared.CEnumerator.ReturnCode GetWindowsLoginOTP(string sSecretKey, string sLoginName, string sPassword, string sDomain, string sDomainUser, ref string sOTP)
        {
            // Issues a one-time password for a Windows domain user after three checks, in order.
            // The decrypted secret key must equal a fixed text, the application login name and
            // password must match a user, and a domain account row must exist for sDomain and
            // sDomainUser. sOTP is assigned before the OTP row is stored, so it holds a value even
            // when the insert fails and Failed is returned.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CCryptography oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
            List<string> oParms = null;
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> oSQL = null;
            string sSQL = string.Empty;
            System.Data.DataSet oDs = null;
            string sDomainLoginName = string.Empty;
            string sDomainPassword = string.Empty;
            List<string> oMessageParm;
            System.Data.DataSet oDsOTPParm;
            List<string> oOTPSQL;
            int iOTPId = -1;
            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // Any decrypted key other than the fixed text ends the call with a message, before
                // any database access.
                if ((oCryptography.DecryptString(sSecretKey)) != "TRUSTED KEY FOR WRENCH API")
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA050));
                    return eReturnCode;
                }

                oDs = new System.Data.DataSet();
                oParms = new List<string>();
                oParms.Add(sLoginName);
                oParms.Add(sPassword);

                oDs = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_SQLBank.CEnumerator.AASQL.UserExistence, oParms), false);
                if (oDs == null ||
                    oDs.Tables.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA003));
                    return eReturnCode;
                }

                // As in the application login check, no rows or a LOGIN_COUNT of "0" means the
                // supplied credentials matched no user.
                if (oDs.Tables[0].Rows.Count < 1 ||
                    oDs.Tables[0].Rows[0][Wrench_Shared.CEnumerator.DBColumns.LOGIN_COUNT.ToString()].ToString().Equals("0"))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA051));
                    return eReturnCode;
                }

                oDs = new System.Data.DataSet();
                oParms = new List<string>();
                oParms.Add(sDomain);
                oParms.Add(sDomainUser);

                // The domain lookup supplies the LOGIN_NAME and PASSWORD that feed GenerateOTP.
                // With no row, the message names the domain user that was not found.
                oDs = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_SQLBank.CEnumerator.AASQL.GetDomainPassword, oParms), false);
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    sDomainLoginName = oDs.Tables[0].Rows[0][Wrench_Shared.CEnumerator.DBColumns.LOGIN_NAME.ToString()].ToString();
                    sDomainPassword = oDs.Tables[0].Rows[0][Wrench_Shared.CEnumerator.DBColumns.PASSWORD.ToString()].ToString();
                }
                else
                {
                    oMessageParm = new List<string>();
                    oMessageParm.Add(sDomainUser);
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA038, oMessageParm));
                    return eReturnCode;
                }

                sOTP = GenerateOTP(sDomainLoginName, sDomainPassword, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.MS, false));

                //update SYS_OTP
                oDsOTPParm = new System.Data.DataSet();
                oOTPSQL = new List<string>();
                // GetNextId has no catch of its own, so a failure there reaches the catch below
                // and reports the exception text.
                iOTPId = GetNextId(Wrench_Shared.CEnumerator.AccessControl.Identifiers.OTP);
                Wrench_SQLBank.CSQLManager.MakeParm(oDataSet: ref oDsOTPParm, strParameter: Wrench_Shared.CEnumerator.DBColumns.OTP_ID.ToString(), oDataType: Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, strValue: iOTPId.ToString(), oDBOperator: Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                Wrench_SQLBank.CSQLManager.MakeParm(oDataSet: ref oDsOTPParm, strParameter: Wrench_Shared.CEnumerator.DBColumns.OTP.ToString(), oDataType: Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, strValue: sOTP, oDBOperator: Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                Wrench_SQLBank.CSQLManager.MakeParm(oDataSet: ref oDsOTPParm, strParameter: Wrench_Shared.CEnumerator.DBColumns.CREATED_ON.ToString(), oDataType: Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, strValue: oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.MS, false), oDBOperator: Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                // CREATED_BY records the application login name from the request, not the domain
                // login name.
                Wrench_SQLBank.CSQLManager.MakeParm(oDataSet: ref oDsOTPParm, strParameter: Wrench_Shared.CEnumerator.DBColumns.CREATED_BY.ToString(), oDataType: Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, strValue: sLoginName, oDBOperator: Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                oOTPSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Tables.LOGIN_OTP.ToString(), oDsOTPParm));

                // The parameters are turned into an insert for LOGIN_OTP. A failed run returns
                // Failed with a message.
                if ((oOTPSQL.Count > 0) && (oDBManager.ExecuteSQL(oOTPSQL) != Wrench_Shared.CEnumerator.ReturnCode.Success))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA026));
                    return eReturnCode;
                }
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception eException)
            {
                oParms = new List<string>();
                oParms.Add(eException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.AASystemMsg.AA001, oParms));
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Leave);
                oDiagnosis = null;
                oParms = null;
                oDBManager = null;
                oTools = null;
                oCryptography = null;
                oSQL = null;
                oDs = null;
                oOTPSQL = null;
                oDsOTPParm = null;
            }
            return eReturnCode;
        }//meth

        private string GenerateOTP(string sLoginName, string sPassword, string sDate)
        {
            // Builds the OTP from the login name, the password and a timestamp, using two layers
            // of encryption. There is no catch here, so its exceptions propagate to the caller,
            // which reports them.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            string sOTP = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                // The passed date is checked only for being non-empty; the value actually mixed in
                // is a fresh timestamp read just below.
                if ((sLoginName.Length == 0) || (sDate.Length == 0))
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreAppMsg.DataEx2));
                }

                Wrench_Utilities.CCryptography oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                
                sDate=oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.MS,false);

                // The date and login name are left-padded with spaces to at least 32 characters
                // each, so they form fixed-width fields ahead of the password. Longer values are
                // kept whole.
                sDate = sDate.PadLeft(32);
                sLoginName = sLoginName.PadLeft(32);
                sOTP = sDate + sLoginName + sPassword;
                // A second fresh timestamp becomes the key for the inner encryption. It is then
                // prefixed in plain form to that ciphertext before the outer encryption with the
                // one-argument EncryptString.
                sPassword = oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.MS, false);
                sOTP = oCryptography.EncryptString(sOTP, sPassword); //2nd level
                sOTP = sPassword + sOTP;
                sOTP = oCryptography.EncryptString(sOTP);//1st level

                // An empty encryption result throws instead of returning an empty OTP.
                if ((sOTP.Length == 0))
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Core, (int)Wrench_MessageBank.CEnumerator.CoreSQLMsg.CS026));
                }
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Leave);
                oDiagnosis = null;
            }
            return sOTP;
        }//meth

        #endregion "Windows Login"
    }
}
