/*
 * Applies a batch of risk-register response edits and reopens closed risks, reporting problems
 * through messages added to the shared moBaton. ManageRiskRegisterResponseDetails sorts the
 * incoming response rows by OPERATION_ID into delete, update and insert statements, records an
 * audit entry for each, and sends every statement in one ExecuteSQL call. ReopenRisk first runs
 * ValidateReopenRisk, which reads the risk's status fields and checks Modify permission, then
 * looks up the risk number, writes the reopened status and logs the operation. Each method returns
 * GeneralFailure unless it reaches its explicit success assignment, and any exception becomes a
 * message instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.RiskManagement;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Takes a RiskDetail whose riskRegisterResponseDetails rows each carry OPERATION_ID 25
        /// (delete), 26 (update) or 24 (insert); rows with any other ID are ignored. Queries are
        /// queued in that order and run together, so the deletes come before the updates and the
        /// updates before the inserts within the batch.
        /// </summary>
        public CEnumerator.ReturnCode ManageRiskRegisterResponseDetails(RiskDetail oRiskResponse)
        {

            // Stays GeneralFailure on every early return, on an exception and when ExecuteSQL does
            // not report success.
            CEnumerator.ReturnCode roReturn = CEnumerator.ReturnCode.GeneralFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<RiskRegisterResponseDetails> liResponseInsert = null;
            List<RiskRegisterResponseDetails> liResponseUpdate = null;
            List<String> liMessage = null;
            List<String> liParameter = null;
            List<String> liQuery = null;
            CTools oTools = new CTools(ref moBaton);
            string sSaveString = string.Empty;
            int idvalue = -1;
            // One instance is passed to every AuditChangeMangeLog call below and is attached to
            // the caller's log details only after the batch succeeds.
            LogPropertyDetails logProperty = new LogPropertyDetails();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
                #region VALIDATTION




                // A null request, a null list or an empty list all stop here with message 2 before
                // any database work.
                if (oRiskResponse == null || oRiskResponse.riskRegisterResponseDetails == null || oRiskResponse.riskRegisterResponseDetails.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "", -1, -1, "", 1);
                    return roReturn;
                }

                // Further checks are delegated; a GeneralFailure result returns without queuing
                // anything.
                if (ValidateManageRiskRegisterResponseDetails(oRiskResponse) == CEnumerator.ReturnCode.GeneralFailure)
                {
                    return roReturn;
                }
                #endregion
                oDBManager = new CDBManager(ref moBaton);

                // Collects every statement built below; nothing touches the database until the
                // single ExecuteSQL call.
                liQuery = new List<string>();


                liResponseUpdate = new List<RiskRegisterResponseDetails>();
                // Delete rows are taken regardless of RISK_RESPONSE, unlike the update and insert
                // filters, which also require non-empty text.
                liResponseUpdate = oRiskResponse.riskRegisterResponseDetails.Where(x => x.OPERATION_ID == 25).ToList();
                    if (liResponseUpdate != null && liResponseUpdate.Count > 0)
                    {
                        for (int i = 0; i < liResponseUpdate.Count; i++)
                        {
                            liParameter = new List<string>();
                            // Reading .Value on a null RISK_REGISTER_RESPONSE_ID throws
                            // InvalidOperationException, which the catch turns into message 1 with
                            // nothing executed.
                            liParameter.Add(liResponseUpdate[i].RISK_REGISTER_RESPONSE_ID.Value.ToString());

                            liQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 2017, liParameter));

                            List<RiskRegisterResponseDetails> liLog = new List<RiskRegisterResponseDetails>();
                            liLog.Add(liResponseUpdate[i]);
                            // The audit entry is recorded while queuing, before the statement has
                            // run.
                            this.AuditChangeMangeLog(liLog, new List<string>() { "RISK_RESPONSE" }, logProperty, CEnumerator.Masters.Operations.Delete, 25, "RISK_REGISTER_RESPONSE_DTL", "RISK_REGISTER_RESPONSE_ID = " + liResponseUpdate[i].RISK_REGISTER_RESPONSE_ID.Value.ToString());
                        }
                    }

                //UPDATE RISK RESPONSE
                liResponseInsert = new List<RiskRegisterResponseDetails>();
                // Update rows with null or empty RISK_RESPONSE are skipped, so a response cannot
                // be blanked through operation 26.
                liResponseInsert = oRiskResponse.riskRegisterResponseDetails.Where(x => x.OPERATION_ID == 26 && !String.IsNullOrEmpty(x.RISK_RESPONSE)).ToList();
                if (liResponseInsert != null && liResponseInsert.Count > 0)
                {
                    for (int i = 0; i < liResponseInsert.Count; i++)
                    {
                        oDataSet = new DataSet();
                        if (liResponseInsert[i].RISK_RESPONSE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "RISK_RESPONSE", CEnumerator.DBManager.DataTypes.MultiLineString, liResponseInsert[i].RISK_RESPONSE.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        }
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY ", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.NONE);
                        // Only builds the update when MakeParm produced a row of parameters; the
                        // SET clause then covers the response text and the editor and edit time.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            sSaveString = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            liParameter = new List<string>();
                            liParameter.Add(sSaveString);
                            liParameter.Add(liResponseInsert[i].RISK_REGISTER_RESPONSE_ID.Value.ToString());
                            // SQL 1015 expects the SET clause first and the response ID second;
                            // swapping them would break the statement.
                            liQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 1015, liParameter));

                            List<RiskRegisterResponseDetails> liLog = new List<RiskRegisterResponseDetails>();
                            liLog.Add(liResponseInsert[i]);
                            this.AuditChangeMangeLog(liLog, new List<string>() { "RISK_RESPONSE" }, logProperty, CEnumerator.Masters.Operations.Update, 26, "RISK_REGISTER_RESPONSE_DTL", "RISK_REGISTER_RESPONSE_ID = " + liResponseInsert[i].RISK_REGISTER_RESPONSE_ID.Value.ToString());

                        }
                    }

                }



                //INSERT
                liResponseInsert = new List<RiskRegisterResponseDetails>();
                // Same filter as the update pass, so insert rows with empty text add nothing.
                liResponseInsert = oRiskResponse.riskRegisterResponseDetails.Where(x => x.OPERATION_ID == 24 && !String.IsNullOrEmpty(x.RISK_RESPONSE)).ToList();
                if (liResponseInsert != null && liResponseInsert.Count > 0)
                {
                    for (int i = 0; i < liResponseInsert.Count; i++)
                    {
                        oDataSet = new DataSet();
                        // A fresh ID is requested per row, so three insert rows call GetNextId
                        // three times and each gets its own RISK_REGISTER_RESPONSE_ID.
                        idvalue = GetNextId(CEnumerator.Risk.Identifiers.RegisterResponse, 1);
                        CSQLManager.MakeParm(ref oDataSet, "RISK_REGISTER_RESPONSE_ID", CEnumerator.DBManager.DataTypes.Integer, idvalue.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        // Every insert reads the parent risk's RISK_ID, so oRiskResponse.risk and
                        // its RISK_ID must be present whenever an operation 24 row has text;
                        // otherwise the exception path is taken.
                        CSQLManager.MakeParm(ref oDataSet, "RISK_ID", CEnumerator.DBManager.DataTypes.Integer, oRiskResponse.risk.RISK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        CSQLManager.MakeParm(ref oDataSet, "RISK_RESPONSE", CEnumerator.DBManager.DataTypes.MultiLineString, liResponseInsert[i].RISK_RESPONSE.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        // Created and last-edited fields get the same user, and each timestamp
                        // comes from its own GetDate call at millisecond accuracy.
                        CSQLManager.MakeParm(ref oDataSet, "CREATED_BY ", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.NONE);
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY ", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.NONE);
                        // This overload builds an insert for RISK_REGISTER_RESPONSE_DTL from the
                        // parameter DataSet instead of a numbered SQL template.
                        liQuery.Add(CSQLManager.GetSQL("RISK_REGISTER_RESPONSE_DTL", oDataSet));

                        List<RiskRegisterResponseDetails> liLog = new List<RiskRegisterResponseDetails>();
                        liLog.Add(liResponseInsert[i]);
                        // Inserts are audited against RISK_ID because the new response row's ID is
                        // not passed to the log.
                        this.AuditChangeMangeLog(liLog, new List<string>() { "RISK_RESPONSE" }, logProperty, CEnumerator.Masters.Operations.Insert, 24, "RISK_REGISTER_RESPONSE_DTL", "RISK_ID = " + oRiskResponse.risk.RISK_ID.Value.ToString());
                    }
                }



                //ExecuteSQL
                if (oDBManager.ExecuteSQL(liQuery) == CEnumerator.ReturnCode.Successfull)
                {
                    //AUDIT LOG
                    CUtility oUtility = new CUtility(ref moBaton);

                    // Runs only after ExecuteSQL succeeds; without caller-supplied log details the
                    // audit property is not attached, yet the method still succeeds.
                    if (oRiskResponse.liLogDetails != null && oRiskResponse.liLogDetails.Count() > 0)
                    {
                        // The property is added to the first log entry only, creating its list
                        // when absent.
                        if (oRiskResponse.liLogDetails[0].logPropertyDetails == null)
                        {
                            oRiskResponse.liLogDetails[0].logPropertyDetails = new List<LogPropertyDetails>();
                        }
                        // Attached only when FIELD_NAME is non-null at this point.
                        if (logProperty != null && logProperty.FIELD_NAME != null)
                        {
                            oRiskResponse.liLogDetails[0].logPropertyDetails.Add(logProperty);
                        }
                    }

                    roReturn = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception oException)
            {
                // The exception text is passed as the parameter of message 1; roReturn remains
                // GeneralFailure.
                if (liMessage == null)
                    liMessage = new List<string>();

                liMessage.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 1, liMessage));
            }
            finally
            {
                // Logs the method end on every path, including the early returns inside the try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDBManager = null;

                liMessage = null;
                oDataSet = null;
                liResponseInsert = null;
                liResponseUpdate = null;
                liParameter = null;
                liQuery = null;

            }
            return roReturn;
        }

        /// <summary>
        /// Lets a reopen proceed only when the risk exists, its RISK_STATUS is 2, its
        /// RISK_REGISTER_STATUS is not 2, and the user has Modify access to it; each failed check
        /// returns GeneralFailure.
        /// </summary>
        public CEnumerator.ReturnCode ValidateReopenRisk(RiskDetail oReopenAction)
        {
            CEnumerator.ReturnCode roReturn = CEnumerator.ReturnCode.GeneralFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<String> liMessage = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oData = null;
            List<String> liParameters = null;
            int iStatus = -1;
            int iRegisterStatus = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                #region VALIDATION
                if (oReopenAction == null)
                {
                    // A null request gives message 2; a request with a null risk or RISK_ID fails
                    // in the next lines and reaches the catch instead.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "",-1,-1,"",1);
                    return roReturn;
                }

                liParameters = new List<string>();
                liParameters.Add(oReopenAction.risk.RISK_ID.Value.ToString());

                oData = new DataSet();
                // SQL 3 takes the risk ID and is filtered down to the named status columns.
                oData = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 3, liParameters),  "RISK_REGISTER_STATUS,RISK_STATUS,RISK_OWNER,RISK_OWNER" ), false);

                // No matching risk row gives message 3.
                if (oData == null || oData.Tables.Count < 1 || oData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 3), "", -1, -1, "", 1);
                    return roReturn;
                }

                if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0)
                {
                    // TryParse leaves 0 when a value is null or not numeric, so a risk with no
                    // RISK_STATUS ends with iStatus 0 and fails the status check with message 69.
                    int.TryParse(oData.Tables[0].Rows[0]["RISK_REGISTER_STATUS"].ToString(), out iRegisterStatus);
                    int.TryParse(oData.Tables[0].Rows[0]["RISK_STATUS"].ToString(), out iStatus);
                }

                // For example, a register status of 2 returns message 68 even if the risk status
                // would pass.
                if (iRegisterStatus == 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 68), "", -1, -1, "", 1);
                    return roReturn;
                }

                // Any risk status other than 2 returns message 69.
                if (iStatus != 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 69), "", -1, -1, "", 1);
                    return roReturn;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A refused Modify check returns failure without adding a message here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Risk, oReopenAction.risk.RISK_ID.Value, CEnumerator.Risk.Security.Modify, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                {
                    return roReturn;
                }
                #endregion

                roReturn = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception oException)
            {
                // Unlike the other two methods, exceptions here are reported under the Risk module
                // rather than RiskManagement.
                liMessage = new List<string>();
                liMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Risk, 1, liMessage));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);

                oDiagnostics = null;
                oDBManager = null;
                liMessage = null;
                liParameters = null;
                oData = null;
            }
            return roReturn;
        }


        /// <summary>
        /// Reopens one risk by setting RISK_STATUS to Open and clearing CLOSED_BY and CLOSED_ON,
        /// then writes an audit entry naming the risk number.
        /// </summary>
        public CEnumerator.ReturnCode ReopenRisk(RiskDetail oRisk)
        {
            CEnumerator.ReturnCode roReturn = CEnumerator.ReturnCode.GeneralFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataSet oData = null;
            CTools oTools = null;
            List<String> liMessage = null;
            List<String> liParameters = null;
            List<String> liQuery = null;
            List<SQL> oQuery = null;
            string sQuery = string.Empty;
            string sRiskNumber = string.Empty;
            string sSaveString = string.Empty;
            List<LogDetails> logoperation = new List<LogDetails>();
            string sOperation = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
                #region VALIDATION
                if (oRisk == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "", -1, -1, "", 1);
                    return roReturn;
                }

                // ValidateReopenRisk repeats the null check and adds its own message on any
                // failure, so none is added here.
                if (ValidateReopenRisk(oRisk) == CEnumerator.ReturnCode.GeneralFailure)
                    return roReturn;
                #endregion

                CDBManager oDBManager = new CDBManager(ref moBaton);

                liParameters = new List<string>();
                liParameters.Add(oRisk.risk.RISK_ID.Value.ToString());

                // The template is fetched without parameters; the risk ID travels in the SQL
                // object's Parameter list.
                sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 3), "RISK_NUMBER");

                oQuery = new List<SQL>();
                oQuery.Add(new SQL() { Query = sQuery, Parameter = liParameters });

                oData = new DataSet();
                oData = oDBManager.GetData(oQuery, false);

                // A risk that disappears between validation and this read stops with message 3.
                if (oData == null || oData.Tables.Count < 1 || oData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 3), "", -1, -1, "", 1);
                    return roReturn;
                }

                if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0)
                {
                    sRiskNumber = oData.Tables[0].Rows[0]["RISK_NUMBER"].ToString();
                }

                oTools = new CTools(ref moBaton);
                // oDataSet starts null and is handed to MakeParm by reference; the two null values
                // clear the closure fields.
                CSQLManager.MakeParm(ref oDataSet, "RISK_STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)(CEnumerator.Risk.Status.Open)).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDataSet, "CLOSED_BY", CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDataSet, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.NONE);

                // Turns the three parameters into the SET clause, using the client time zone.
                sSaveString = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                liParameters = new List<string>();
                liParameters.Add(sSaveString);
                liParameters.Add(oRisk.risk.RISK_ID.Value.ToString());

                liQuery = new List<string>();
                // SQL 1004 takes the SET clause and then the risk ID.
                liQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 1004, liParameters));

                // The audit entry and success result only follow a successful update; on any other
                // result the method returns GeneralFailure without a message added here.
                if (new CDBManager(ref moBaton).ExecuteSQL(liQuery) == CEnumerator.ReturnCode.Successfull)
                {
                    // With RISK_NUMBER "R-12" the text reads "Risk has been reopened (Risk Number:
                    // R-12)"; an empty number leaves empty parentheses' content.
                    sOperation = "Risk has been reopened (Risk Number: " + sRiskNumber + ")";
                    oTools.AuditChange(logoperation, CEnumerator.Objects.Risk, (int)oRisk.risk.RISK_ID.Value, 0, 5, CEnumerator.Objects.Risk, (int)oRisk.risk.RISK_ID.Value, 1, "", "", "", null, sOperation, false);

                    CUtility oUtility = new CUtility(ref moBaton);
                    // AuditChange is given logoperation to fill, and LogOperation then writes that
                    // list.
                    oUtility.LogOperation(logoperation);

                    roReturn = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception oException)
            {
                liMessage = new List<string>();
                liMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 1, liMessage));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDataSet = null;
                liMessage = null;
                oTools = null;
                oData = null;
            }
            return roReturn;
        }
    }
}
