/*
 * Removes an issue group and reads back its details, building SQL text from numbered templates
 * through CSQLManager and running it through CDBManager, with errors and status reported on the
 * shared moBaton message list. RemoveIssueGroup first loads the group row to get its order id and
 * name. It then deletes the group's issues, resolve users, notification users and the group itself
 * in one ExecuteSQL batch, and logs the removal through CProjects. GetIssueGroupDetails reads the
 * group id and an optional list of section numbers from the request properties, and fetches only
 * the requested sections, each under its own key. Both methods open a diagnosis span at the start
 * and close it in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Utilities = Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region IssueGroup

        /// <summary>
        /// RemoveIssueGroup
        /// </summary>
        public ReturnCode RemoveIssueGroup(Wrench_DataContract.DefectManagement.IssueGroup oRemoveIssueGroup)
        {
            // The result starts as Failure, so every early return reports failure; it becomes
            // Success only after the delete batch and the log call both complete.
            ReturnCode oReturnCode = ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null; List<string> oErrorMessage = null;
            List<string> SQLQueries = null; List<string> SQLArguments = null;
            int nGroupId = -1;
            int nOrderId = -1; DataSet dsData = null; string sSQL = string.Empty;
            List<Utilities.SQL> SQLs = null; string sGroupName = string.Empty;
            try
            {
                // WPF Diagnosis Start
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ProcessStart);
                oDB = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // A null group adds message 2 of the module and returns Failure; the finally block
                // still closes the diagnosis span.
                if (oRemoveIssueGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WPF_Project_Management, 2), "", -1, -1, "", 1, null, MessageType.Error);
                    return oReturnCode;
                }

                // Validation runs before any lookup, so a group it rejects never reaches the
                // database and the call ends with Failure.
                if (ValidateRemoveIssueGroup(oRemoveIssueGroup) == ReturnCode.Failure) { return oReturnCode; }
                // The header id is cast to int and used as the bind value for both the lookup and
                // the deletes.
                nGroupId = (int)oRemoveIssueGroup.issueGroupHeader.ISSUE_GROUP_ID;
                SQLArguments = new List<string>(); SQLArguments.Add(nGroupId.ToString());
                // The detail template gets the group id and an empty condition slot here, the same
                // two slots GetIssueGroupDetails fills with a filter fragment; the id is also
                // passed as the query's parameter list.
                sSQL = CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.ZIssueGroupDetails, new List<string> { nGroupId.ToString(), string.Empty });
                SQLs = new List<Utilities.SQL>(); SQLs.Add(new Utilities.SQL() { Query = sSQL, Parameter = SQLArguments });
                dsData = new DataSet();
                dsData = oDB.GetData(SQLs);
                // If there is no dataset, no table or no row for the group, the removal stops
                // before any delete runs and reports message 3.
                if (dsData == null || dsData.Tables.Count < 1 || dsData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WPF_Project_Management, 3), "", -1, -1, "", 1, null, MessageType.Error);
                    return oReturnCode;
                }
                // ORDER_ID and GROUP_NAME from the first row are kept only for the log entry; if
                // ORDER_ID does not parse, TryParse leaves nOrderId at 0.
                int.TryParse(dsData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out nOrderId);
                sGroupName = dsData.Tables[0].Rows[0]["GROUP_NAME"].ToString();
                SQLQueries = new List<string>(); SQLArguments = new List<string>();
                // All four delete statements share the same two arguments, group id then server
                // id; for example, group 42 on server 3 gives ["42", "3"].
                SQLArguments.Add(nGroupId.ToString()); SQLArguments.Add(moBaton.iServerId.ToString());
                // The issue, resolve-user and notification-user deletes come before the group row
                // delete, and ExecuteSQL receives them as one list in this order.
                SQLQueries.Add(CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.RemoveIssueGroupIssues, SQLArguments));
                SQLQueries.Add((CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.RemoveIssueGroupResolve, SQLArguments)));
                SQLQueries.Add((CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.RemoveIssueGroupNotificationUsers, SQLArguments)));
                SQLQueries.Add(CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.RemoveIssueGroup, SQLArguments));
                // Any result other than Success from the batch returns Failure and skips the log
                // entry.
                if (oDB.ExecuteSQL(SQLQueries) != ReturnCode.Success) { return oReturnCode; }
                CProjects oProjects = new CProjects(ref moBaton);
                // The log line names the group, for example "Issue Group 'UI' has been removed.",
                // and is tied to the order id read earlier.
                oProjects.LogOperation(CEnumerator.Project.Operations.REMOVE_ISSUE_GROUP, Objects.IssueGroup, nOrderId, 0, "Issue Group '" + sGroupName + "' has been removed.");
                oReturnCode = ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // Any exception becomes message 1 with the exception text as its argument, and the
                // result stays Failure.
                oErrorMessage = new List<string>(); oErrorMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WPF_Project_Management, 1, oErrorMessage, 1), "", -1, -1, "", 1, null, MessageType.Error);
            }
            finally
            {
                // WPF Diagnosis End
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ProcessEnd);
                oDiag = null; oDB = null; SQLQueries = null; oErrorMessage = null;
                SQLArguments = null; dsData = null; SQLs = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Returns null if the request is empty, the group id is missing or an exception is raised
        /// before the fetch, and otherwise the fetched response; callers should check
        /// moBaton.Messages.ProcessStatus to tell these cases apart.
        /// </summary>
        public Utilities.DataResponse GetIssueGroupDetails(Utilities.DataRequest oIssueGroupDetailsRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> oErrorMessage = null; List<string> SQLArguments = null;
            Dictionary<string, string> QueryCollection = null;
            Utilities.DataResponse oGroupDetailResponse = null; string _sCondition = string.Empty;
            long _nGroupId = -1; string sGroupId = string.Empty;
            CUtility oUtility = null; List<int> _nWhatInfo = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ProcessStart);
                // A missing request or a missing property list sets ProcessStatus to Failure and
                // returns null.
                if (oIssueGroupDetailsRequest == null || oIssueGroupDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WPF_Project_Management, 2), "", -1, -1, "", 1, null, MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                    return oGroupDetailResponse;
                }
                // Property names are matched case-insensitively, and a later matching property
                // overrides an earlier one; ISSUE_GROUP_ID is taken only when its value is a long,
                // so a value of any other type leaves the id at -1.
                for (int i = 0; i < oIssueGroupDetailsRequest.objectProperties.Count; i++)
                {
                    if ((oIssueGroupDetailsRequest.objectProperties[i].PROPERTY is string) && (((string)oIssueGroupDetailsRequest.objectProperties[i].PROPERTY).ToUpper()) == ("ISSUE_GROUP_ID").ToUpper())
                    {
                        if (oIssueGroupDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            _nGroupId = (long)oIssueGroupDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    // GROUP_PROPERTIES picks which sections to fetch: 0 header, 1 resolve users, 2
                    // notification users, 3 closure users. When it is absent, _nWhatInfo stays
                    // null and all four sections are fetched.
                    if ((oIssueGroupDetailsRequest.objectProperties[i].PROPERTY is string) && (((string)oIssueGroupDetailsRequest.objectProperties[i].PROPERTY).ToUpper()) == ("GROUP_PROPERTIES").ToUpper())
                    {
                        if ((oIssueGroupDetailsRequest.objectProperties[i].PROPERTY_VALUE).ToObject<List<long>>() is List<long>)
                        {
                            _nWhatInfo = new List<int>();
                            _nWhatInfo.AddRange((oIssueGroupDetailsRequest.objectProperties[i].PROPERTY_VALUE).ToObject<List<int>>());
                        }
                    }
                }
                // Only a positive id is accepted; 0 or the default -1 leaves sGroupId empty, and
                // the request is rejected below.
                if (_nGroupId > 0) { sGroupId = _nGroupId.ToString(); }
                oUtility = new CUtility(ref moBaton);
                if (oIssueGroupDetailsRequest.filterCriteria != null && oIssueGroupDetailsRequest.filterCriteria.Count > 0)
                {
                    _sCondition = oUtility.MakeFilterCondition(oIssueGroupDetailsRequest.filterCriteria);
                    // The leading AND is added here, so each template receives either a
                    // ready-to-append fragment or an empty string; for example, "STATUS = 1"
                    // becomes " AND ( STATUS = 1 )".
                    if (_sCondition.Length > 0) { _sCondition = " AND " + "( " + _sCondition + " )"; }
                }
                if (string.IsNullOrEmpty(sGroupId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WPF_Project_Management, 2), "", -1, -1, "", 1, null, MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                    return oGroupDetailResponse;
                }
                // Each requested section adds one query under its own key, and all of them go to
                // GetData in a single call.
                QueryCollection = new Dictionary<string, string>();
                CDBManager oDBManager = new CDBManager(ref moBaton);

                // Each block builds a fresh two-item argument list, group id then condition or
                // empty, so every template gets both slots. For example, GROUP_PROPERTIES [1, 3]
                // fetches only RESOLVE_USERS and CLOSURE_USERS, and an empty list adds no query.
                if (_nWhatInfo == null || _nWhatInfo.Contains(0))
                {
                    SQLArguments = new List<string>();
                    SQLArguments.Add(_nGroupId.ToString());
                    if (_sCondition.Length > 0) { SQLArguments.Add(_sCondition); } else { SQLArguments.Add(string.Empty); }
                    QueryCollection.Add("GROUP_HEADER", CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.ZIssueGroupDetails, SQLArguments));
                }

                if (_nWhatInfo == null || _nWhatInfo.Contains(1))
                {
                    SQLArguments = new List<string>();
                    SQLArguments.Add(_nGroupId.ToString());
                    if (_sCondition.Length > 0) { SQLArguments.Add(_sCondition); } else { SQLArguments.Add(string.Empty); }
                    QueryCollection.Add("RESOLVE_USERS", CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.ZIssueGroupResolveUsers, SQLArguments));
                }

                if (_nWhatInfo == null || _nWhatInfo.Contains(2))
                {
                    SQLArguments = new List<string>();
                    SQLArguments.Add(_nGroupId.ToString());
                    if (_sCondition.Length > 0) { SQLArguments.Add(_sCondition); } else { SQLArguments.Add(string.Empty); }
                    QueryCollection.Add("NOTIFICATION_USERS", CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.ZIssueGroupNotificationUsers, SQLArguments));
                }

                if (_nWhatInfo == null || _nWhatInfo.Contains(3))
                {
                    SQLArguments = new List<string>();
                    SQLArguments.Add(_nGroupId.ToString());
                    if (_sCondition.Length > 0) { SQLArguments.Add(_sCondition); } else { SQLArguments.Add(string.Empty); }
                    QueryCollection.Add("CLOSURE_USERS", CSQLManager.GetSQL(Modules.WPF_Project_Management, (int)ModulesSql.ZIssueGroupClosureUsers, SQLArguments));
                }
                oGroupDetailResponse = oDBManager.GetData(QueryCollection);

                // Success is set only after GetData returns without an exception.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // An exception adds message 1 with its text, leaves ProcessStatus unchanged, and
                // returns null.
                oErrorMessage = new List<string>(); oErrorMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WPF_Project_Management, 1, oErrorMessage, 1), "", -1, -1, "", 1, null, MessageType.Error);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ProcessEnd);
                oDiag = null; oErrorMessage = null; SQLArguments = null; QueryCollection = null;
                oUtility = null;
            }
            return oGroupDetailResponse;
        }

        #endregion
    }
}
