/*
 * Checks a request to add an action to an existing risk, before the action is created. One query
 * loads the risk's status, owner, creator and three dates. A missing request, an unknown risk id
 * or a closed risk ends the checks at once. The other checks all run, and each failure adds its
 * own error message to moBaton.Messages, so the caller sees every problem together. The result is
 * Success only when no check failed; otherwise it is NullOrEmpty. The method also writes a default
 * ADD_AS_CLOSED back into the caller's object when that field is unset.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region Utilities

        /// <summary>
        /// This routine will validate risk action details
        /// </summary>
        CEnumerator.ReturnCode ValidateCreateRiskAction(RiskActionDetail oCreateRiskAction)
        {
            // Starting at NullOrEmpty means every early return and every caught exception reports
            // failure; only the final success branch changes it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NullOrEmpty;
            CDiagnostics clsDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager clsDBManager = null;
            DataSet dsSelect = null;
            DataSet dsGetRiskUserDetails = null;
            DateTime dRiskActionDueDate = new DateTime();
            DateTime dCurrentDate = new DateTime();
            DateTime dRiskEndDate = new DateTime();
            DateTime dRiskDueDate = new DateTime();
            DateTime dRiskStartDate = new DateTime();

            List<string> lsMessageParam = null;
            List<string> lsParam = null;
            List<Wrench_DataContract.Utilities.SQL> loSQL = null;

            int iRiskStatus = -1;

            // bReturnValue gathers the outcome of the checks that do not stop early. Each
            // bIsRisk...DateNull flag becomes true when its column holds a date that parses, so
            // true means a date is present and can be compared.
            bool bReturnValue = true, bIsActionDueDateValid = false, bIsRiskEndDateNull = false, bIsRiskDueDateNull = false, bIsRiskStartDateNull = false;

            try
            {
                // Diagnosis
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEntry);

                #region Validation checks

                // This guard must come before the query, because every later step reads
                // riskAction.
                if (oCreateRiskAction == null || oCreateRiskAction.riskAction == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.RiskActionIDNotFound, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                    return eReturnCode;
                }

                clsDBManager = new CDBManager(ref moBaton);

                lsParam = new List<string>();
                // RISK_ID is read through .Value, so a null id throws InvalidOperationException;
                // the catch block turns that into an exception message and a NullOrEmpty result.
                lsParam.Add(oCreateRiskAction.riskAction.RISK_ID.Value.ToString());

                loSQL = new List<SQL>();
                // FilterFields narrows the query to the six columns read below, and the risk id is
                // its only parameter.
                loSQL.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BSQL_RiskManagement.SelectRiskStatus), "RISK_STATUS,RISK_OWNER,CREATED_BY,RISK_DUE_DATE,END_DATE,START_DATE"), Parameter = lsParam });
                dsGetRiskUserDetails = new DataSet();
                // The empty DataSet created just above is replaced by whatever GetData returns,
                // which may be null; the next check covers null, no table and no row.
                dsGetRiskUserDetails = clsDBManager.GetData(loSQL, false);
                //Risk Id wrong
                if (dsGetRiskUserDetails == null || dsGetRiskUserDetails.Tables.Count < 1 || dsGetRiskUserDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.RiskIdWrong, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                    return eReturnCode;
                }

                // If RISK_STATUS is not an integer, TryParse sets iRiskStatus to 0 rather than
                // keeping -1. The closed check then compares against 0.
                int.TryParse(dsGetRiskUserDetails.Tables[0].Rows[0]["RISK_STATUS"].ToString(), out iRiskStatus);
                //Do not allow to add actions if risk status is closed
                if (iRiskStatus == (int)CEnumerator.Risk.RiskStatus.Closed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.RiskClosed, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                    return eReturnCode;
                }

                //check if it is Risk Owner or Risk creator
                if (moBaton.iUserId != (int)dsGetRiskUserDetails.Tables[0].Rows[0]["RISK_OWNER"] && moBaton.iUserId != (int)dsGetRiskUserDetails.Tables[0].Rows[0]["CREATED_BY"])
                {
                    // Only the risk's owner or its creator may add actions. The (int) casts in the
                    // condition throw if either column is DBNull, and that exception goes to the
                    // catch block. An unauthorized user gets this message, but the checks go on,
                    // so other errors are also reported.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.UserUnAuthorizedToCreateAction, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                    bReturnValue = false;
                }

                // Check for action name existence
                dsSelect = new DataSet();
                // The name and the risk id are both passed as equality filters, so the duplicate
                // count looks at actions under this risk.
                CSQLManager.MakeParm(ref dsSelect, "RISK_ACTION_NAME", CEnumerator.DBManager.DataTypes.NvarcharData, oCreateRiskAction.riskAction.RISK_ACTION_NAME, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsSelect, "RISK_ID", CEnumerator.DBManager.DataTypes.NumberData, oCreateRiskAction.riskAction.RISK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (clsDBManager.GetRowCount("RISK_ACTION", "RISK_ACTION_NAME", dsSelect) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.DuplicateActionName, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                    bReturnValue = false;
                }


                // Check for action priority if provided
                if (oCreateRiskAction.riskAction.RISK_ACTION_PRIORITY != null)
                {
                    // Only positive priorities are checked against RiskActionPriority. A null,
                    // zero or negative value passes without a message; a positive value that is
                    // not a defined member is rejected.
                    if (oCreateRiskAction.riskAction.RISK_ACTION_PRIORITY.Value > 0)
                    {
                        if (!Enum.IsDefined(typeof(CEnumerator.Risk.RiskActionPriority), oCreateRiskAction.riskAction.RISK_ACTION_PRIORITY.Value))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.InvalidActionPriority, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                            bReturnValue = false;
                        }
                    }
                }

                // Check for action mode if provided
                if (oCreateRiskAction.riskAction.RISK_ACTION_MODE != null)
                {
                    // Mode follows the same rule as priority: only positive values must be defined
                    // RiskActionMode members.
                    if (oCreateRiskAction.riskAction.RISK_ACTION_MODE.Value > 0)
                    {
                        if (!Enum.IsDefined(typeof(CEnumerator.Risk.RiskActionMode), oCreateRiskAction.riskAction.RISK_ACTION_MODE.Value))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.InvalidActionMode, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                            bReturnValue = false;
                        }
                    }
                }

                // The default is written into the caller's object, and the closed-action date
                // check below reads it.
                if (oCreateRiskAction.riskAction.ADD_AS_CLOSED == null)
                    oCreateRiskAction.riskAction.ADD_AS_CLOSED = (int)CEnumerator.Risk.YesNoOption.No;

                // The current date is taken from CTools as a string. If that string does not
                // parse, dCurrentDate stays at DateTime.MinValue, and any valid action due date
                // then counts as a future date in the closed-action check.
                DateTime.TryParse((new CTools(ref moBaton)).GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.None), out dCurrentDate);

                // Check due date
                if (oCreateRiskAction.riskAction.RISK_ACTION_DUE_DATE != null)
                {
                    // Every date rule, including the future-date rule for ADD_AS_CLOSED, applies
                    // only when an action due date is given and is later than DateTime.MinValue.
                    if (oCreateRiskAction.riskAction.RISK_ACTION_DUE_DATE.Value > DateTime.MinValue)
                    {
                        // A DBNull column converts to an empty string, so the flag stays false and
                        // the comparison against this date is skipped.
                        if (dsGetRiskUserDetails.Tables[0].Rows[0]["RISK_DUE_DATE"].ToString().Length > 0 && DateTime.TryParse(dsGetRiskUserDetails.Tables[0].Rows[0]["RISK_DUE_DATE"].ToString(), out dRiskDueDate))
                        {
                            bIsRiskDueDateNull = true;
                        }

                        if (dsGetRiskUserDetails.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0 && DateTime.TryParse(dsGetRiskUserDetails.Tables[0].Rows[0]["END_DATE"].ToString(), out dRiskEndDate))
                        {
                            bIsRiskEndDateNull = true;
                        }

                        // The date makes a round trip through ToString and TryParse, both using
                        // the current culture. A failure leaves bIsActionDueDateValid false and
                        // skips all four comparisons.
                        if (DateTime.TryParse(oCreateRiskAction.riskAction.RISK_ACTION_DUE_DATE.Value.ToString(), out dRiskActionDueDate))
                        {
                            bIsActionDueDateValid = true;
                        }

                        if (bIsActionDueDateValid && bIsRiskEndDateNull)
                        {
                            // Only the date parts are compared. An action due on the risk's end
                            // date at any hour is accepted; one due the next day is rejected.
                            if (dRiskActionDueDate.Date > dRiskEndDate.Date)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.InvalidActionDueDatePostRiskEndDate, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                                bReturnValue = false;
                            }
                        }

                        if (dsGetRiskUserDetails.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0 && DateTime.TryParse(dsGetRiskUserDetails.Tables[0].Rows[0]["START_DATE"].ToString(), out dRiskStartDate))
                        {
                            bIsRiskStartDateNull = true;
                        }

                        if (bIsActionDueDateValid && bIsRiskStartDateNull)
                        {
                            // The action may fall on the risk's start date but not before it. For
                            // example, one day before the start date is rejected.
                            if (dRiskActionDueDate.Date < dRiskStartDate.Date)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.InvalidActionDueDatePostRiskStartDate, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                                bReturnValue = false;
                            }
                        }

                        if (bIsRiskDueDateNull && bIsActionDueDateValid)
                        {
                            // The action due date must not be later than the risk's own due date.
                            // This is checked separately from the end date, and both messages can
                            // appear together.
                            if (dRiskActionDueDate.Date > dRiskDueDate.Date)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.InvalidActionDueDatePostRiskDueDate, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                                bReturnValue = false;
                            }
                        }

                        // An action added as already closed must have a due date no later than
                        // today. The date comes from CTools, compared by date only.
                        if (oCreateRiskAction.riskAction.ADD_AS_CLOSED == (int)CEnumerator.Risk.YesNoOption.Yes)
                        {
                            if (bIsActionDueDateValid && dRiskActionDueDate.Date > dCurrentDate.Date)
                            {
                                //Action due date can not be future date
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.FutureActionDuedate, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
                                bReturnValue = false;
                            }
                        }
                    }
                }

                #endregion

                // Reaching this point with bReturnValue still true means no check failed.
                if (bReturnValue)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                // The exception text becomes the message parameter. eReturnCode keeps the value it
                // had when the exception was thrown, which is NullOrEmpty for any exception raised
                // during the checks.
                lsMessageParam = new List<string>();
                lsMessageParam.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RISKMANAGEMENT, (int)CEnumerator.BR_RiskManagement.ValidateCreateRiskActionException, lsMessageParam), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NullOrEmpty, null);
            }
            finally
            {
                //Diagnosis
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceExit);
                // The finally block also runs after the early returns above, so the trace-exit
                // entry is written on every path before the references are cleared.
                clsDiagnostics = null;
                clsDBManager = null;
                dsSelect = null;
                lsMessageParam = null;
                dsGetRiskUserDetails = null;
                lsParam = null;
                loSQL = null;
            }

            // This is reached after the checks finish normally or after an exception is caught;
            // early returns leave before it with NullOrEmpty.
            return eReturnCode;
        }
        #endregion
    }
}
