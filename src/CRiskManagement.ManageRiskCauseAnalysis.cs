/*
 * Applies a batch of delete, create and set requests for the cause analysis rows of one risk,
 * picking the action from each entry's OPERATION_ID. Each group first reads the existing cause
 * codes in one query, so audit notes can name them. It then turns each entry into a SQL statement
 * on one shared list. Deletes are queued first, then inserts, then updates, and the whole list
 * runs in a single ExecuteSQL call. Audit entries gathered in oLogList are logged only when that
 * call succeeds, and any exception becomes a user message instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Returns SUCCESS only when at least one statement was queued and the batch executed.
        /// Every other path returns FAILED_VALIDATION, including failed validation, an empty batch
        /// and an exception.
        /// </summary>
        public CEnumerator.ReturnCode ManageRiskCauseAnalysis(RiskDetail oRiskCauseAnalysis)
        {
            // Starting at FAILED_VALIDATION lets the early returns and the catch block leave the
            // result untouched.
            CEnumerator.ReturnCode nRC = CEnumerator.ReturnCode.FAILED_VALIDATION;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            DataSet ds = null;
            List<RiskCauseAnalysis> lstRiskCauseAnalysis = null;
            List<RiskCauseAnalysis> lstRiskCauseAnalysisChange = null;
            List<RiskCauseAnalysis> lstRiskCauseAnalysis_Add = null;
            List<string> laErrMsg = null;
            List<string> laSQL = null;
            List<string> laSQLForDelete = null;
            string sSQL = string.Empty;
            int nRiskCauseAnalysisID = -1;
            // nRiskID stays -1 when the risk or its RISK_ID is absent, and that -1 is then written
            // into inserted rows and audit keys.
            int nRiskID = -1;

            List<LogDetails> oLogList = new List<LogDetails>();
            CTools oTools = new CTools(ref moBaton);

            string sLogMsg = string.Empty;
            string sFieldVal = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY_TO_METHOD);

                //*** parameter validation                 
                if (oRiskCauseAnalysis == null || oRiskCauseAnalysis.riskCauseAnalysis == null || oRiskCauseAnalysis.riskCauseAnalysis.Count < 1)
                {
                    // A null request, a null list or an empty list adds message 2 of the risk
                    // module and stops before any database work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK, 2), "");
                    return nRC;
                }

                //*** Validate input 
                if (ValidateManageRiskCauseAnalysis(oRiskCauseAnalysis) == CEnumerator.ReturnCode.FAILED_VALIDATION)
                {
                    // Validation is expected to report its own messages, so this method only
                    // returns here.
                    return nRC;
                }

                if (oRiskCauseAnalysis.risk != null)
                {
                    //*** first get current risk id
                    if (oRiskCauseAnalysis.risk.RISK_ID != null)
                    {
                        // TryParse writes 0 when RISK_ID does not parse as an integer, so only an
                        // absent risk or RISK_ID leaves -1.
                        int.TryParse(oRiskCauseAnalysis.risk.RISK_ID.ToString(), out nRiskID);
                    }
                }

                oDB = new CDBManager(ref moBaton);
                // Collects every queued statement for the single execute below: deletes first,
                // then inserts, then updates, in the order the sections run.
                laSQLForDelete = new List<string>();


                //*** Delete, get List<RiskCauseAnalysis> where CEnumerator.Risk.Operation.Risk_Cause_Analysis_Delete
                lstRiskCauseAnalysisChange = oRiskCauseAnalysis.riskCauseAnalysis.Where(x => x.OPERATION_ID == (int)CEnumerator.Risk.Operation.Risk_Cause_Analysis_Delete).ToList();
                if (lstRiskCauseAnalysisChange != null && lstRiskCauseAnalysisChange.Count > 0)
                {
                    #region delete

                    laSQL = new List<string>();

                    //*** get the existing RISK_CAUSE_ANALYSIS records for the audit
                    laSQL.Add(string.Join(",", lstRiskCauseAnalysisChange.Select(x => x.RISK_CAUSE_ANALYSIS_ID).ToList()));
                    ds = new DataSet();
                    // Codes are read before any statement runs, while the rows still exist, so
                    // each removal's note can name its code after the row is gone.
                    ds = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RISK, (int)CEnumerator.Risk.SQL.GetRiskCauseAnalysis, laSQL));

                    //no validation since the data was passed in from the front end
                    for (int i = 0; i < lstRiskCauseAnalysisChange.Count; i++)
                    {
                        laSQL = new List<string>();
                        // .Value throws for an entry with no RISK_CAUSE_ANALYSIS_ID. The catch
                        // turns that into a message, and nothing queued is executed.
                        laSQL.Add(lstRiskCauseAnalysisChange[i].RISK_CAUSE_ANALYSIS_ID.Value.ToString());
                        laSQLForDelete.Add(CSQLManager.GetSQL(CEnumerator.Modules.RISK, (int)CEnumerator.Risk.SQL.DeleteRiskCauseAnalysis, laSQL));

                        //*** audit
                        sFieldVal = string.Empty;

                        // If the lookup returned nothing, the audit note is still written, with an
                        // empty code.
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            // Select filters the rows already read in memory, so there is no extra
                            // query per entry.
                            DataRow[] dr = ds.Tables[0].Select("RISK_CAUSE_ANALYSIS_ID = " + lstRiskCauseAnalysisChange[i].RISK_CAUSE_ANALYSIS_ID.Value.ToString());
                            if (dr != null && dr.Length > 0)
                            {
                                sFieldVal = dr[0]["RISK_CAUSE_CODE"].ToString();
                            }
                        }

                        sLogMsg = "Risk Cause has been removed (Risk Cause: " + sFieldVal + ")";

                        // Delete audits pass null for the parameter set because they carry no new
                        // values.
                        oTools.AuditChange(oLogList, CEnumerator.Objects.RISK, nRiskID, 0, (int)CEnumerator.Risk.Operation.Risk_Cause_Analysis_Delete, CEnumerator.Objects.RISK_CAUSE_ANALYSIS, (int)lstRiskCauseAnalysisChange[i].RISK_CAUSE_ANALYSIS_ID, (int)CEnumerator.ChangeLogTranType.Delete, CEnumerator.Table.RISK_CAUSE_ANALYSIS.ToString(), "",
                                            "RISK_CAUSE_ANALYSIS_ID = " + lstRiskCauseAnalysisChange[i].RISK_CAUSE_ANALYSIS_ID.Value.ToString(), null, sLogMsg);
                    }
                    #endregion
                }

                //*** Insert, get List<RiskCauseAnalysis> where CEnumerator.Risk.Operation.Risk_Cause_Analysis_Create
                lstRiskCauseAnalysis = oRiskCauseAnalysis.riskCauseAnalysis.Where(x => x.OPERATION_ID == (int)CEnumerator.Risk.Operation.Risk_Cause_Analysis_Create).ToList();
                if (lstRiskCauseAnalysis != null && lstRiskCauseAnalysis.Count > 0)
                {
                    #region insert
                    //*** get the RISK_CAUSE records for the audit
                    laSQL = new List<string>();
                        // New entries have no analysis row yet, so their codes are looked up by
                        // RISK_CAUSE_ID through a different query.
                        laSQL.Add(string.Join(",", lstRiskCauseAnalysis.Select(x => x.RISK_CAUSE_ID).ToList()));
                    DataSet dsRiskCause = new DataSet();
                    dsRiskCause = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RISK, (int)CEnumerator.Risk.SQL.GetRiskCause, laSQL));

                    for (int i = 0; i < lstRiskCauseAnalysis.Count; i++)
                    {
                        ds = new DataSet();
                        // A fresh id is reserved for each entry one at a time. The same value goes
                        // into the insert and into the audit key, so the two always match.
                        nRiskCauseAnalysisID = GetNextId(CEnumerator.Risk.Identifiers.eRISK_CAUSE_ANALYSIS_ID, 1);

                        CSQLManager.MakeParm(ref ds, "RISK_CAUSE_ANALYSIS_ID", CEnumerator.DBManager.DataTypes.INTEGER, nRiskCauseAnalysisID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref ds, "RISK_ID", CEnumerator.DBManager.DataTypes.INTEGER, nRiskID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref ds, "RISK_CAUSE_ID", CEnumerator.DBManager.DataTypes.INTEGER, lstRiskCauseAnalysis[i].RISK_CAUSE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref ds, "CAUSE_ANALYSIS_COMMENTS", CEnumerator.DBManager.DataTypes.VARCHAR, lstRiskCauseAnalysis[i].CAUSE_ANALYSIS_COMMENTS, CEnumerator.DBManager.DBOperators.EQUALS);
                        // The statement is built from the table name and this parameter set, then
                        // queued after any deletes.
                        laSQLForDelete.Add(CSQLManager.GetSQL("RISK_CAUSE_ANALYSIS", ds));

                        //*** audit
                        sFieldVal = string.Empty;

                        if (dsRiskCause != null && dsRiskCause.Tables.Count > 0 && dsRiskCause.Tables[0].Rows.Count > 0)
                        {
                            // .Value here throws for an entry with no RISK_CAUSE_ID, but only when
                            // the cause lookup returned rows.
                            DataRow[] dr = dsRiskCause.Tables[0].Select("RISK_CAUSE_ID = " + lstRiskCauseAnalysis[i].RISK_CAUSE_ID.Value.ToString());
                            if (dr != null && dr.Length > 0)
                            {
                                sFieldVal = dr[0]["RISK_CAUSE_CODE"].ToString();
                            }
                        }

                        sLogMsg = "Risk Cause has been created (Cause Code: " + sFieldVal + ")";

                        // The parameter set is passed along so the audit records the inserted
                        // values.
                        oTools.AuditChange(oLogList, CEnumerator.Objects.RISK, nRiskID, 0, (int)CEnumerator.Risk.Operation.Risk_Cause_Analysis_Create, CEnumerator.Objects.RISK_CAUSE_ANALYSIS, nRiskCauseAnalysisID, (int)CEnumerator.ChangeLogTranType.Add, CEnumerator.Table.RISK_CAUSE_ANALYSIS.ToString(), "",
                                            "RISK_CAUSE_ANALYSIS_ID = " + nRiskCauseAnalysisID.ToString(), ds, sLogMsg, true);
                    }
                    #endregion
                }

                //*** Update, get List<RiskCauseAnalysis> where CEnumerator.Risk.Operation.Risk_Cause_Analysis_Set
                lstRiskCauseAnalysis_Add = oRiskCauseAnalysis.riskCauseAnalysis.Where(x => x.OPERATION_ID == (int)CEnumerator.Risk.Operation.Risk_Cause_Analysis_Set).ToList();
                if (lstRiskCauseAnalysis_Add != null && lstRiskCauseAnalysis_Add.Count > 0)
                {
                    #region update

                    //*** get the existing RISK_CAUSE_ANALYSIS records for the audit
                    laSQL = new List<string>();
                    laSQL.Add(string.Join(",", lstRiskCauseAnalysis_Add.Select(x => x.RISK_CAUSE_ANALYSIS_ID).ToList()));
                    DataSet dsRiskCauseAnalysis = new DataSet();
                    // Update codes come from the same query as deletes, keyed by analysis id, so
                    // the note shows the code stored before this update.
                    dsRiskCauseAnalysis = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RISK, (int)CEnumerator.Risk.SQL.GetRiskCauseAnalysis, laSQL));

                    //no validation since the data was passed in from the front end
                    for (int i = 0; i < lstRiskCauseAnalysis_Add.Count; i++)
                    {
                        ds = new DataSet();
                        // A RISK_CAUSE_ID is written only when it is present and positive. A null,
                        // zero or negative id leaves the stored value unchanged.
                        if (lstRiskCauseAnalysis_Add[i].RISK_CAUSE_ID != null)
                        {
                            if (lstRiskCauseAnalysis_Add[i].RISK_CAUSE_ID.Value > 0)
                            {
                                CSQLManager.MakeParm(ref ds, "RISK_CAUSE_ID", CEnumerator.DBManager.DataTypes.INTEGER, lstRiskCauseAnalysis_Add[i].RISK_CAUSE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                        }
                        // A null comment is left out of the SET clause, so only the supplied
                        // fields get overwritten.
                        if (lstRiskCauseAnalysis_Add[i].CAUSE_ANALYSIS_COMMENTS != null)
                        {
                            CSQLManager.MakeParm(ref ds, "CAUSE_ANALYSIS_COMMENTS", CEnumerator.DBManager.DataTypes.VARCHAR, lstRiskCauseAnalysis_Add[i].CAUSE_ANALYSIS_COMMENTS, CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        // An entry with no supplied fields has no parameter rows, so it is skipped
                        // entirely: no update and no audit note.
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {

                            // The SET text is built from the parameter rows, with the client time
                            // zone passed alongside them.
                            sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, ds);
                            laSQL = new List<string>();
                            laSQL.Add(sSQL);
                            // The UpdateRiskCauseAnalysis query takes the SET text first and the
                            // target id second, in this order.
                            laSQL.Add(lstRiskCauseAnalysis_Add[i].RISK_CAUSE_ANALYSIS_ID.Value.ToString());

                            laSQLForDelete.Add(CSQLManager.GetSQL(CEnumerator.Modules.RISK, (int)CEnumerator.Risk.SQL.UpdateRiskCauseAnalysis, laSQL));

                            //*** audit
                            sFieldVal = string.Empty;
                            if (dsRiskCauseAnalysis != null && dsRiskCauseAnalysis.Tables.Count > 0 && dsRiskCauseAnalysis.Tables[0].Rows.Count > 0)
                            {
                                DataRow[] dr = dsRiskCauseAnalysis.Tables[0].Select("RISK_CAUSE_ANALYSIS_ID = " + lstRiskCauseAnalysis_Add[i].RISK_CAUSE_ANALYSIS_ID.Value.ToString());
                                if (dr != null && dr.Length > 0)
                                {
                                    sFieldVal = dr[0]["RISK_CAUSE_CODE"].ToString();
                                }
                            }

                            sLogMsg = "Risk Cause has been updated (Cause Code: " + sFieldVal + ")";

                            // Edit audits pass the parameter set, so only the changed fields are
                            // recorded.
                            oTools.AuditChange(oLogList, CEnumerator.Objects.RISK, nRiskID, 0, (int)CEnumerator.Risk.Operation.Risk_Cause_Analysis_Set, CEnumerator.Objects.RISK_CAUSE_ANALYSIS, (int)lstRiskCauseAnalysis_Add[i].RISK_CAUSE_ANALYSIS_ID, (int)CEnumerator.ChangeLogTranType.Edit, CEnumerator.Table.RISK_CAUSE_ANALYSIS.ToString(), "",
                                                "RISK_CAUSE_ANALYSIS_ID = " + lstRiskCauseAnalysis_Add[i].RISK_CAUSE_ANALYSIS_ID.Value.ToString(), ds, sLogMsg, true);
                        }
                    }
                }
                #endregion

                //*** execute delete, insert and update sql for risk cause analysis
                if (laSQLForDelete.Count > 0)
                    if (oDB.ExecuteSQL(laSQLForDelete) == CEnumerator.ReturnCode.SUCCESS)
                        nRC = CEnumerator.ReturnCode.SUCCESS;

                //*** audit
                CUtility oUtil = new CUtility(ref moBaton);
                // Logging happens only after the single execute has succeeded. An empty statement
                // list leaves nRC at FAILED_VALIDATION with no message, and an exception skips
                // logging altogether.
                if (nRC == CEnumerator.ReturnCode.SUCCESS)
                    oUtil.LogOperation(oLogList);
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of message 1, so the caller sees a
                // message rather than an exception. The return code stays FAILED_VALIDATION.
                laErrMsg = new List<string>();
                laErrMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK, 1, laErrMsg, 1), "");

            }
            finally
            {
                // Runs on every path, including the early validation returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT_FROM_METHOD);
                oDiag = null;
                oDB = null;
                ds = null;
                laErrMsg = null;
                lstRiskCauseAnalysis = null;
                lstRiskCauseAnalysisChange = null;
                lstRiskCauseAnalysis_Add = null;
                laSQL = null;
                laSQLForDelete = null;
                //*** Audit
                oLogList = null;
                oTools = null;
            }


            // nRC reaches here as SUCCESS only through the execute branch above.
            return nRC;

        }
    }
}
