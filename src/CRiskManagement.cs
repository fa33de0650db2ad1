/*
 * Creates risk register records and operation-log rows in the database, taking new identifiers
 * from a shared risk counter table. Each method calls the diagnostics enter hook first, builds SQL
 * through CSQLManager from named parameters and runs it through CDBManager. It adds user-facing
 * messages to the baton and calls the diagnostics exit hook in its finally block. GetNextId throws
 * on failure; LogOperation and CreateRiskRegister call it inside their try blocks, so its
 * exceptions become a generic message and a Failed return code. CreateRiskRegister runs
 * ValidateCreateRiskRegister first, then allocates an ID, inserts the row and writes an audit
 * entry.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Angular;
using static Wrench_Shared.CEnumerator.Risk;
using static Wrench_Utilities.CDiagnostics;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Shared request context: it supplies the user ID, login name, workstation ID and the
        /// Messages list that these methods add errors and warnings to, and it is handed by ref to
        /// every helper object created here.
        /// </summary>
        private CBaton moBaton;
        public CRiskManagement(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Reserves iIdentifierCount counter values for the given identifier type and returns an ID
        /// made of the native server ID, a zero digit and the counter value. Any failure throws
        /// NucleusException instead of returning a code, so callers must catch it.
        /// </summary>
        public int GetNextId(CEnumerator.Risk.Identifiers eIdentifierType, int iIdentifierCount = 1)
        {
            CDiagnostics oWrenchProcessor = new CDiagnostics(ref moBaton);
            string sSQL = string.Empty,
                   sCounterTable = string.Empty,
                   sCounterIdentifier = string.Empty,
                   sCounterTableIdentifier = string.Empty,
                   sCounterTableSubIdentifier = string.Empty;
            List<string> oParamList = null;
            int iCounterValue = -1,
                iNativeServerId = -1,
                iNativeServerPartialId = -1;
            DataTable oCounterDataTable = null;

            try
            {

                oWrenchProcessor.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WraperEnter);

                CDBManager oSqlManager = new CDBManager(ref moBaton);

                // A zero or negative count is forced to one, so GetNextId(type, 0) behaves like
                // GetNextId(type, 1).
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }

                // Every identifier type draws from the one COUNTERS_RISK table; only the counter
                // name within it changes with the type.
                sCounterTable = "COUNTERS_RISK";

                // Register and master identifiers share the NEXT_RISK_ID counter. An identifier
                // type not matched by any branch below leaves the counter name as an empty string,
                // which is still passed to the query.
                if(eIdentifierType == Identifiers.RISK_REGISTER || eIdentifierType == Identifiers.RISK_MASTER)
                {
                    sCounterTableIdentifier = CEnumerator.Risk.RiskCounter.NEXT_RISK_ID.ToString();
                }
                else if(eIdentifierType == Identifiers.RISK_CATEGORY)
                {
                    sCounterTableIdentifier = CEnumerator.Risk.RiskCounter.NEXT_RISK_CATEGORY_ID.ToString();
                }
                else if (eIdentifierType == Identifiers.RISK_CONSEQUENCE)
                {
                    sCounterTableIdentifier = CEnumerator.Risk.RiskCounter.NEXT_RISK_CONSEQUENCE_ID.ToString();
                }
                else if (eIdentifierType == Identifiers.RISK_ACTION)
                {
                    sCounterTableIdentifier = CEnumerator.Risk.RiskCounter.NEXT_RISK_ACTION_ID.ToString();
                }
                else if (eIdentifierType == Identifiers.RISK_OPERATION_LOG)
                {
                    sCounterTableIdentifier = CEnumerator.Risk.RiskCounter.NEXT_OPERATION_LOG_ID.ToString();
                }
                else if (eIdentifierType == Identifiers.RISK_CONSEQUENCE_ANALYSIS)
                {
                    sCounterTableIdentifier = CEnumerator.Risk.RiskCounter.NEXT_RISK_CONSEQUENCE_ANALYSIS_ID.ToString();
                }
                else if (eIdentifierType == Identifiers.RISK_CAUSE_ANALYSIS)
                {
                    sCounterTableIdentifier = CEnumerator.Risk.RiskCounter.NEXT_RISK_CAUSE_ANALYSIS_ID.ToString();
                }
                else if (eIdentifierType == Identifiers.RISK_REGISTER_RESPONSE)
                {
                    sCounterTableIdentifier = CEnumerator.Risk.RiskCounter.NEXT_RISK_REGISTER_RESPONSE_ID.ToString();
                }


                // The values are added in the order table, counter name, count, and passed to Risk
                // statement 1035 in that order.
                oParamList = new List<string>();
                oParamList.Add(sCounterTable);
                oParamList.Add(sCounterTableIdentifier);
                oParamList.Add(iIdentifierCount.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Risk, 1035, oParamList);

                oCounterDataTable = new DataTable();

                // The counter statement runs outside any transaction; a failed run and an empty
                // result throw with different messages (26 and 32).
                if (oSqlManager.SQLOutOfTrans(sSQL, ref oCounterDataTable) != CEnumerator.ReturnCode.Successful)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Risk, 26));
                }

                if (oCounterDataTable == null || oCounterDataTable.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Risk, 32));
                }

                // The first cell of the first row is taken as the counter value, and if it does
                // not parse, TryParse leaves 0. Subtracting the count steps back by the reserved
                // block size, e.g. a returned 105 with a count of 5 gives 100.
                int.TryParse(oCounterDataTable.Rows[0][0].ToString(), out iCounterValue);
                iCounterValue = iCounterValue - iIdentifierCount;

                //Translating the Machine ID as well as Counter Values to generate the Identifier.
                if (oSqlManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNativeServerId) == CEnumerator.ReturnCode.Failed
                    || iNativeServerId <= 0)
                {
                    // A failed lookup and a server ID of zero or less both throw here, because the
                    // ID below needs a positive leading part.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Risk, 41));
                }

                // The "+ 0" is string concatenation, not addition: the server ID, a literal 0 and
                // the counter value are joined as text and parsed back. For example, server 3 and
                // counter 100 give "30100", which is 30100. A negative counter such as -4 gives
                // "30-4", and a result above int.MaxValue also fails; either way TryParse leaves
                // 0.
                int.TryParse(iNativeServerId.ToString() + 0 + iCounterValue, out iNativeServerPartialId);

                // A parsed value always starts with the positive server ID's digits, so a result
                // below one only happens when the concatenated text failed to parse.
                if (iNativeServerPartialId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Risk, 200));
                }

            } // try
            finally
            {
                // The finally block runs on both a normal return and an exception, so the
                // diagnostic exit still pairs with the enter call when a NucleusException goes up
                // to the caller.
                oWrenchProcessor.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WraperExit);

                oWrenchProcessor = null;

                sSQL = null;
                oParamList = null;
                oCounterDataTable = null;
            } // finally

            return iNativeServerPartialId;
        }

        /// <summary>
        /// Writes one operation-log row for a risk object and reports the outcome through the
        /// return code. Failures, including exceptions from GetNextId, add a message to the baton
        /// and return Failed instead of throwing.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Risk.Operations eOperation, CEnumerator.Objects eObject, int iObjectId, string sDescription)
        {
            CDiagnostics oWrenchProcessor = new CDiagnostics(ref moBaton);

            DataSet oDataSet = null;

            CTools oTools = null;

            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            List<string> oMessageParameters = null;

            string sSQL = string.Empty;
            int iOperationLogID = 0;

            try
            {
                oWrenchProcessor.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WraperEnter);

                // Object IDs below one are rejected before any ID is requested from the counter;
                // the finally block still runs the diagnostic exit.
                if(iObjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation, (Int32)CEnumerator.Risk.OperationModuleMessages.OperationLog_ERR_MODULE_ID_EMPTY_82002));
                    return eReturnCode;
                }

                CDBManager oSqlManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                //generate id from Counters
                iOperationLogID = GetNextId(Identifiers.RISK_OPERATION_LOG, 1);

                // Parameters build up in oDataSet, which starts as null and is passed by ref to
                // each MakeParm call. Each call names one column with its type and value, and
                // GetSQL later builds the statement from the whole set.
                CSQLManager.MakeParm(ref oDataSet, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.Int,
                    iOperationLogID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                CSQLManager.MakeParm(ref oDataSet, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Int,
                    ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.Equals);

                CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int,
                    ((int)eObject).ToString(), CEnumerator.DBManager.DBOperators.Equals);

                CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int,
                    iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Int,
                    moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                CSQLManager.MakeParm(ref oDataSet, "LOG_TIME", CEnumerator.DBManager.DataTypes.Date,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Seconds), CEnumerator.DBManager.DBOperators.Equals);

                CSQLManager.MakeParm(ref oDataSet, "LOG_DESCRIPTION", CEnumerator.DBManager.DataTypes.VarChar,
                    sDescription, CEnumerator.DBManager.DBOperators.Equals);

                CSQLManager.MakeParm(ref oDataSet, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.VarChar,
                    moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                // The revision number is written as a fixed -1 for every log row made here.
                CSQLManager.MakeParm(ref oDataSet, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Int,
                    "-1", CEnumerator.DBManager.DBOperators.Equals);

                // CRUM_RISK objects are keyed by RISK_REGISTER_ID and go to
                // RISK_REGISTER_OPERATION_LOG; every other object type is keyed by RISK_ID and
                // goes to RISK_OPERATION_LOG. This branch and the one below test the same
                // condition and must stay in step, so the key column matches the chosen table.
                if (eObject == CEnumerator.Objects.CRUM_RISK)
                {
                    CSQLManager.MakeParm(ref oDataSet, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Int,
                        iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDataSet, "RISK_ID", CEnumerator.DBManager.DataTypes.Int,
                        iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }

                if (eObject == CEnumerator.Objects.CRUM_RISK)
                {
                    sSQL = CSQLManager.GetSQL("RISK_REGISTER_OPERATION_LOG", oDataSet);
                }
                else
                {
                    sSQL = CSQLManager.GetSQL("RISK_OPERATION_LOG", oDataSet);
                }


                // A failed insert adds message 26 and returns Failed. The log ID already drawn
                // from the counter is not reused.
                if (oSqlManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Risk, 26));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Successful;


            }
            catch (Exception ex)
            {
                // Any exception, including a NucleusException from GetNextId, is reported through
                // message 82001 with the exception text as its parameter.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation,
                                                                        (Int32)CEnumerator.Risk.OperationModuleMessages.OperationLog_ERR_GEN_82001,
                                                                        oMessageParameters));
                eReturnCode = CEnumerator.ReturnCode.Failed;
            } // catch
            finally
            {
                oWrenchProcessor.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WraperExit);

                oWrenchProcessor = null;
                oDataSet = null;
                oTools = null;
                oMessageParameters = null;
            } // finally

            return eReturnCode;
        }
        /// <summary>
        /// Checks whether a register may be created for the request's order: the order must exist
        /// in ORDER_MASTER, and the caller must hold Create rights unless SKIP_EDIT_SECURITY is 1.
        /// It writes no data, returns Successful or Failed and leaves any explanation in the
        /// baton's messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateRiskRegister(RiskRegister oCreateRiskRegister)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oWrenchProcessor = new CDiagnostics(ref moBaton);
            CDBManager oSqlManager = null;
            DataSet oDataSet = null;
            List<string> astrMsgParams = null;
            int iValue = -1;
            bool lbSkipEditSecurity = false;

            try
            {

                oWrenchProcessor.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WraperEnter);

                if (oCreateRiskRegister != null)
                {
                    oSqlManager = new CDBManager(ref moBaton);
                    oDataSet = new DataSet();

                    // ORDER_ID is read with .Value, so a null ORDER_ID throws here and ends in the
                    // catch block's generic message 82001.
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int,
                    oCreateRiskRegister.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);


                    if (oSqlManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation, 11));
                        return eReturnCode;
                    }


                    oDataSet = new DataSet();

                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int,
                    oCreateRiskRegister.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // An existing register for the same order only adds warning 82025; validation
                    // goes on and can still succeed, so a second register for one order gets past
                    // this check. The warning is added when the lookup returns anything other than
                    // NotFound, a failed lookup included, or when it reads a positive value.
                    if (oSqlManager.GetFieldValue("RISK_REGISTER", "ORDER_ID", ref iValue, oDataSet)
                            != CEnumerator.ReturnCode.NotFound || iValue > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation,
                                (Int32)CEnumerator.Risk.OperationModuleMessages.RiskRegister_WRN_ORDER_ALREADY_EXISTS_IN_RISK_REGISTER_82025,
                                astrMsgParams));
                    }

                    // Only an explicit 1 skips the security check; a null or any other value keeps
                    // it.
                    if (oCreateRiskRegister.SKIP_EDIT_SECURITY != null && oCreateRiskRegister.SKIP_EDIT_SECURITY == 1)
                    {
                        lbSkipEditSecurity = true;
                    }

                    //added the security for only callin from the UI, which doesnt send 'SKIP_EDIT_SECURITY'.
                    if (!lbSkipEditSecurity)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        // Any result other than Allow ends validation with Failed, and no message
                        // is added at this point.
                        if (oSecurity.CheckSecurity<CEnumerator.Risk.Security>(CEnumerator.Objects.CRUM_RISK, oCreateRiskRegister.ORDER_ID.Value,
                                                CEnumerator.Risk.Security.Create, moBaton.msLoginName, false)
                                                    != CEnumerator.SecurityAccess.Allow)
                        {                          
                            return eReturnCode;
                        }
                    }

                    eReturnCode = CEnumerator.ReturnCode.Successful;

                }
                else
                {
                    // A null request adds message 82002 and returns Failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation,
                            (Int32)CEnumerator.Risk.OperationModuleMessages.OperationLog_ERR_MODULE_ID_EMPTY_82002));
                }
            } // try
            catch (Exception ex)
            {
                astrMsgParams = new List<string>();
                astrMsgParams.Add(ex.Message);

                // Exceptions, such as the one from a null ORDER_ID, are turned into message 82001
                // with the exception text, and the return code stays Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation,
                                                            (Int32)CEnumerator.Risk.OperationMessages.GEN_82001,
                                                            astrMsgParams));
            } // catch
            finally
            {
                oWrenchProcessor.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WraperExit);

                oWrenchProcessor = null;
                oSqlManager = null;
                oDataSet = null;
                astrMsgParams = null;
            } // finally
            return eReturnCode;
        }

        /// <summary>
        /// Validates the request, allocates a register ID, inserts the RISK_REGISTER row and
        /// records an audit entry. On success the new ID is written back into
        /// oCreateRiskRegister.RISK_REGISTER_ID, so callers read the created key from the object
        /// they passed in. On failure that field is not set, and the method returns Failed.
        /// </summary>
        public CEnumerator.ReturnCode CreateRiskRegister(RiskRegister oCreateRiskRegister)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oWrenchProcessor = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            CTools oTools = null;

            List<string> astrMsgParams = null;
            List<string> astrQueries = null;
            int iRiskRegisterID = -1;
            List<LogDetails> oLogDetail = new List<LogDetails>();
            string sAuditInformation = string.Empty;

            try
            {
                oWrenchProcessor.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WraperEnter);

                if (oCreateRiskRegister != null)
                {

                    // The validator adds its own messages, so a Failed result is returned here
                    // without adding another.
                    if (ValidateCreateRiskRegister(oCreateRiskRegister) == CEnumerator.ReturnCode.Failed)
                    {
                        return eReturnCode;
                    }

                    oTools = new CTools(ref moBaton);
                    astrQueries = new List<string>();

                    // The ID is allocated only after validation passes. GetNextId throws on
                    // failure, and the catch block below turns that into message 82001.
                    iRiskRegisterID = GetNextId(Identifiers.RISK_REGISTER, 1);

                    oDataSet = new DataSet();

                    CSQLManager.MakeParm(ref oDataSet, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Int,
                        iRiskRegisterID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int,
                        oCreateRiskRegister.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    CSQLManager.MakeParm(ref oDataSet, "RISK_REGISTER_REF_NO", CEnumerator.DBManager.DataTypes.VarChar,
                        oCreateRiskRegister.RISK_REGISTER_REF_NO, CEnumerator.DBManager.DBOperators.Equals);

                    //this is optional
                    if (!string.IsNullOrEmpty(oCreateRiskRegister.RISK_REGISTER_REMARKS))
                    {
                        // Null or empty remarks are left out of the parameter set, so no
                        // RISK_REGISTER_REMARKS value is supplied for them.
                        CSQLManager.MakeParm(ref oDataSet, "RISK_REGISTER_REMARKS", CEnumerator.DBManager.DataTypes.VarChar,
                        oCreateRiskRegister.RISK_REGISTER_REMARKS, CEnumerator.DBManager.DBOperators.Equals);
                    }

                    CSQLManager.MakeParm(ref oDataSet, "CREATED_BY", CEnumerator.DBManager.DataTypes.Int,
                        moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // The created and last-edited fields both get the current user and a time at
                    // second accuracy, so a new register starts out marked as last edited by its
                    // creator.
                    CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date,
                        oTools.GetDate(CEnumerator.TimeAccuracy.Seconds), CEnumerator.DBManager.DBOperators.Equals);

                    CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int,
                        moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                        oTools.GetDate(CEnumerator.TimeAccuracy.Seconds), CEnumerator.DBManager.DBOperators.Equals);

                    // The single insert statement is put in a list and run through the list form
                    // of ExecuteSQL.
                    astrQueries.Add(CSQLManager.GetSQL("RISK_REGISTER", oDataSet));

                    CDBManager oSqlManager = new CDBManager(ref moBaton);
                    // If the insert fails, Failed is returned without a message from this method
                    // and no audit entry is written.
                    if (oSqlManager.ExecuteSQL(astrQueries) != CEnumerator.ReturnCode.Successful)
                    {
                        return eReturnCode;
                    }

                    //creating the audit trail
                    sAuditInformation = "Risk Breakdown Structure has been created(Name: " + oCreateRiskRegister.RISK_REGISTER_REF_NO + ")";

                    // The audit detail is gathered into oLogDetail and then passed to
                    // CUtility.LogOperation, not to this class's LogOperation. Neither call's
                    // result is checked, so the method reports Successful once the insert has
                    // succeeded.
                    oTools.AuditChange(oLogDetail, CEnumerator.Objects.CRUM_RISK, iRiskRegisterID, 0,
                        1, CEnumerator.Objects.CRUM_RISK, iRiskRegisterID, 0, "RISK_REGISTER", "RISK_REGISTER_ID",
                       string.Empty, null, sAuditInformation, false);

                    CUtility oUtilityObject = new CUtility(ref moBaton);
                    oUtilityObject.LogOperation(oLogDetail);

                    eReturnCode = CEnumerator.ReturnCode.Successful;
                    // The ID is set on the caller's object only here, after the insert and audit
                    // calls, so a failed creation never exposes an allocated ID.
                    oCreateRiskRegister.RISK_REGISTER_ID = iRiskRegisterID;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation,
                            (Int32)CEnumerator.Risk.OperationModuleMessages.OperationLog_ERR_MODULE_ID_EMPTY_82002));
                }

            }
            catch (Exception ex)
            {
                // Exceptions from validation, ID allocation or parameter building are reported
                // through message 82001 with their text, and the method returns Failed.
                astrMsgParams = new List<string>();
                astrMsgParams.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation,
                                               (Int32)CEnumerator.Risk.OperationMessages.GEN_82001,
                                               astrMsgParams));
            }
            finally
            {
                oWrenchProcessor.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WraperExit);

                oWrenchProcessor = null;
                oDataSet = null;
                astrMsgParams = null;
                oTools = null;
                oLogDetail = null;
            } // finally
            return eReturnCode;
        }
    }
}
