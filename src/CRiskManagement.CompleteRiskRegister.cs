/*
 * Validates and completes a risk register inside a database transaction, and validates a register
 * for reopening. CompleteRiskRegister first calls ValidateCompleteRiskRegister, which loads the
 * register's status by ID, checks Edit access and requires the Proposed status. It then opens a
 * transaction, passes each risk of the register that is not Closed to CloseRisk, writes the
 * completed status with the completing user and time, and records an audit entry.
 * ValidateReopenRiskRegister runs the same lookup and access check but requires the Completed
 * status. All three methods report failures by adding error messages to the shared moBaton and
 * returning GeneralError, catching exceptions instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// This method will validate the risk register details of project.
        /// </summary>
        /// <param name="oCompleteRiskRegister"> Defines the Risk Register object to be validated.</param>
        /// <returns>Returns success, if Risk Register object is valid.</returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCompleteRiskRegister(Wrench_DataContract.RiskManagement.RiskRegister oCompleteRiskRegister)
        {
            // Starts as GeneralError and is raised to Success only at the end, when every check
            // passed, so each early return and the catch path report failure.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            Wrench_Utilities.CDiagnostics oDiagLogger = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager;
            DataSet oDS = null;
            List<string> asMessageParameters = null;
            List<string> aoParameter;
            List<Wrench_DataContract.Utilities.SQL> aoSQLs;
            // Holds the parsed register status; Int32.TryParse sets it to 0 when the column value
            // is not numeric, and that 0 is then compared like any other status.
            int iRiskRegisterStatus = -1;
            bool blnIsValidate = true;

            try
            {
                oDiagLogger.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // A null register adds a ParameterNull message and returns GeneralError before any
                // database access.
                if (oCompleteRiskRegister == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                      Wrench_Shared.CEnumerator.DBMessages.ParameterNull, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                aoParameter = new List<string>();
                aoParameter.Add(oCompleteRiskRegister.RISK_REGISTER_ID.ToString());

                aoSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                // The register query is passed through FilterFields with RISK_REGISTER_STATUS, and
                // the row read below is indexed by that same column name.
                aoSQLs.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, Wrench_Shared.CEnumerator.Risk.SQLs.GetRiskRegisterByID), Wrench_Shared.CEnumerator.Risk.FilterFields.RISK_REGISTER_STATUS.ToString()),
                    Parameter = aoParameter
                });

                oDS = new DataSet();
                oDS = oDBManager.GetData(aoSQLs);

                // A missing data set, no table or no row all mean the ID matched no register, and
                // are reported as RiskRegisterNotFound.
                if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                        Wrench_Shared.CEnumerator.Risk.Messages.RiskRegisterNotFound, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return eReturnCode;
                }


                // check security for the logged in user.
                PelvaNix.CSecurity oSecurity = new PelvaNix.CSecurity(ref moBaton);
                // Edit access is checked against the WBS object type using the register ID. A
                // denial only clears blnIsValidate and adds no message here, and the status check
                // below still runs, so both failures can be reported in one call.
                if (oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Risk.Security>(Wrench_Shared.CEnumerator.Objects.WBS,
                    (int)oCompleteRiskRegister.RISK_REGISTER_ID, Wrench_Shared.CEnumerator.Risk.Security.Edit, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.ENABLED)
                {
                    blnIsValidate = false;
                }


                // Only the first row is read, since the lookup is by a single register ID.
                Int32.TryParse(oDS.Tables[0].Rows[0][Wrench_Shared.CEnumerator.Risk.FilterFields.RISK_REGISTER_STATUS.ToString()].ToString(), out iRiskRegisterStatus);

                // Only a register whose status equals Bulletin.Status.Proposed passes; any other
                // value, including 0 from a failed parse, adds RiskRegisterIsNotAccessible.
                if (iRiskRegisterStatus != (int)Wrench_Shared.CEnumerator.Bulletin.Status.Proposed)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                         Wrench_Shared.CEnumerator.Risk.Messages.RiskRegisterIsNotAccessible, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    blnIsValidate = false;
                }

                if (blnIsValidate)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception err)
            {
                // The exception text becomes the single parameter of the Exception message, and
                // eReturnCode stays GeneralError.
                asMessageParameters = new List<string>();
                asMessageParameters.Add(err.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                      Wrench_Shared.CEnumerator.DBMessages.Exception,
                                      asMessageParameters), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
            }
            finally
            {
                // Ending the diagnosis in finally pairs it with the Start call on every exit,
                // including the early returns.
                oDiagLogger.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oDiagLogger = null;
                asMessageParameters = null;
                oDS = null;
                aoParameter = null;
                aoSQLs = null;
            }

            return eReturnCode;
        }


        /// <summary>
        /// This method will close the risk register and ready for audit.
        /// </summary>
        /// <param name="oCompleteRiskRegister">Defines the Risk Register object to be completed.</param>
        /// <returns>Returns success, if Risk Register is completed.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode CompleteRiskRegister(Wrench_DataContract.RiskManagement.RiskRegister oCompleteRiskRegister)
        {
            // eReturnCode and eDBTransactionResult together decide in finally whether the open
            // transaction is committed, rolled back or left alone.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            // Is Success only while a transaction is open and not yet committed or rolled back; it
            // is reset to GeneralError before each commit or rollback, so finally never acts on
            // the same transaction twice.
            Wrench_Shared.CEnumerator.ReturnCode eDBTransactionResult = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            Wrench_Utilities.CDiagnostics oDiagLogger = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_DataContract.RiskManagement.RiskDetail oCloseRisk = null;
            DataSet oTransactionDS = null;
            DataSet oRiskRegisterDS = null;
            int iRiskStatus = -1;

            Wrench_Utilities.CTools oTools = null;
            List<string> asMessageParameters = null;
            List<string> aoParameter;
            List<string> asQuery;
            List<Wrench_DataContract.Utilities.SQL> moSQL;
            string lsSQLSelect = string.Empty;
            string lsSetSql = string.Empty;
            string lsSQLRiskRegisterRefNo = string.Empty;
            List<Wrench_DataContract.Utilities.LogDetails> lLogDetails = new List<Wrench_DataContract.Utilities.LogDetails>();
            string lsMessage = string.Empty;

            try
            {
                oDiagLogger.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                if (oCompleteRiskRegister == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                      Wrench_Shared.CEnumerator.DBMessages.ParameterNull, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                // if validation is not successful, return                   
                if (ValidateCompleteRiskRegister(oCompleteRiskRegister) == Wrench_Shared.CEnumerator.ReturnCode.GeneralError)
                {
                    return eReturnCode;
                }

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // Once this returns Success, any later failure in the try block leaves
                // eDBTransactionResult at Success and eReturnCode at GeneralError, which makes
                // finally roll back.
                eDBTransactionResult = oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Starts);

                // If the transaction could not start, the method returns before any write, and
                // finally neither commits nor rolls back.
                if (eDBTransactionResult == Wrench_Shared.CEnumerator.ReturnCode.GeneralError)
                {
                    return eReturnCode;
                }

                // Set DefultParameters
                aoParameter = new List<string>();
                aoParameter.Add(oCompleteRiskRegister.RISK_REGISTER_ID.ToString());

                lsSQLSelect = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, Wrench_Shared.CEnumerator.Risk.SQLs.GetRiskByRiskRegisterID);
                moSQL = new List<Wrench_DataContract.Utilities.SQL>();
                moSQL.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = lsSQLSelect,
                    Parameter = aoParameter
                });

                oRiskRegisterDS = new DataSet();
                // Loads every risk of the register; an empty result skips the closing loop, and
                // the register is still marked completed.
                oRiskRegisterDS = oDBManager.GetData(moSQL);

                if (oRiskRegisterDS != null && oRiskRegisterDS.Tables.Count > 0 && oRiskRegisterDS.Tables[0].Rows.Count > 0)
                {
                    for (int index = 0; index < oRiskRegisterDS.Tables[0].Rows.Count; index++)
                    {
                        // A RISK_STATUS value that fails to parse is compared as 0.
                        Int32.TryParse(oRiskRegisterDS.Tables[0].Rows[index]["RISK_STATUS"].ToString(), out iRiskStatus);

                        // Risks already Closed are skipped; for example, a register with three
                        // risks of which one is Closed produces two CloseRisk calls.
                        if (iRiskStatus != (int)Wrench_Shared.CEnumerator.Risk.RiskStatus.Closed)
                        {
                            oCloseRisk = new Wrench_DataContract.RiskManagement.RiskDetail();
                            oCloseRisk.risk = new Wrench_DataContract.RiskManagement.Risk();
                            // Only RISK_ID is filled in. The unboxing cast needs the column to
                            // hold an Int32; otherwise an InvalidCastException reaches the catch
                            // block and finally rolls back.
                            oCloseRisk.risk.RISK_ID = (int)oRiskRegisterDS.Tables[0].Rows[index]["RISK_ID"];

                            // The first CloseRisk that returns GeneralError ends the loop and the
                            // method; finally then rolls back the transaction started above.
                            if (CloseRisk(oCloseRisk) == Wrench_Shared.CEnumerator.ReturnCode.GeneralError)
                            {
                                return eReturnCode;
                            }

                        }
                    }
                }

                oTools = new Wrench_Utilities.CTools(ref moBaton);
                // oTransactionDS is still null here and is passed by ref, so the three MakeParm
                // calls work on the same variable that GetSetStatement reads next. The fields set
                // are the Completed register status, the current user ID and the current time from
                // GetDate at hour accuracy.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oTransactionDS, Wrench_Shared.CEnumerator.Risk.Fields.RISK_REGISTER_STATUS.ToString(),
                    Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, ((int)Wrench_Shared.CEnumerator.Risk.RiskRegisterStatus.Completed).ToString());

                Wrench_SQLBank.CSQLManager.MakeParm(ref oTransactionDS, Wrench_Shared.CEnumerator.RFI.Fields.COMPLETED_BY.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, moBaton.iUserId.ToString());

                Wrench_SQLBank.CSQLManager.MakeParm(ref oTransactionDS, Wrench_Shared.CEnumerator.RFI.Fields.COMPLETED_ON.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.HOUR));

                // Builds the SET clause from those parameters, using the client time zone held in
                // moBaton.
                lsSetSql = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oTransactionDS);

                // The update SQL receives two values in this order: the SET clause first, then the
                // register ID.
                aoParameter = new List<string>();
                aoParameter.Add(lsSetSql);
                aoParameter.Add(oCompleteRiskRegister.RISK_REGISTER_ID.ToString());

                asQuery = new List<string>();
                asQuery.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, Wrench_Shared.CEnumerator.Risk.SQLs.UpdateRiskRegisters, aoParameter));

                // A fresh CDBManager is created here. The reference-number lookup, the commit and
                // the commit or rollback in finally all go through this instance rather than the
                // one that started the transaction.
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // If the update does not return Success, no message is added here, eReturnCode
                // stays GeneralError and finally rolls back.
                if (oDBManager.ExecuteSQL(asQuery) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    // Fetch Risk Register reference number
                    oTransactionDS = new DataSet();

                    Wrench_SQLBank.CSQLManager.MakeParm(ref oTransactionDS, Wrench_Shared.CEnumerator.Risk.Fields.RISK_REGISTER_ID.ToString(),
                    Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, oCompleteRiskRegister.RISK_REGISTER_ID.ToString());

                    // Reads RISK_REGISTER_REF_NO from RISK_REGISTER into lsSQLRiskRegisterRefNo. A
                    // failure is reported as RiskRegisterNotFound, and the return makes finally
                    // roll back the status update that already ran.
                    if (oDBManager.GetFieldValue("RISK_REGISTER", Wrench_Shared.CEnumerator.Risk.Fields.RISK_REGISTER_REF_NO.ToString(),
                            ref lsSQLRiskRegisterRefNo, oTransactionDS) == Wrench_Shared.CEnumerator.ReturnCode.GeneralError)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                           Wrench_Shared.CEnumerator.Risk.Messages.RiskRegisterNotFound, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                        return eReturnCode;
                    }

                    // For example, a reference number RR-7 gives "Risk Breakdown Structure has
                    // been completed (Name: RR-7)."
                    lsMessage = "Risk Breakdown Structure has been completed (Name: " + lsSQLRiskRegisterRefNo + ").";

                    // Audit Prepration
                    oTools.AuditChange(lLogDetails, Wrench_Shared.CEnumerator.Objects.CRUM_RISK,
                            (int)oCompleteRiskRegister.RISK_REGISTER_ID, 0, (int)Wrench_Shared.CEnumerator.AuditChange.StatusChange,
                            Wrench_Shared.CEnumerator.Objects.CRUM_RISK, (int)oCompleteRiskRegister.RISK_REGISTER_ID, (int)Wrench_Shared.CEnumerator.RFIOperation.Approve, "", "", "", null, lsMessage);

                    // AuditChange fills lLogDetails with a status-change entry for the register ID
                    // under CRUM_RISK with RFIOperation.Approve, and LogOperation writes that
                    // list.
                    PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                    oUtility.LogOperation(lLogDetails);

                    // Success is set only after the update, the lookup and the audit logging have
                    // all completed.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }

                // Commits when both the work and the transaction are Success. The flag is cleared
                // before the commit, so the commit branch in finally does not run again. If the
                // commit fails, the method returns GeneralError, and finally neither commits nor
                // rolls back because the flag is already cleared.
                if (eReturnCode == Wrench_Shared.CEnumerator.ReturnCode.Success && eDBTransactionResult == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    eDBTransactionResult = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                    if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Commit) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : CompleteRiskRegister" + "\t" + " Transaction Commit Failed");
                        return Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                    }
                }
            }
            catch (Exception err)
            {
                // eReturnCode is GeneralError on every exception path through the try block, so
                // finally rolls back if a transaction is open.
                asMessageParameters = new List<string>();
                asMessageParameters.Add(err.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                      Wrench_Shared.CEnumerator.DBMessages.Exception,
                                      asMessageParameters), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
            }

            finally
            {
                // On success with the transaction still flagged open, finally commits; a failed
                // commit is logged and turns the result into GeneralError.
                if (eReturnCode == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    if (eDBTransactionResult == Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        eDBTransactionResult = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                        if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Commit) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CompleteRiskRegister" + "\t" + " Transaction Commit Failed");
                            eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                        }
                    }
                }
                else if (eDBTransactionResult == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    // On failure with the transaction still flagged open, finally rolls back; a
                    // failed rollback is logged.
                    eDBTransactionResult = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                    if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Rollback) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : CompleteRiskRegister" + "\t" + " Transaction Rollback Failed");
                        // When the try block returned early, the value to return was already
                        // GeneralError; this assignment changes the result only when control falls
                        // through to the final return.
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
                    }
                }
                // The diagnosis ends after any commit or rollback, so the logged span covers the
                // transaction work.
                oDiagLogger.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oDiagLogger = null;
                oDBManager = null;
                oRiskRegisterDS = null;
                asMessageParameters = null;
                oTools = null;
                oCloseRisk = null;
                oTransactionDS = null;
                aoParameter = null;
                asQuery = null;
                moSQL = null;
                lLogDetails = null;
            }

            // Returns the result, which finally may have lowered to GeneralError after a failed
            // commit or rollback.
            return eReturnCode;
        }
        /// <summary>
        /// This method will validate the risk register details of project.
        /// </summary>
        /// <param name="oReopenRiskRegister"> Defines the Risk Register object to be validated.</param>
        /// <returns>Returns success, if Risk Register object is valid.</returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateReopenRiskRegister(Wrench_DataContract.RiskManagement.RiskRegister oReopenRiskRegister)
        {
            // Follows the same pattern as ValidateCompleteRiskRegister: GeneralError until every
            // check passes.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.GeneralError;
            Wrench_Utilities.CDiagnostics oDiagLogger = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager;
            DataSet oDS = null;
            List<string> asMessageParameters = null;
            List<string> aoParameter;
            List<Wrench_DataContract.Utilities.SQL> aoSQLs;
            // Holds the parsed register status; a non-numeric value leaves 0.
            int iClosurestatus = -1;
            bool blnIsValidate = true;

            try
            {
                oDiagLogger.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // A null register adds ParameterNull and returns before any database access.
                if (oReopenRiskRegister == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                      Wrench_Shared.CEnumerator.DBMessages.ParameterNull, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                aoParameter = new List<string>();
                aoParameter.Add(oReopenRiskRegister.RISK_REGISTER_ID.ToString());

                aoSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                aoSQLs.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, Wrench_Shared.CEnumerator.Risk.SQLs.GetRiskRegisterByID), Wrench_Shared.CEnumerator.Risk.FilterFields.RISK_REGISTER_STATUS.ToString()),
                    Parameter = aoParameter
                });

                oDS = new DataSet();
                oDS = oDBManager.GetData(aoSQLs);

                // No data set, no table or no row is reported as RiskRegisterNotFound.
                if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                        Wrench_Shared.CEnumerator.Risk.Messages.RiskRegisterNotFound, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return eReturnCode;
                }


                // check security for the logged in user.
                PelvaNix.CSecurity oSecurity = new PelvaNix.CSecurity(ref moBaton);
                // This is the same Edit check on the WBS object type by register ID as for
                // completion. A denial adds no message here and does not stop the status check.
                if (oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Risk.Security>(Wrench_Shared.CEnumerator.Objects.WBS,
                    (int)oReopenRiskRegister.RISK_REGISTER_ID, Wrench_Shared.CEnumerator.Risk.Security.Edit, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.ENABLED)
                {
                    blnIsValidate = false;
                }


                // Reads the status from the single row returned for the register ID.
                Int32.TryParse(oDS.Tables[0].Rows[0][Wrench_Shared.CEnumerator.Risk.FilterFields.RISK_REGISTER_STATUS.ToString()].ToString(), out iClosurestatus);

                // Reopening requires a status equal to Bulletin.Status.Completed, unlike
                // completion, which requires Proposed; any other value adds
                // RiskRegisterIsNotCompleted.
                if (iClosurestatus != (int)Wrench_Shared.CEnumerator.Bulletin.Status.Completed)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                         Wrench_Shared.CEnumerator.Risk.Messages.RiskRegisterIsNotCompleted, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    blnIsValidate = false;
                }

                if (blnIsValidate)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception err)
            {
                // The exception text is passed as the message parameter, and the result stays
                // GeneralError.
                asMessageParameters = new List<string>();
                asMessageParameters.Add(err.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                      Wrench_Shared.CEnumerator.DBMessages.Exception,
                                      asMessageParameters), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
            }
            finally
            {
                // The diagnosis ends on every exit path, matching the Start call at the top.
                oDiagLogger.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oDiagLogger = null;
                asMessageParameters = null;
                oDS = null;
                aoParameter = null;
                aoSQLs = null;
            }

            return eReturnCode;
        }
    }
}
