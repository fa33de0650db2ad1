/*
 * Closes a risk and applies add/remove changes to a risk action's actionees, reporting every
 * problem as an error message on moBaton.Messages and returning Failure unless the work succeeds.
 * CloseRisk checks the request, confirms the risk exists by reading its RISK_NUMBER, and then
 * updates its status, closer and close time in one statement, auditing the change only when that
 * statement succeeds. ManageRiskActionee first runs ValidateManageRiskActionee, which checks the
 * actionees of operation 17 against the database through queries 22 and 29. It then turns
 * operation 18 entries into query 2012 statements and operation 17 entries into table-based
 * RISK_ACTIONEE statements, and runs them all in one ExecuteSQL call.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.Masters.Approvals;
using static Wrench_Shared.CEnumerator.Masters.Notifications;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.xWalk;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Returns Success only when the update statement runs; every earlier exit, including a
        /// missing risk row, leaves the default Failure.
        /// </summary>
        public CEnumerator.ReturnCode CloseRisk(RiskDetail oCloseRisk)
        {
            CEnumerator.ReturnCode lenRetVal = CEnumerator.ReturnCode.Failure;
            CDiagnostics clsDiag = new CDiagnostics(ref moBaton);
            CDBManager clsDBManager = null;
            DataSet oDataSet = null;
            DataSet GetDataSet = null;
            CTools clsTools = null;
            List<string> lsParam = null;
            List<string> listParams = null;
            List<string> liSQL = null;
            string strQuery = string.Empty;
            List<SQL> liSQLQuery = null;
            List<LogDetails> liLogDetails = new List<LogDetails>();
            string strEventDesc = string.Empty;
            try
            {
                // The raya trigger here pairs with the zoinks trigger in finally, which runs on
                // every exit, early returns included.
                clsDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.raya);
                // Both the detail object and its risk must be present, because RISK_ID is read
                // from risk below.
                if (oCloseRisk == null || oCloseRisk.risk == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return lenRetVal;
                }
                // ValidateCloseRisk adds its own messages, so this exit adds none.
                if (ValidateCloseRisk(oCloseRisk) == CEnumerator.ReturnCode.Failure)
                {
                    return lenRetVal;
                }
                clsDBManager = new CDBManager(ref moBaton);
                liSQLQuery = new List<SQL>();
                clsTools = new CTools(ref moBaton);
                listParams = new List<string>();
                // RISK_ID.Value throws when the id has no value; the catch reports that as message
                // 1 with the exception text.
                listParams.Add(oCloseRisk.risk.RISK_ID.Value.ToString());
                // Query 3 is narrowed to the RISK_NUMBER column and filtered by the risk id, so a
                // missing risk yields no rows.
                liSQLQuery.Add(new SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 3), "RISK_NUMBER"),
                    Parameter = listParams
                });
                GetDataSet = new DataSet();
                GetDataSet = clsDBManager.GetData(liSQLQuery, false);
                // With no row the update is never attempted; message 32 is reported and Failure
                // returned.
                if (GetDataSet == null || GetDataSet.Tables.Count < 1 || GetDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 32), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return lenRetVal;
                }
                // The SET values are collected as Add parameters in oDataSet: the status value 2,
                // the current user id as CLOSED_BY and a seconds-accurate timestamp as CLOSED_ON.
                oDataSet = new DataSet();
                CSQLManager.MakeParm
                (ref oDataSet, "RISK_STATUS", CEnumerator.DBManager.DataTypes.WString, 2.ToString(), CEnumerator.DBManager.DBOperators.Add);
                CSQLManager.MakeParm
                (ref oDataSet, "CLOSED_BY", CEnumerator.DBManager.DataTypes.WString, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Add);
                CSQLManager.MakeParm
                (ref oDataSet, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DTimeStamp, clsTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false), CEnumerator.DBManager.DBOperators.Add);


                // GetSetStatement builds the SET clause from the parameters, using the client's
                // time zone.
                strQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                liSQL = new List<string>();
                listParams = new List<string>();
                // Query 1004 takes the SET clause as its first parameter and the risk id as its
                // second, so this order must match the template.
                listParams.Add(strQuery);
                listParams.Add(oCloseRisk.risk.RISK_ID.Value.ToString());
                liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 1004, listParams));

                // Only a successful update records the audit entry; on failure no log is written
                // and Failure is returned.
                if (clsDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.Success)
                {
                    lenRetVal = CEnumerator.ReturnCode.Success;
                    // The risk number comes from the earlier lookup row, e.g. a row holding R-12
                    // gives "Risk has been closed (Risk Number: R-12)".
                    strEventDesc = "Risk has been closed (Risk Number: " + GetDataSet.Tables[0].Rows[0]["RISK_NUMBER"].ToString() + ")";
                    // AuditChange appends the change to liLogDetails, which LogOperation then
                    // writes in a single call.
                    clsTools.AuditChange(liLogDetails, CEnumerator.Objects.RISK_MGMT, (int)oCloseRisk.risk.RISK_ID, 0, 4, CEnumerator.Objects.RISK_MGMT, (int)oCloseRisk.risk.RISK_ID, 1, "", "", "", null, strEventDesc, false);
                    CUtility clsUtil = new CUtility(ref moBaton);
                    clsUtil.LogOperation(liLogDetails);
                }
            }
            catch (Exception lenErr)
            {
                // The exception message is passed as a parameter of message 1, so the reported
                // error carries the original text.
                lsParam = new List<string>();
                lsParam.Add(lenErr.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 1, lsParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Closes the diagnosis that was opened with raya; the locals are then set to null.
                clsDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.zoinks);
                clsDiag = null;
                clsDBManager = null;
                oDataSet = null;
                lsParam = null;
                GetDataSet = null;
                clsTools = null;
                listParams = null;
                liSQL = null;
                liLogDetails = null;
            }
            return lenRetVal;
        }
        /// <summary>
        /// Validation results pile up in blnValidate, so one call can report several messages (36,
        /// 37, 63); only an empty query result ends it early. When there are no operation 17
        /// entries, the checks are skipped and Success is returned.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRiskActionee(RiskActionDetail oRiskAction)
        {
            CEnumerator.ReturnCode lenRetVal = CEnumerator.ReturnCode.Failure;
            CDiagnostics clsDiag = new CDiagnostics(ref moBaton);
            CDBManager clsDBManager = null;
            DataSet GetDataSet = null;
            List<RiskActionee> liActioneeSignoffId = null;
            List<RiskActionee> removeRiskActionee = null;
            List<string> lsParam = null;
            List<string> liListParams = null;
            List<string> liSQL = null;
            string strActioneeSignoffId = string.Empty;
            bool blnValidate = true;
            try
            {
                clsDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.raya);
                // An empty actionee list is refused with message 2 before any database work.
                if (oRiskAction == null || oRiskAction.riskActionee == null || oRiskAction.riskActionee.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return lenRetVal;
                }
                clsDBManager = new CDBManager(ref moBaton);
                // Only entries with OPERATION_ID 17 are checked against the database here.
                liActioneeSignoffId = oRiskAction.riskActionee.Where(x => x.OPERATION_ID == 17).ToList();
                if (liActioneeSignoffId != null && liActioneeSignoffId.Count > 0)
                {
                    // Duplicate actionees are detected by comparing distinct and total counts,
                    // e.g. actionees 5, 7, 5 give 2 against 3 and raise message 36.
                    var distinctCount = liActioneeSignoffId.Select(r => r.ACTIONEE).Distinct().Count();
                    if (distinctCount != liActioneeSignoffId.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 36), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        blnValidate = false;
                    }
                    // This array keeps every operation 17 actionee, duplicates included, and the
                    // joined text (e.g. "5,7,5") is the first parameter of both queries.
                    var distinctActionee = liActioneeSignoffId.Select(r => r.ACTIONEE).ToArray();
                    strActioneeSignoffId = String.Join(",", distinctActionee);
                    liListParams = new List<string>();
                    liListParams.Add(strActioneeSignoffId);
                    liListParams.Add(oRiskAction.riskAction.RISK_ID.Value.ToString());
                    liSQL = new List<string>();
                    // Query 22 is scoped by the risk id and query 29 by the risk action id;
                    // GetData returns their results as Tables[0] and Tables[1] in this order.
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 22, liListParams));
                    liListParams = new List<string>();
                    liListParams.Add(strActioneeSignoffId);
                    liListParams.Add(oRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 29, liListParams));
                    GetDataSet = new DataSet();
                    GetDataSet = clsDBManager.GetData(liSQL, false);
                    if (GetDataSet == null || GetDataSet.Tables.Count < 1 || GetDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 32), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        return lenRetVal;
                    }
                    // The row count of the first table must equal the number of operation 17
                    // entries, duplicates counted, or message 37 is raised.
                    if (GetDataSet.Tables[0].Rows.Count != distinctActionee.Length)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 37), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        blnValidate = false;
                    }
                    // Operation 18 entries cancel out matching rows of the second table before the
                    // final check.
                    removeRiskActionee = oRiskAction.riskActionee.Where(x => x.OPERATION_ID == 18).ToList();
                    if (removeRiskActionee != null && removeRiskActionee.Count > 0)
                    {
                        // Collects the ACTIONEE of every second-table row that matches an
                        // operation 18 entry; a value that appears in several rows appears here as
                        // often.
                        int[] intArray = GetDataSet.Tables[1].AsEnumerable().Where(row => removeRiskActionee.Any(x => x.ACTIONEE == Convert.ToInt32(row.Field<int>("ACTIONEE")))).Select(row => row.Field<int>("ACTIONEE")).ToArray();
                        if (intArray != null && intArray.Length > 0)
                        {
                            for (var i = 0; i < intArray.Length; i++)
                            {
                                if (GetDataSet != null && GetDataSet.Tables.Count > 1 && GetDataSet.Tables[1].Rows.Count > 0 && GetDataSet.Tables[1].Rows.Count > 0)
                                {
                                    // For each collected value, only the first matching row is
                                    // removed, so each occurrence in the array removes one row.
                                    DataRow[] rowsToDelete = GetDataSet.Tables[1].Select("ACTIONEE = " + intArray[i].ToString());
                                    if (rowsToDelete != null && rowsToDelete.Length > 0)
                                    {
                                        GetDataSet.Tables[1].Rows.Remove(rowsToDelete[0]);
                                    }
                                }
                            }
                        }
                    }
                    // Rows left in the second table raise message 63, e.g. rows 5 and 9 with only
                    // 9 in operation 18 leave row 5 and fail; listing both 5 and 9 empties the
                    // table and passes.
                    if (GetDataSet != null && GetDataSet.Tables.Count > 1 && GetDataSet.Tables[1].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 63), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        blnValidate = false;
                    }
                }
                if (blnValidate == true)
                {
                    lenRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception lenErr)
            {
                lsParam = new List<string>();
                lsParam.Add(lenErr.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 1, lsParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                clsDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.zoinks);
                clsDiag = null;
                clsDBManager = null;
                lsParam = null;
                GetDataSet = null;
                liActioneeSignoffId = null;
                removeRiskActionee = null;
                liListParams = null;
                liSQL = null;
            }
            return lenRetVal;
        }
        /// <summary>
        /// The validator runs first, then every statement is built and sent in one ExecuteSQL call,
        /// and then the collected property log is added to the caller's log details.
        /// </summary>
        public CEnumerator.ReturnCode ManageRiskActionee(RiskActionDetail oRiskActionee)
        {
            CEnumerator.ReturnCode lenRetVal = CEnumerator.ReturnCode.Failure;
            CDiagnostics clsDiag = new CDiagnostics(ref moBaton);
            CDBManager clsDBManager = null;
            DataSet oDataSet = null;
            List<RiskActionee> updateRiskActionee = null;
            List<RiskActionee> removeRiskActionee = null;
            List<string> lsParam = null;
            List<string> liListParams = null;
            List<string> liSQL = null;
            // lpRiskActionee is shared by every audit call below and is later attached to the
            // caller's first log entry.
            CTools clsTools = new CTools(ref moBaton);
            LogPropertyDetails lpRiskActionee = new LogPropertyDetails();
            try
            {
                clsDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.raya);
                if (oRiskActionee == null || oRiskActionee.riskActionee == null || oRiskActionee.riskActionee.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return lenRetVal;
                }
                // The validator reports its own messages, so a failure here returns without adding
                // any.
                if (ValidateManageRiskActionee(oRiskActionee) == CEnumerator.ReturnCode.Failure)
                {
                    return lenRetVal;
                }
                clsDBManager = new CDBManager(ref moBaton);
                liSQL = new List<string>();
                updateRiskActionee = new List<RiskActionee>();
                // Operation 18 entries each become one query 2012 statement with the risk action
                // id first and the actionee second.
                updateRiskActionee = oRiskActionee.riskActionee.Where(x => x.OPERATION_ID == 18).ToList();
                if (updateRiskActionee != null && updateRiskActionee.Count > 0)
                {
                    for (int intProd = 0; intProd < updateRiskActionee.Count; intProd++)
                    {
                        liListParams = new List<string>();
                        liListParams.Add(oRiskActionee.riskAction.RISK_ACTION_ID.Value.ToString());
                        liListParams.Add(updateRiskActionee[intProd].ACTIONEE.Value.ToString());
                        liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 2012, liListParams));
                        // Each pass hands AuditChangeMangeLog the whole operation 18 list, logged
                        // as an Update, not only the current entry.
                        this.AuditChangeMangeLog(updateRiskActionee, new List<String> { "ACTIONEE" }, lpRiskActionee, CEnumerator.Masters.Operations.Update, 18, "RISK_ACTIONEE", "RISK_ACTION_ID = " + oRiskActionee.riskAction.RISK_ACTION_ID.Value.ToString(), "");
                    }
                }
                removeRiskActionee = new List<RiskActionee>();
                // Operation 17 entries each become a statement built from the RISK_ACTIONEE table
                // name and a dataset of RISK_ACTION_ID and ACTIONEE, logged as a Delete.
                removeRiskActionee = oRiskActionee.riskActionee.Where(x => x.OPERATION_ID == 17).ToList();
                if (removeRiskActionee != null && removeRiskActionee.Count > 0)
                {
                    for (int intProd = 0; intProd < removeRiskActionee.Count; intProd++)
                    {
                        // A fresh dataset per entry keeps each statement limited to that entry's
                        // two columns.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm
                            (ref oDataSet, "RISK_ACTION_ID", CEnumerator.DBManager.DataTypes.WString, oRiskActionee.riskAction.RISK_ACTION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Add);
                        CSQLManager.MakeParm
                            (ref oDataSet, "ACTIONEE", CEnumerator.DBManager.DataTypes.WString, removeRiskActionee[intProd].ACTIONEE.Value.ToString(), CEnumerator.DBManager.DBOperators.Add);
                        liSQL.Add(CSQLManager.GetSQL("RISK_ACTIONEE", oDataSet));
                        // As above, the whole operation 17 list is passed on each pass, with the
                        // same shared lpRiskActionee.
                        this.AuditChangeMangeLog(removeRiskActionee, new List<String> { "ACTIONEE" }, lpRiskActionee, CEnumerator.Masters.Operations.Delete, 17, "RISK_ACTIONEE", "RISK_ACTION_ID = " + oRiskActionee.riskAction.RISK_ACTION_ID.Value.ToString(), "");
                    }
                }
                // All statements from both loops go to ExecuteSQL together; lenRetVal becomes
                // Success only if that call does.
                if (clsDBManager.ExecuteSQL(liSQL) == CEnumerator.ReturnCode.Success)
                {
                    lenRetVal = CEnumerator.ReturnCode.Success;
                }

                // This step runs whether or not ExecuteSQL succeeded, and it touches only the
                // first log entry, whose property list is created when it is null.
                if (oRiskActionee.liLogDetails != null && oRiskActionee.liLogDetails.Count() > 0)
                {
                    if (oRiskActionee.liLogDetails[0].logPropertyDetails == null)
                    {
                        oRiskActionee.liLogDetails[0].logPropertyDetails = new List<LogPropertyDetails>();
                    }
                    oRiskActionee.liLogDetails[0].logPropertyDetails.Add(lpRiskActionee);
                }
            }
            catch (Exception lenErr)
            {
                // Any exception, including a missing RISK_ACTION_ID or ACTIONEE value, is reported
                // as message 1 with its text, and Failure is returned.
                lsParam = new List<string>();
                lsParam.Add(lenErr.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 1, lsParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                clsDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.zoinks);
                clsDiag = null;
                clsDBManager = null;
                lsParam = null;
                oDataSet = null;
                updateRiskActionee = null;
                removeRiskActionee = null;
                liListParams = null;
                liSQL = null;
                lpRiskActionee = null;
            }
            return lenRetVal;
        }
    }
}
