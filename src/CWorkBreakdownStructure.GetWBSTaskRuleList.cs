/*
 * Reads the task rules of one work breakdown structure for a data request and returns them as a
 * DataResponse, and builds the input schema used to manage a task's event log. GetWBSTaskRuleList
 * takes WBS_ID and an optional TASK_ID list from objectProperties. It then checks the optional
 * select list and turns the filter criteria into SQL text. It runs two queries in order: the first
 * finds which rule field names hold values, and the second fetches the rule rows with those names
 * added as extra columns. Both methods pass the class's moBaton to the diagnostics, utility and
 * database helpers they create, and make a diagnostics call at the start and in finally.
 */
#region Using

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

#endregion

namespace PelvaNix
{

    public partial class CWorkBreakdownStructure
    {
        // SelectList Services: 
        //GetWBSTaskRuleList
       public DataResponse GetWBSTaskRuleList(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            #region Proj Specific Diagnostics/OCA

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            #endregion


            CUtility oUtility = new CUtility(ref moBaton);
            DataResponse oResponse = new DataResponse();

            //1. Inits

            DataSet oDsResult = null;


            List<string> oColVal = null;
            List<SQL> oQuery = null;
            List<int> oTaskIDList = null;




            #region "InputParams"

            // Starts below the valid range, so a request without a usable WBS_ID fails the check
            // that follows the property loop.
            int nWBSID = -1;
            //TaskID can be a multple values. Split by commma  
            //TaskID detailed below
        

            #endregion

            #region "QueryRelated"

            string sSQL = string.Empty;
            string sFilterCriteria = string.Empty;
            string sSelect = string.Empty;
            string sFieldNames = string.Empty;
            string sTaskIDs = string.Empty;
            #endregion
            try
            {

                 

                #region "GetRequestIDs"

                #region Proj Specific Diagnostics/OCA
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Method);
                #endregion

                //Object properties are required 
                if (oDataRequest == null || (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count == 0))
                {
                    // A null request and an empty objectProperties list raise the same message as
                    // a missing or non-positive WBS_ID further down.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                }

                //3. Load the objectProperties - WBS ID, Task IDs

                if (oDataRequest != null && oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {

                    for (int incr1 = 0; incr1 < oDataRequest.objectProperties.Count; incr1++)
                    {
                        string sPropertVal = string.Empty;
                        // Property names are compared case-sensitively, so only exactly "WBS_ID"
                        // and "TASK_ID" are picked up and any other property is ignored.
                        var PropertyVal = Convert.ToString(oDataRequest.objectProperties[incr1].PROPERTY);

                        #region "ObjectProperties - WBS ID"

                        if (PropertyVal == "WBS_ID")
                        {
                            // An empty value is skipped, which leaves nWBSID at -1 and makes the
                            // range check below throw.
                            if (Convert.ToString(oDataRequest.objectProperties[incr1].PROPERTY_VALUE).Length > 0)
                                nWBSID = Convert.ToInt32(oDataRequest.objectProperties[incr1].PROPERTY_VALUE);
                        }

                        #endregion

                        #region "ObjectProperties - Task ID

                        if (PropertyVal == "TASK_ID")
                        {
                            //TaskID can be a multple values. Split by commma
                            if (oDataRequest.objectProperties[incr1].PROPERTY is string && oDataRequest.objectProperties[incr1].PROPERTY.ToUpper() == "TASK_ID" && oDataRequest.objectProperties[incr1].PROPERTY_VALUE.ToObject<List<Int64>>() is List<Int64>)
                            {
                                // A later TASK_ID property replaces the list built from an earlier
                                // one instead of adding to it.
                                oTaskIDList = new List<int>();
                                oTaskIDList.AddRange(oDataRequest.objectProperties[incr1].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                        #endregion




                    }


                }
                // Zero, negative and absent WBS_ID values all stop here before any query runs.
                if (nWBSID < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                }

                #endregion

                #region "FilterProp - Continue only if Filter Properties are Available"

               
                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0)
                {
                    // Each requested column name may contain only letters, digits, underscores and
                    // dots, so "WD.TASK_ID" passes and "TASK_ID;" is rejected; null entries skip
                    // this check.
                    if (oDataRequest.filterProperties.Any(p => p != null && !p.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))
                    {
                        throw new ArgumentException("Invalid filter property name.");
                    }
                    // The names become one comma-separated select list, for example
                    // ["TASK_ID","RULE"] gives "TASK_ID,RULE".
                    sSelect = string.Join(",", oDataRequest.filterProperties.ToArray());

                }
                #endregion

                #region "FilterCriteria - Continue only if FilterCriteria are Available"

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCriteria = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterCriteria.Length > 0)
                    {
                        // Prefixing and then trimming turns "STATUS = 1" into "AND STATUS = 1"; an
                        // empty result from MakeFilterCondition stays empty.
                        sFilterCriteria = (" AND " + sFilterCriteria).Trim();
                    }
                }
                #endregion

                CDBManager oDBManager = new CDBManager(ref moBaton);

                
                //***Step 1. - Get the Fields that has values in the DB
                if (oTaskIDList != null && oTaskIDList.Count > 0)
                {
                    // IDs are joined without spaces, so [5, 9, 12] becomes "5,9,12".
                    sTaskIDs = string.Join<int>(",", oTaskIDList);
                }
                oColVal = new List<string>();
                // The first query template takes two arguments: the WBS id, then either a TASK_ID
                // IN clause or an empty string when no task IDs were given.
                oColVal.Add(nWBSID.ToString());
                if (sTaskIDs.Length > 0)
                {
                    oColVal.Add("AND WD.TASK_ID IN ( " + sTaskIDs + ")");
                }
                else
                {
                    oColVal.Add(string.Empty);
                }
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (Int32)CEnumerator.SQLBank.WBS_GetFieldsinWBSTaskRules, oColVal);
                
                oQuery = new List<SQL>();
                // The filter criteria go with the query object here, and for the second query they
                // are also passed inside its arguments.
                oQuery.Add(new SQL { Query = sSQL, FilterCriteria = sFilterCriteria });
                oDsResult = oDBManager.GetData(oQuery);
                if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                {
                     
                     // Each FIELD_NAME value from the first query becomes one extra column name;
                     // with no rows, sFieldNames stays empty and the second query gets no extra
                     // columns.
                     string[] sWBSTaskColumns = oDsResult.Tables[0].AsEnumerable().Select(x => x.Field<String>("FIELD_NAME")).ToArray();
                    sFieldNames = string.Join(",", sWBSTaskColumns);
                }
                // The argument list is rebuilt because the second template takes four arguments in
                // order: WBS id, task-ID clause, filter criteria and the extra column list with a
                // leading comma.
                oColVal = new List<string>();

                oColVal.Add(nWBSID.ToString());
                if (sTaskIDs.Length > 0)
                {
                    oColVal.Add("AND WD.TASK_ID IN ( " + sTaskIDs + ")");
                }
                else
                {
                    oColVal.Add(string.Empty);
                }
                oColVal.Add(sFilterCriteria);
                if (sFieldNames.Length > 0)
                {
                    oColVal.Add("," + sFieldNames);
                    // Field names are added to the select list only when the caller named columns,
                    // so a restricted select still includes the rule fields found in step 1. An
                    // empty select list is passed to FilterFields as it is.
                    if(sSelect.Length>0)
                    {
                        sSelect += "," + sFieldNames;
                    }
                }
                else
                    oColVal.Add(string.Empty);
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (Int32)CEnumerator.SQLBank.WBS_GetTaskRulesList, oColVal), sSelect);
                
