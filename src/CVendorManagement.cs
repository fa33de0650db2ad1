/*
 * Handles the vendor registration workflow. It reserves numeric IDs from a shared counter, writes
 * operation-log rows for registrations and prequalifications, checks and creates one-time guest
 * passwords, and inserts new registration rows after a duplicate-email check. The methods share
 * the moBaton context: it supplies the user and workstation values written to rows, and it
 * collects the messages that explain failures. Most methods report problems by adding a message
 * and returning FAILURE. GetNextId throws instead, so callers that use it rely on their own catch
 * blocks to turn those exceptions into messages. CreateVendorRegistration runs the steps in order:
 * input check, validation, ID reservation, insert, writing the ID back to the caller's header,
 * then logging, which reserves a second ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.VendorManagement;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        #region Private Variables

        /// <summary>
        /// Context handed by ref to every helper this class creates. This code reads its Messages
        /// list, iUserId and msWorkStationID from it.
        /// </summary>
        private CBaton moBaton;
        #endregion

        #region Public Methods

        /// <summary>
        /// Generates IDs for Vendor Management.
        /// </summary>
        /// <param name="eIdentifierType">Identifier type to generate.</param>
        /// <param name="iIdentifierCount">Number of identifiers to generate.</param>
        /// <returns>Identifier</returns>
        public int GetNextId(CEnumerator.VendorManagement.Identifiers eIdentifierType, int iIdentifierCount = 1)
        {
            #region Variables

            // Start and Finish are recorded around the method body, and the finally block
            // guarantees Finish on every exit path.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sSQL = string.Empty;
            string sSchema = string.Empty;
            string sCounter = string.Empty;
            string sCounterSchema = string.Empty;
            string sCounterReference = string.Empty;
            string sData = string.Empty;
            List<string> osSQLParms = null;
            DataTable odtSQL = null;
            int iRecentCounter = -1;
            int iServerID = -1;
            int iId = -1;

            #endregion

            // There is no catch block here, so each NucleusException thrown below, and any other
            // exception, reaches the caller. LogOperation and CreateVendorRegistration catch these
            // and turn them into EXCEPTION_CUSTOM messages.
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                //if any send 1
                if (iIdentifierCount <= 0) iIdentifierCount = 1;

                //Calling Sp only then its exit update transaction
                sCounterReference = "COUNTERS_VENDOR_MANAGEMENT";
                // Each identifier type maps to one counter column within the single
                // COUNTERS_VENDOR_MANAGEMENT reference. The reference, the counter name and the
                // count are passed as positional parameters to the NEXTIDENTIFIERS query.
                if (eIdentifierType == CEnumerator.VendorManagement.Identifiers.VendorRegistration) sCounter = "NEXT_REGISTRATION_ID";
                else if (eIdentifierType == CEnumerator.VendorManagement.Identifiers.RegistrationOperationLog) sCounter = "NEXT_REGISTRATION_OPERATION_LOG_ID";
                else if (eIdentifierType == CEnumerator.VendorManagement.Identifiers.VendorPrequalification) sCounter = "NEXT_PREQUALIFICATION_ID";
                else if (eIdentifierType == CEnumerator.VendorManagement.Identifiers.PrequalificationDetails) sCounter = "NEXT_PREQUALIFICATION_DTL_ID";
                else if (eIdentifierType == CEnumerator.VendorManagement.Identifiers.PrequalificationOperationLog) sCounter = "NEXT_PREQUALIFICATION_OPERATION_LOG_ID";

                osSQLParms = new List<string>
                {
                    sCounterReference,
                    sCounter,
                    iIdentifierCount.ToString()
                };

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorManagement.Queries.NEXTIDENTIFIERS, osSQLParms);

                odtSQL = new DataTable();
                // The reservation query runs through SQLOutOfTrans, not ExecuteSQL. A failed
                // return code and an empty result table are reported with different messages.
                if (!(oDBManager.SQLOutOfTrans(sSQL, ref odtSQL) == CEnumerator.ReturnCode.SUCCESS))
                {
                    throw new NucleusException
                    (
                       CMsgManager.GetMessage
                       (
                           CEnumerator.Modules.WRENCH_OPERATIONAL,
                           CEnumerator.VendorManagement.Messages.ERROR_GENERATING_ID,
                           null
                       )
                    );
                }
                else if (odtSQL == null || odtSQL.Rows.Count <= 0)
                {
                    //Table Data not found.
                    throw new NucleusException
                    (
                         CMsgManager.GetMessage
                         (
                            CEnumerator.Modules.WRENCH_OPERATIONAL,
                            CEnumerator.VendorManagement.Messages.FOUND_RETURN_CODE_BUT_ACTUAL_DATA_NOT_FOUND,
                            null
                         )
                    );
                }

                // Only the first cell of the first row is read. If it does not parse as an int,
                // TryParse leaves iRecentCounter at 0.
                int.TryParse(odtSQL.Rows[0][0].ToString(), out iRecentCounter);
                // With a returned value of 105 and a count of 5, iRecentCounter becomes 100. This
                // number forms the tail of the generated ID.
                iRecentCounter -= iIdentifierCount;

                // A failed lookup and a server ID of zero or less are treated the same way, and
                // both throw.
                if ((oDBManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iServerID) == CEnumerator.ReturnCode.FAILURE) || (iServerID <= 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorManagement.Messages.NATIVE_SERVERID_NOT_FOUND, null));
                }

                // The ID is built as text: server ID, then a literal 0, then the counter. For
                // example, server 3 and counter 100 give "30100", which parses to 30100. If the
                // text overflows int, or the counter is negative (for example "3-05"), TryParse
                // yields 0, and the check below throws.
                int.TryParse(iServerID + "0" + iRecentCounter, out iId);

                // Any ID below 1 throws, so a caller never receives 0 or a negative value from
                // this method.
                if (iId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorRegistration.Messages.VENDOR_REGISTRATION_ID_NOT_GENERATED, null));
                }

                // Only one int is returned, even when iIdentifierCount is above 1. With the
                // numbers above, the caller receives 30100 for the whole reserved count.
                return iId;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                sSQL = null;
                osSQLParms = null;
                odtSQL = null;
            }
        }

        /// <summary>
        /// Logs Vendor Registration and Prequalification operations.
        /// </summary>
        /// <param name="eOperation">Operation to be logged.</param>
        /// <param name="iObjectId">VendorRegistration Id / VendorPrequalification Id.</param>
        /// <param name="sDescription">Log description.</param>
        /// <param name="bPrequalification">Flag to log prequalification operations.</param>
        /// <returns>SUCCESS/FAILURE</returns>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.VendorManagement.Operations eOperation, int iObjectId, string sDescription, bool bPrequalification = false, int iTemplateFileID = -1)
        {
            #region Variables

            // Returns SUCCESS only after the log row is inserted. Every other path adds a message
            // to moBaton and returns FAILURE.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            DataSet oQuerySchema = null;
            List<string> osMessages = null;
            string sQuery = string.Empty;
            int iOperationLogId = 0;

            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // An object ID below 1 is rejected before any ID is reserved or the database is
                // touched.
                if (iObjectId < 1)
                {
                    moBaton.Messages.Add
                    (
                       CMsgManager.GetMessage
                       (
                           CEnumerator.Modules.WRENCH_DATA_ACCESS,
                           CEnumerator.VendorManagement.Messages.VENDORTEMPLATEID_MANDATORY,
                           null
                       )
                    );
                    return eReturnCode;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // The flag selects the target table, the counter and the key column.
                // Prequalification rows go to VENDOR_PREQUALIFICATION_OPERATION_LOG keyed by
                // PREQUALIFICATION_ID. All other rows go to VENDOR_REGISTRATION_OPERATION_LOG
                // keyed by VENDOR_REGISTRATION_ID.
                if (bPrequalification)
                {
                    // The log ID is reserved before the insert is built, so a failed insert below
                    // still uses up that counter value. If GetNextId throws, control goes to the
                    // catch block.
                    iOperationLogId = GetNextId(CEnumerator.VendorManagement.Identifiers.PrequalificationOperationLog);

                    //Insert data
                    CSQLManager.MakeParm(ref oQuerySchema, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iOperationLogId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    // The operation is stored as the enum's integer value, not its name.
                    CSQLManager.MakeParm(ref oQuerySchema, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "PREQUALIFICATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "USER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    // LOG_TIME comes from CTools.GetDate at second accuracy, not from the
                    // database.
                    CSQLManager.MakeParm(ref oQuerySchema, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    // IP_ADDRESS is filled from the baton's workstation ID.
                    CSQLManager.MakeParm(ref oQuerySchema, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);

                    // TEMPLATE_FILE_ID is added only on the prequalification branch, and only when
                    // positive. The default of -1 leaves the column out of the insert.
                    if (iTemplateFileID > 0) CSQLManager.MakeParm(ref oQuerySchema, "TEMPLATE_FILE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iTemplateFileID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);

                    // The statement is built from the table name and the accumulated parameter
                    // set.
                    sQuery = CSQLManager.GetSQL("VENDOR_PREQUALIFICATION_OPERATION_LOG", oQuerySchema);

                    // A failed insert adds ERROR_IN_DATABASE_OPERATION and returns FAILURE. The ID
                    // reserved above is not given back.
                    if (oDBManager.ExecuteSQL(sQuery) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorManagement.Messages.ERROR_IN_DATABASE_OPERATION, null));
                        return eReturnCode;
                    }
                }
                else
                {
                    // Same sequence as the prequalification branch, but it uses the
                    // registration-log counter and has no template-file column.
                    iOperationLogId = GetNextId(CEnumerator.VendorManagement.Identifiers.RegistrationOperationLog);

                    //Insert data
                    CSQLManager.MakeParm(ref oQuerySchema, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iOperationLogId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "VENDOR_REGISTRATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "USER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                    CSQLManager.MakeParm(ref oQuerySchema, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);

                    sQuery = CSQLManager.GetSQL("VENDOR_REGISTRATION_OPERATION_LOG", oQuerySchema);

                    if (oDBManager.ExecuteSQL(sQuery) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorManagement.Messages.ERROR_IN_DATABASE_OPERATION, null));
                        return eReturnCode;
                    }
                }

                // Reached only when the chosen branch's insert returned SUCCESS.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                return eReturnCode;
            }
            catch (Exception oEx)
            {
                // The exception text is carried into the EXCEPTION_CUSTOM message, so the caller
                // sees the cause through moBaton rather than as a thrown exception.
                osMessages = new List<string>();
                osMessages.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_DATA_ACCESS, CEnumerator.ApplicationErrors.EXCEPTION_CUSTOM, osMessages));

                eReturnCode = CEnumerator.ReturnCode.FAILURE;
                return eReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oQuerySchema = null;
                oTools = null;
                osMessages = null;
            }
        }

        /// <summary>
        /// Validation before registering VendorRegistration into the database.
        /// </summary>
        /// <param name="oCreatePassword">Authentication password</param>
        /// <returns>SUCCESS/FAILURE</returns>
        public CEnumerator.ReturnCode ValidateCreateVendorRegistrationPassword(OTPAuthentication oCreatePassword)
        {
            // Checks the supplied password through CUtility.ValidateOTP. It returns SUCCESS only
            // when that call does not report FAILURE.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> osMessages = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            string sOTP = string.Empty;
            string sEmail = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null argument is reported with the vendor-registration null-object message,
                // the same one the registration methods use.
                if (oCreatePassword == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorManagement.Messages.OOBJECT_NULL_VENDORREGISTRATION, null));
                    return eReturnCode;

                }

                // An empty PASSWORD is rejected with its own message. A null PASSWORD throws
                // NullReferenceException here, which the catch block turns into an
                // EXCEPTION_CUSTOM message.
                if (oCreatePassword.PASSWORD.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.SecurityManager.Messages.REGISTRATION_PASSWORD_MANDATORY, osMessages));
                    return eReturnCode;
                }

                CUtility oCUtility = new CUtility(ref moBaton);
                // UPDATE_STATUS is set to 1 on the caller's own object before validation. The
                // change therefore stays visible to the caller after the method returns.
                oCreatePassword.UPDATE_STATUS = 1;
                // On failure this method adds no message of its own and returns FAILURE.
                if (oCUtility.ValidateOTP(oCreatePassword) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                return eReturnCode;
            }
            catch (Exception oEx)
            {
                osMessages = new List<string>();
                osMessages.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.ApplicationErrors.EXCEPTION_CUSTOM, osMessages));

                eReturnCode = CEnumerator.ReturnCode.FAILURE;
                return eReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                osMessages = null;
            }
        }

        /// <summary>
        /// Stores the verified identifier.
        /// </summary>
        /// <param name="oCreatePassword">Authentication password</param>
        /// <returns>SUCCESS/FAILURE</returns>
        public CEnumerator.ReturnCode CreateVendorRegistrationPassword(OTPAuthentication oCreatePassword)
        {
            // Creates a guest password through CUtility.CreateGuestPassword for a vendor
            // registration. It does no password checks of its own apart from the null test.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> osMessages = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            string sOTP = string.Empty;
            string sEmail = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oCreatePassword == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorManagement.Messages.OOBJECT_NULL_VENDORREGISTRATION, null));
                    return eReturnCode;

                }

                CUtility oCUtility = new CUtility(ref moBaton);
                // OBJECT_TYPE is always overwritten with VENDOR_REGISTRATION, whatever the caller
                // set. The change is made on the caller's object.
                oCreatePassword.OBJECT_TYPE = (int)CEnumerator.OTPAuthenticationObjectType.VENDOR_REGISTRATION;

                // A FAILURE result is passed straight through, with no message added here.
                if (oCUtility.CreateGuestPassword(oCreatePassword) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                return eReturnCode;
            }
            catch (Exception oEx)
            {
                osMessages = new List<string>();
                osMessages.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.ApplicationErrors.EXCEPTION_CUSTOM, osMessages));

                eReturnCode = CEnumerator.ReturnCode.FAILURE;
                return eReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                osMessages = null;
            }
        }

        #endregion

        #region Vendor Registration

        /// <summary>
        /// Validations before including VendorRegistration into the database.
        /// </summary>
        /// <param name="oCreateVendorRegistration">VendorRegistration data.</param>
        /// <returns>SUCCESS/FAILURE</returns>
        private CEnumerator.ReturnCode ValidateCreateVendorRegistration(VendorRegistration oCreateVendorRegistration)
        {
            // Private check used by CreateVendorRegistration. It rejects missing input and email
            // addresses that already exist, and it may also modify the header passed in.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> osMessages = null;
            DataSet oQuerySchema = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The authentication ID is the registration email. A missing registration, a
                // missing authentication object, or an empty ID all produce the same null-object
                // message.
                if (oCreateVendorRegistration == null || oCreateVendorRegistration.vendorAuthentication == null || oCreateVendorRegistration.vendorAuthentication.AUTHENTICATION_ID.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorManagement.Messages.OOBJECT_NULL_VENDORREGISTRATION, null));
                    return eReturnCode;

                }

                CUtility oCUtility = new CUtility(ref moBaton);

                // A header with a null OPERATION_ID gets 0 written into it. A null header is left
                // as it is.
                if (oCreateVendorRegistration.vendorRegistrationHeader != null)
                {
                    if (oCreateVendorRegistration.vendorRegistrationHeader.OPERATION_ID == null)
                    {
                        oCreateVendorRegistration.vendorRegistrationHeader.OPERATION_ID = 0;
                    }
                }

                //Check for duplicate email ID
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oQuerySchema = new DataSet();
                // The email is matched by assignment against REG_EMAIL_ID in the
                // VENDOR_REGISTRATION table.
                CSQLManager.MakeParm(ref oQuerySchema, "REG_EMAIL_ID", CEnumerator.DBManager.DataTypes.STRING, oCreateVendorRegistration.vendorAuthentication.AUTHENTICATION_ID, CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                // A count above zero means the email already exists, and EMAILID_ALREADY_EXISTS is
                // reported. A count of zero passes.
                if (oDBManager.GetRowCount("VENDOR_REGISTRATION", "VENDOR_REGISTRATION_ID", oQuerySchema) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_DATA_ACCESS, CEnumerator.VendorManagement.Messages.EMAILID_ALREADY_EXISTS, null));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                return eReturnCode;
            }
            catch (Exception oEx)
            {
                osMessages = new List<string>();
                osMessages.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.ApplicationErrors.EXCEPTION_CUSTOM, osMessages));

                eReturnCode = CEnumerator.ReturnCode.FAILURE;
                return eReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                osMessages = null;
                oQuerySchema = null;
            }
        }

        /// <summary>
        /// Stores the VendorRegistration into the database.
        /// </summary>
        /// <param name="oCreateVendorRegistration">VendorRegistration</param>
        /// <returns>SUCCESS/FAILURE</returns>
        public CEnumerator.ReturnCode CreateVendorRegistration(VendorRegistration oCreateVendorRegistration)
        {
            // Returns SUCCESS only when the registration row is inserted. On success it also sets
            // the caller's header ID and writes a REGISTRATION_INSERT log entry.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> osMessages = null;
            List<string> osQueries = null;
            CTools oTools = null;
            DataSet oQuerySchema = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            string sOTP = string.Empty;
            string sEmail = string.Empty;
            int iRegistrationId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Input with a null object, a null authentication, or an empty email is rejected
                // before the validator and the database are reached.
                if (oCreateVendorRegistration == null || oCreateVendorRegistration.vendorAuthentication == null || oCreateVendorRegistration.vendorAuthentication.AUTHENTICATION_ID.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.VendorManagement.Messages.OOBJECT_NULL_VENDORREGISTRATION, null));
                    return eReturnCode;
                }

                // The validator adds its own messages, so only FAILURE is returned here.
                if (ValidateCreateVendorRegistration(oCreateVendorRegistration) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturnCode;
                }

                // The ID is reserved only after validation passes, so rejected input uses no
                // counter value. If GetNextId throws, control goes to the catch block.
                iRegistrationId = GetNextId(CEnumerator.VendorManagement.Identifiers.VendorRegistration);
                oTools = new CTools(ref moBaton);
                CDBManager oDBManager = new CDBManager(ref moBaton);

                //Insert data
                oQuerySchema = new DataSet();
                CSQLManager.MakeParm(ref oQuerySchema, "VENDOR_REGISTRATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iRegistrationId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                CSQLManager.MakeParm(ref oQuerySchema, "REG_EMAIL_ID", CEnumerator.DBManager.DataTypes.STRING, oCreateVendorRegistration.vendorAuthentication.AUTHENTICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                // Every new row starts in the PASSWORD_VALIDATED status.
                CSQLManager.MakeParm(ref oQuerySchema, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.VendorManagement.VendorRegistrationStatus.PASSWORD_VALIDATED).ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                // The creator and the last editor are the same baton user. The created and edited
                // times come from two separate GetDate calls, both at second accuracy.
                CSQLManager.MakeParm(ref oQuerySchema, "CREATED_BY", CEnumerator.DBManager.DataTypes.NUMERIC, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                CSQLManager.MakeParm(ref oQuerySchema, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                CSQLManager.MakeParm(ref oQuerySchema, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMERIC, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);
                CSQLManager.MakeParm(ref oQuerySchema, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND), CEnumerator.DBManager.DBOperators.ASSIGNMENTOPERATOR);

                osQueries = new List<string>();
                osQueries.Add(CSQLManager.GetSQL("VENDOR_REGISTRATION", oQuerySchema));
                // The single insert is passed as a list of statements to ExecuteSQL.
                if (oDBManager.ExecuteSQL(osQueries) == CEnumerator.ReturnCode.SUCCESS)
                {
                    // The new ID is written back to the caller's header, made when it supplied none.
                    if (oCreateVendorRegistration.vendorRegistrationHeader == null)
                    {
                        oCreateVendorRegistration.vendorRegistrationHeader = new VendorRegistrationHeader();
                    }
                    oCreateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID = iRegistrationId;

                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    // The log entry is written only after the insert succeeds. Its return code is
                    // not assigned to eReturnCode.
                    LogOperation(CEnumerator.VendorManagement.Operations.REGISTRATION_INSERT, iRegistrationId, "Vendor registration created successfully");
                }

                // If the insert fails, FAILURE is returned without a message from this method, and
                // the header is not changed.
                return eReturnCode;
            }
            catch (Exception oEx)
            {
                // Exceptions from validation, ID reservation or the insert all end here as an
                // EXCEPTION_CUSTOM message, and FAILURE is returned.
                osMessages = new List<string>();
                osMessages.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_OPERATIONAL, CEnumerator.ApplicationErrors.EXCEPTION_CUSTOM, osMessages));

                eReturnCode = CEnumerator.ReturnCode.FAILURE;
                return eReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                osMessages = null;
                osQueries = null;
                oTools = null;
                oQuerySchema = null;
            }
        }

        #endregion
    }
}
