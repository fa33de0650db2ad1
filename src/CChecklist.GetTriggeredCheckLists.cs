/*
 * Reads triggered checklist data and checks whether a triggered checklist may be updated,
 * reporting problems through the shared moBaton message list. GetTriggeredCheckLists turns request
 * properties into an id list and a type value. It builds three SQL-bank queries from them plus the
 * current user and an optional filter, and runs all three in one GetData call.
 * ValidateUpdateTriggeredChecklist reads the trigger record and rejects status 1. It then requires
 * a CHECKLIST_TRIGGER_USERS row for the current user with USER_TRIGGER_STATUS 0 before it returns
 * SUCCESS. Both methods open a diagnostics call and close it in their finally block.
 */
#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
namespace PelvaNix
{
    public partial class CChecklist
    {
        #region PUBLIC_METHODS

        public DataResponse GetTriggeredCheckLists(DataRequest oTriggeredCheckListDetailsRequest)
        {
            // The diagnostics object shares the caller's baton by ref, and the finally block
            // closes this diagnosis with API_FINALLY on every exit path, early returns included.
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lstProperties = null;
            List<string> lstMessages = null;
            DataResponse response = null;
            string stTriggerObjectType = string.Empty;
            string stAndCondition = string.Empty;
            long checkListId = -1;
            long objectId = -1;
            Dictionary<string, string> sql = null;
            List<long> requestList = null;
            string joinedString = string.Empty;
            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                requestList = new List<long>();
                // With no request or no property list, an error message is added, ProcessStatus
                // becomes -1 and null is returned, while the finally block still runs.
                if (oTriggeredCheckListDetailsRequest == null || oTriggeredCheckListDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2, null, 1), "", -1, -1, "");
                    moBaton.Messages.ProcessStatus = -1;
                    return response;
                }
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                // Property names are compared upper-cased. An OBJECT_ID given as one long goes
                // into checkListId. An OBJECT_ID given as a list is appended to requestList, so
                // several list entries accumulate. OBJECT_TYPE is taken only when its value is a
                // long, and it goes into objectId.
                for (int i = 0; i < oTriggeredCheckListDetailsRequest.objectProperties.Count; i++)
                {
                    if (oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY is string && ((string)oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY).ToUpper() == "OBJECT_ID")
                    {
                        if (oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                        { checkListId = oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE; }
                        else
                        {
                            if ((oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>))
                            {
                                requestList.AddRange(oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                            }
                        }
                    }
                    if (oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY is string && ((string)oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY).ToUpper() == "OBJECT_TYPE" && oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        objectId = oTriggeredCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    // This check depends only on filterCriteria, so every pass through the loop
                    // builds the same condition. With an empty property list the loop never runs
                    // and no filter is applied.
                    if (oTriggeredCheckListDetailsRequest.filterCriteria != null && oTriggeredCheckListDetailsRequest.filterCriteria.Count > 0)
                    {
                        CUtility utility = new CUtility(ref moBaton);
                        stAndCondition = utility.MakeFilterCondition(oTriggeredCheckListDetailsRequest.filterCriteria);
                        if (stAndCondition.Length > 0)
                        {
                            // For example, a built condition "A = 1" becomes " AND ( A = 1 )",
                            // ready to be appended to the query text.
                            stAndCondition = " AND " + "( " + stAndCondition + " )";
                        }
                    }
                }
                sql = new Dictionary<string, string>();
                CDBManager moDBManager = new CDBManager(ref moBaton);
                CTools moTools = new CTools(ref moBaton);
                response = new DataResponse();
                if (requestList.Count > 0)
                {
                    // Duplicates are dropped before joining, so ids [4, 9, 4] give "4,9". When
                    // non-empty, this string is used in place of a single OBJECT_ID long.
                    joinedString = string.Join(",", requestList.Select(x => x).Distinct().ToArray());

                }
                lstProperties = new List<string>();
                // Parameters for query 47, in order: id text, type value, current user id, filter.
                // With no ids at all the first parameter is "-1", the initial checkListId.
                lstProperties.Add(string.IsNullOrEmpty(joinedString) ? checkListId.ToString() : joinedString);
                lstProperties.Add(objectId.ToString());
                lstProperties.Add(moBaton.iUserId.ToString());
                if (stAndCondition.Length > 0)
                {
                    lstProperties.Add(stAndCondition);
                }
                else
                {
                    lstProperties.Add(string.Empty);
                }

                sql.Add("TRIGGER_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 47, lstProperties));
                // Query 48 takes the same ids and type, but the filter comes third, followed by
                // the user id and the login name. Reordering these would misplace values in its
                // text.
                lstProperties = new List<string>();
                lstProperties.Add(string.IsNullOrEmpty(joinedString) ? checkListId.ToString() : joinedString);
                lstProperties.Add(objectId.ToString());
                if (stAndCondition.Length > 0)
                {
                    lstProperties.Add(stAndCondition);
                }
                else
                {
                    lstProperties.Add(string.Empty);
                }
                lstProperties.Add(moBaton.iUserId.ToString());
                lstProperties.Add(moBaton.msLoginName);

                sql.Add("TRIGGER_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 48, lstProperties));

                // Query 80 takes only the id text and the type value.
                lstProperties = new List<string>();
                lstProperties.Add(string.IsNullOrEmpty(joinedString) ? checkListId.ToString() : joinedString);
                lstProperties.Add(objectId.ToString());
                sql.Add("CHECKLIST_ATTACHMENT_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 80, lstProperties));
                // One GetData call runs all three queries and replaces the empty response made
                // earlier. ProcessStatus is set to 1 only after it returns.
                response = moDBManager.GetData(sql);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                // If the failure happened after the empty DataResponse was created, the caller
                // receives that empty object; an earlier failure returns null. ProcessStatus is -1
                // in both cases.
                lstMessages = new List<string>();
                lstMessages.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1, lstMessages, 1), "", -1, -1, "");
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API_FINALLY);
                moDiagnostics = null;
                lstMessages = null;
                lstProperties = null;
                sql = null;
                requestList = null;
            }
            return response;
        }

        public CEnumerator.ReturnCode ValidateUpdateTriggeredChecklist(ChecklistTransaction oUpdateTriggeredCheckList)
        {
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            DataSet dsEntity = null;
            DataSet dsResult = null;
            string sql = string.Empty;
            List<string> lstMessage = null;
            List<string> lstProperties = null;
            List<SQL> sqls = null;
            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                moDBManager = new CDBManager(ref moBaton);
                // Unlike GetTriggeredCheckLists, these early exits add a message and return
                // FAILURE without touching ProcessStatus.
                if (oUpdateTriggeredCheckList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2, null, 1));
                    return returnCode;
                }
                // A trigger id below 1 is rejected. A null id throws at .Value and ends in the
                // catch block, which also returns FAILURE.
                if (oUpdateTriggeredCheckList.checklistTransactionHeader.CHECKLIST_TRIGGER_ID.Value < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2, null, 1));
                    return returnCode;
                }
                lstProperties = new List<string>();
                lstProperties.Add(oUpdateTriggeredCheckList.checklistTransactionHeader.CHECKLIST_TRIGGER_ID.ToString());
                // Query 46 is narrowed by FilterFields to the four listed columns and takes the
                // trigger id as its only parameter.
                sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 46), "TRIGGER_OBJECT_ID,CHECKLIST_STATUS,TRIGGERED_USER_ID,VALIDATE_EVENT");
                sqls = new List<SQL>();
                sqls.Add(new SQL() { Query = sql, Parameter = lstProperties });
                dsResult = new DataSet();
                dsResult = moDBManager.GetData(sqls);
                // A missing result set or an empty first table means no trigger record, reported
                // as message 3.
                if (dsResult == null || dsResult.Tables.Count < 1 || dsResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 3, null, 1));
                    return returnCode;
                }

                // The status is parsed through its string form. Status 1 blocks the update with
                // message 40, and a non-numeric value throws into the catch.
                if (Convert.ToInt32(dsResult.Tables[0].Rows[0]["CHECKLIST_STATUS"].ToString()) == 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 40, null, 1));
                    return returnCode;
                }
                dsEntity = new DataSet();
                // These three equality parameters select the trigger id, the current user and
                // USER_TRIGGER_STATUS 0. Without at least one matching CHECKLIST_TRIGGER_USERS
                // row, message 41 is added.
                CSQLManager.MakeParm(ref dsEntity, "CHECKLIST_TRIGGER_ID", CEnumerator.DBManager.DataTypes.DB_NUMBER, oUpdateTriggeredCheckList.checklistTransactionHeader.CHECKLIST_TRIGGER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dsEntity, "TRIGGERED_USER_ID", CEnumerator.DBManager.DataTypes.DB_NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dsEntity, "USER_TRIGGER_STATUS", CEnumerator.DBManager.DataTypes.DB_NUMBER, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                if (moDBManager.GetRowCount("CHECKLIST_TRIGGER_USERS", "CHECKLIST_TRIGGER_ID", dsEntity) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 41, null, 1));
                    return returnCode;
                }
                // SUCCESS is set only after every check above has passed.
                returnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oException)
            {
                lstMessage = new List<string>();
                lstMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1, lstMessage, 1));
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API_FINALLY);
                moDiagnostics = null;
                moDBManager = null;
                dsEntity = null;
                lstMessage = null;
                lstProperties = null;
                sqls = null;
            }
            return returnCode;

        }

        #endregion PUBLIC_METHODS
    }
}