                oQuery = new List<SQL>();
                oQuery.Add(new SQL { Query = sSQL, FilterCriteria = sFilterCriteria });
                oDsResult = oDBManager.GetData(oQuery);
                // Only a null result or one with no tables raises this message; a first table with
                // zero rows is still converted and returned.
                if (oDsResult == null || oDsResult.Tables.Count == 0) { throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Common, (Int32)CEnumerator.Messages.WBS_NoDataFound)); }
                //assign
                #region "GetSchema"
                oDsResult.Tables[0].TableName = "WBS_TASK_RULES";
                // The first table is renamed to WBS_TASK_RULES just before conversion, so the
                // response carries that name.
                oResponse = oUtility.ConvertDataSetToDataResponse(oDsResult);
                #endregion

            }
            finally
            {

                #region "DisposeObjects"

                #region Proj Specific Diagnostics/OCA
                // Runs on both the normal and the exception path, so the closing diagnostics call
                // always follows the opening one.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Others);
                oDiag = null;
                #endregion

                oColVal = null;
                oQuery = null;

                #endregion
            }


            return oResponse;
        }
        /// <summary>
        /// Builds an empty input DataSet for managing a task's event log: INPUT_MAIN keyed by
        /// PROCESS_ID, plus one table each for adding, updating and removing event log entries,
        /// each with its own PROCESS_ID column.
        /// </summary>
        public DataSet GetSchemaManageTaskEventLog()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSetSchema = new DataSet();
            DataTable oTable;
            try
            {
                #region Proj Specific Diagnostics/OCA
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Method);
                #endregion

                CTools oTools = new CTools(ref moBaton);

                oTable = new System.Data.DataTable();

                oTable.TableName = "INPUT_MAIN";
                // PROCESS_ID in INPUT_MAIN is the only column here that passes
                // bDoRequiredFieldValidation explicitly.
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, true, bDoRequiredFieldValidation: true);
                oTools.AddInputDataColumn(ref oTable, "TASK_ID", CEnumerator.DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oTable, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.STRING);

                oDataSetSchema.Tables.Add(oTable);

                oTable = new System.Data.DataTable();
                // Add rows carry SOURCE_EVENT_LOG_ID, while update and remove rows identify the
                // entry by EVENT_LOG_ID.
                oTable.TableName = "INPUT_EVENT_LOG_ADD";

                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oTools.AddInputDataColumn(ref oTable, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oTools.AddInputDataColumn(ref oTable, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, true);
                oTools.AddInputDataColumn(ref oTable, "REMARKS_HTML", CEnumerator.DBManager.DataTypes.CLOB, true);
                oTools.AddInputDataColumn(ref oTable, "REMARKS_TEXT", CEnumerator.DBManager.DataTypes.CLOB, true);
                oTools.AddInputDataColumn(ref oTable, "SOURCE_EVENT_LOG_ID", CEnumerator.DBManager.DataTypes.STRING, true);

                oDataSetSchema.Tables.Add(oTable);

                oTable = new System.Data.DataTable();
                oTable.TableName = "INPUT_EVENT_LOG_UPDATE";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oTools.AddInputDataColumn(ref oTable, "EVENT_LOG_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oTools.AddInputDataColumn(ref oTable, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, true);
                oTools.AddInputDataColumn(ref oTable, "REMARKS_HTML", CEnumerator.DBManager.DataTypes.CLOB, true);
                oTools.AddInputDataColumn(ref oTable, "REMARKS_TEXT", CEnumerator.DBManager.DataTypes.CLOB, true);

                oDataSetSchema.Tables.Add(oTable);

                oTable = new System.Data.DataTable();
                oTable.TableName = "INPUT_EVENT_LOG_REMOVE";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oTools.AddInputDataColumn(ref oTable, "EVENT_LOG_ID", CEnumerator.DBManager.DataTypes.STRING, true);

                oDataSetSchema.Tables.Add(oTable);

                // The key is set after all tables are added, which makes PROCESS_ID unique across
                // the rows of INPUT_MAIN.
                oDataSetSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSetSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                #region Proj Specific Diagnostics/OCA
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Others);
                oDiag = null;
                #endregion
                oTable = null;
            }

            return oDataSetSchema;
        }

    }
}
