/*
 * Inserts one new risk row into RISK_REGISTER_DTL and then saves the child records supplied with
 * it through other methods of the class. CreateRisk checks the request and reads the highest
 * serial number in the target register. It then takes a new risk id and builds a DataSet of column
 * parameters that CSQLManager.GetSQL turns into a single statement. Before that statement runs,
 * the DataSet is also passed to AuditChange. Once the insert succeeds, the new id is written back
 * into the request, and the cause, consequence, object, action and response handlers run with it.
 * Their failures are collected rather than stopping the run, after which the gathered log entries
 * are written and the risk number's status is updated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Returns Passed when the row and every supplied child section succeed. Returns
        /// ExecutedButException when the row is saved but a child handler or the number status
        /// update fails. Returns Failed when the null check, validation, the serial lookup or the
        /// insert fails, or when an exception is caught; messages for the caller are added to
        /// moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode CreateRisk(RiskDetail oCreateRisk)
        {
            // Starts as Failed so that the final return after the catch block reports failure
            // without needing to set it there.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failed;
            // Created outside the try so the finally block can always reach it to record the end
            // diagnosis.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTools = null;
            DataSet oDS = null;
            List<string> laException = null;
            List<string> laSQL = null;
            int iRiskID = -1;
            int iSlNo = -1;
            string sTempNo = string.Empty;
            string sRiskNumber = string.Empty;
            string sAuditMessage = string.Empty;
            bool bAllSuccess = true;
            List<LogDetails> laLogDetails = new List<LogDetails>();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingOfProgram);
                // Every later step reads oCreateRisk.risk, so both the wrapper and its risk object
                // must be present before anything else is touched.
                if (oCreateRisk == null || oCreateRisk.risk == null)
                {
                    moBaton.Messages.Add( CMsgManager.GetMessage(CEnumerator.Modules.BIZ_MGMT_RISK_MANAGEMENT, 2));
                    return CEnumerator.ReturnCode.Failed;
                }
                // Only a Failed result stops the create, and no message is added here, unlike the
                // null check above.
                if (ValidateCreateRisk(oCreateRisk) == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oDS = new DataSet();
                // The lookup is filtered to this RISK_REGISTER_ID, so serial numbers count per
                // register, and ISNULL makes an empty register yield 0. RISK_REGISTER_ID.Value
                // requires the id to be set; a null throws here and ends in the catch block.
                CSQLManager.MakeParm(ref oDS, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Integer, oCreateRisk.risk.RISK_REGISTER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                if (oDBMgr.GetFieldValue("RISK_REGISTER_DTL", "ISNULL(MAX(SL_NO),0)", ref iSlNo, oDS) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add( CMsgManager.GetMessage(CEnumerator.Modules.BIZ_MGMT_RISK_MANAGEMENT, 3));
                    return CEnumerator.ReturnCode.Failed;
                }
                // A register whose highest SL_NO is 4 gives the new risk 5, and an empty register
                // gives 1.
                iSlNo += 1;
                // The id is taken before the insert so it can go into the row, the audit entry and
                // the child records alike.
                iRiskID = GetNextId(CEnumerator.Risk.Identifiers.change_request, 1);
                // A fresh DataSet is needed because the previous one still holds the lookup
                // filter; this one carries only the values for the new row.
                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.Integer, oCreateRisk.risk.RISK_REGISTER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                CSQLManager.MakeParm(ref oDS, "RISK_ID", CEnumerator.DBManager.DataTypes.Integer, iRiskID.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                // RISK_NUMBER, RISK_CATEGORY_ID and RISK_OWNER are added without checks, so the
                // two nullable ones must have values or .Value throws.
                CSQLManager.MakeParm(ref oDS, "RISK_NUMBER", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.RISK_NUMBER, CEnumerator.DBManager.DBOperators.Equal_To);
                // Optional text columns are added only when non-empty, so a null and an empty
                // string both result in no parameter for that column.
                if (!string.IsNullOrEmpty(oCreateRisk.risk.RISK_NAME))
                {
                    CSQLManager.MakeParm(ref oDS, "RISK_NAME", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.RISK_NAME, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                if (!string.IsNullOrEmpty(oCreateRisk.risk.RISK_DESC))
                {
                    CSQLManager.MakeParm(ref oDS, "RISK_DESC", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.RISK_DESC, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                CSQLManager.MakeParm(ref oDS, "RISK_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Integer, oCreateRisk.risk.RISK_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                // Nullable numbers are added only when they hold a value above zero, so a source
                // id of 0 is handled the same as a missing one.
                if (oCreateRisk.risk.RISK_SOURCE_ID.HasValue)
                {
                    if (oCreateRisk.risk.RISK_SOURCE_ID.Value > 0)
                    {
                        CSQLManager.MakeParm(ref oDS, "RISK_SOURCE_ID", CEnumerator.DBManager.DataTypes.Integer, oCreateRisk.risk.RISK_SOURCE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                    }
                }
                // A due date equal to DateTime.MinValue counts as not set, just like a null.
                if (oCreateRisk.risk.RISK_DUE_DATE.HasValue)
                {
                    if (oCreateRisk.risk.RISK_DUE_DATE.Value > DateTime.MinValue)
                    {
                        CSQLManager.MakeParm(ref oDS, "RISK_DUE_DATE", CEnumerator.DBManager.DataTypes.DateTime, oCreateRisk.risk.RISK_DUE_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                    }
                }
                if (!string.IsNullOrEmpty(oCreateRisk.risk.RISK_REMARKS))
                {
                    CSQLManager.MakeParm(ref oDS, "RISK_REMARKS", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.RISK_REMARKS, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                if (oCreateRisk.risk.RISK_APPROACH.HasValue)
                {
                    if (oCreateRisk.risk.RISK_APPROACH.Value > 0)
                    {
                        CSQLManager.MakeParm(ref oDS, "RISK_APPROACH", CEnumerator.DBManager.DataTypes.Integer, oCreateRisk.risk.RISK_APPROACH.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                    }
                }
                // The three probabilities follow the same rule as decimals: a value of 0.0 or null
                // produces no parameter.
                if (oCreateRisk.risk.WORST_PROBABILITY_VALUE.HasValue)
                {
                    if (oCreateRisk.risk.WORST_PROBABILITY_VALUE.Value > 0.0M)
                    {
                        CSQLManager.MakeParm(ref oDS, "WORST_PROBABILITY_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oCreateRisk.risk.WORST_PROBABILITY_VALUE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                    }
                }
                if (oCreateRisk.risk.NET_PROBABILITY_VALUE.HasValue)
                {
                    if (oCreateRisk.risk.NET_PROBABILITY_VALUE.Value > 0.0M)
                    {
                        CSQLManager.MakeParm(ref oDS, "NET_PROBABILITY_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oCreateRisk.risk.NET_PROBABILITY_VALUE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                    }
                }
                if (oCreateRisk.risk.FUTURE_PROBABILITY_VALUE.HasValue)
                {
                    if (oCreateRisk.risk.FUTURE_PROBABILITY_VALUE.Value > 0.0M)
                    {
                        CSQLManager.MakeParm(ref oDS, "FUTURE_PROBABILITY_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oCreateRisk.risk.FUTURE_PROBABILITY_VALUE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                    }
                }
                // Consequence and score values are strings and are passed through unchanged
                // whenever they are non-empty.
                if (!string.IsNullOrEmpty(oCreateRisk.risk.WORST_CONSEQUENCE_VALUE))
                {
                    CSQLManager.MakeParm(ref oDS, "WORST_CONSEQUENCE_VALUE", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.WORST_CONSEQUENCE_VALUE, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                if (!string.IsNullOrEmpty(oCreateRisk.risk.NET_CONSEQUENCE_VALUE))
                {
                    CSQLManager.MakeParm(ref oDS, "NET_CONSEQUENCE_VALUE", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.NET_CONSEQUENCE_VALUE, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                if (!string.IsNullOrEmpty(oCreateRisk.risk.FUTURE_CONSEQUENCE_VALUE))
                {
                    CSQLManager.MakeParm(ref oDS, "FUTURE_CONSEQUENCE_VALUE", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.FUTURE_CONSEQUENCE_VALUE, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                if (!string.IsNullOrEmpty(oCreateRisk.risk.WORST_SCORE_VALUE))
                {
                    CSQLManager.MakeParm(ref oDS, "WORST_SCORE_VALUE", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.WORST_SCORE_VALUE, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                if (!string.IsNullOrEmpty(oCreateRisk.risk.NET_SCORE_VALUE))
                {
                    CSQLManager.MakeParm(ref oDS, "NET_SCORE_VALUE", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.NET_SCORE_VALUE, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                if (!string.IsNullOrEmpty(oCreateRisk.risk.FUTURE_SCORE_VALUE))
                {
                    CSQLManager.MakeParm(ref oDS, "FUTURE_SCORE_VALUE", CEnumerator.DBManager.DataTypes.Char, oCreateRisk.risk.FUTURE_SCORE_VALUE, CEnumerator.DBManager.DBOperators.Equal_To);
                }
                // Only a flag equal to 1 adds RISK_STATUS as Closed, and any other value adds no
                // status parameter. .Value requires ADD_AS_CLOSED to be set.
                if (oCreateRisk.risk.ADD_AS_CLOSED.Value == 1)
                {
                    CSQLManager.MakeParm(ref oDS, "RISK_STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Risk.Status.Closed).ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                }
                CSQLManager.MakeParm(ref oDS, "RISK_OWNER", CEnumerator.DBManager.DataTypes.Integer, oCreateRisk.risk.RISK_OWNER.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                CSQLManager.MakeParm(ref oDS, "SL_NO", CEnumerator.DBManager.DataTypes.Integer, iSlNo.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                CSQLManager.MakeParm(ref oDS, "CREATED_BY ", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                // CREATED_ON and LAST_EDITED_ON each call GetDate separately, so the two values
                // come from two separate reads of the time.
                CSQLManager.MakeParm(ref oDS, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.TAMilliSeconds).ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                CSQLManager.MakeParm(ref oDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.TAMilliSeconds).ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                // The list holds just this one statement, so ExecuteSQL runs only the risk row;
                // child records are written by their own handlers afterwards.
                laSQL = new List<string>();
                laSQL.Add(CSQLManager.GetSQL("RISK_REGISTER_DTL", oDS));
                if (oCreateRisk.risk.ADD_AS_CLOSED == 1)
                {
                    sAuditMessage = "Risk " + oCreateRisk.risk.RISK_NUMBER + " has been created in closed status.";
                }
                else
                {
                    sAuditMessage = "Risk has been created (Risk Number: " + oCreateRisk.risk.RISK_NUMBER + ").";
                }
                // The audit entry is built from the same DataSet as the insert and goes into
                // laLogDetails. That list reaches LogOperation only if the insert succeeds, since
                // a failed ExecuteSQL returns first.
                oTools.AuditChange(laLogDetails, CEnumerator.Objects.RISK_MGMT, iRiskID, 0, 1, CEnumerator.Objects.RISK_MGMT, iRiskID, 0, "RISK_REGISTER_DTL", "RISK_ID", "", oDS, sAuditMessage, false);
                // A failed insert returns Failed before any child section or the number status
                // update is attempted.
                if (oDBMgr.ExecuteSQL(laSQL) == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                // The handlers below each receive the whole request, so setting the new id here
                // makes it readable to them.
                oCreateRisk.risk.RISK_ID = iRiskID;
                //Cause Analysis
                if (oCreateRisk.riskCauseAnalysis != null && oCreateRisk.riskCauseAnalysis.Count > 0)
                {
                    // A failing section clears bAllSuccess but does not stop the remaining
                    // sections, and the risk row stays inserted.
                    if (ManageRiskCauseAnalysis(oCreateRisk)== CEnumerator.ReturnCode.Failed)
                    {
                        bAllSuccess = false;
                    }
                }

                //Consequense Analysis
                if (oCreateRisk.riskConsequenseAnalysis != null && oCreateRisk.riskConsequenseAnalysis.Count > 0)
                {
                    if(ManageRiskConsequenceAnalysis(oCreateRisk) == CEnumerator.ReturnCode.Failed)
                    {
                        bAllSuccess = false;
                    }
                }

                //Objects
                if (oCreateRisk.riskObjects!=null && oCreateRisk.riskObjects.Count>0)
                {
                    if (ManageRiskObjects(oCreateRisk) == CEnumerator.ReturnCode.Failed)
                    {
                        bAllSuccess = false;
                    }
                }

                //Actions
                if (oCreateRisk.riskActionDetails != null && oCreateRisk.riskActionDetails.Count > 0)
                {
                    // Actions are created one at a time. The new RISK_ID is copied into each
                    // action that has a riskAction, and CreateRiskAction is still called for
                    // entries whose riskAction is null.
                    for (int iCnt = 0; iCnt < oCreateRisk.riskActionDetails.Count; iCnt++)
                    {
                        if (oCreateRisk.riskActionDetails[iCnt].riskAction != null)
                        {
                            oCreateRisk.riskActionDetails[iCnt].riskAction.RISK_ID = iRiskID;
                        }
                        if (CreateRiskAction(oCreateRisk.riskActionDetails[iCnt]) == CEnumerator.ReturnCode.Failed)
                        {
                            bAllSuccess = false;
                        }
                    }
                }

                //Response
                if (oCreateRisk.riskRegisterResponseDetails!=null && oCreateRisk.riskRegisterResponseDetails.Count>0)
                {
                    if (ManageRiskRegisterResponseDetails(oCreateRisk)== CEnumerator.ReturnCode.Failed)
                    {
                        bAllSuccess = false;
                    }
                }
                // Log entries are written after all child sections have run, including when some
                // of them failed.
                CUtility oUtility = new CUtility(ref moBaton);
                oUtility.LogOperation(laLogDetails);

                CEnumerator.ReturnCode retNumStatus;
                CNumberGenerator objNumGen = new CNumberGenerator(ref moBaton);
                // The risk number is marked against the RISK_MGMT object and the new id. A result
                // other than Passed returns ExecutedButException even if every child section
                // passed, since the row is already saved by this point.
                retNumStatus = objNumGen.UpdateNumberGenerationStatus(oCreateRisk.risk.RISK_NUMBER, (int)CEnumerator.Objects.RISK_MGMT, iRiskID, false);
                if (retNumStatus != CEnumerator.ReturnCode.Passed)
                {
                    return CEnumerator.ReturnCode.ExecutedButException;
                }
                // For example, a failed object section with a passed number update ends here as
                // ExecutedButException.
                if (!bAllSuccess)
                {
                    rc = CEnumerator.ReturnCode.ExecutedButException;
                }
                else
                {
                    rc = CEnumerator.ReturnCode.Passed;
                }
                return rc;
            }
            catch (Exception oExp)
            {
                // The exception text becomes the parameter of message 1 for the module; rc is
                // still Failed and is returned after the finally block.
                laException = new List<string>();
                laException.Add(oExp.Message);
                moBaton.Messages.Add( CMsgManager.GetMessage(CEnumerator.Modules.BIZ_MGMT_RISK_MANAGEMENT, 1, laException));
            }
            finally
            {
                // This block runs on every exit from the try, including the early returns, so the
                // start diagnosis above is matched by this end call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfProgram);
                oDiagnostics = null;
                oDBMgr = null;
                oDS = null;
                laException = null;
                oTools = null;
                laSQL = null;
                laLogDetails = null;
            }
            return rc;
        }
    }
}
