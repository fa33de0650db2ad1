/*
 * Applies a partial update to one risk-register record and then processes its child collections.
 * It builds a parameter dataset from only the supplied fields, turns it into a SET clause, records
 * an audit entry and runs the update. It then passes the cause, consequence, object, action and
 * response lists to sibling methods, in that order. Audit entries gather in
 * oUpdateRisk.liLogDetails and are written once near the end, after which the risk number is
 * confirmed with the number generator. A failing child section downgrades the result to Warning
 * instead of stopping the update, while exceptions are reported through moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.RiskManagement;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract;
using PelvaNix;
using System.Linq;


namespace PelvaNix
{
    /// <summary>
    /// Contains methods for Risk Management
    /// </summary>
    public partial class CRiskManagement
    {
        /// <summary>
        /// Updates the risk register details
        /// </summary>
        /// <param name="oUpdateRisk"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode UpdateRisk(RiskDetail oUpdateRisk)
        {

            // rc starts as Failure, so leaving through the catch block or an early return without
            // a new value reports Failure.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CNumberGenerator oNumGen = null;
            // bRet records whether every child section succeeded. A failure clears it instead of
            // returning, so the remaining sections still run.
            bool bRet = true;
            CTools oTools = null;
            DataSet oDataset = null;
            List<string> liMsgParams = null;
            List<string> liSQLParams = null;
            List<string> liSQLs = null;
            string sSetSQL = string.Empty;
            string sLogMsg = string.Empty;
            string sRiskNumber = string.Empty;

            try
            {
                // Records entry diagnostics. The finally block records the matching Exit on every
                // path, including the early returns below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A missing request or missing risk is reported with the not-found message and
                // returns before any database object is created.
                if (oUpdateRisk == null || oUpdateRisk.risk == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_REGISTER, RiskRegisterMessages.E2_RISK_NOT_FOUND.GetHashCode()), "");
                    return CEnumerator.ReturnCode.Failure;
                }

                // Validation runs before the dataset is built, so a rejected request sends no SQL.
                if (ValidateUpdateRisk(oUpdateRisk) == CEnumerator.ReturnCode.Failure) { return CEnumerator.ReturnCode.Failure; }

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                oDataset = new DataSet();
                // Each field becomes a parameter only when supplied, so omitted fields keep their
                // stored values. RISK_NUMBER is skipped when empty, but name, description and
                // remarks are tested only for null, so an empty string is still written.
                if (!string.IsNullOrEmpty(oUpdateRisk.risk.RISK_NUMBER)) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_NUMBER, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.RISK_NUMBER); }
                if (oUpdateRisk.risk.RISK_NAME != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_NAME, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.RISK_NAME); }
                if (oUpdateRisk.risk.RISK_DESC != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_DESC, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.RISK_DESC); }
                // Category, approach and owner must also be above zero. For example,
                // RISK_CATEGORY_ID = 0 is treated as not supplied, while RISK_SOURCE_ID = 0 would
                // be written.
                if (oUpdateRisk.risk.RISK_CATEGORY_ID != null && oUpdateRisk.risk.RISK_CATEGORY_ID > 0) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_CATEGORY_ID, CEnumerator.DBManager.DataTypes.INT, oUpdateRisk.risk.RISK_CATEGORY_ID.Value.ToString()); }
                if (oUpdateRisk.risk.RISK_SOURCE_ID != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_SOURCE_ID, CEnumerator.DBManager.DataTypes.INT, oUpdateRisk.risk.RISK_SOURCE_ID.Value.ToString()); }
                if (oUpdateRisk.risk.RISK_DUE_DATE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_DUE_DATE, CEnumerator.DBManager.DataTypes.DATE, oUpdateRisk.risk.RISK_DUE_DATE.Value.ToString()); }
                if (oUpdateRisk.risk.RISK_REMARKS != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_REMARKS, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.RISK_REMARKS); }
                if (oUpdateRisk.risk.RISK_APPROACH != null && oUpdateRisk.risk.RISK_APPROACH > 0) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_APPROACH, CEnumerator.DBManager.DataTypes.INT, oUpdateRisk.risk.RISK_APPROACH.Value.ToString()); }
                // Probability values are sent as FLOAT parameters through their ToString text. The
                // consequence and score values below are sent as strings unchanged.
                if (oUpdateRisk.risk.WORST_PROBABILITY_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.WORST_PROBABILITY_VALUE, CEnumerator.DBManager.DataTypes.FLOAT, oUpdateRisk.risk.WORST_PROBABILITY_VALUE.Value.ToString()); }
                if (oUpdateRisk.risk.NET_PROBABILITY_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.NET_PROBABILITY_VALUE, CEnumerator.DBManager.DataTypes.FLOAT, oUpdateRisk.risk.NET_PROBABILITY_VALUE.Value.ToString()); }
                if (oUpdateRisk.risk.FUTURE_PROBABILITY_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.FUTURE_PROBABILITY_VALUE, CEnumerator.DBManager.DataTypes.FLOAT, oUpdateRisk.risk.FUTURE_PROBABILITY_VALUE.Value.ToString()); }
                if (oUpdateRisk.risk.WORST_CONSEQUENCE_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.WORST_CONSEQUENCE_VALUE, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.WORST_CONSEQUENCE_VALUE); }
                if (oUpdateRisk.risk.NET_CONSEQUENCE_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.NET_CONSEQUENCE_VALUE, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.NET_CONSEQUENCE_VALUE); }
                if (oUpdateRisk.risk.FUTURE_CONSEQUENCE_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.FUTURE_CONSEQUENCE_VALUE, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.FUTURE_CONSEQUENCE_VALUE); }
                if (oUpdateRisk.risk.WORST_SCORE_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.WORST_SCORE_VALUE, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.WORST_SCORE_VALUE); }
                if (oUpdateRisk.risk.NET_SCORE_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.NET_SCORE_VALUE, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.NET_SCORE_VALUE); }
                if (oUpdateRisk.risk.FUTURE_SCORE_VALUE != null) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.FUTURE_SCORE_VALUE, CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.FUTURE_SCORE_VALUE); }
                if (oUpdateRisk.risk.RISK_OWNER != null && oUpdateRisk.risk.RISK_OWNER > 0) { CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_OWNER, CEnumerator.DBManager.DataTypes.INT, oUpdateRisk.risk.RISK_OWNER.Value.ToString()); }
                // The editor id and edit time are added unconditionally, so every update stamps
                // who made it and when, even if no other field was sent.
                CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                // The edit time is taken at minute accuracy with no custom format.
                CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTES, false, CEnumerator.Utilities.CustomDateFormat.NONE));

                //SQL to update risk information
                if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                {
                    // Converts every parameter in oDataset into one SET clause, using the client
                    // time zone for date handling.
                    sSetSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataset);
                    liSQLParams = new List<string>();
                    liSQLParams.Add(sSetSQL);
                    // RISK_ID is read with .Value, so a request without an id throws here and ends
                    // in the catch block with Failure.
                    liSQLParams.Add(oUpdateRisk.risk.RISK_ID.Value.ToString());

                    liSQLs = new List<string>();
                    // The UPDATE_RISK_REGISTER template is filled with the SET clause first and
                    // the risk id second, matching the order of liSQLParams.
                    liSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.RISK_REGISTER, (int)RiskRegisterSQLs.UPDATE_RISK_REGISTER, liSQLParams));

                    // The risk number comes from the request when given. Otherwise it is read from
                    // the main table by RISK_ID, so the log message names the record.
                    if (!string.IsNullOrEmpty(oUpdateRisk.risk.RISK_NUMBER)) { sRiskNumber = oUpdateRisk.risk.RISK_NUMBER; }
                    else
                    {
                        DataSet oRiskRegisterDataset = new DataSet();
                        CSQLManager.MakeParm(ref oRiskRegisterDataset, RiskRegisterFields.RISK_ID, CEnumerator.DBManager.DataTypes.INT, oUpdateRisk.risk.RISK_ID.Value.ToString());
                        oDBManager.GetFieldValue<string>(RiskRegisterFields.MAIN_TABLE, RiskRegisterFields.RISK_NUMBER, ref sRiskNumber, oRiskRegisterDataset);
                    }

                    // This message format is repeated in the object and response sections so all
                    // paths produce the same base audit text.
                    sLogMsg = string.Format("Risk has been updated (Risk Number: {0}).", sRiskNumber);
                    // liLogDetails is replaced with a new list, so any entries the caller placed
                    // in the request are discarded.
                    oUpdateRisk.liLogDetails = new List<LogDetails>();
                    // The audit entry is built from oDataset before the update runs, so it
                    // reflects the submitted parameters.
                    oTools.AuditChange(oUpdateRisk.liLogDetails, CEnumerator.Objects.RISK, oUpdateRisk.risk.RISK_ID.Value, 0, (int)UserActions.ADD_LOG_ENTRY, CEnumerator.Objects.RISK, oUpdateRisk.risk.RISK_ID.Value, 1, RiskRegisterFields.MAIN_TABLE, RiskRegisterFields.RISK_ID, string.Empty, oDataset, sLogMsg, true);

                    // If the update fails, Failure is returned at once. No child section runs and
                    // the collected audit entry is never logged.
                    if (oDBManager.ExecuteSQL(liSQLs) == CEnumerator.ReturnCode.Failure) { return CEnumerator.ReturnCode.Failure; }
                }

                //Manage Cause Analysis Details
                if (oUpdateRisk.riskCauseAnalysis != null && oUpdateRisk.riskCauseAnalysis.Count > 0)
                {
                    // A failed cause analysis only clears bRet. The consequence, object, action
                    // and response sections still run.
                    if (ManageRiskCauseAnalysis(oUpdateRisk) == CEnumerator.ReturnCode.Failure) { bRet = false; }
                }

                //Manage Conscequences Analysis Details
                if (oUpdateRisk.riskConsequenseAnalysis != null && oUpdateRisk.riskConsequenseAnalysis.Count > 0)
                {
                    // Same handling as the cause section: failure clears bRet and processing
                    // continues.
                    if (ManageRiskConsequenceAnalysis(oUpdateRisk) == CEnumerator.ReturnCode.Failure) { bRet = false; }
                }

                //Manage Object Details
                if (oUpdateRisk.riskObjects != null && oUpdateRisk.riskObjects.Count > 0)
                {                    
                    // The base audit entry is added only when the list is still empty, so the
                    // objects and response sections share a single header entry with the main
                    // update.
                    if (oUpdateRisk.liLogDetails.Count < 1)
                    {
                        sLogMsg = string.Format("Risk has been updated (Risk Number: {0}).", sRiskNumber);
                        oUpdateRisk.liLogDetails = new List<LogDetails>();
                        oTools.AuditChange(oUpdateRisk.liLogDetails, CEnumerator.Objects.RISK, oUpdateRisk.risk.RISK_ID.Value, 0, (int)UserActions.ADD_LOG_ENTRY, CEnumerator.Objects.RISK, oUpdateRisk.risk.RISK_ID.Value, 1, RiskRegisterFields.MAIN_TABLE, RiskRegisterFields.RISK_ID, string.Empty, oDataset, sLogMsg, false);
                    }
                    // ManageRiskObjects receives the whole request, including the log list just
                    // prepared.
                    if (ManageRiskObjects(oUpdateRisk) == CEnumerator.ReturnCode.Failure) { bRet = false; }
                }

                //Manage Action Details
                if (oUpdateRisk.riskActionDetails != null && oUpdateRisk.riskActionDetails.Count > 0)
                {
                    // Actions are handled one at a time, and a failure in one does not skip the
                    // rest.
                    for (int iIndx = 0; iIndx < oUpdateRisk.riskActionDetails.Count; iIndx++)
                    {
                        // An action detail with a null riskAction is skipped.
                        if (oUpdateRisk.riskActionDetails[iIndx].riskAction != null)
                        {
                            // Each action is tied to the parent RISK_ID before dispatch, so the
                            // request does not need to repeat the id on every action.
                            oUpdateRisk.riskActionDetails[iIndx].riskAction.RISK_ID = oUpdateRisk.risk.RISK_ID.Value;
                            // OPERATION_ID chooses create, update or remove. Any other value
                            // leaves the action untouched, and no failure is reported for it.
                            if (oUpdateRisk.riskActionDetails[iIndx].riskAction.OPERATION_ID == (int)UserActions.ADD)
                            {
                                if (CreateRiskAction(oUpdateRisk.riskActionDetails[iIndx]) == CEnumerator.ReturnCode.Failure) { bRet = false; }
                            }
                            else if (oUpdateRisk.riskActionDetails[iIndx].riskAction.OPERATION_ID == (int)UserActions.EDIT)
                            {
                                if (UpdateRiskAction(oUpdateRisk.riskActionDetails[iIndx]) == CEnumerator.ReturnCode.Failure) { bRet = false; }
                            }
                            else if (oUpdateRisk.riskActionDetails[iIndx].riskAction.OPERATION_ID == (int)UserActions.DELETE)
                            {
                                if (RemoveRiskAction(oUpdateRisk.riskActionDetails[iIndx]) == CEnumerator.ReturnCode.Failure) { bRet = false; }
                            }
                        }
                    }
                }

                //Manage Response Details
                if (oUpdateRisk.riskRegisterResponseDetails != null && oUpdateRisk.riskRegisterResponseDetails.Count > 0)
                {
                    // Same single-header rule as the objects section: an audit entry is added only
                    // if none exists yet.
                    if (oUpdateRisk.liLogDetails.Count < 1)
                    {
                        sLogMsg = string.Format("Risk has been updated (Risk Number: {0}).", sRiskNumber);
                        oUpdateRisk.liLogDetails = new List<LogDetails>();
                        oTools.AuditChange(oUpdateRisk.liLogDetails, CEnumerator.Objects.RISK, oUpdateRisk.risk.RISK_ID.Value, 0, (int)UserActions.ADD_LOG_ENTRY, CEnumerator.Objects.RISK, oUpdateRisk.risk.RISK_ID.Value, 1, RiskRegisterFields.MAIN_TABLE, RiskRegisterFields.RISK_ID, string.Empty, oDataset, sLogMsg, false);
                    }

                    // Response details are processed last among the child sections, after actions.
                    if (ManageRiskRegisterResponseDetails(oUpdateRisk) == CEnumerator.ReturnCode.Failure) { bRet = false; }
                }

                // The risk number is resolved again after the child sections, using a fresh
                // dataset. Reusing oDataset is harmless because the audit entries were already
                // built from it.
                if (!string.IsNullOrEmpty(oUpdateRisk.risk.RISK_NUMBER)) { sRiskNumber = oUpdateRisk.risk.RISK_NUMBER; }
                else
                {
                    oDataset = new DataSet();
                    CSQLManager.MakeParm(ref oDataset, RiskRegisterFields.RISK_ID, CEnumerator.DBManager.DataTypes.INT, oUpdateRisk.risk.RISK_ID.Value.ToString());
                    oDBManager.GetFieldValue<string>(RiskRegisterFields.MAIN_TABLE, RiskRegisterFields.RISK_NUMBER, ref sRiskNumber, oDataset);
                }

                //Log Messages
                CUtility oUtility = new CUtility(ref moBaton);
                // Every audit entry gathered above, from the main update and the child sections,
                // is written in one call here.
                oUtility.LogOperation(oUpdateRisk.liLogDetails);

                //OPS-662 :: Update the Status of the Risk Number as Confirmed as in Used (UsedByModuleID)
                if (!string.IsNullOrEmpty(sRiskNumber))
                {
                    // The number-generator steps run only when a risk number was found, either in
                    // the request or in the table.
                    oNumGen = new CNumberGenerator(ref moBaton);
                    // If confirming the number fails, Warning is returned at once. This skips the
                    // reuse marking and ignores bRet, because the record itself is already saved.
                    if (oNumGen.UpdateNumberGenerationStatus(sRiskNumber, (int)CEnumerator.Objects.RISK_REGISTER, oUpdateRisk.risk.RISK_ID.Value, false) != CEnumerator.ReturnCode.Success)
                    {
                        // Warning rather than Failure, since the update and child sections have
                        // already been applied.
                        rc = CEnumerator.ReturnCode.Warning;
                        return rc;
                    }

                    //AIR-005 :: Mark the Deleted Number to be used again
                    if (oNumGen.MarkDeletedNumbers(sRiskNumber, (int)CEnumerator.Objects.RISK_REGISTER) != CEnumerator.ReturnCode.Success)
                    {
                        //This should not affect the Overall Update
                        rc = CEnumerator.ReturnCode.Warning;
                    }
                }

                // The final code is Success only when every child section and the reuse marking
                // succeeded. Otherwise it is Warning, because the main record was already saved.
                if (bRet == false) { rc = CEnumerator.ReturnCode.Warning; }
                else if (rc != CEnumerator.ReturnCode.Warning) { rc = CEnumerator.ReturnCode.Success; }
            }
            catch (Exception oEx)
            {
                // The exception text becomes the message parameter. rc is not changed here, so the
                // method returns the value rc held when the exception occurred, normally Failure.
                liMsgParams = new List<string>();
                liMsgParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_REGISTER, RiskRegisterMessages.E1_UPDATE_RISK.GetHashCode(), liMsgParams), "");
            }
            finally
            {
                // Exit diagnostics pair with the Entry call made at the start of the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oDataset = null;
                liMsgParams = null;
                oTools = null;
                liSQLParams = null;
                liSQLs = null;
                oNumGen = null;
            }
            // Reached after the try or the catch: Success, Warning, or Failure after an exception.
            return rc;
        }
    }
}
