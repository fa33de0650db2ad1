/*
 * Loads one issue or a set of issues with their related detail tables, and returns them as named
 * tables in one DataResponse. The request properties ISSUE_ID, ISSUE_PROPERTIES and
 * EXCLUDE_THUMBNAIL set the issue ids, the detail sections to include and whether image thumbnails
 * are replaced by a flag. An optional filter clause is built from filterCriteria. One SQL query is
 * queued for each section that is included, and all of them run in a single GetData call. Custom
 * property tables are fetched afterwards and added to the response, and the outcome is reported
 * through moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Newtonsoft.Json;
using System.Data.SqlClient;
using Microsoft.Exchange.WebServices;
using CEnumerator = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        public DataResponse GetIssueDetails(DataRequest oGetIssueDetails)
        {
            // The BizModule start trigger is paired with BizModuleEnd in the finally block, which
            // also runs on the early returns below.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> sArr = null;
            List<string> sFields = null;
            List<SQLClass> oSQLClassList = null;
            DataResponse oGetIssueDetailsResponse = null;
            List<int> filters = null;
            CUtility oUtility = null;
            List<int> oIssueIds = null;
            string IssueIds = string.Empty;
            // -1 means no single id was supplied. Any value below 1 is treated as absent by the
            // check after the property loop.
            long nIssueId = -1;
            string fields = string.Empty;
            // Only the value 1 changes the image columns. -1, or any other value, returns the full
            // BASE64_STRING.
            long excludeThumbNail = -1;
            string sFilter = string.Empty;

            CCustomProperties oCP = new CCustomProperties(ref moBaton);
            DataSet oCPs = null;
            DataSet oIssueCPs = null;
            DataResponse oCPsResp = new DataResponse();

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizModule);
                oGetIssueDetailsResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                oIssueIds = new List<int>();

                oUtility = new CUtility(ref moBaton);

                // NucleusException is caught by the catch block below. The caller gets the empty
                // response created above, with a GETISSUEDETAILS error message and no success
                // status.
                if (oGetIssueDetails == null)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.ResourceMessages.INVALID_REQUEST));

                //1. Read the request properties
                for (int i = 0; i < oGetIssueDetails.objectProperties.Count; i++)
                {
                    // Property names are matched case-insensitively through ToUpper. If ISSUE_ID
                    // appears more than once, a later scalar overwrites nIssueId, a later
                    // List<int> replaces the id list, and the third form appends to it.
                    if (oGetIssueDetails.objectProperties[i].PROPERTY is string && oGetIssueDetails.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("ISSUE_ID"))
                    {
                        // Only a boxed int or long counts as a single id. Any other value falls
                        // through to the list checks.
                        if (oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is long || oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            nIssueId = Convert.ToInt64(oGetIssueDetails.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            // The request's own list object is used here; the cast does not copy
                            // it.
                            oIssueIds = (List<int>)oGetIssueDetails.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oGetIssueDetails.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            oIssueIds.AddRange(oGetIssueDetails.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    else if (oGetIssueDetails.objectProperties[i].PROPERTY is string && oGetIssueDetails.objectProperties[i].PROPERTY.ToString().ToUpper() == "ISSUE_PROPERTIES")
                    {
                        // When ISSUE_PROPERTIES is absent, filters stays null, and every detail
                        // section below is included. A scalar value selects exactly one section.
                        if (oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is long || oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            filters = new List<int>();
                            filters.Add(Convert.ToInt32(oGetIssueDetails.objectProperties[i].PROPERTY_VALUE));
                        }
                        else if (oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            filters = new List<int>();
                            filters = (List<int>)oGetIssueDetails.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oGetIssueDetails.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            filters = new List<int>();
                            filters.AddRange(oGetIssueDetails.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    else if (oGetIssueDetails.objectProperties[i].PROPERTY is string && oGetIssueDetails.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("EXCLUDE_THUMBNAIL"))
                    {
                        // Only an int or long value is read. Any other form leaves
                        // excludeThumbNail at -1.
                        if (oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is long || oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            excludeThumbNail = Convert.ToInt64(oGetIssueDetails.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                }


                // At least one usable id is required. For example, ISSUE_ID = 0 with no id list is
                // rejected with an Error status and an empty response, and no query is built.
                if (nIssueId < 1 && oIssueIds.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.ResourceMessages.INVALID_REQUEST), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Error;
                    return oGetIssueDetailsResponse;
                }

                //2. Build /Finalize the Data queries
                if (oGetIssueDetails.filterCriteria != null && oGetIssueDetails.filterCriteria.Count > 0)
                {
                    // A non-empty condition is wrapped so it can be appended to the query text.
                    // For example, X = 1 becomes " AND ( X = 1 )". An empty result leaves sFilter
                    // empty.
                    sFilter = oUtility.MakeFilterCondition(oGetIssueDetails.filterCriteria);
                    if (sFilter.Length > 0)
                    {
                        sFilter = " AND " + "( " + sFilter + " )";
                    }
                }

                if(oIssueIds.Count > 0)
                {
                    // Duplicate ids are removed before joining. For example, [5, 3, 5] becomes
                    // "5,3".
                    IssueIds = string.Join(",", oIssueIds.Select(x => x).Distinct().ToArray());
                }

                oSQLClassList = new List<SQLClass>();

                //2.1 Issues
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.Issue))
                {
                    sArr = new List<string>();
                    // When a list of ids is present, it takes precedence, and nIssueId is not used
                    // in any query. Each query receives the ids first and the filter second. Only
                    // the ISSUE_HEADER query also receives the calling user's id.
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));
                    sArr.Add(moBaton.iUserId.ToString());

                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.SQLs.DefectMgmt_01, sArr),
                        TableName = "ISSUE_HEADER"
                    });
                }

                // Each section below is added only when filters is null or contains that section's
                // value. The TableName becomes that section's key in the returned response.
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.ResolvedUserAssignment))
                {
                    sArr = new List<string>();
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));

                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.SQLs.DefectMgmt_02, sArr),
                        TableName = "RESOLVE_USERS"
                    });
                }

                //2.2 Notification user
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.NotificationUser))
                {
                    sArr = new List<string>();
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));
                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.SQLs.DefectMgmt_03, sArr),
                        TableName = "NOTIFICATION_USERS"
                    });
                }

                //2.3 ClosureUsers
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.ClosureUsers))
                {
                    sArr = new List<string>();
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));
                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.SQLs.DefectMgmt_04, sArr),
                        TableName = "CLOSURE_USERS"
                    });
                }
                //2.4 Images
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.Images))
                {
                    sArr = new List<string>();
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));
                    // With thumbnails excluded, BASE64_STRING is not returned. IS_THUMBNAIL_EXITS
                    // holds 1 when a non-empty string exists and 0 when it is null or empty.
                    if (excludeThumbNail == 1)
                    {
                        fields = "ISSUE_ID,FILE_ID,IMAGE_TYPE,UPLOADED_BY,FILE_UPLOADED_ON,ORIGINAL_F_NAME, UPLOADED_BY_USER ,CASE WHEN ISNULL(BASE64_STRING,'') ='' THEN 0 ELSE 1 END IS_THUMBNAIL_EXITS ,GPS_LOCATION,GPS_ALTITUDE,GPS_LONGITUDE,GPS_LATITUDE,ISSUE_PROCESS_ID,IS_DELETED,IS_ACTIVE";
                    }
                    else
                    {
                        fields = "ISSUE_ID,FILE_ID,IMAGE_TYPE,UPLOADED_BY,FILE_UPLOADED_ON,ORIGINAL_F_NAME, UPLOADED_BY_USER, BASE64_STRING,GPS_LOCATION,GPS_ALTITUDE,GPS_LONGITUDE,GPS_LATITUDE,ISSUE_PROCESS_ID,IS_DELETED,IS_ACTIVE";
                    }
                    // The SQL text is passed through FilterFields with the chosen column list,
                    // then through MakeOrder with FILE_UPLOADED_ON and Descending.
                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, 27, sArr), fields), "FILE_UPLOADED_ON", CEnumerator.DBManager.OrderBy.Descending),
                        TableName = "IMAGES"
                    });
                }
                //2.5 Documents
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.Documents))
                {
                    sArr = new List<string>();
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));
                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, 28, sArr),
                        TableName = "DOCUMENTS"
                    });
                }
                //2.6 Files
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.Files))
                {
                    sArr = new List<string>();
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));
                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, 29, sArr),
                        TableName = "FILES"
                    });
                }

                //2.7 Tasks
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.Tasks))
                {
                    sArr = new List<string>();
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));

                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.SQLs.Task_37, sArr),
                        TableName = "TASKS"
                    });
                }

                //2.9 Issue History
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.IssueHistory))
                {
                    sArr = new List<string>();
                    sArr.Add((string.IsNullOrEmpty(IssueIds)) ? nIssueId.ToString() : IssueIds);
                    sArr.Add(((string.IsNullOrEmpty(sFilter)) ? "" : sFilter));

                    oSQLClassList.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.SQLs.ISSUE_SQL_11, sArr),
                        TableName = "ISSUE_HISTORY"
                    });
                }


                // All queued queries run together. If filters selects no SQL section, for example
                // only CustomProperty, nothing runs and the response stays empty.
                if (oSQLClassList.Count > 0)
                {
                    oGetIssueDetailsResponse = oDBManager.GetData(oSQLClassList);
                }
                // Custom Property
                if (filters == null || filters.Contains((int)CEnumerator.PropIssueRelatedDetail.CustomProperty))
                {
                    // The id list takes precedence here too. Each issue is fetched separately and
                    // merged into one DataSet. A single id is fetched straight into oCPs.
                    if (oIssueIds != null && oIssueIds.Count > 0)
                    {
                        oCPs = new DataSet();
                        for (int i = 0; i < oIssueIds.Count; i++)
                        {
                            // The first failure returns at once with whatever has been gathered so
                            // far. ProcessStatus is never set to CompletedSuccessfully on that
                            // path.
                            if (oCP.GetCustomProperties(CEnumerator.Objects.Issue, oIssueIds[i], -1, ref oIssueCPs) != CEnumerator.ReturnCode.CompletedSuccessfully)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTY, (int)CEnumerator.ResourceMessages.LOADING_ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
                                return oGetIssueDetailsResponse;
                            }
                            // Each issue's rows are tagged before the merge, so rows from
                            // different issues stay distinguishable. A column is added only if it
                            // is not already there.
                            if (!oIssueCPs.Tables[0].Columns.Contains("OBJECT_ID"))
                            {
                                // This is an expression column whose expression is the id literal.
                                // For example, issue 42 gives every row OBJECT_ID 42.
                                oIssueCPs.Tables[0].Columns.Add("OBJECT_ID", typeof(int), oIssueIds[i].ToString());
                            }
                            if (!oIssueCPs.Tables[0].Columns.Contains("OBJECT_TYPE"))
                            {
                                oIssueCPs.Tables[0].Columns.Add("OBJECT_TYPE", typeof(int), ((int)CEnumerator.Objects.Issue).ToString());
                            }
                            // DataSet.Merge adds the table if no table of that name exists;
                            // otherwise it merges the rows into it. Rows from every issue
                            // therefore accumulate in the same two tables.
                            oCPs.Merge(oIssueCPs.Tables[0]);
                            oCPs.Merge(oIssueCPs.Tables[1]);
                        }
                    }
                    else
                    {
                        // In the single-id path, no OBJECT_ID or OBJECT_TYPE columns are added.
                        if (oCP.GetCustomProperties(CEnumerator.Objects.Issue, (int)nIssueId, -1, ref oCPs) != CEnumerator.ReturnCode.CompletedSuccessfully)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTY, (int)CEnumerator.ResourceMessages.LOADING_ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
                            return oGetIssueDetailsResponse;
                        }
                    }

                    if (oCPs != null && oCPs.Tables.Count > 0)
                    {
                        // The tables are renamed so that the two DataList keys copied below can be
                        // found after conversion.
                        oCPs.Tables[0].TableName = "Issue_CustomProperty";
                        if (oCPs.Tables.Count > 1)
                        {
                            oCPs.Tables[1].TableName = "Issue_CustomProperty_Values";
                        }
                        oCPsResp = oUtility.ConvertDataSetToDataResponse(oCPs);
                        // This guards against GetData having returned null, or having never been
                        // called.
                        if (oGetIssueDetailsResponse == null)
                            oGetIssueDetailsResponse = new DataResponse();

                        // Only these two keys are copied into the response. Any other tables in
                        // the converted DataSet are dropped.
                        if (oCPsResp != null && oCPsResp.DataList.ContainsKey("Issue_CustomProperty"))
                        {
                            oGetIssueDetailsResponse.DataList.Add("Issue_CustomProperty", oCPsResp.DataList["Issue_CustomProperty"]);
                        }
                        if (oCPsResp != null && oCPsResp.DataList.ContainsKey("Issue_CustomProperty_Values"))
                        {
                            oGetIssueDetailsResponse.DataList.Add("Issue_CustomProperty_Values", oCPsResp.DataList["Issue_CustomProperty_Values"]);
                        }
                    }

                }
                // This is reached only when no earlier return or exception happened.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.CompletedSuccessfully;
            }
            catch (Exception ex)
            {
                // The exception text becomes a parameter of the GETISSUEDETAILS message. The
                // response built up to the failure is still returned.
                sArr = new List<string>();
                sArr.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MGMT, (int)CEnumerator.ResourceMessages.GETISSUEDETAILS, sArr), "", -1, -1, "", (int)CEnumerator.MessageType.Error);

            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizModuleEnd);
                oDiagnostic = null;
                oDBManager = null;
                sArr = null;
                sFields = null;
                oSQLClassList = null;
                oUtility = null;
                filters = null;
                oIssueIds = null;
            }
            return oGetIssueDetailsResponse;
        }
    }
}
