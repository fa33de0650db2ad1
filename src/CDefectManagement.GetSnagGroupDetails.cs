/*
 * Provides two operations on snag groups. RemoveSnagGroup validates the input and reads the group
 * header for its order id and name. It then runs four logging statements keyed by group id and
 * server id as one ExecuteSQL batch and records a project operation, returning FAILURE unless
 * every step succeeds. GetSnagGroupDetails reads a required SNAG_GROUP_ID and an optional
 * GROUP_PROPERTIES section list. It builds up to four named queries (header, resolve, notification
 * and closure users) and runs them in one GetData call. Both methods report errors through
 * moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Utilities;

using Wrench_FileManager;

using Wrench_MessageBank;

using Wrench_Radar;

using Wrench_Shared;
using static Wrench_Shared.CEnumerator;

using Wrench_SQLBank;

using Wrench_Utilities;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix {
    public partial class CDefectManagement {

        public CEnumerator.ReturnCode RemoveSnagGroup(SnagGroup oRemoveSnagGroup) {

            // Starts as FAILURE and becomes SUCCESS only at the end of the try, so every early
            // return and the catch report failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            // Created before the try so the finally block can log EXIT on every path.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = default;
            List<string> oSubParameters = default;
            List<string> oMainParameters = default;
            List<string> oInputLog = default;
            int iSnagGroupId = -1;
            DataSet odstSnagGroup = default;
            int iOrderId = -1;
            string sGroupName = string.Empty;
            string sSql = string.Empty;
            List<SQL> oSqls = default;
            try {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);

                // A null input adds an INVALID_INPUT error and returns FAILURE without throwing.
                if (oRemoveSnagGroup == null) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, (int)CEnumerator.Messages.INVALID_INPUT), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                // Only a FAILURE result from validation stops here; any other code continues to
                // the header lookup.
                if (ValidateRemoveSnagGroup(oRemoveSnagGroup) == CEnumerator.ReturnCode.FAILURE) {
                    return eReturnCode;
                }

                // The group id is narrowed to int and used as text in every query parameter list
                // below.
                iSnagGroupId = (int)oRemoveSnagGroup.snagGroupHeader.SNAG_GROUP_ID;

                oMainParameters = new List<string>();
                oMainParameters.Add(iSnagGroupId.ToString());

                // The header query text is fetched without parameters; the group id travels
                // separately in the SQL object's Parameter list.
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT,
                                          (int)CEnumerator.Defect_Management.FETCH_SNAG_GROUP_DETAILS);

                oSqls = new List<SQL>();
                oSqls.Add(new SQL() {
                    Query = sSql,
                    Parameter = oMainParameters
                });

                odstSnagGroup = new DataSet();
                odstSnagGroup = oDBManager.GetData(oSqls, false);

                // A missing DataSet, table or row means the group was not found. Message 3 is
                // added and FAILURE returned before any logging statement runs.
                if (odstSnagGroup == null || odstSnagGroup.Tables.Count < 1 || odstSnagGroup.Tables[0].Rows.Count < 1) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT,
                                                                3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;

                }

                // TryParse writes 0 into iOrderId when ORDER_ID is not a valid int, so
                // LogOperation then receives order 0.
                int.TryParse(odstSnagGroup.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                sGroupName = odstSnagGroup.Tables[0].Rows[0]["GROUP_NAME"].ToString();

                oInputLog = new List<string>();

                // The same two parameters (group id, then server id) feed all four logging
                // statements.
                oSubParameters = new List<string>();
                oSubParameters.Add(iSnagGroupId.ToString());
                oSubParameters.Add(moBaton.iServerId.ToString());

                // The statements are collected in order (details, resolve users, notification
                // users, closure users) and sent together in one ExecuteSQL call.
                oInputLog.Add(CSQLManager.GetSQL(
                            CEnumerator.Modules.DEFECT_MANAGEMENT,
                            (int)CEnumerator.Defect_Management.LOGGING_REMOVE_SNAG_GROUP_DETAILS,
                            oSubParameters));

                oInputLog.Add(CSQLManager.GetSQL(
                            CEnumerator.Modules.DEFECT_MANAGEMENT,
                            (int)CEnumerator.Defect_Management.LOGGING_REMOVE_SNAG_GROUP_RESOLVE_USERS,
                            oSubParameters));

                oInputLog.Add(CSQLManager.GetSQL(
                            CEnumerator.Modules.DEFECT_MANAGEMENT,
                            (int)CEnumerator.Defect_Management.LOGGING_REMOVE_SNAG_GROUP_NOTIFICATION_USERS,
                            oSubParameters));

                oInputLog.Add(CSQLManager.GetSQL(
                            CEnumerator.Modules.DEFECT_MANAGEMENT,
                            (int)CEnumerator.Defect_Management.LOGGING_REMOVE_SNAG_GROUP_CLOSURE_USERS,
                            oSubParameters));

                // Any result other than SUCCESS returns FAILURE, and no project operation is
                // logged.
                if (oDBManager.ExecuteSQL(oInputLog) != CEnumerator.ReturnCode.SUCCESS) {
                    return eReturnCode;
                }

                CProjects oProjects = new CProjects(ref moBaton);

                // The log text embeds the group name read above; for example, a group named Level
                // 2 yields "Snag Group 'Level 2' has been removed.".
                oProjects.LogOperation(CEnumerator.Project.Operations.REMOVE_SNAG_GROUP,
                                       CEnumerator.Objects.SNAG_GROUP,
                                       iOrderId, 0, "Snag Group '" + sGroupName + "' has been removed.");

                eReturnCode = CEnumerator.ReturnCode.SUCCESS;

            } catch (Exception oEXC) {
                // The catch reuses oSubParameters for the exception text; eReturnCode remains
                // FAILURE.
                oSubParameters = new List<string>();
                oSubParameters.Add(oEXC.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT,
                                                            (int)CEnumerator.Messages.EXCEPTION,
                                                            oSubParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            } finally {
                // Runs on every path, including the four early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                oInputLog = null;
                oSubParameters = null;
            }
            return eReturnCode;
        }

        public DataResponse GetSnagGroupDetails(DataRequest oSnagGroupDetailsRequest) {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oSubParameters = default;
            List<string> oParameters = default;

            Dictionary<string, string> oSqlCollection = default;
            // Stays null on the early returns, so callers receive null rather than an empty
            // response.
            DataResponse oSnagGroupDetailsResponse = default;

            string sFilterCondition = string.Empty;
            long lSnagGroupId = -1;
            string sSnagGroupId = string.Empty;

            CUtility oUtility = default;
            List<int> oQueryNumbers = default;
            try {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                // A null request or a null property list is rejected before the loop, which
                // indexes objectProperties directly.
                if (oSnagGroupDetailsRequest == null || oSnagGroupDetailsRequest.objectProperties == null) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT,
                        (int)CEnumerator.Messages.INVALID_INPUT), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILURE;
                    return oSnagGroupDetailsResponse;
                }

                // Each entry is checked by two independent ifs, with names matched
                // case-insensitively. SNAG_GROUP_ID is accepted only as a long, and a later match
                // overwrites an earlier one.
                for (int iIndex = 0; iIndex < oSnagGroupDetailsRequest.objectProperties.Count; iIndex++) {
                    if (oSnagGroupDetailsRequest.objectProperties[iIndex].PROPERTY is string &&
                        oSnagGroupDetailsRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "SNAG_GROUP_ID" &&
                        oSnagGroupDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE is long) {
                        lSnagGroupId = oSnagGroupDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE;
                    }

                    if (oSnagGroupDetailsRequest.objectProperties[iIndex].PROPERTY is string &&
                        oSnagGroupDetailsRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "GROUP_PROPERTIES") {

                        // The GROUP_PROPERTIES value is converted with ToObject. Each index from 0
                        // to 3 enables one query, and a later entry replaces the whole list.
                        if (oSnagGroupDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE.ToObject<List<long>>() is List<long>) {
                            oQueryNumbers = new List<int>();
                            oQueryNumbers.AddRange(oSnagGroupDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                // Only a positive id produces sSnagGroupId; 0 or a negative value leaves it empty,
                // and the check below rejects the request.
                if (lSnagGroupId > 0) {
                    sSnagGroupId = lSnagGroupId.ToString();
                }

                oUtility = new CUtility(ref moBaton);
                if (oSnagGroupDetailsRequest.filterCriteria != null && oSnagGroupDetailsRequest.filterCriteria.Count > 0) {
                    sFilterCondition = oUtility.MakeFilterCondition(oSnagGroupDetailsRequest.filterCriteria);

                    if (sFilterCondition.Length > 0) {
                        // For example, "STATUS = 1" becomes " AND ( STATUS = 1 )"; all four
                        // queries receive the same text.
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                // A missing id adds an INVALID_INPUT error, sets FAILURE status and returns null.
                if (string.IsNullOrEmpty(sSnagGroupId)) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT,
                        (int)CEnumerator.Messages.INVALID_INPUT), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILURE;
                    return oSnagGroupDetailsResponse;
                }

                // Each dictionary key names a result table and is added at most once, so the Add
                // calls below cannot collide.
                oSqlCollection = new Dictionary<string, string>();
                CDBManager oDBManager = new CDBManager(ref moBaton);

                // A null list loads all four sections; for example [0,3] loads only GROUP_HEADER
                // and CLOSURE_USERS. Each query always gets two parameters, the group id and then
                // the filter or an empty string.
                if (oQueryNumbers == null || oQueryNumbers.Contains(0)) {
                    oParameters = new List<string>();
                    oParameters.Add(lSnagGroupId.ToString());

                    if (sFilterCondition.Length > 0) {
                        oParameters.Add(sFilterCondition);
                    } else {
                        oParameters.Add(string.Empty);
                    }

                    oSqlCollection.Add("GROUP_HEADER", CSQLManager.GetSQL(
                                       CEnumerator.Modules.DEFECT_MANAGEMENT,
                                       (int)CEnumerator.Defect_Management.FETCH_SNAG_GROUP_DETAILS,
                                       oParameters));
                }

                if (oQueryNumbers == null || oQueryNumbers.Contains(1)) {
                    oParameters = new List<string>();
                    oParameters.Add(lSnagGroupId.ToString());

                    if (sFilterCondition.Length > 0) {
                        oParameters.Add(sFilterCondition);
                    } else {
                        oParameters.Add(string.Empty);
                    }

                    oSqlCollection.Add("RESOLVE_USERS", CSQLManager.GetSQL(
                                       CEnumerator.Modules.DEFECT_MANAGEMENT,
                                       (int)CEnumerator.Defect_Management.FETCH_SNAG_GROUP_RESOLVE_USERS,
                                       oParameters));
                }

                if (oQueryNumbers == null || oQueryNumbers.Contains(2)) {
                    oParameters = new List<string>();
                    oParameters.Add(lSnagGroupId.ToString());

                    if (sFilterCondition.Length > 0) {
                        oParameters.Add(sFilterCondition);
                    } else {
                        oParameters.Add(string.Empty);
                    }

                    oSqlCollection.Add("NOTIFICATION_USERS", CSQLManager.GetSQL(
                                       CEnumerator.Modules.DEFECT_MANAGEMENT,
                                       (int)CEnumerator.Defect_Management.FETCH_SNAG_GROUP_NOTIFICATION_USERS,
                                       oParameters));
                }

                if (oQueryNumbers == null || oQueryNumbers.Contains(3)) {
                    oParameters = new List<string>();
                    oParameters.Add(lSnagGroupId.ToString());

                    if (sFilterCondition.Length > 0) {
                        oParameters.Add(sFilterCondition);
                    } else {
                        oParameters.Add(string.Empty);
                    }

                    oSqlCollection.Add("CLOSURE_USERS", CSQLManager.GetSQL(
                                       CEnumerator.Modules.DEFECT_MANAGEMENT,
                                       (int)CEnumerator.Defect_Management.FETCH_SNAG_GROUP_CLOSURE_USERS,
                                       oParameters));
                }

                // All queued queries run in one GetData call. An empty dictionary is still passed
                // when the list names no index from 0 to 3.
                oSnagGroupDetailsResponse = oDBManager.GetData(oSqlCollection, false, null);
                // Success is set only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;

            } catch (Exception oEXC) {
                // The exception text becomes the message argument. The response keeps its previous
                // value, which is null unless GetData had already returned.
                oSubParameters = new List<string>();
                oSubParameters.Add(oEXC.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT,
                  (int)CEnumerator.Messages.EXCEPTION, oSubParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            } finally {
                // Runs on every path, including both early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                oDiagnostics = null;
                oSubParameters = null;
                oParameters = null;
                oSqlCollection = null;
                oUtility = null;
            }
            return oSnagGroupDetailsResponse;
        }
    }
}
