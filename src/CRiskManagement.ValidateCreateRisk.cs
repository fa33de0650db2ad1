/*
 * Validates a risk about to be created under a risk register and returns SUCCESS only when every
 * check passes. Each failing check adds an error message to the shared moBaton.Messages and clears
 * bError. Most checks keep running after a failure, so one call can report several problems. The
 * null-input and missing-register checks return at once. The register row read first, with its
 * END_DATE and status, is reused later for the due-date checks, and any exception is turned into
 * an EXCEPTION_OCCURRED message with FAIL as the result.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Diagnosis;
using static Wrench_Shared.CEnumerator.Email.EmailSystemFlag;
using static Wrench_Shared.CEnumerator.Forms.eMediaInfo;
using static Wrench_Shared.CEnumerator.Risk;
using static Wrench_Shared.CEnumerator.TechnicalSales;

namespace PelvaNix
{
    public partial class CRiskManagement
    {

        /// <summary>
        /// Returns FAIL by default and switches to SUCCESS only at the end if bError is still true;
        /// callers must read moBaton.Messages for the reasons behind a FAIL.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCreateRisk(Wrench_DataContract.RiskManagement.RiskDetail oCreateRisk)
        {
            const string THIS_METHOD_NAME = "ValidateCreateRisk";
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.FAIL;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = null;
            DataSet oDSParam = null;
            DataSet oDSResult = null;
            DataSet oDSStatus = null;
            DataSet oDSCategory = null;
            DateTime oDueDate = new DateTime();
            DateTime oCurrentDate = new DateTime();
            DateTime oEndDate = new DateTime();
            List<string> oMsgParameters = null;
            List<string> oQryParameters = null;
            List<Wrench_DataContract.Utilities.SQL> oSQL = null;
            int iRiskNumberCount = -1;
            int iOldStatus = -1;
            string sRiskNumber = string.Empty;
            string sDescription = string.Empty;
            // Despite its name, bError means "no error so far": it starts true and every failed
            // check sets it to false.
            bool bError = true;
            bool bParsedDate = false;
            bool bParsedEndDate = false;

            try
            {

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Started);

                // A missing wrapper or inner risk fails before any database work; the finally
                // block still logs the Finished diagnosis.
                if (oCreateRisk == null || oCreateRisk.risk == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                                Wrench_MessageBank.CEnumerator.MsgCodes.INVALID_OBJECT), "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                    return eReturnCode;
                }

                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                oQryParameters = new List<string>();
                // RISK_REGISTER_ID is read through .Value, so a null id throws
                // InvalidOperationException, which the catch block reports as EXCEPTION_OCCURRED
                // with FAIL.
                oQryParameters.Add(oCreateRisk.risk.RISK_REGISTER_ID.Value.ToString());
                oSQL = new List<Wrench_DataContract.Utilities.SQL>();
                // Fetches the parent register row for Risk_GetRecord, passing FilterFields the
                // field list END_DATE and RISK_REGISTER_STATUS.
                oSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, (int)
                    Wrench_SQLBank.CEnumerator.SQLCodes.Risk_GetRecord), "END_DATE,RISK_REGISTER_STATUS"),
                    Parameter = oQryParameters
                });
                oDSStatus = new DataSet();
                oDSStatus = oDB.GetData(oSQL, false);

                // No register row ends validation here; the due-date checks further down read
                // Rows[0] of oDSStatus and depend on this guard.
                if (oDSStatus == null || oDSStatus.Tables.Count < 1 || oDSStatus.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                            Wrench_MessageBank.CEnumerator.MsgCodes.NO_RECORDS), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                    return eReturnCode;

                }
                // int.TryParse sets iOldStatus to 0 when the status text does not parse, replacing
                // the initial -1.
                int.TryParse(oDSStatus.Tables[0].Rows[0]["RISK_REGISTER_STATUS"].ToString(), out iOldStatus);
                // A closed register is reported but does not stop the remaining checks, so the
                // caller receives every error at once.
                if (iOldStatus == (int)Wrench_Shared.CEnumerator.Risk.RiskStatus.Closed)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                    Wrench_MessageBank.CEnumerator.MsgCodes.NO_EDIT_FOR_CLOSED_RISK), "", -1, -1, "", 1, null,
                     Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                    bError = false;
                }
  
                CSecurity oCSecurity = new CSecurity(ref moBaton);

                // Anything less than Full Edit access on RiskManagement_RiskUpdate for this
                // register and login name fails validation.
                if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Risk.Security>(Wrench_Shared.CEnumerator.Objects.RiskManagement_RiskUpdate,
                oCreateRisk.risk.RISK_REGISTER_ID.Value, Wrench_Shared.CEnumerator.Risk.Security.Edit, moBaton.msLoginName) !=
                Wrench_Shared.CEnumerator.SecurityAccess.Full)
                {
                    bError = false;
                }

                oDSParam = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSParam, "RISK_REGISTER_ID",
                Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oCreateRisk.risk.RISK_REGISTER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSParam, "RISK_NUMBER",
                Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, oCreateRisk.risk.RISK_NUMBER, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);

                // The register id and risk number are both added as EQ parameters, and any
                // positive row count from RISK_REGISTER_DTL is reported as a duplicate risk
                // number.
                if (oDB.GetRowCount("RISK_REGISTER_DTL", "RISK_NUMBER", oDSParam) > 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                    Wrench_MessageBank.CEnumerator.MsgCodes.DUPLICATE_RISK_NUMBER), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                    bError = false;
                }

                // A missing or non-positive owner defaults to the current user before the
                // ownership check below, so that check runs against the defaulted value and the
                // change stays on the caller's object.
                if (!oCreateRisk.risk.RISK_OWNER.HasValue || oCreateRisk.risk.RISK_OWNER.Value <= 0)
                {
                    oCreateRisk.risk.RISK_OWNER = moBaton.iUserId;
                }

                oMsgParameters = new List<string>();
                oMsgParameters.Add(oCreateRisk.risk.RISK_OWNER.ToString());
                oMsgParameters.Add(oCreateRisk.risk.RISK_REGISTER_ID.Value.ToString());
                oSQL = new List<Wrench_DataContract.Utilities.SQL>();
                oSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, (int)
                     Wrench_SQLBank.CEnumerator.SQLCodes.Risk_CheckUser),
                    Parameter = oMsgParameters
                });
                oDSResult = new DataSet();
                oDSResult = oDB.GetData(oSQL, false);

                if (oDSResult != null && oDSResult.Tables.Count > 0 && oDSResult.Tables[0].Rows.Count > 0)
                {
                    // If the query returns no table or no row, iRiskNumberCount stays -1 and the
                    // check passes; a CNT of 0, or a CNT that fails to parse and becomes 0, fails
                    // it.
                    int.TryParse(oDSResult.Tables[0].Rows[0]["CNT"].ToString(), out iRiskNumberCount);
                }

                // Risk_CheckUser receives the owner and the register id, and a zero count is
                // reported as an invalid risk owner.
                if (iRiskNumberCount == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                    Wrench_MessageBank.CEnumerator.MsgCodes.INVALID_CHANGE_RISKOWNER), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                    bError = false;
                }


                oMsgParameters = new List<string>();
                // RISK_CATEGORY_ID is also read through .Value, so a null category throws and ends
                // up in the catch block.
                oMsgParameters.Add(oCreateRisk.risk.RISK_CATEGORY_ID.Value.ToString());
                oSQL = new List<Wrench_DataContract.Utilities.SQL>();
                oSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, (int)
                     Wrench_SQLBank.CEnumerator.SQLCodes.Risk_CheckCategory),
                    Parameter = oMsgParameters
                });
                oDSCategory = new DataSet();
                oDSCategory = oDB.GetData(oSQL, false);

                // Only a returned table with zero rows counts as an inactive category; a null
                // result or a result with no tables passes this check.
                if (oDSCategory != null && oDSCategory.Tables.Count > 0 && oDSCategory.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                    Wrench_MessageBank.CEnumerator.MsgCodes.INACTIVE_CATEGORY), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                    bError = false;
                }

                // The source is checked only when one is given (non-null and above 0), and it must
                // exist in RISK_SOURCE_MASTER.
                if (oCreateRisk.risk.RISK_SOURCE_ID != null && oCreateRisk.risk.RISK_SOURCE_ID > 0)
                {
                    oDSParam = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDSParam, "RISK_SOURCE_ID",
                  Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oCreateRisk.risk.RISK_SOURCE_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);

                    if (oDB.GetRowCount("RISK_SOURCE_MASTER", "RISK_SOURCE_ID", oDSParam) < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                        Wrench_MessageBank.CEnumerator.MsgCodes.INVALID_RISK_SOURCEID), "", -1, -1, "", 1, null,
                        Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                        bError = false;
                    }
                }

                if (oCreateRisk.risk.RISK_APPROACH != null && oCreateRisk.risk.RISK_APPROACH > 0)
                {
                    // An approach value not declared in RiskApproach is rejected; null or
                    // non-positive approaches are skipped.
                    if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Risk.RiskApproach), oCreateRisk.risk.RISK_APPROACH.Value))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                        Wrench_MessageBank.CEnumerator.MsgCodes.INVALID_RISK_APPROACH), "", -1, -1, "", 1, null,
                        Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                        bError = false;
                    }
                }



                // Defaulting to No means a null flag takes the open-risk branch of the due-date
                // checks; the default is also written back to the caller's object.
                if (oCreateRisk.risk.ADD_AS_CLOSED == null)
                {
                    oCreateRisk.risk.ADD_AS_CLOSED = (int)Wrench_Shared.CEnumerator.Risk.AddAsClosed.No;
                }

                // If the date string from GetDate fails to parse, oCurrentDate stays
                // DateTime.MinValue, and then any closed-risk due date counts as a future date.
                DateTime.TryParse(new Wrench_Utilities.CTools(ref moBaton).GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Exact, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DefaultFormat), out oCurrentDate);

                // The due-date checks run only when a real due date was supplied; a null due date
                // or DateTime.MinValue skips them all.
                if (oCreateRisk.risk.RISK_DUE_DATE.HasValue && oCreateRisk.risk.RISK_DUE_DATE.Value > System.DateTime.MinValue)
                {
                    // The due date is turned into a string and parsed back, and bParsedDate
                    // records whether that parse succeeded; later checks are skipped when it is
                    // false.
                    if (DateTime.TryParse(oCreateRisk.risk.RISK_DUE_DATE.Value.ToString(), out oDueDate))
                    {
                        bParsedDate = true;
                    }
                    // An empty END_DATE on the register means it has no end date, so only a set
                    // end date can cap the due date. For example, an end date of day 10 with a due
                    // date of day 12 gives DUE_DATE_GREATER_CLOSED_DATE.
                    if (oDSStatus.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                    {
                        if (DateTime.TryParse(oDSStatus.Tables[0].Rows[0]["END_DATE"].ToString(), out oEndDate))
                        {
                            bParsedEndDate = true;
                        }
                        if (bParsedEndDate && bParsedDate && oEndDate < oDueDate)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                            Wrench_MessageBank.CEnumerator.MsgCodes.DUE_DATE_GREATER_CLOSED_DATE), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                            bError = false;
                        }
                    }
                    if (oCreateRisk.risk.ADD_AS_CLOSED == (int)Wrench_Shared.CEnumerator.Risk.AddAsClosed.Yes)
                    {
                        // A risk added as closed cannot have a future due date; only the date part
                        // is compared. For example, with today as day 5, a due date of day 6 fails
                        // and day 5 passes.
                        if (bParsedDate && oDueDate.Date > oCurrentDate.Date)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                            Wrench_MessageBank.CEnumerator.MsgCodes.INVALID_RISK_CLOSED_DATE), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                            bError = false;
                        }
                    }
                    else
                    {
                        // An open risk cannot have a due date before today; a due date of today
                        // passes because times of day are dropped.
                        if (bParsedDate && oDueDate.Date < oCurrentDate.Date)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                            Wrench_MessageBank.CEnumerator.MsgCodes.INVALID_RISK_OPEN_DATE), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
                            bError = false;
                        }
                    }
                }

                // Only when no check above cleared bError does the result become SUCCESS; any
                // earlier failure leaves the FAIL set at the start.
                if (bError)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception exc)
            {
                // The exception text is passed as the message parameter; eReturnCode is still FAIL
                // here because success is set only at the end of the try block.
                oMsgParameters = new List<string>();
                oMsgParameters.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement,
                    (int)Wrench_MessageBank.CEnumerator.MsgCodes.EXCEPTION_OCCURRED,
                    oMsgParameters), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL);
            }
            finally
            {
                // Runs after normal completion, after both early returns and after exceptions, so
                // every Started diagnosis is paired with Finished; the locals are then set to
                // null.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Finished);
                oDiagnostics = null;
                oDB = null;
                oDSParam = null;
                oMsgParameters = null;
                oDSParam = null;
                oDSResult = null;
                oDSStatus = null;
                oDSCategory = null;
                oQryParameters = null;
                oSQL = null;
            }
            return eReturnCode;
        }
    }

}
