/*
 * Validates and performs a change to a risk's serial number within its risk register, and
 * validates add and remove lines for risk register responses. MoveRisk checks its input, then
 * calls ValidateMoveRisk. That call reads the risk's current serial and register, checks modify
 * permission, and tests the requested serial against the same value, zero and the register's
 * highest serial. MoveRisk then reads the detail row again, runs the move query with the register
 * id, old serial and new serial, and on success writes an audit entry. Every method reports
 * problems as messages on moBaton and returns BusinessValidationFailure, including when an
 * exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.RiskManagement;
using Wrench_Radar;
#pragma warning disable
namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region [MoveRisk]

        /// <summary>
        /// Validate Move Risk Value
        /// </summary>
        /// <param name="oMoveRisk"></param>
        /// <returns></returns>
        CEnumerator.ReturnCode ValidateMoveRisk(RiskDetail oMoveRisk)
        {
            // The result starts as failure and becomes Success only at the end, after every check
            // has passed, so early returns and the catch block all report failure.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.BusinessValidationFailure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet odsRiskDetail = null, odsRisk = null;
            List<string> slstString = null;
            List<string> slstParams = null;
            List<SQL> olstSQL = null;
            // These -1 starting values are overwritten below: int.TryParse sets its out value to 0
            // when parsing fails.
            int iSLNoDTL = -1, iRiskDTLCount = -1, iRiskGUID = -1;
            // Collects the outcome of several checks, so one call can add more than one validation
            // message instead of stopping at the first failed check.
            bool bReturnValue = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region[Input Validation]
                // Only the object and its risk are checked here; any exception from reading
                // RISK_ID or SL_NO below is handled by the catch block as a system error.
                if (oMoveRisk == null || oMoveRisk.risk == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.GENERAL.INVALID_INPUT_OBJECT), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    return enmReturnCode;
                }
                #endregion
                oDBManager = new CDBManager(ref moBaton);
                slstParams = new List<string>();
                slstParams.Add(oMoveRisk.risk.RISK_ID.Value.ToString());
                olstSQL = new List<SQL>();
                // This uses the same stored query as MoveRisk, passed through FilterFields with
                // SL_NO and RISK_REGISTER_ID, the two columns read below.
                olstSQL.Add(new SQL()
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)Wrench_SQLBank.RiskManagement_SQL.GET_RISK_REGISTER_DETAILS_FOR_RISK), "SL_NO,RISK_REGISTER_ID"),
                    Parameter = slstParams
                });

                odsRiskDetail = oDBManager.GetData(olstSQL, false);

                // With no detail row there is no current serial or register to compare against, so
                // the method returns at once rather than collecting further messages.
                if (odsRiskDetail == null || odsRiskDetail.Tables.Count < 1 || odsRiskDetail.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.DATABASE.RECORD_MISSING), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    return enmReturnCode;
                }

                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // A denied modify permission sets the result to failure, but no message is added
                // here, so the caller can get a failure with no explanation from this check.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.RISK, oMoveRisk.risk.RISK_ID.Value, CEnumerator.Risk.Security.Modify, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    bReturnValue = false;
                }

                // Only the first row is used; an empty or non-numeric value leaves 0 in the out
                // variable.
                int.TryParse(odsRiskDetail.Tables[0].Rows[0]["SL_NO"].ToString(), out iSLNoDTL);
                int.TryParse(odsRiskDetail.Tables[0].Rows[0]["RISK_REGISTER_ID"].ToString(), out iRiskGUID);

                // validation to check move risk SL no and source risk SL no are same
                if (iSLNoDTL == oMoveRisk.risk.SL_NO.Value)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.RISK_MANAGEMENT.MOVE_RISK_SLAME), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    bReturnValue = false;
                }

                // Serial numbers start at 1, so a requested 0 or a negative value is rejected;
                // this can fire alongside the same-serial check.
                if (oMoveRisk.risk.SL_NO.Value <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.RISK_MANAGEMENT.RISK_SL_NO_MUST_GT_ONE), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    bReturnValue = false;
                }

                // The parameter set filters RISK_REGISTER_DTL by the register found above;
                // ISNULL(MAX(SL_NO),0) gives the register's highest serial, or 0 when it has no
                // rows.
                odsRisk = new DataSet();
                CSQLManager.MakeParm(ref odsRisk, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRiskGUID.ToString());
                // Only a BusinessValidationFailure result from the lookup stops the method here;
                // without the maximum, the upper-bound check below could not run.
                if (oDBManager.GetFieldValue<int>("RISK_REGISTER_DTL", "ISNULL(MAX(SL_NO),0)", ref iRiskDTLCount, odsRisk) == CEnumerator.ReturnCode.BusinessValidationFailure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.UPDATE.DELETE_FAILURE), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    return enmReturnCode;
                }

                // Upper bound of the allowed range 1..max: with a register maximum of 5, a
                // requested serial of 5 passes and 6 is rejected.
                if (oMoveRisk.risk.SL_NO.Value > iRiskDTLCount)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.RISK_MANAGEMENT.RISK_SL_NO_MUST), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    bReturnValue = false;
                }

                // Success needs all of the permission, same-serial, lower-bound and upper-bound
                // checks to have left the flag true.
                if (bReturnValue)
                {
                    enmReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // The exception text is passed as a parameter to the system-error message; the
                // return code stays at failure.
                slstString = new List<string>();
                slstString.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.GENERAL.SYSTEM_ERROR, slstString, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
            }
            finally
            {
                // The finally block also runs on the early returns above, so every entry
                // diagnostic is matched by an exit diagnostic.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                slstString = null;
                odsRiskDetail = null;
                slstParams = null;
                olstSQL = null;
            }
            return enmReturnCode;
        }

        /// <summary>
        /// Move Risk
        /// </summary>
        /// <param name="oMoveRisk"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode MoveRisk(RiskDetail oMoveRisk)
        {
            // Becomes Success only when the move query executes successfully.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.BusinessValidationFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet odsRiskDetail = null;
            List<string> slstString = null, slstParams = null;
            List<string> slstQueries = null;
            List<SQL> olstSQL = null;
            int iSLNo_DTL = -1;
            string sActivity = string.Empty;
            List<LogDetails> olstLogDetails = new List<LogDetails>();
            CTools oCTools = new CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region[Input validation]
                // This guard runs before ValidateMoveRisk, which repeats the same check.
                if (oMoveRisk == null || oMoveRisk.risk == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.GENERAL.INVALID_INPUT_OBJECT), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    return enmReturnCode;
                }
                #endregion
                // ValidateMoveRisk has already added its own messages, so none is added here; only
                // a BusinessValidationFailure result stops the move.
                if (ValidateMoveRisk(oMoveRisk) == CEnumerator.ReturnCode.BusinessValidationFailure)
                    return enmReturnCode;
                oDBManager = new CDBManager(ref moBaton);
                slstParams = new List<string>();
                slstParams.Add(oMoveRisk.risk.RISK_ID.Value.ToString());
                olstSQL = new List<SQL>();
                // The detail row is read again, this time with RISK_NUMBER included for the audit
                // text.
                olstSQL.Add(new SQL()
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)Wrench_SQLBank.RiskManagement_SQL.GET_RISK_REGISTER_DETAILS_FOR_RISK), "SL_NO,RISK_NUMBER,RISK_REGISTER_ID"),
                    Parameter = slstParams
                });

                odsRiskDetail = oDBManager.GetData(olstSQL, false);

                if (odsRiskDetail == null || odsRiskDetail.Tables.Count < 1 || odsRiskDetail.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.DATABASE.RECORD_MISSING), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    return enmReturnCode;
                }

                // The current serial is kept before the update, because it is needed both as a
                // query parameter and in the audit text.
                int.TryParse(odsRiskDetail.Tables[0].Rows[0]["SL_NO"].ToString(), out iSLNo_DTL);
                slstQueries = new List<string>();
                slstParams = new List<string>();

                // RISK_REGISTER_ID is unboxed with a direct cast, unlike SL_NO above; a value that
                // is not a boxed int throws and is reported by the catch block.
                slstParams.Add(((int)odsRiskDetail.Tables[0].Rows[0]["RISK_REGISTER_ID"]).ToString());
                // Parameters are positional: register id, old serial, new serial. For example,
                // register 12, moving from serial 4 to serial 2, gives "12", "4", "2".
                slstParams.Add(iSLNo_DTL.ToString());
                slstParams.Add(oMoveRisk.risk.SL_NO.Value.ToString());

                // GetSQL receives the parameter list here and returns the query text that
                // ExecuteSQL runs.
                slstQueries.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)Wrench_SQLBank.RiskManagement_SQL.MOVE_RISK_BY_DTL_ID, slstParams));

                // If the update does not succeed, the result stays failure, no audit is written,
                // and no message is added here.
                if (oDBManager.ExecuteSQL(slstQueries) == CEnumerator.ReturnCode.Success)
                {
                    enmReturnCode = CEnumerator.ReturnCode.Success;
                    // Example activity text for risk number 17 moved from 4 to 2: "Risk 17 serial
                    // number has been changed from 4 to 2".
                    sActivity = "Risk " + odsRiskDetail.Tables[0].Rows[0]["RISK_NUMBER"].ToString() + " serial number has been changed from " + iSLNo_DTL.ToString() + " to " + oMoveRisk.risk.SL_NO.Value.ToString();

                    // The same olstLogDetails list goes to AuditChange and then to LogOperation,
                    // so the audit entry built from sActivity is logged only in this order.
                    oCTools.AuditChange(olstLogDetails, CEnumerator.Objects.RISK, oMoveRisk.risk.RISK_ID.Value, 0, (int)CEnumerator.Risk.Operations.MOVE_RISK, CEnumerator.Objects.RISK, oMoveRisk.risk.RISK_ID.Value, 1, "", "", "", null, sActivity);
                    CUtility oUtility = new CUtility(ref moBaton);
                    oUtility.LogOperation(olstLogDetails);
                }

            }
            catch (Exception oException)
            {
                slstString = new List<string>();
                slstString.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.GENERAL.SYSTEM_ERROR, slstString, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
            }
            finally
            {

                // Runs on every exit path, including the early returns after input validation and
                // after ValidateMoveRisk.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                slstString = null;
                odsRiskDetail = null;
                slstParams = null;
                slstQueries = null;
                olstSQL = null;
                olstLogDetails = null;
                oCTools = null;
            }
            return enmReturnCode;
        }

        #endregion

        #region [ManageRiskRegisterResponseDetails]


        /// <summary>
        /// Validate Risk Object
        /// </summary>
        /// <param name="oRiskObjects"></param>
        CEnumerator.ReturnCode ValidateManageRiskRegisterResponseDetails(RiskDetail oRiskObjects)
        {
            // Stays at failure unless every add and remove line passes its check.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.BusinessValidationFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> slstString = null;

            List<RiskRegisterResponseDetails> olstCreatedLine = new List<RiskRegisterResponseDetails>();
            List<RiskRegisterResponseDetails> olstRemovedLine = new List<RiskRegisterResponseDetails>();

            DataSet odsValidate = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region[Input validation]
                // A null object, a null list or an empty list of response lines is rejected before
                // any database access.
                if (oRiskObjects == null || oRiskObjects.riskRegisterResponseDetails == null || oRiskObjects.riskRegisterResponseDetails.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.GENERAL.INVALID_INPUT_OBJECT), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                    return enmReturnCode;
                }
                #endregion
                oDBManager = new CDBManager(ref moBaton);

                olstCreatedLine = new List<RiskRegisterResponseDetails>();
                // Only lines whose OPERATION_ID is ADD_RISK_RESPONSE are checked in this loop;
                // remove lines are checked in the next loop.
                olstCreatedLine = oRiskObjects.riskRegisterResponseDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Risk.ResponseDetailsOperations.ADD_RISK_RESPONSE).ToList();
                if (olstCreatedLine != null && olstCreatedLine.Count > 0)
                {

                    for (int i = 0; i < olstCreatedLine.Count; i++)
                    {
                        // A new parameter set is built for each line, so parameters from earlier
                        // lines do not carry over.
                        odsValidate = new DataSet();
                        CSQLManager.MakeParm(ref odsValidate, "RISK_REGISTER_RESPONSE_ID", CEnumerator.DBManager.DataTypes.INTEGER, olstCreatedLine[i].RISK_REGISTER_RESPONSE_ID.ToString());
                        // The check is parameterised by the line's response id and the current
                        // user's id from moBaton.
                        CSQLManager.MakeParm(ref odsValidate, "CREATED_BY", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString());

                        // The first add line whose count is below 1 ends the method, and later
                        // lines are not checked.
                        if (oDBManager.GetRowCount("RISK_REGISTER_RESPONSE_DTL", "RISK_REGISTER_RESPONSE_ID", odsValidate) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.RISK_MANAGEMENT.CANT_CREATE_RISK_RESPONSE), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                            return enmReturnCode;
                        }
                    }

                }

                olstRemovedLine = new List<RiskRegisterResponseDetails>();
                // Remove lines are checked only after every add line has passed, and they get
                // their own CANT_REMOVE_RESPONSE message.
                olstRemovedLine = oRiskObjects.riskRegisterResponseDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.Risk.ResponseDetailsOperations.REMOVE_RISK_RESPONSE).ToList();
                if (olstRemovedLine != null && olstRemovedLine.Count > 0)
                {

                    for (int i = 0; i < olstRemovedLine.Count; i++)
                    {
                        odsValidate = new DataSet();
                        CSQLManager.MakeParm(ref odsValidate, "RISK_REGISTER_RESPONSE_ID", CEnumerator.DBManager.DataTypes.INTEGER, olstRemovedLine[i].RISK_REGISTER_RESPONSE_ID.ToString());
                        CSQLManager.MakeParm(ref odsValidate, "CREATED_BY", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString());

                        // Same count check as for add lines; the first remove line that fails ends
                        // the method.
                        if (oDBManager.GetRowCount("RISK_REGISTER_RESPONSE_DTL", "RISK_REGISTER_RESPONSE_ID", odsValidate) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.RISK_MANAGEMENT.CANT_REMOVE_RESPONSE), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
                            return enmReturnCode;
                        }
                    }

                }

                // Lines with any other operation id are not checked by either loop, so they do not
                // affect this result.
                enmReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception oException)
            {
                slstString = new List<string>();
                slstString.Add(oException.Message);
                // The exception text is passed into the system-error message, and the method still
                // returns failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MY_MODULE, (int)CMsgManager.GENERAL.SYSTEM_ERROR, slstString, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.BusinessValidationError, null, enmReturnCode);
            }
            finally
            {
                // Runs on the early returns too, so the exit diagnostic is always written.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                slstString = null;
            }
            return enmReturnCode;
        }
        #endregion
    }
}
