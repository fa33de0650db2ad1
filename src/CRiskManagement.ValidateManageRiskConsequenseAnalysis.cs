/*
 * Checks a risk's consequence-analysis entries before they are saved, and returns Success only if
 * every check passes. CREATE entries must have unique consequence ids, and each id must match one
 * stored row. UPDATE entries are mapped into a DataSet and merged with the risk's stored ids and
 * timestamps, and their distinct ids are re-queried. Failed checks add error messages to moBaton
 * rather than stopping, so one call can report several problems. Diagnostics are opened on entry
 * and closed in finally.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using RiskManagement = Wrench_DataContract.RiskManagement;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region Private Methods
        private CEnumerator.ReturnCode ValidateManageRiskConsequenseAnalysis(RiskManagement.RiskDetail oRiskConsequenceAnalysis)
        {
            // Starts as Fail, so the early return and the catch path both report Fail without
            // further assignment.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet dsTimeStamps = null;
            DataSet dsRiskConsequenceData = null;
            DataSet dsRiskData = null;
            List<RiskManagement.RiskConsequenceAnalysis> riskConsequenceAnalysis = null;
            List<RiskManagement.RiskConsequenceAnalysis> riskAnalysis = null;
            List<string> _loMsgArgs = null;
            List<string> _loSQLParamList = null;
            List<string> _loUserWhereParameters = null;
            List<Wrench_DataContract.Utilities.SQL> queryObject = null;
            string IDs = string.Empty;
            string userInfo = string.Empty;
            // Collects the outcome of all checks, so later checks still run and add their own
            // messages after an earlier one fails.
            bool bIsValid = true;
            try
            {
                // Paired with the Exit trigger in finally, which also runs on the early return
                // below.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Sproc);
                if (oRiskConsequenceAnalysis == null || oRiskConsequenceAnalysis.riskConsequenseAnalysis == null || oRiskConsequenceAnalysis.riskConsequenseAnalysis.Count < 1)
                {
                    // A null detail, a null list or an empty list all add message 2 and return
                    // Fail before any database access.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CMsgManager.Categories.RiskConsequenseAnalysis, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unspecified);
                    return eRetVal;
                }
                oDBManager = new CDBManager(ref moBaton);
                // Entries whose OPERATION_ID is neither CREATE nor UPDATE are not examined by
                // either branch.
                riskConsequenceAnalysis = oRiskConsequenceAnalysis.riskConsequenseAnalysis.Where(x => x.OPERATION_ID == (int)KVPConstants.OPERATION_ENUMS.CREATE).ToList();
                if (riskConsequenceAnalysis != null && riskConsequenceAnalysis.Count > 0)
                {
                    // Reject the input when the same risk consequence id appears more than once
                    if (riskConsequenceAnalysis.GroupBy(r => r.RISK_CONSEQUENCE_ID).Select(r => r.First()).Count() != riskConsequenceAnalysis.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CMsgManager.Categories.RiskConsequenseAnalysis, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unspecified);
                        bIsValid = false;
                    }

                    // Distinct ids are joined with commas, so input ids 5, 7 and 5 become "5,7".
                    // The duplicate check above has already added message 26 for that case.
                    int?[] ids = riskConsequenceAnalysis.Select(r => r.RISK_CONSEQUENCE_ID).Distinct().ToArray();
                    IDs = string.Join(",", ids);
                    _loSQLParamList = new List<string>
                    {
                        IDs
                    };
                    // The ids are placed into the statement text here, and the finished SQL is
                    // passed to GetData as a plain string.
                    _loUserWhereParameters = new List<string>
                    {
                     CSQLManager.GetSQL(CSQLManager.Categories.RiskManagement,CSQLManager.RiskManagement.GET_RISK_CONSEQUENCES_BY_IDS, _loSQLParamList)
                    };
                    dsTimeStamps = new DataSet();
                    dsTimeStamps = oDBManager.GetData(_loUserWhereParameters, false);
                    if (dsTimeStamps != null && dsTimeStamps.Tables.Count > 0 && dsTimeStamps.Tables[0].Rows.Count > 0)
                    {
                        // One row is expected per distinct id. For ids "5,7", a result of one row
                        // means an id is unknown, and message 27 is added.
                        if (dsTimeStamps.Tables[0].Rows.Count != ids.Length)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CMsgManager.Categories.RiskConsequenseAnalysis, 27), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unspecified);
                            bIsValid = false;
                        }
                    }
                    else
                    {
                        // A missing or empty result is treated the same as a count mismatch.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CMsgManager.Categories.RiskConsequenseAnalysis, 27), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unspecified);
                        bIsValid = false;
                    }
                }
                riskAnalysis = oRiskConsequenceAnalysis.riskConsequenseAnalysis.Where(x => x.OPERATION_ID == (int)KVPConstants.OPERATION_ENUMS.UPDATE).ToList();
                if (riskAnalysis != null && riskAnalysis.Count > 0)
                {
                    _loSQLParamList = new List<string>();
                    // Requires risk and its RISK_ID to be set. Otherwise .Value or the member
                    // access throws, the catch adds message 1, and the result stays Fail.
                    _loSQLParamList.Add(oRiskConsequenceAnalysis.risk.RISK_ID.Value.ToString());
                    queryObject = new List<Wrench_DataContract.Utilities.SQL>();
                    // Unlike the id lookups, this query passes its parameter list separately from
                    // the statement text.
                    queryObject.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(CSQLManager.Categories.RiskManagement, CSQLManager.RiskManagement.GET_ID_AND_TIMESTAMP_FOR_CONSEQUENSE_ANALYSIS), Parameter = _loSQLParamList });
                    dsRiskConsequenceData = new DataSet();
                    dsRiskConsequenceData = oDBManager.GetData(queryObject, false);
                    dsRiskData = new DataSet();
                    // The request is mapped onto the consequence-analysis schema so its rows can
                    // be combined with the stored rows.
                    dsRiskData = GetSchemaRiskConsequenceAnalysis();
                    dsRiskData = new DataSetMapper().MakeDataSet(oRiskConsequenceAnalysis, dsRiskData);
                    if (dsRiskConsequenceData != null && dsRiskConsequenceData.Tables.Count > 0 && dsRiskConsequenceData.Tables[0].Rows.Count > 0)
                    {
                        // The stored ids and timestamps are merged in only when the risk already
                        // has rows.
                        dsRiskData.Merge(dsRiskConsequenceData);
                    }
                    // Reads OPERATION_ID and RISK_CONSEQUENCE_ID as non-nullable ints from the
                    // merged table and keeps the distinct ids marked UPDATE.
                    var ids = (from row in dsRiskData.Tables[0].AsEnumerable()
                               where row.Field<int>("OPERATION_ID") == (int)KVPConstants.OPERATION_ENUMS.UPDATE
                               select row.Field<int>("RISK_CONSEQUENCE_ID")).Distinct();
                    // If three UPDATE entries yield only two distinct ids, the counts differ and
                    // message 26 is added.
                    if (ids.Count() != riskAnalysis.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CMsgManager.Categories.RiskConsequenseAnalysis, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unspecified);
                        bIsValid = false;
                    }

                    // Re-joins the UPDATE ids for a second lookup. A mismatch between the returned
                    // rows and these ids adds message 27.
                    IDs = string.Join(",", ids.ToArray());
                    _loSQLParamList = new List<string>
                    {
                        IDs
                    };
                    _loUserWhereParameters = new List<string>
                    {
                        CSQLManager.GetSQL(CSQLManager.Categories.RiskManagement,CSQLManager.RiskManagement.GET_RISK_CONSEQUENCES_BY_IDS, _loSQLParamList)
                    };
                    dsTimeStamps = new DataSet();
                    dsTimeStamps = oDBManager.GetData(_loUserWhereParameters, false);
                    // As in the create branch, a result whose row count differs from the id count,
                    // an empty one included, is reported.
                    if (dsTimeStamps != null && dsTimeStamps.Tables.Count > 0 && dsTimeStamps.Tables[0].Rows.Count != ids.Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CMsgManager.Categories.RiskConsequenseAnalysis, 27), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unspecified);
                        bIsValid = false;
                    }
                }

                // Success requires that both branches passed. A list with no CREATE or UPDATE
                // entries also succeeds.
                if (bIsValid)
                    eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of message 1, and eRetVal keeps its
                // initial Fail.
                _loMsgArgs = new List<string>();
                _loMsgArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CMsgManager.Categories.RiskConsequenseAnalysis, 1, _loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unspecified);
            }
            finally
            {
                // Runs on every exit path, including the early return and the exception path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                _loMsgArgs = null;
                dsTimeStamps = null;
                dsRiskConsequenceData = null;
                dsRiskData = null;
                riskConsequenceAnalysis = null;
                riskAnalysis = null;
                _loUserWhereParameters = null;
                _loSQLParamList = null;
                queryObject = null;
            }
            return eRetVal;
        }
        #endregion
    }
}
