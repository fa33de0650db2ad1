/*
 * Loads details for one NCR or a list of NCRs into a DataResponse made of several named tables.
 * Object properties supply NCR_ID as a single id or a list, NCR_PROPERTIES to choose which
 * sections to load, and EXCLUDE_THUMBNAIL. When NCR_PROPERTIES is absent, every section is loaded.
 * Each chosen section adds one SQL statement that combines the id text with an optional filter
 * clause, and all of these run in a single GetData call. If custom properties are requested, each
 * NCR's type is then read from NCR_HDR, and the properties of DEVIATION and COMMON NCRs are merged
 * and appended as two more tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_FileManager;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Runtime.Remoting.Lifetime;
using System.Dynamic;
using System.Net.Http;

namespace PelvaNix
{
	public partial class CDefectManagement
	{
        public DataResponse GetNCRDetails(DataRequest oGetNCRDetails)
        {
            // StartDataBaseTransaction here pairs with EndDataBaseTransaction in the finally
            // block, which also runs on the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oCriterias = null;
            List<string> oParams = null;
            List<SQLClass> loSQLCollection = null;
            DataResponse loResponse = null;
            string lsNCR_IDs = string.Empty;
            // Single NCR id; -1 means none was given. When the id list below is non-empty, the
            // list is used in every query instead.
            long ln_NCR_Id = -1;
            // Section selector: null means load every section, while a list restricts loading to
            // the NCRHMTables values it contains.
            List<int> opData = null;
            CUtility oUtility = null;
            string filterCondition = string.Empty;
            // List of NCR ids; it is initialised as an empty list at the start of the try block,
            // so the Count checks below never see null.
            List<int> _opData = null;
            string errorMsg = string.Empty;
            // Only the value 1 has an effect: it swaps the image data column for a presence flag
            // in the IMAGES query.
            long exctNCR_TMBNL = -1;
            string colm = string.Empty;
            CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
            DataSet ds_CustProps = null;
            DataSet ds_OtherProps = null;
            DataResponse loCustPropsResponse = new DataResponse();
            DataSet loDS_Where = null;
            int lnNCRType = -1;

            try
            {
                #region DIAGNOSTICS - BizLogic Database Layer - Begin

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDataBaseTransaction);

                #endregion DIAGNOSTICS - BizLogic Database Layer - Begin

                loResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                _opData = new List<int>();
                oUtility = new CUtility(ref moBaton);
                if (oGetNCRDetails == null)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PIL, 2));

                #region FILTER OR NCR_ID

                // Names are matched after ToUpper. An int or long NCR_ID sets the single id; a
                // List<int> replaces the id list; any other value is converted with ToObject and
                // appended to it.
                foreach (ObjectProperty loFilteritem in oGetNCRDetails.objectProperties)
                {
                    if (loFilteritem.PROPERTY is string && loFilteritem.PROPERTY.ToString().ToUpper().Equals("NCR_ID"))
                    {
                        if (loFilteritem.PROPERTY_VALUE is long || loFilteritem.PROPERTY_VALUE is int)
                        {
                            ln_NCR_Id = Convert.ToInt64(loFilteritem.PROPERTY_VALUE);
                        }
                        else if (loFilteritem.PROPERTY_VALUE is List<int>)
                        {
                            _opData = loFilteritem.PROPERTY_VALUE;
                        }
                        else
                        {
                            if (loFilteritem.PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                                _opData.AddRange(loFilteritem.PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    else if (loFilteritem.PROPERTY is string && loFilteritem.PROPERTY.ToString().ToUpper().Equals("NCR_PROPERTIES"))
                    {
                        if (loFilteritem.PROPERTY_VALUE is long || loFilteritem.PROPERTY_VALUE is int)
                        {
                            opData = new List<int>();
                            opData.Add((int)loFilteritem.PROPERTY_VALUE);
                        }
                        else if (loFilteritem.PROPERTY_VALUE is List<int>)
                        {
                            opData = new List<int>();
                            opData = loFilteritem.PROPERTY_VALUE;
                        }
                        else
                        {
                            if (loFilteritem.PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                opData = new List<int>();
                                opData.AddRange(loFilteritem.PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }

                    if (loFilteritem.PROPERTY is string && loFilteritem.PROPERTY.ToString().ToUpper().Equals("EXCLUDE_THUMBNAIL"))
                    {
                        if (loFilteritem.PROPERTY_VALUE is long || loFilteritem.PROPERTY_VALUE is int)
                        {
                            exctNCR_TMBNL = Convert.ToInt64(loFilteritem.PROPERTY_VALUE);
                        }
                    }
                }

                // At least a positive single id or a non-empty id list is required; otherwise PIL
                // message 2 is logged, ERROR is set, and an empty response is returned.
                if (ln_NCR_Id < 1 && _opData.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PIL, 2));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR;
                    return loResponse;
                }
                #endregion FILTER OR NCR_ID

                #region FILTERCISITION

                // The filter criteria become " AND ( ... )" so they can be appended to each
                // section query's existing WHERE.
                if (oGetNCRDetails.filterCriteria != null && oGetNCRDetails.filterCriteria.Count > 0)
                {
                    filterCondition = oUtility.MakeFilterCondition(oGetNCRDetails.filterCriteria);
                    if (filterCondition.Length > 0)
                        filterCondition = " AND " + "( " + filterCondition + " )";

                }
                #endregion FILTERCISITION

                #region MAKE SELL STATEMENT

                loSQLCollection = new List<SQLClass>();
                // Duplicates are removed before joining, so the ids [5, 7, 5] become "5,7"; this
                // text then takes the place of the single id in every section's criteria.
                if (_opData.Count > 0)
                    lsNCR_IDs = string.Join(",", _opData.Select(x => x).Distinct().ToArray());

                // Each section block below follows the same pattern: it runs when opData is null
                // or contains that section's value, and passes the id text and the filter clause.
                // Only the header query also receives the user id. TableName becomes the key in
                // the response.
                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.HEADER))//Header
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    oCriterias.Add(moBaton.iUserId.ToString());
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCRHEADERNEW, oCriterias), TableName = "NCR_HEADER" });
                }

                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.RESOLVE_USERS))//RESOLVED_USERS
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCRRESOLVEUSER, oCriterias), TableName = "RESOLVE_USERS" });
                }

                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.NOTIFICATION_USERS))//NOTIFICATION_USER
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCRNOTIIFYUSER, oCriterias), TableName = "NOTIFICATION_USERS" });
                }

                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.CLOSURE_USERS))//CLOSURE_USER
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCRCLOSEUSER, oCriterias), TableName = "CLOSURE_USERS" });
                }

                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.IMAGES))//IMAGES
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    
                    // With EXCLUDE_THUMBNAIL = 1, BASE64_STRING is left out and IS_THUMBNAIL_EXITS
                    // takes its place, giving 1 when a non-empty string is stored and 0 otherwise.
                    if (exctNCR_TMBNL == 1)
                    {
                        colm = "NCR_ID,FILE_ID,IMAGE_TYPE,UPLOADED_BY,FILE_UPLOADED_ON,ORIGINAL_F_NAME, UPLOADED_BY_USER ,CASE WHEN ISNULL(BASE64_STRING,'') ='' THEN 0 ELSE 1 END IS_THUMBNAIL_EXITS ,GPS_LOCATION,GPS_ALTITUDE,GPS_LONGITUDE,GPS_LATITUDE,NCR_PROCESS_ID,IS_DELETED,IS_ACTIVE";
                    }
                    else 
                    {
                        colm = "NCR_ID,FILE_ID,IMAGE_TYPE,UPLOADED_BY,FILE_UPLOADED_ON,ORIGINAL_F_NAME, UPLOADED_BY_USER, BASE64_STRING,GPS_LOCATION,GPS_ALTITUDE,GPS_LONGITUDE,GPS_LATITUDE,NCR_PROCESS_ID,IS_DELETED,IS_ACTIVE";
                    }
                    
                    // The template output is limited to the chosen columns and then ordered by
                    // FILE_UPLOADED_ON descending, so the newest images come first.
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCRIMAGESNEW, oCriterias), colm), "FILE_UPLOADED_ON", CEnumerator.DBManager.OrderBy.DESC), TableName = "IMAGES" });
                }

                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.DOCUMENTS))//DOCUMENTS
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCRDOCUMENTS, oCriterias), TableName = "DOCUMENTS" });
                }

                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.TASKS))//TASKS
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCR_TASK_INFO, oCriterias), TableName = "TASKS" });
                }

                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.FILES))//FILES
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCRFILES, oCriterias), TableName = "FILES" });
                }

                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.HISTORY))//HISTORY
                {
                    oCriterias = new List<string>();
                    oCriterias.Add(string.IsNullOrEmpty(lsNCR_IDs) ? ln_NCR_Id.ToString() : lsNCR_IDs);
                    oCriterias.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    loSQLCollection.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PIL, (int)CEnumerator.NCRModuleSQLs.GET_NCR_HISTORY, oCriterias), TableName = "NCR_HISTORY" });
                }
                #endregion MAKE SELL STATEMENT

                // When no SQL section was chosen, for example when opData holds only
                // CUSTOM_PROPERTY, loResponse stays the empty response created at the start.
                if (loSQLCollection.Count > 0)
                {
                    loResponse = oDBManager.GetData(loSQLCollection);
                }

                // Custom properties are fetched per NCR after the main queries, so the early
                // returns inside this block hand back the section tables already loaded.
                if (opData == null || opData.Contains((int)CEnumerator.NCRHMTables.CUSTOM_PROPERTY))//PROPERTY
                {
                    #region FETCH PROPERTY VALUES

                    // List path: each id's NCR_TYPE_ID decides whether DEVIATION or COMMON
                    // properties are requested; any other type is skipped through continue and
                    // contributes nothing.
                    if (_opData != null  && _opData.Count > 0)
                    {
                        ds_OtherProps = new DataSet();
                        for (int i = 0; i < _opData.Count; i++)
                        {
                            loDS_Where = new DataSet();
                            CSQLManager.MakeParm(ref loDS_Where, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, _opData[i].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            // A failed type lookup logs PIL message 2, sets ERROR, and returns the
                            // tables gathered so far.
                            if ((int)oDBManager.GetFieldValue("NCR_HDR", "NCR_TYPE_ID", ref lnNCRType, loDS_Where) == (int)CEnumerator.ReturnCode.ERROR)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PIL, 2));
                                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR;
                                return loResponse;
                            }
                            if (lnNCRType == (int)CEnumerator.NCRTypes.DEVIATION)
                            {
                                // If the property fetch does not return SUCCESS, CUSTOM_PROPERTIES
                                // message 244 is logged and the partial response is returned.
                                if (oCustomProperties.GetCustomProperties(CEnumerator.Objects.DEVIATION, _opData[i], -1, ref ds_CustProps) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 244));
                                    return loResponse;
                                }
                            }
                            else if (lnNCRType == (int)CEnumerator.NCRTypes.COMMON)
                            {
                                if (oCustomProperties.GetCustomProperties(CEnumerator.Objects.COMMON, _opData[i], -1, ref ds_CustProps) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 244));
                                    return loResponse;
                                }
                            }
                            else
                            {
                                continue;
                            }

                            // Constant expression columns stamp each row with its NCR id and
                            // object type, so rows from different NCRs can still be told apart
                            // after they are merged into one set.
                            if (!ds_CustProps.Tables[0].Columns.Contains("OBJECT_ID"))
                            {
                                ds_CustProps.Tables[0].Columns.Add("OBJECT_ID", typeof(int), _opData[i].ToString());
                            }
                            if (!ds_CustProps.Tables[0].Columns.Contains("OBJECT_TYPE"))
                            {
                                if (lnNCRType == (int)CEnumerator.NCRTypes.DEVIATION)
                                {
                                    ds_CustProps.Tables[0].Columns.Add("OBJECT_TYPE", typeof(int), ((int)CEnumerator.Objects.DEVIATION).ToString());
                                }
                                else if (lnNCRType == (int)CEnumerator.NCRTypes.COMMON)
                                {
                                    ds_CustProps.Tables[0].Columns.Add("OBJECT_TYPE", typeof(int), ((int)CEnumerator.Objects.COMMON).ToString());
                                }
                            }
                            // Merging both tables of every NCR into ds_OtherProps gathers all
                            // NCRs' rows under the same table names.
                            ds_OtherProps.Merge(ds_CustProps.Tables[0]);
                            ds_OtherProps.Merge(ds_CustProps.Tables[1]);
                        }

                        
                    }
                    else
                    {
                        // Single-id path: the properties are written straight into ds_OtherProps,
                        // without the OBJECT_ID and OBJECT_TYPE columns. For a type other than
                        // DEVIATION or COMMON, ds_OtherProps stays null and the next step is
                        // skipped.
                        loDS_Where = new DataSet();
                        CSQLManager.MakeParm(ref loDS_Where, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, ln_NCR_Id.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if ((int)oDBManager.GetFieldValue("NCR_HDR", "NCR_TYPE_ID", ref lnNCRType, loDS_Where) == (int)CEnumerator.ReturnCode.ERROR)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PIL, 2));
                            moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR;
                            return loResponse;
                        }
                        if (lnNCRType == (int)CEnumerator.NCRTypes.DEVIATION)
                        {
                            if (oCustomProperties.GetCustomProperties(CEnumerator.Objects.DEVIATION, (int)ln_NCR_Id, -1, ref ds_OtherProps) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 244));
                                return loResponse;
                            }
                        }
                        else if (lnNCRType == (int)CEnumerator.NCRTypes.COMMON)
                        {
                            if (oCustomProperties.GetCustomProperties(CEnumerator.Objects.COMMON, (int)ln_NCR_Id, -1, ref ds_OtherProps) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 244));
                                return loResponse;
                            }
                        }
                    }

                    // The two tables are renamed so that ConvertDataSetToDataResponse produces the
                    // response keys NCR_CustomProperty and NCR_CustomProperty_Values.
                    if (ds_OtherProps != null && ds_OtherProps.Tables.Count > 0)
                    {
                        ds_OtherProps.Tables[0].TableName = "NCR_CustomProperty";
                        if (ds_OtherProps.Tables.Count > 0)
                        {
                            ds_OtherProps.Tables[1].TableName = "NCR_CustomProperty_Values";
                        }
                        loCustPropsResponse = oUtility.ConvertDataSetToDataResponse(ds_OtherProps);
                        if (loResponse == null)
                            loResponse = new DataResponse();
                        if (loCustPropsResponse != null && loCustPropsResponse.DataList.ContainsKey("NCR_CustomProperty"))
                        {
                            loResponse.DataList.Add("NCR_CustomProperty", loCustPropsResponse.DataList["NCR_CustomProperty"]);
                        }
                        if (loCustPropsResponse != null && loCustPropsResponse.DataList.ContainsKey("NCR_CustomProperty"))
                        {
                            loResponse.DataList.Add("NCR_CustomProperty_Values", loCustPropsResponse.DataList["NCR_CustomProperty_Values"]);
                        }
                    }
                    #endregion FETCH PROPERTY VALUES
                }

                // SUCCESS is set only when every step above completed without an early return or
                // exception.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ee)
            {
                // The exception text is passed as the parameter of PIL message 1, and loResponse
                // is returned as it stands.
                oCriterias = new List<string>();
                oCriterias.Add(ee.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PIL, 1, oCriterias));
            }
            finally
            {
                #region DIAGNOSTICS - BizLogic Database Layer - End

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDataBaseTransaction);

                #endregion DIAGNOSTICS - BizLogic Database Layer - End

                oDiagnostics = null;
                oDBManager = null;
                oCriterias = null;
                oParams = null;
                loSQLCollection = null;
                oUtility = null;
            }
            return loResponse;
        }
	}
}
