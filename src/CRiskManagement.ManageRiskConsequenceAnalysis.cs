/*
 * Applies a batch of consequence-analysis changes for one risk: entries are grouped by
 * OPERATION_ID (14, 12, 13), each group adds SQL statements to one shared query list, and each
 * statement is paired with an audit entry. The whole list runs in a single ExecuteSQL call, and
 * the audit entries are logged only if that call succeeds. Input and validation failures return
 * the initial -1 code and report through moBaton.Messages. Exceptions are caught and reported
 * there too.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.RiskManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using log = Wrench_DataContract.Utilities;
using wre = Wrench_Shared.CEnumerator;


namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region CRiskManagement Members


        public wre.ReturnCode ManageRiskConsequenceAnalysis(RiskDetail oRiskConsequenceAnalysis)
        {
            // Starts as -1 and becomes Success only once the queued SQL runs, so every early
            // return and every caught exception before execution reports -1.
            wre.ReturnCode iReturnCode = (wre.ReturnCode)(-1);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<RiskConsequenceAnalysis> oAddList = null;
            List<RiskConsequenceAnalysis> oEditList = null;
            List<RiskConsequenceAnalysis> oDeleteList = null;
            List<string> oParamList = null;
            List<string> oQueryList = null;
            string sLogDetails = string.Empty;
            // Holds the identifier from GetNextId for the row currently being added. It is reused
            // across iterations of the add loop.
            int iRiskConsequensAnalysisId = -1;
            // Stays -1 when no risk or RISK_ID is supplied. int.TryParse writes 0 to its out
            // argument on failure, so a RISK_ID that cannot be parsed becomes 0, not -1.
            int iRiskId = -1;
            // Collects audit entries from every group. They are passed to LogOperation only after
            // the batch executes successfully.
            List<log.LogDetails> loLogDetails = new List<log.LogDetails>();
            CTools oCTools = new CTools(ref moBaton);
            string sDataDescription = string.Empty;
            string sNewParamStringList = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(wre.DiagnosisTrigger.Entry);

                // A null request, a null entry list or an empty entry list is rejected with module
                // message 2 before any validation or database work.
                if (oRiskConsequenceAnalysis == null ||
                    oRiskConsequenceAnalysis.riskConsequenseAnalysis== null || 
                    oRiskConsequenceAnalysis.riskConsequenseAnalysis.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(wre.Modules.Risk, 2), "" , -1,-1,"",1,null,wre.MessageType.Instructional,null);
                    return iReturnCode;
                }

                // Only a return value of -1 stops processing here. Any other value lets the batch
                // continue.
                if (ValidateManageRiskConsequenseAnalysis(oRiskConsequenceAnalysis) == (wre.ReturnCode)(-1))
                {
                    return iReturnCode;
                }

                if (oRiskConsequenceAnalysis.risk != null &&
                    oRiskConsequenceAnalysis.risk.RISK_ID != null)
                {
                    int.TryParse(oRiskConsequenceAnalysis.risk.RISK_ID.ToString(), out iRiskId);
                }

                oDBManager = new CDBManager(ref moBaton);
                oQueryList = new List<string>();

                // The OPERATION_ID 14 group is handled first. Each of its entries queues a
                // statement built from SQL template 2003 and gets an audit line saying the
                // consequence was removed.
                oDeleteList = oRiskConsequenceAnalysis.riskConsequenseAnalysis.Where(x => x.OPERATION_ID == 14).ToList();
                if (oDeleteList != null &&
                      oDeleteList.Count > 0)
                {
                    oParamList = new List<string>();
                    // Joins all IDs into one parameter so a single lookup serves the whole group.
                    // For example, IDs 5 and 9 become "5,9".
                    oParamList.Add(string.Join(",", oDeleteList.Select(x => x.RISK_CONSEQUENCE_ANALYSIS_ID).ToList()));
                    oDataSet = new DataSet();
                    // The lookup result is fetched before the loop. Each entry then finds its own
                    // RISK_CONSEQUENCE_CODE with an in-memory DataTable.Select instead of a
                    // separate query.
                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(wre.Modules.Risk, 35, oParamList));
                    for (int iIndex = 0; iIndex < oDeleteList.Count; iIndex++)
                    {
                        oParamList = new List<string>();
                        // Uses RISK_CONSEQUENCE_ANALYSIS_ID.Value, so entries in this group are
                        // expected to carry an existing analysis ID.
                        oParamList.Add(oDeleteList[iIndex].RISK_CONSEQUENCE_ANALYSIS_ID.Value.ToString());
                        oQueryList.Add(CSQLManager.GetSQL(wre.Modules.Risk, 2003, oParamList));
                        // Reset on each iteration so a missing lookup row leaves the audit text
                        // with an empty code instead of the previous entry's code.
                        sDataDescription = string.Empty;
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            System.Data.DataRow[] oRows = oDataSet.Tables[0].Select("RISK_CONSEQUENCE_ANALYSIS_ID = " + oDeleteList[iIndex].RISK_CONSEQUENCE_ANALYSIS_ID.Value.ToString());
                            if (oRows != null && oRows.Length > 0)
                            {
                                sDataDescription = oRows[0]["RISK_CONSEQUENCE_CODE"].ToString();
                            }
                        }
                        sLogDetails = "Risk Consequence has been removed (Risk Consequence: " + sDataDescription + ")";

                        // Queues an audit entry keyed on the risk and on the analysis row being
                        // removed. It passes null where the other groups pass their parameter set.
                        oCTools.AuditChange(loLogDetails, wre.Objects.Risk, iRiskId, 0, 14, wre.Objects.RiskConsequenceAnalysis, oDeleteList[iIndex].RISK_CONSEQUENCE_ANALYSIS_ID.Value, 2, "RISK_CONSEQUENCE_ANALYSIS", "", "RISK_CONSEQUENCE_ANALYSIS_ID = " + oDeleteList[iIndex].RISK_CONSEQUENCE_ANALYSIS_ID.Value.ToString(), null, sLogDetails, false);
                    }
                }

                // The OPERATION_ID 12 group inserts new rows. Codes are looked up by
                // RISK_CONSEQUENCE_ID, not by analysis ID, because these rows do not exist yet.
                oAddList = oRiskConsequenceAnalysis.riskConsequenseAnalysis.Where(x => x.OPERATION_ID == 12).ToList();
                if (oAddList != null &&
                      oAddList.Count > 0)
                {
                    oParamList = new List<string>();
                    oParamList.Add(string.Join(",", oAddList.Select(x => x.RISK_CONSEQUENCE_ID).ToList()));
                    
                    DataSet oCodeDataSet = new DataSet();
                    oCodeDataSet = oDBManager.GetData(CSQLManager.GetSQL(wre.Modules.Risk, 42, oParamList));

                   
                    for (int iIndex = 0; iIndex < oAddList.Count; iIndex++)
                    {
                        oDataSet = new DataSet();
                        // Reserves one new identifier for each added entry. The insert statement
                        // and its audit entry both use this same value.
                        iRiskConsequensAnalysisId = GetNextId(wre.Risk.Identifiers.RISK_CONSEQUENCE_ANALYSIS_ID, 1);
                        CSQLManager.MakeParm(ref oDataSet, "RISK_CONSEQUENCE_ANALYSIS_ID", wre.DBManager.DataTypes.Integer, iRiskConsequensAnalysisId.ToString(), wre.DBManager.DBOperators.Add);

                        // Every inserted row is tied to iRiskId, so an absent or unparsable
                        // RISK_ID inserts -1 or 0 here.
                        CSQLManager.MakeParm(ref oDataSet, "RISK_ID", wre.DBManager.DataTypes.Integer, iRiskId.ToString(), wre.DBManager.DBOperators.Add);
                        CSQLManager.MakeParm(ref oDataSet, "RISK_CONSEQUENCE_ID", wre.DBManager.DataTypes.Integer, oAddList[iIndex].RISK_CONSEQUENCE_ID.ToString(), wre.DBManager.DBOperators.Add);
                        // All four text fields are always added for inserts, even when null. The
                        // edit group below adds only the fields that are set.
                        CSQLManager.MakeParm(ref oDataSet, "WORST_CONSEQUENCE_VALUE", wre.DBManager.DataTypes.Varchar, oAddList[iIndex].WORST_CONSEQUENCE_VALUE, wre.DBManager.DBOperators.Add);
                        CSQLManager.MakeParm(ref oDataSet, "NET_CONSEQUENCE_VALUE", wre.DBManager.DataTypes.Varchar, oAddList[iIndex].NET_CONSEQUENCE_VALUE, wre.DBManager.DBOperators.Add);
                        CSQLManager.MakeParm(ref oDataSet, "FUTURE_CONSEQUENCE_VALUE", wre.DBManager.DataTypes.Varchar, oAddList[iIndex].FUTURE_CONSEQUENCE_VALUE, wre.DBManager.DBOperators.Add);
                        CSQLManager.MakeParm(ref oDataSet, "CONSEQUENCE_ANALYSIS_COMMENTS", wre.DBManager.DataTypes.Varchar, oAddList[iIndex].CONSEQUENCE_ANALYSIS_COMMENTS, wre.DBManager.DBOperators.Add);

                        // Builds the insert for table RISK_CONSEQUENCE_ANALYSIS directly from the
                        // parameter set, without a numbered template.
                        oQueryList.Add(CSQLManager.GetSQL("RISK_CONSEQUENCE_ANALYSIS", oDataSet));


                        sDataDescription = string.Empty;

                        if (oCodeDataSet != null && oCodeDataSet.Tables.Count > 0 && oCodeDataSet.Tables[0].Rows.Count > 0)
                        {
                            System.Data.DataRow[] oRows = oCodeDataSet.Tables[0].Select("RISK_CONSEQUENCE_ID = " + oAddList[iIndex].RISK_CONSEQUENCE_ID.Value.ToString());
                            if (oRows != null && oRows.Length > 0)
                            {
                                sDataDescription = oRows[0]["RISK_CONSEQUENCE_CODE"].ToString();
                            }
                        }

                        sLogDetails = "Risk Consequence has been created (Consequence Code: " + sDataDescription + ")";
                        // Passes the parameter set along with the new identifier, so the audit
                        // entry is built from the same values as the insert.
                        oCTools.AuditChange(loLogDetails, wre.Objects.Risk, iRiskId, 0, 12, wre.Objects.RiskConsequenceAnalysis, iRiskConsequensAnalysisId, 0, "RISK_CONSEQUENCE_ANALYSIS", "", "RISK_CONSEQUENCE_ANALYSIS_ID = " + iRiskConsequensAnalysisId.ToString(), oDataSet, sLogDetails, false);
                        
                    }
                }

                // The OPERATION_ID 13 group updates existing rows and runs after the groups above
                // have queued their statements. The order in oQueryList is therefore group 14,
                // then group 12, then group 13.
                oEditList = oRiskConsequenceAnalysis.riskConsequenseAnalysis.Where(x => x.OPERATION_ID == 13).ToList();
                if (oEditList != null && oEditList.Count > 0)
                {
                    oParamList = new List<string>();
                    oParamList.Add(string.Join(",", oEditList.Select(x => x.RISK_CONSEQUENCE_ANALYSIS_ID).ToList()));
                    DataSet oCodeDataSet = new DataSet();
                    // Uses the same lookup template (35) as group 14, keyed by analysis ID, to
                    // fetch the code for each edited row.
                    oCodeDataSet = oDBManager.GetData(CSQLManager.GetSQL(wre.Modules.Risk, 35, oParamList));
                    for (int iIndex = 0; iIndex < oEditList.Count; iIndex++)
                    {
                        // A fresh parameter set per entry keeps columns from one edit out of the
                        // next entry's SET statement.
                        oDataSet = new DataSet();
                        if (oEditList[iIndex].RISK_CONSEQUENCE_ID != null)
                        {
                            // A RISK_CONSEQUENCE_ID of zero or less is left out of the update, so
                            // the row keeps its current value.
                            if (oEditList[iIndex].RISK_CONSEQUENCE_ID.Value > 0)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "RISK_CONSEQUENCE_ID", wre.DBManager.DataTypes.Integer, oEditList[iIndex].RISK_CONSEQUENCE_ID.Value.ToString(), wre.DBManager.DBOperators.Add);
                            }
                        }
                        // Null text fields are skipped so they stay unchanged. For example, an
                        // entry with only comments set yields a SET of one column.
                        if (oEditList[iIndex].CONSEQUENCE_ANALYSIS_COMMENTS != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "CONSEQUENCE_ANALYSIS_COMMENTS", wre.DBManager.DataTypes.Varchar, oEditList[iIndex].CONSEQUENCE_ANALYSIS_COMMENTS, wre.DBManager.DBOperators.Add);
                        }
                        if (oEditList[iIndex].WORST_CONSEQUENCE_VALUE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "WORST_CONSEQUENCE_VALUE", wre.DBManager.DataTypes.Varchar, oEditList[iIndex].WORST_CONSEQUENCE_VALUE, wre.DBManager.DBOperators.Add);
                        }
                        if (oEditList[iIndex].NET_CONSEQUENCE_VALUE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "NET_CONSEQUENCE_VALUE", wre.DBManager.DataTypes.Varchar, oEditList[iIndex].NET_CONSEQUENCE_VALUE, wre.DBManager.DBOperators.Add);
                        }
                        if (oEditList[iIndex].FUTURE_CONSEQUENCE_VALUE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "FUTURE_CONSEQUENCE_VALUE", wre.DBManager.DataTypes.Varchar, oEditList[iIndex].FUTURE_CONSEQUENCE_VALUE, wre.DBManager.DBOperators.Add);
                        }
                        
                        // An entry with no settable fields gives an empty parameter set and is
                        // skipped entirely: it queues no update and no audit entry.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            // Converts the collected columns into a SET clause.
                            // moBaton.clientTimeZone is passed along with the parameter set.
                            sNewParamStringList = CSQLManager.GetSetStatement(moBaton.clientTimeZone , oDataSet);
                            oParamList = new List<string>();
                            oParamList.Add(sNewParamStringList);
                            oParamList.Add(oEditList[iIndex].RISK_CONSEQUENCE_ANALYSIS_ID.Value.ToString());
                            // Template 1003 takes two parameters: the SET clause and the analysis
                            // ID of the row to update.
                            oQueryList.Add(CSQLManager.GetSQL(wre.Modules.Risk, 1003, oParamList));
                            
                            sDataDescription = string.Empty;
                            if (oCodeDataSet != null && oCodeDataSet.Tables.Count > 0 && oCodeDataSet.Tables[0].Rows.Count > 0)
                            {
                                System.Data.DataRow[] oRows = oCodeDataSet.Tables[0].Select("RISK_CONSEQUENCE_ANALYSIS_ID = " + oEditList[iIndex].RISK_CONSEQUENCE_ANALYSIS_ID.Value.ToString());
                                if (oRows != null && oRows.Length > 0)
                                {
                                    sDataDescription = oRows[0]["RISK_CONSEQUENCE_CODE"].ToString();
                                }
                            }
                            sLogDetails = "Risk Consequence has been updated (Consequence Code: " + sDataDescription + ")";
                            oCTools.AuditChange(loLogDetails, wre.Objects.Risk, iRiskId, 0, 13, wre.Objects.RiskConsequenceAnalysis, oEditList[iIndex].RISK_CONSEQUENCE_ANALYSIS_ID.Value, 1, "RISK_CONSEQUENCE_ANALYSIS", "", "RISK_CONSEQUENCE_ANALYSIS_ID = " + oEditList[iIndex].RISK_CONSEQUENCE_ANALYSIS_ID.Value.ToString(), oDataSet, sLogDetails, true);
                        }
                    }    
                }
                
                // When no group queued any statement, nothing executes and the method returns -1
                // even though no step failed.
                if (oQueryList.Count > 0)
                {
                    // All queued statements from all three groups go to the database in one call.
                    // Any result other than Success leaves the return code at -1.
                    if (oDBManager.ExecuteSQL(oQueryList) == wre.ReturnCode.Success)
                    {
                        iReturnCode = wre.ReturnCode.Success;
                    }
                }

                CUtility oCUtility = new CUtility(ref moBaton);

                // Audit entries gathered in loLogDetails are logged only after the execute step
                // has succeeded. An exception earlier skips this logging.
                if (iReturnCode == wre.ReturnCode.Success)
                {
                    oCUtility.LogOperation(loLogDetails);
                }
            }
            catch (Exception oAppException)
            {
                // The exception text becomes the parameter of module message 1. If LogOperation
                // itself throws after the return code was set to Success, the message is added but
                // Success is still returned.
                oParamList = new List<string>();
                oParamList.Add(oAppException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(wre.Modules.Risk, 1, oParamList), "",
                    -1,-1,"",1,null,wre.MessageType.Instructional,null);
            }
            finally
            {
                // Records the diagnostic exit on every path, including the early returns inside
                // the try block.
                oDiag.WrenchDiagnosis(wre.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oDataSet = null;
                oParamList = null;
                oEditList = null;
                oAddList = null;
                oDeleteList = null;
                oQueryList = null;
                loLogDetails = null;
                oCTools = null;
            }
            return iReturnCode;
        }
        #endregion
    }
}
