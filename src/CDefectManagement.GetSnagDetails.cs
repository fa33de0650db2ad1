/*
 * Loads a snag's details as a set of named tables chosen by the SNAG_PROPERTIES section list,
 * where a missing list means every section. It reads one id or a list of ids from SNAG_ID and
 * reads the EXCLUDE_THUMBNAIL flag. It then queues one stored query per requested section (0–7 and
 * 9), each fed the id text and an optional filter clause, and runs them in a single GetData call.
 * Section 8 afterwards adds custom properties from CCustomProperties, fetched per id when a list
 * was given, as Snag_CustomProperty and Snag_CustomProperty_Values. Status and errors go through
 * moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        public DataResponse GetSnagDetails(DataRequest oGetSnagDetails)
        {
            // Created before the try so the finally block can log MethodOut on every path,
            // including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> psArguments = null;
            List<string> oParam = null;
            List<SQLClass> oSQLClasses = null;
            DataResponse oDataResponse = null;
            // Null means every section is loaded. Otherwise, each index present in the list
            // enables the matching query or the custom-property step.
            List<int> SNAGDetails = null;
            CUtility objUtilityBiz = null;
            string lsFilter = string.Empty;
            List<int> liUserIds = null;
            // Holds a single id from SNAG_ID when it is given as a long or int; -1 means none was
            // supplied.
            long EMPLOYEE_ID = -1;
            string lsUserIds = string.Empty;
            // Set from EXCLUDE_THUMBNAIL. Only the value 1 changes the image column list below.
            long IS_HISTORY = -1;
            string lsFields = string.Empty;
            CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
            DataSet oCustomPropertiesDataSet = null;
            DataSet oCustomPropertiesDataSetCurrent = null;
            DataResponse CustomPropertiesDataResponse = new DataResponse();
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodIn);
                oDataResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                // Starts as an empty list so the Count checks below never meet null. A List<int>
                // replacement is non-null because it has already passed the is-test.
                liUserIds = new List<int>();
                objUtilityBiz = new CUtility(ref moBaton);
                // A null request is thrown and reported through the catch, using the exception
                // text as the argument of message 1.
                if (oGetSnagDetails == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CModules.SNAG_DETAILS, 2, null, 1));
                }
                // Parse request
                for (int liLoop = 0; liLoop < oGetSnagDetails.objectProperties.Count; liLoop++)
                {
                    // Names are compared after ToUpper, so the match is case-insensitive. SNAG_ID
                    // accepts three shapes: a single long or int; a List<int>, which replaces the
                    // list; or a value convertible with ToObject to a list of numbers, whose items
                    // are appended.
                    if (oGetSnagDetails.objectProperties[liLoop].PROPERTY is string && (oGetSnagDetails.objectProperties[liLoop].PROPERTY as string).ToUpper().Equals("SNAG_ID"))
                    {
                        if (oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE is long || oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE is int)
                        {
                            EMPLOYEE_ID = Convert.ToInt64(oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE);
                        }
                        else if (oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE is List<int>)
                        {
                            liUserIds = (List<int>)oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE;
                        }
                        else if (oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            liUserIds.AddRange(oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    else if (oGetSnagDetails.objectProperties[liLoop].PROPERTY is string && (oGetSnagDetails.objectProperties[liLoop].PROPERTY as string).ToUpper().Equals("SNAG_PROPERTIES"))
                    {
                        // SNAG_PROPERTIES accepts the same three shapes. A single number becomes a
                        // one-item list; for example 4 yields [4], which loads only IMAGES.
                        if (oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE is long || oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE is int)
                        {
                            SNAGDetails = new List<int>
                            {
                                Convert.ToInt32(oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE)
                            };
                        }
                        else if (oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE is List<int>)
                        {
                            // The new list created here is immediately replaced by the request's
                            // own list on the next line.
                            SNAGDetails = new List<int>();
                            SNAGDetails = (List<int>)oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE;
                        }
                        else if (oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            // Unlike the SNAG_ID branch, each SNAG_PROPERTIES entry starts a fresh
                            // list, so a later entry replaces an earlier one instead of merging.
                            SNAGDetails = new List<int>();
                            SNAGDetails.AddRange(oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    else if (oGetSnagDetails.objectProperties[liLoop].PROPERTY is string && (oGetSnagDetails.objectProperties[liLoop].PROPERTY as string).ToUpper().Equals("EXCLUDE_THUMBNAIL"))
                    {
                        // Only a long or int value sets IS_HISTORY; any other type is ignored and
                        // leaves -1.
                        if (oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE is long || oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE is int)
                        {
                            IS_HISTORY = Convert.ToInt64(oGetSnagDetails.objectProperties[liLoop].PROPERTY_VALUE);
                        }
                    }
                }
                // At least one id is required, either a positive single id or a non-empty list.
                // Otherwise a critical message is added, status is set to -1, and the empty
                // response is returned.
                if (EMPLOYEE_ID < 1 && liUserIds.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CModules.SNAG_DETAILS, 2, null, 1), "", -1, -1, "", 1, null, MessageType.Critical, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                if (oGetSnagDetails.filterCriteria != null && oGetSnagDetails.filterCriteria.Count > 0)
                {
                    lsFilter = objUtilityBiz.MakeFilterCondition(oGetSnagDetails.filterCriteria);
                    if (lsFilter.Length > 0)
                    {
                        // For example, "STATUS = 2" becomes " AND ( STATUS = 2 )". Every section
                        // query receives the same filter.
                        lsFilter = " AND " + "( " + lsFilter + " )";
                    }
                }
                // When the list is non-empty, its joined text takes priority over the single id in
                // every query below.
                if (liUserIds.Count > 0)
                {
                    // Duplicates are removed before joining; for example [5,7,5] gives "5,7".
                    // liUserIds itself keeps the duplicates, and the custom-property loop below
                    // iterates that undeduplicated list.
                    lsUserIds = string.Join(",", liUserIds.Select(x => x).Distinct().ToList().ToArray());
                }
                oSQLClasses = new List<SQLClass>();
                // Section 0 (SNAG_HEADER) is the only query that also receives the session user
                // id, as its third parameter.
                if (SNAGDetails == null || SNAGDetails.Contains(0))
                {
                    oParam = new List<string>();
                    // Parameter 0 is the id text: the joined list when present, otherwise the
                    // single id, for example "5,7" or "12".
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);
                    oParam.Add(moBaton.iUserId.ToString());
                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CModules.SNAG_DETAILS, 10, oParam),
                        TableName = "SNAG_HEADER"
                    });
                }
                // Sections 1 to 3 take the same two parameters (id text and filter) and differ
                // only in query number and result table name.
                if (SNAGDetails == null || SNAGDetails.Contains(1))
                {
                    oParam = new List<string>();
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);

                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CModules.SNAG_DETAILS, 11, oParam),
                        TableName = "RESOLVE_USERS"
                    });
                }
                if (SNAGDetails == null || SNAGDetails.Contains(2))
                {
                    oParam = new List<string>();
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);

                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CModules.SNAG_DETAILS, 12, oParam),
                        TableName = "NOTIFICATION_USERS"
                    });
                }
                if (SNAGDetails == null || SNAGDetails.Contains(3))
                {
                    oParam = new List<string>();
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);

                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CModules.SNAG_DETAILS, 13, oParam),
                        TableName = "CLOSURE_USERS"
                    });
                }
                if (SNAGDetails == null || SNAGDetails.Contains(4))
                {
                    oParam = new List<string>();
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);
                    // When IS_HISTORY is 1, BASE64_STRING is replaced by a computed
                    // IS_THUMBNAIL_EXITS column. It is 1 when a non-empty base64 string exists and
                    // 0 otherwise, so the image data itself is not returned.
                    if (IS_HISTORY == 1)
                    {
                        lsFields = "SNAG_ID,FILE_ID,IMAGE_TYPE,UPLOADED_BY,FILE_UPLOADED_ON,ORIGINAL_F_NAME, UPLOADED_BY_USER,CASE WHEN ISNULL(BASE64_STRING,'') ='' THEN 0 ELSE 1 END IS_THUMBNAIL_EXITS,GPS_LOCATION,GPS_ALTITUDE,GPS_LONGITUDE,GPS_LATITUDE,SNAG_PROCESS_ID,IS_DELETED,IS_ACTIVE";
                    }
                    else
                    {

                        lsFields = "SNAG_ID,FILE_ID,IMAGE_TYPE,UPLOADED_BY,FILE_UPLOADED_ON,ORIGINAL_F_NAME, UPLOADED_BY_USER, BASE64_STRING,GPS_LOCATION,GPS_ALTITUDE,GPS_LONGITUDE,GPS_LATITUDE,SNAG_PROCESS_ID,IS_DELETED,IS_ACTIVE";
                    }
                    // FilterFields narrows the GetSQL text to the chosen column list, and
                    // MakeOrder then sorts it by FILE_UPLOADED_ON ascending. The two calls are
                    // nested in that order.
                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.MakeOrder(CSQLManager.FilterFields(
                            CSQLManager.GetSQL(CModules.SNAG_DETAILS, 14, oParam), lsFields),
                            "FILE_UPLOADED_ON", DBManager.OrderBy.ASCENDING),
                            TableName = "IMAGES"
                    });


                }
                // Sections 5, 6, 7 and 9 use query numbers 15, 16, 112 and 123. Index 8 has no
                // query here because custom properties are loaded after GetData.
                if (SNAGDetails == null || SNAGDetails.Contains(5))
                {
                    oParam = new List<string>();
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);

                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CModules.SNAG_DETAILS, 15, oParam),
                        TableName = "DOCUMENTS"
                    });
                }
                if (SNAGDetails == null || SNAGDetails.Contains(6))
                {
                    oParam = new List<string>();
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);

                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CModules.SNAG_DETAILS, 16, oParam),
                        TableName = "FILES"
                    });
                }
                if (SNAGDetails == null || SNAGDetails.Contains(7))
                {
                    oParam = new List<string>();
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);

                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CModules.SNAG_DETAILS, 112, oParam),
                        TableName = "TASKS"
                    });
                }

                if (SNAGDetails == null || SNAGDetails.Contains(9))
                {
                    oParam = new List<string>();
                    oParam.Add(string.IsNullOrEmpty(lsUserIds) ? EMPLOYEE_ID.ToString() : lsUserIds);
                    oParam.Add(string.IsNullOrEmpty(lsFilter) ? "" : lsFilter);

                    oSQLClasses.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CModules.SNAG_DETAILS, 123, oParam),
                        TableName = "SNAG_HISTORY"
                    });
                }
                // All queued sections run in one GetData call. If none were requested, for example
                // SNAG_PROPERTIES [8], oDataResponse stays the empty response from the start.
                if (oSQLClasses.Count > 0)
                {
                    oDataResponse = oDBManager.GetData(oSQLClasses, false);
                }
                // Custom properties come from CCustomProperties rather than from a stored query,
                // and they are merged into the response after the SQL results.
                if (SNAGDetails == null || SNAGDetails.Contains(8))
                {
                    if (liUserIds != null && liUserIds.Count > 0)
                    {
                        oCustomPropertiesDataSet = new DataSet();
                        // Each id's result gets OBJECT_ID and OBJECT_TYPE columns when they are
                        // missing. They are expression columns holding constants, so rows from
                        // different snags stay distinguishable after merging.
                        for (int i = 0; i < liUserIds.Count; i++)
                        {
                            // A failed lookup adds a critical message and returns the SQL results
                            // gathered so far. ProcessStatus is not set on this path.
                            if (oCustomProperties.GetCustomProperties(Objects.SNAG, liUserIds[i], -1, ref oCustomPropertiesDataSetCurrent) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CModules.CUSTOM_PROPERTIES, 244, null, 1), "", -1, -1, "", 1, null, MessageType.Critical, null);
                                return oDataResponse;
                            }
                            else
                            {
                                if (!oCustomPropertiesDataSetCurrent.Tables[0].Columns.Contains("OBJECT_ID"))
                                {
                                    oCustomPropertiesDataSetCurrent.Tables[0].Columns.Add("OBJECT_ID", typeof(Int32), liUserIds[i].ToString());
                                }
                                if (!oCustomPropertiesDataSetCurrent.Tables[0].Columns.Contains("OBJECT_TYPE"))
                                {
                                    oCustomPropertiesDataSetCurrent.Tables[0].Columns.Add("OBJECT_TYPE", typeof(Int32), ((int)Objects.SNAG).ToString());
                                }
                                // Tables 0 and 1 of each per-id result are merged into one
                                // combined DataSet, which accumulates across the loop.
                                oCustomPropertiesDataSet.Merge(oCustomPropertiesDataSetCurrent.Tables[0]);
                                oCustomPropertiesDataSet.Merge(oCustomPropertiesDataSetCurrent.Tables[1]);
                            }
                        }
                    }
                    else if (oCustomProperties.GetCustomProperties(Objects.SNAG, (int)EMPLOYEE_ID, -1, ref oCustomPropertiesDataSet) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CModules.CUSTOM_PROPERTIES, 244, null, 1), "", -1, -1, "", 1, null, MessageType.Critical, null);
                        return oDataResponse;
                    }
                    if (oCustomPropertiesDataSet != null && oCustomPropertiesDataSet.Tables.Count > 0)
                    {
                        // The tables are renamed so their keys in the converted DataList are
                        // Snag_CustomProperty and Snag_CustomProperty_Values.
                        oCustomPropertiesDataSet.Tables[0].TableName = "Snag_CustomProperty";
                        if (oCustomPropertiesDataSet.Tables.Count > 0)
                        {
                            oCustomPropertiesDataSet.Tables[1].TableName = "Snag_CustomProperty_Values";
                        }
                        CustomPropertiesDataResponse = objUtilityBiz.ConvertDataSetToDataResponse(oCustomPropertiesDataSet);
                        // If GetData returned null, a fresh response is created so the
                        // custom-property tables can still be attached.
                        if (oDataResponse == null)
                        {
                            oDataResponse = new DataResponse();
                        }
                        if (CustomPropertiesDataResponse != null && CustomPropertiesDataResponse.DataList.ContainsKey("Snag_CustomProperty"))
                        {
                            oDataResponse.DataList.Add("Snag_CustomProperty", CustomPropertiesDataResponse.DataList["Snag_CustomProperty"]);
                        }
                        if (CustomPropertiesDataResponse != null && CustomPropertiesDataResponse.DataList.ContainsKey("Snag_CustomProperty"))
                        {
                            oDataResponse.DataList.Add("Snag_CustomProperty_Values", CustomPropertiesDataResponse.DataList["Snag_CustomProperty_Values"]);
                        }
                    }
                }
                // Status 1 is set only when every step completed; the early returns and the catch
                // skip it.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception e)
            {
                // The exception text is passed as the argument of message 1 and added as a
                // critical message; the response keeps its last value.
                psArguments = new List<string>();
                psArguments.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CModules.SNAG_DETAILS, 1, psArguments, 1), "", -1, -1, "", 1, null, MessageType.Critical, null);
            }
            finally
            {
                // Runs on all paths, including the returns inside the custom-property step.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodOut);
                oDiagnostics = null;
                oDBManager = null;
                psArguments = null;
                oParam = null;
                oSQLClasses = null;
                objUtilityBiz = null;
                SNAGDetails = null;
            }
            return oDataResponse;
        }
    }
}
