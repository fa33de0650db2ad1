/*
 * Two risk-management operations share the baton's message list and its ProcessStatus, and each is
 * bracketed by entry and exit diagnostics. GetDeletedRiskList reads a risk register id and an
 * optional filter from a request, builds one bank SQL from them and returns the data manager's
 * result under the key "RISK_DETAILS". ValidateManageRiskObjects checks the edited entries of a
 * risk's object list, split into items and issues, against two queries per kind. It queues a
 * message for every failed check and returns Success only when none failed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.RiskManagement;
using DataRequest = Wrench_DataContract.Utilities.DataRequest;
using CEnumerator = Wrench_Shared.CEnumerator;
using Microsoft.Exchange.WebServices.Data;
using static Wrench_Shared.CEnumerator;
using System.Web.Services.Protocols;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// This method retrieves the deleted risk list
        /// </summary>
        /// <param name="oRiskListRequest"></param>
        public Wrench_DataContract.Utilities.DataResponse GetDeletedRiskList(Wrench_DataContract.Utilities.DataRequest oRiskListRequest)
        {
            // The diagnostics object is created before the try, so the finally block can always
            // record the exit trace.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = null;
            List<string> sMessageParams = null;
            List<string> sParam = null;
            Dictionary<string, string> oSQLs = null;
            string sCondition = string.Empty;
            long risk_register_id = -1;
            DataResponse oResponse = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // A null request or a null property list returns null at once, with an
                // invalid-payload message and FAILED status.
                if (oRiskListRequest == null || oRiskListRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CBiz.MsgNumbers.eInvalidPayload), "", (int)CEnumerator.ModuleArea.BizLogic, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.eAPIProcessStatus.FAILED;
                    return oResponse;
                }

                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Debug);

                // Only a RISK_REGISTER_ID entry whose value is already a long is used, matched
                // case-insensitively. If several match, the last one wins. Any other value type
                // leaves the id at -1.
                for (int iInd = 0; iInd < oRiskListRequest.objectProperties.Count; iInd++)
                {
                    if ((oRiskListRequest.objectProperties[iInd].PROPERTY is String) == true && oRiskListRequest.objectProperties[iInd].PROPERTY.ToString().ToUpper() == "RISK_REGISTER_ID" && oRiskListRequest.objectProperties[iInd].PROPERTY_VALUE is long)
                    {
                        risk_register_id = Convert.ToInt64(oRiskListRequest.objectProperties[iInd].PROPERTY_VALUE);
                    }
                }

                oUtility = new CUtility(ref moBaton);

                // The filter is built before the register id is checked, so a failure inside
                // MakeFilterCondition reaches the catch even when the id is missing.
                if (oRiskListRequest.filterCriteria != null && oRiskListRequest.filterCriteria.Count > 0)
                {
                    sCondition = oUtility.MakeFilterCondition(oRiskListRequest.filterCriteria);

                    if (sCondition.Length > 0)
                    {
                        // The condition is wrapped so it can be appended to the bank query's WHERE
                        // clause, e.g. "A = 1" becomes " AND ( A = 1 )".
                        sCondition = " AND " + "( " + sCondition + " )";
                    }
                }

                // Zero, negative and absent ids all end here with a null response, a missing-id
                // message and FAILED status.
                if (risk_register_id < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskIDNotProvided), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.eAPIProcessStatus.FAILED;
                    return oResponse;
                }

                oSQLs = new Dictionary<string, string>();

                CDBManager oDBManager = new CDBManager(ref moBaton);
                // From here on, an exception returns this empty response rather than null.
                oResponse = new DataResponse();

                // sParam always holds exactly two entries: the register id as text, then the
                // condition or an empty string. The bank query therefore receives both values even
                // when there is no filter.
                sParam = new List<string>();
                sParam.Add(risk_register_id.ToString());

                if(sCondition.Length > 0)
                {
                    sParam.Add(sCondition);
                }
                else
                {
                    sParam.Add(string.Empty);
                }

                oSQLs.Add("RISK_DETAILS", CSQLManager.GetSQL(Modules.RiskManagement, (int)CRiskMgmt.eSQLBank.GetDeletedRiskData, sParam));
                // The single query is run through the data manager, and its response replaces the
                // empty one.
                oResponse = oDBManager.GetData(oSQLs, false);
                
                moBaton.Messages.ProcessStatus = (int)CEnumerator.eAPIProcessStatus.SUCCESS;
                return oResponse;
            }
            catch (Exception eException)
            {
                // The exception text becomes the message parameter. ProcessStatus is not set here,
                // so it keeps whatever value it had before the call.
                sMessageParams = new List<string>();
                sMessageParams.Add(eException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.eGetDeletedRiskList, sMessageParams), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                 
            }
            finally
            {
                // This also runs for the early validation returns, so every call records an exit
                // trace.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                sMessageParams = null;
                sParam = null;

                oSQLs = null;
                oUtility = null;
            }

            // Reached only after the catch, returning null or the empty response, depending on
            // where the exception occurred.
            return oResponse;
        }

        /// <summary>
        /// Validates the objects of a risk before they are managed. Messages are queued for every
        /// failed check rather than stopping at the first one. The method returns Success when
        /// every check passes, including when no entry is marked edited. It returns NoData on a bad
        /// payload, on any failed check, or when an exception occurs.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRiskObjects(RiskDetail oRiskObjects)
        {
            CEnumerator.ReturnCode eRetVal = ReturnCode.NoData;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            DataSet oOtherDataSet = null;
            List<RiskObjects> oItemList = null;
            List<RiskObjects> oOperationList = null;
            List<string> sMessageParams = null;
            List<string> sParams = null;
            List<string> sSQLBank = null;
            String sObjectIDs = string.Empty;
            String sOtherObjectIDs = string.Empty;
            // Each failed check clears this flag, and the later checks still run. This lets the
            // caller receive all errors from one call.
            bool flag = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // A missing detail, a missing object list or an empty one is reported as an
                // invalid payload and returns NoData.
                if (oRiskObjects == null || oRiskObjects.riskObjects == null || oRiskObjects.riskObjects.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, (int)CBiz.MsgNumbers.eInvalidPayload), "", (int)CEnumerator.ModuleArea.BizLogic, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                    return eRetVal;
                }

                oDBManager = new CDBManager(ref moBaton);

                // Only entries marked as edited are checked further. With no edited entries the
                // whole block is skipped and Success is returned.
                oItemList = oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == (int)OperationCode.eUITabRiskItemEdited).ToList();

                if(oItemList != null && oItemList.Count > 0 )
                {
                    // Each edited entry is reduced to its OBJECT_ID and OBJECT_TYPE. If Distinct
                    // shrinks the count, the pair is treated as repeated and a not-unique message
                    // is queued.
                    if(oItemList.Select(r => new RiskObjects { OBJECT_ID = r.OBJECT_ID,OBJECT_TYPE = r.OBJECT_TYPE}).Distinct().Count() != oItemList.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskObjectsNotUnique), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                        flag = false;
                    }

                    // This filter scans every object in the request, not only the edited ones. Any
                    // type other than item or issue is rejected.
                    RiskObjects[] oIssueObjects = oRiskObjects.riskObjects.Where(r => r.OBJECT_TYPE != (int)CEnumerator.CObjectType.eRiskMgmtItem && r.OBJECT_TYPE != (int)CEnumerator.CObjectType.eRiskMgmtIssue).ToArray();

                    if(oIssueObjects != null && oIssueObjects.Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskItemCanNotbeIssues), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                        flag = false;
                    }

                    // Edited item ids that are also marked as added in the same request are
                    // removed before the database checks. For example, edited [10, 11] with added
                    // [11] leaves [10].
                    List<int?> oUpperItems = oItemList.Where(r => r.OBJECT_TYPE == (int)CEnumerator.CObjectType.eRiskMgmtItem).Select(r => r.OBJECT_ID).ToList();
                    oOperationList = oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == (int)OperationCode.eUITabRiskAdded && x.OBJECT_TYPE == (int)CEnumerator.CObjectType.eRiskMgmtItem).ToList();
                    if(oOperationList.Count > 0)
                    {
                        for(int iInd=0;iInd < oOperationList.Count;iInd++)
                        {
                            // List.Remove drops only the first match, so an id edited twice and
                            // added once stays in the list once.
                            if(oUpperItems.Count > 0 && oUpperItems.Contains(oOperationList[iInd].OBJECT_ID))
                            {
                                oUpperItems.Remove(oOperationList[iInd].OBJECT_ID);
                            }
                        }
                    }

                    // The remaining ids are joined into one comma-separated parameter, e.g. [10,
                    // 12] gives "10,12".
                    sObjectIDs = String.Join(",", oUpperItems);

                    List<int?> oLowerItems = oItemList.Where(r => r.OBJECT_TYPE == (int)CEnumerator.CObjectType.eRiskMgmtIssue).Select(r => r.OBJECT_ID).ToList();
                    oOperationList =  new List<RiskObjects>();
                    oOperationList = oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == (int)OperationCode.eUITabRiskAdded && x.OBJECT_TYPE == (int)CEnumerator.CObjectType.eRiskMgmtIssue).ToList();

                    if (oOperationList.Count > 0)
                    {
                        for (int iInd = 0; iInd < oOperationList.Count; iInd++)
                        {
                            if (oLowerItems.Count > 0 && oLowerItems.Contains(oOperationList[iInd].OBJECT_ID))
                            {
                                oLowerItems.Remove(oOperationList[iInd].OBJECT_ID);
                            }
                        }
                    }

                    // The issue ids are joined the same way, after the same removal of added ids.
                    sOtherObjectIDs = String.Join(",", oLowerItems);

                    // The item queries run only if some edited item ids remain after the added
                    // ones are taken out.
                    if(oUpperItems != null && oUpperItems.Count > 0)
                    {
                        sParams = new List<string>();
                        sParams.Add(sObjectIDs);

                        sSQLBank = new List<string>();
                        // Two queries go in one call. Table 0 is expected to hold one row per item
                        // id, and table 1 the items already linked to this risk.
                        sSQLBank.Add(CSQLManager.GetSQL(Modules.RiskProfile, (int)CRiskProf.eSQLBank.GetRiskItemDates, sParams));

                        sParams = new List<string>();
                        sParams.Add(sObjectIDs);
                        // The object type is passed as text from the enum's GetHashCode, which for
                        // an int-based enum is its numeric value.
                        sParams.Add(CEnumerator.CObjectType.eRiskMgmtItem.GetHashCode().ToString());
                        // If risk or its RISK_ID is missing, Value throws. The catch then queues
                        // an error, and the method returns NoData.
                        sParams.Add(oRiskObjects.risk.RISK_ID.Value.ToString());

                        sSQLBank.Add(CSQLManager.GetSQL(Modules.RiskManagement, (int)CRiskMgmt.eSQLBank.GetSelectRiskItemDates, sParams));

                        oDataSet = new DataSet();
                        oDataSet = oDBManager.GetData(sSQLBank, false);

                        if (oDataSet != null)
                        {
                            if (oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                // The row count must equal the id count. For example, three ids
                                // with two rows means one id is not linked, so a not-linked
                                // message is queued.
                                if (oDataSet.Tables[0].Rows.Count > 0 && oUpperItems.Count != oDataSet.Tables[0].Rows.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskItemIDNotLinked), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                                    flag = false;
                                }

                            }
                            else
                            {
                                // An empty or missing first table means none of the ids was found,
                                // which is also reported as not linked.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskItemIDNotLinked), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                                flag = false;
                            }
                            // Any row in the second table means an item is already attached to the
                            // risk.
                            if (oDataSet.Tables.Count > 1 && oDataSet.Tables[1].Rows.Count > 0)
                            {

                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskItemAlreadyExist), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                                flag = false;

                            }
                        }
                    }

                    // Issues get the same pair of checks. The first query comes from the
                    // company-profile bank, and the second reuses the risk query with the issue
                    // object type.
                    if (oLowerItems != null && oLowerItems.Count > 0)
                    {
                        sParams = new List<string>();
                        sParams.Add(sOtherObjectIDs);

                        sSQLBank = new List<string>();
                        sSQLBank.Add(CSQLManager.GetSQL(Modules.CompanyProfile, (int)CCoProf.eSQLBank.GetCoIssueDates, sParams));

                        sParams = new List<string>();
                        sParams.Add(sOtherObjectIDs);
                        sParams.Add(CEnumerator.CObjectType.eRiskMgmtIssue.GetHashCode().ToString());
                        sParams.Add(oRiskObjects.risk.RISK_ID.Value.ToString());

                        sSQLBank.Add(CSQLManager.GetSQL(Modules.RiskManagement, (int)CRiskMgmt.eSQLBank.GetSelectRiskItemDates, sParams));

                        oOtherDataSet = new DataSet();
                        oOtherDataSet = oDBManager.GetData(sSQLBank, false);

                        if (oOtherDataSet != null)
                        {
                            // As with items, the first table must have exactly one row per issue
                            // id, or a not-linked message is queued.
                            if (oOtherDataSet.Tables.Count > 0 && oOtherDataSet.Tables[0].Rows.Count > 0)
                            {
                                if (oOtherDataSet.Tables[0].Rows.Count > 0 && oLowerItems.Count != oOtherDataSet.Tables[0].Rows.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskIssueIDNotLinked), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                                    flag = false;
                                }

                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskIssueIDNotLinked), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                                flag = false;
                            }
                            // Any row in the second table means an issue is already attached to
                            // the risk.
                            if (oOtherDataSet.Tables.Count > 1 && oOtherDataSet.Tables[1].Rows.Count > 0)
                            {

                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.RiskIssueAlreadyExist), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
                                flag = false;

                            }
                        }
                    }

                }

                // Success is set only if no check above cleared the flag. Otherwise the NoData
                // default stands.
                if (flag)
                {
                    eRetVal = ReturnCode.Success;
                }
            }
            catch (Exception eException)
            {
                // An exception leaves eRetVal at its current value, usually NoData, and queues the
                // exception text as a message parameter.
                sMessageParams = new List<string>();
                sMessageParams.Add(eException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RiskManagement, (int)CRiskMgmt.eMsgNumbers.eGetDeletedRiskList, sMessageParams), "", (int)CEnumerator.ModuleArea.RiskManagement, (int)CEnumerator.MessageClassCode.eError, "", 1, null, CEnumerator.MessageType.BIZ, null, ReturnCode.OnFaultRollback, null);
            }
            finally
            {

                // The exit trace runs on every return path, including the invalid-payload return.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                sMessageParams = null;
                oDataSet = null;
                oOtherDataSet = null;
                oItemList = null;
                oOperationList = null;
                sParams = null;
                sSQLBank = null;
                
            }
            return eRetVal;
        }

    }
}
