/*
 * Validates the risk cause analysis entries of a risk before they are saved, checking new and
 * managed entries for repeated cause ids and for cause ids that the lookup query does not return,
 * and builds the empty DataSet schemas that object-to-table mapping fills. The validator sorts the
 * entries by OPERATION_ID into an add group and a manage group, and each group runs its own
 * checks. Each failed check adds a message to moBaton.Messages and clears a shared success flag,
 * so one call can report several errors. For the manage group it fills the cause analysis schema
 * through DataSetMapper, merges in the rows that query 7 reads for the risk id, and counts cause
 * ids over that merged table. Every method pairs an inpatient diagnosis call on entry with an
 * outpatient call in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using Wrench_Utilities;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Returns rcSuccess only when every check passes, otherwise rcErr with the reasons already
        /// queued on moBaton.Messages. A null detail or an empty cause analysis list fails at once
        /// with message 2. The add and manage groups are checked independently, so a request
        /// holding both kinds of entry can raise messages from each before returning.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageRiskCauseAnalysis(Wrench_DataContract.RiskManagement.RiskDetail oRiskCauseAnalysis)
        {
            // Starts as rcErr so that the early return, the catch path and any failed check all
            // report failure without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode eRetCode = Wrench_Shared.CEnumerator.ReturnCode.rcErr;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            DataSet oData = null;
            DataSet odsData1 = null;
            DataSet odsData2 = null;
            List<string> lstErrCodes = null;
            List<Wrench_DataContract.RiskManagement.RiskCauseAnalysis> lstRiskCauseAnalysis = null;
            List<Wrench_DataContract.RiskManagement.RiskCauseAnalysis> lstRiskCauseAnalysisDet = null;
            List<string> lstParams = null;
            List<string> lstParamsDet = null;
            List<Wrench_DataContract.Utilities.SQL> oSQL = null;
            string pstrConcatWithComma = string.Empty;
            string pstrConcatWithComma1 = string.Empty;
            bool isSuccess = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.dtWrenchInpatient);

                if (oRiskCauseAnalysis == null || oRiskCauseAnalysis.riskCauseAnalysis == null || oRiskCauseAnalysis.riskCauseAnalysis.Count < 1)
                {
                    // Returning here still runs the finally block, so the outpatient diagnosis
                    // call is made on this path too.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement, 2), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorDisplayImmediately);
                    return eRetCode;
                }

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // Entries whose OPERATION_ID matches neither roAdd nor roManage fall into no group
                // and are not checked.
                lstRiskCauseAnalysis = oRiskCauseAnalysis.riskCauseAnalysis.Where(x => x.OPERATION_ID == (int)Wrench_Shared.CEnumerator.RiskCauseAnalysisOperations.roAdd).ToList();

                if (lstRiskCauseAnalysis != null && lstRiskCauseAnalysis.Count > 0)
                {
                    // Repeated cause ids among new entries raise message 21, e.g. ids 4, 4, 7 give
                    // 2 distinct values against 3 entries; checking continues so the database
                    // check below can add its own message.
                    if (lstRiskCauseAnalysis.Select(r => r.RISK_CAUSE_ID).Distinct().Count() != lstRiskCauseAnalysis.Count)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement, 21), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorDisplayImmediately);
                        isSuccess = false;
                    }

                    // The distinct ids become one comma-separated string, e.g. "4,7", handed to
                    // GetSQL as the substitution list for query 6, whose row count is then
                    // compared with the distinct count of 2.
                    int?[] riskCauseIds = lstRiskCauseAnalysis.Select(r => r.RISK_CAUSE_ID).Distinct().ToArray();
                    pstrConcatWithComma = string.Join<int?>(",", riskCauseIds);

                    lstErrCodes = new System.Collections.Generic.List<string>();
                    lstErrCodes.Add(pstrConcatWithComma);

                    lstParams = new System.Collections.Generic.List<string>();
                    lstParams.Add((Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, 6, lstErrCodes)));

                    oData = new DataSet();
                    // If GetData yields null or a DataSet without tables, the count check below is
                    // skipped and no message 22 is added.
                    oData = oDBManager.GetData(lstParams);

                    // A returned row count of zero is a mismatch too, so this check reports
                    // missing master causes also when none of the ids was found.
                    if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count != riskCauseIds.Length)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement, 22), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorDisplayImmediately);
                        isSuccess = false;
                    }
                }

                // Manage entries are checked against each other and, through the merge below,
                // together with the rows already read for the risk.
                lstRiskCauseAnalysisDet = oRiskCauseAnalysis.riskCauseAnalysis.Where(x => x.OPERATION_ID == (int)Wrench_Shared.CEnumerator.RiskCauseAnalysisOperations.roManage).ToList();

                if (lstRiskCauseAnalysisDet != null && lstRiskCauseAnalysisDet.Count > 0)
                {
                    lstParamsDet = new System.Collections.Generic.List<string>();
                    // RISK_ID.Value throws when the risk or its id is missing, and that exception
                    // ends validation through the catch block with message 1.
                    lstParamsDet.Add(oRiskCauseAnalysis.risk.RISK_ID.Value.ToString());
                    oSQL = new List<Wrench_DataContract.Utilities.SQL>();
                    oSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, 7), Parameter = lstParamsDet });

                    odsData1 = new DataSet();
                    odsData1 = oDBManager.GetData(oSQL);

                    odsData2 = new DataSet();
                    // The schema must carry the OPERATION_ID and RISK_CAUSE_ID columns that the
                    // counts below read by name.
                    odsData2 = GetSchemaRiskCauseAnalysis();

                    // Uses the object mapper to merge the object to dataset
                    odsData2 = new Wrench_Utilities.DataSetMapper().MakeDataSet(oRiskCauseAnalysis, odsData2);  
                    
                    // Stored rows are merged in only when query 7 returns at least one row;
                    // otherwise the count runs over the mapped request rows alone.
                    if (odsData1 != null && odsData1.Tables.Count > 0 && odsData1.Tables[0].Rows.Count > 0)
                    {
                        odsData2.Merge(odsData1);
                    }

                    // Counts distinct cause ids over manage rows of the first table and compares
                    // them with the number of manage entries, e.g. two manage entries both naming
                    // cause 3 give 1 against 2 and raise message 21. Field<int> throws on a null
                    // cell, which also lands in the catch block.
                    if (odsData2.Tables[0].AsEnumerable().Where(row=> row.Field<int>("OPERATION_ID") == (int)Wrench_Shared.CEnumerator.RiskCauseAnalysisOperations.roManage).Select(row=> row.Field<int>("RISK_CAUSE_ID")).Distinct().Count() != lstRiskCauseAnalysisDet.Count)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement, 21), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorDisplayImmediately);
                        isSuccess = false;
                    }

                    // Unlike the add group, these ids are not made distinct, so each repeat adds
                    // one to the length compared with query 6's row count below.
                    int[] riskCauseIdsDet = odsData2.Tables[0].AsEnumerable().Where(row => row.Field<int>("OPERATION_ID") == (int)Wrench_Shared.CEnumerator.RiskCauseAnalysisOperations.roManage).Select(row => row.Field<int>("RISK_CAUSE_ID")).ToArray();
                    pstrConcatWithComma1 = string.Join<int>(",", riskCauseIdsDet);

                    lstErrCodes = new System.Collections.Generic.List<string>();
                    lstErrCodes.Add(pstrConcatWithComma1);

                    lstParams = new System.Collections.Generic.List<string>();
                    lstParams.Add((Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RiskManagement, 6, lstErrCodes)));

                    oData = new DataSet();
                    oData = oDBManager.GetData(lstParams);

                    if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count != riskCauseIdsDet.Length)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement, 22), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorDisplayImmediately);
                        isSuccess = false;
                    }
                }

                // Any failed check leaves isSuccess false, so the code stays rcErr even after both
                // groups finish.
                if (isSuccess)
                {
                    eRetCode = Wrench_Shared.CEnumerator.ReturnCode.rcSuccess;
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from a query, a cast or a missing table, is reported as
                // message 1 with the exception text substituted, and rcErr is returned.
                lstErrCodes = new System.Collections.Generic.List<string>();
                lstErrCodes.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RiskManagement, 1, lstErrCodes), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ErrorDisplayImmediately);
            }
            finally
            {
                // Runs on every exit, the early return included, closing the diagnosis opened at
                // entry.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.dtWrenchOutpatient);
                oDiagnostics = null;
                oDBManager = null;
                lstErrCodes = null;
                oData = null;
                odsData1 = null;
                odsData2 = null;
                lstRiskCauseAnalysis = null;
                lstRiskCauseAnalysisDet = null;
                lstParams = null;
                lstParamsDet = null;
                oSQL = null;
            }

            return eRetCode;
        }
        /// <summary>
        /// Builds a DataSet holding one empty table, RISK_CAUSE_ANALYSIS_DET, with five columns for
        /// the mapper to fill. The validator reads OPERATION_ID and RISK_CAUSE_ID from it as int
        /// fields, so renaming or retyping those columns breaks the counts there.
        /// </summary>
        private DataSet GetSchemaRiskCauseAnalysis()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet odsSchema = new DataSet();
            DataTable odtData = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.dtWrenchInpatient);

                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                odtData = new DataTable();
                odtData.TableName = "RISK_CAUSE_ANALYSIS_DET";

                oTools.AddInputDataColumn(ref odtData, "OPERATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtInteger, true, false);
                oTools.AddInputDataColumn(ref odtData, "RISK_CAUSE_ANALYSIS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtInteger, true, false);
                oTools.AddInputDataColumn(ref odtData, "RISK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtInteger, true, false);
                oTools.AddInputDataColumn(ref odtData, "RISK_CAUSE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtInteger, true, false);
                oTools.AddInputDataColumn(ref odtData, "CAUSE_ANALYSIS_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtVarChar, true, false);

                // If an exception occurs before this line, the DataSet is returned without a table
                // and only the exception text is queued; a caller reading Tables[0] then throws
                // into its own catch.
                odsSchema.Tables.Add(odtData);
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.dtWrenchOutpatient);
                odtData = null;
                oDiagnostics = null;
            }

            return odsSchema;
        }

        /// <summary>
        /// Builds the same kind of single-table schema for consequence analysis,
        /// RISK_CONSEQUENCE_ANALYSIS_DET, with eight columns: four integer ids including the
        /// operation, three consequence values held as text, and comments.
        /// </summary>
        private DataSet GetSchemaRiskConsequenceAnalysis()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet odsSchema = new DataSet();
            DataTable odtData = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.dtWrenchInpatient);

                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                odtData = new DataTable();
                odtData.TableName = "RISK_CONSEQUENCE_ANALYSIS_DET";

                oTools.AddInputDataColumn(ref odtData, "OPERATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtInteger, true, false);
                oTools.AddInputDataColumn(ref odtData, "RISK_CONSEQUENCE_ANALYSIS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtInteger, true, false);
                oTools.AddInputDataColumn(ref odtData, "RISK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtInteger, true, false);
                oTools.AddInputDataColumn(ref odtData, "RISK_CONSEQUENCE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtInteger, true, false);
                oTools.AddInputDataColumn(ref odtData, "WORST_CONSEQUENCE_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtVarChar, true, false);
                oTools.AddInputDataColumn(ref odtData, "NET_CONSEQUENCE_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtVarChar, true, false);
                oTools.AddInputDataColumn(ref odtData, "FUTURE_CONSEQUENCE_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtVarChar, true, false);
                oTools.AddInputDataColumn(ref odtData, "CONSEQUENCE_ANALYSIS_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dtVarChar, true, false);

                // Same failure rule as the cause schema: an exception before this line leaves the
                // DataSet without a table and queues only the exception text.
                odsSchema.Tables.Add(odtData);
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.dtWrenchOutpatient);
                odtData = null;
                oDiagnostics = null;
            }

            return odsSchema;
        }
    }
}
