/*
 * Flags schedule violations for the tasks of one work breakdown structure, and holds input schema
 * and validation code for two other operations. UpdateScheduleViolation runs a WBS-wide update
 * first. It stops early when the location-assignment query returns no rows. Otherwise it loads the
 * task relations once and compares each distinct task's plan, forecast and actual dates with
 * related rows in memory, issuing a per-task update for each task found out of range.
 * GetSchemaBetaDistributeTask builds the INPUT_MAIN shape that ValidateDataBetaDistributeTask
 * checks. Every method brackets its work with enter and leave diagnosis calls on the shared
 * moBaton, which also gathers user messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Serialization;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns Success when the WBS-wide update succeeded and no needed task update returned
        /// Fail, or when the location-assignment query's first table is empty. Returns Fail on a
        /// non-positive id, a failed WBS-wide update, a failed task update or any exception.
        /// </summary>
        public CEnumerator.ReturnCode UpdateScheduleViolation(int iWBSId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Fail so that every early return and the catch path report failure unless
            // the end of the try block is reached.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            CDBManager oDBManager = null;
            List<string> lsSQLParameter = null;
            List<SQL> lsSQL = null;
            DataSet odsInput = new DataSet();

            DataTable odtTask = new DataTable();
            // The value -1 is only a starting value: int.TryParse overwrites it with 0 when a cell
            // does not parse, so such a task is handled as a non-summary task with id 0.
            int iTaskId = -1, iIsSummary = -1;
            DataRow[] oWBSRow = null;
            DataRow[] oRows = null;
            DataRow[] oNonRows = null;
            string sSQL = string.Empty;
            // Reset for each task and set as soon as one date comparison shows a violation; once
            // it is true, the remaining comparisons for that task are skipped.
            bool bFound = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterApplication);
                oDBManager = new CDBManager(ref moBaton);

                // Zero and negative ids are rejected before any database work, using the same user
                // error the validators raise for null input.
                if (iWBSId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRKGRP, 2, null, 1), type: CEnumerator.MessageType.UserError);
                    return CEnumerator.ReturnCode.Fail;
                }

                //Build the SQL
                lsSQLParameter = new List<string>();
                lsSQLParameter.Add(iWBSId.ToString());

                // The WBS-wide update gets the id baked into its SQL text by GetSQL and runs
                // before any per-task update in this call; anything other than Success stops the
                // method before tasks are examined.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WRKGRP, (int)CEnumerator.SQLFunctionCode.WBS.UpdateTBAScheduleViolationbygprojectid, lsSQLParameter);

                //call database
                if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Success)
                {
                    // System message 26 reports the failed database call as a user error, and the
                    // method returns the still-Fail result.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26, null, 1), type: CEnumerator.MessageType.UserError);
                    return eRetVal;
                }



                //Build the SQL
                lsSQLParameter = new List<string>();
                lsSQLParameter.Add(iWBSId.ToString());
                // Unlike the update above, this query text is built without parameters; the id
                // travels in the SQL object's Parameter list to GetData instead.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WRKGRP, (int)CEnumerator.SQLFunctionCode.WBS.RetrieveAllProjectTaskWithLocationAss);
                lsSQL = new List<SQL>();
                lsSQL.Add(new SQL() { Query = sSQL, Parameter = lsSQLParameter });

                //call database
                odsInput = oDBManager.GetData(lsSQL);
                // Only an empty first table ends the method early, and it does so as Success; a
                // null result or one with no tables falls through to the relation query.
                if (odsInput != null && odsInput.Tables.Count > 0)
                {
                    if (odsInput.Tables[0].Rows.Count == 0)
                    {
                        return CEnumerator.ReturnCode.Success;
                    }
                }
                
                    //Build the SQL
                    lsSQLParameter = new List<string>();
                lsSQLParameter.Add(iWBSId.ToString());
                // The rows loaded here feed every later comparison, so they must carry TASK_ID,
                // G_PARENT_ID, IS_SUMMARY and the six plan, forecast and actual start and finish
                // date columns; after this call all checks run in memory.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WRKGRP, (int)CEnumerator.SQLFunctionCode.WBS.RetrieveAllTaskRelations);
                lsSQL = new List<SQL>();
                lsSQL.Add(new SQL() { Query = sSQL, Parameter = lsSQLParameter });

                //call database
                odsInput = oDBManager.GetData(lsSQL);
                if (odsInput != null && odsInput.Tables.Count > 0)
                {
                    if (odsInput.Tables[0].Rows.Count > 0)
                    {
                        // A task can appear on several relation rows, so the distinct TASK_ID and
                        // IS_SUMMARY pairs give one loop pass per task; in this projected table
                        // column 0 is TASK_ID and column 1 is IS_SUMMARY.
                        odtTask = new DataView(odsInput.Tables[0])
                           .ToTable
                            (
                                /*distinct*/ true,
                                "TASK_ID", "IS_SUMMARY"
                            );
                        
                        for (int i = 0; i < odtTask.Rows.Count; i++)
                        {
                            bFound = false;
                            int.TryParse(odtTask.Rows[i][0].ToString(), out iTaskId);
                            int.TryParse(odtTask.Rows[i][1].ToString(), out iIsSummary);
                            // Selects the rows holding the task's own dates. These are rows of
                            // this task whose G_PARENT_ID is the task itself, or any row of this
                            // task when IS_SUMMARY is 0. Only the first match, oWBSRow[0], is read
                            // below.
                            oWBSRow = odsInput.Tables[0].Select("TASK_ID = " + iTaskId + " AND (G_PARENT_ID = " + iTaskId + " OR IS_SUMMARY = 0)");

                            if (iIsSummary == 1)
                            {
                                // For a summary task, gathers the rows of other tasks whose
                                // G_PARENT_ID is this task, so that their dates can be checked
                                // against the summary's own range.
                                oRows = odsInput.Tables[0].Select("TASK_ID <> " + iTaskId + " AND G_PARENT_ID = " + iTaskId);
                                if (oRows != null && oRows.Length > 0)
                                {
                                    // Grouping by the constant 1 folds all those rows into a
                                    // single group, so the list holds exactly one element because
                                    // oRows is non-empty. Min and Max over DateTime? skip null
                                    // cells and yield null only when every cell is null.
                                    var minMaxInfo = (from ee in oRows.AsEnumerable()
                                                      group ee by 1 into g
                                                      select new
                                                      {
                                                          // These are the earliest starts and latest finishes
                                                          // across the child rows, one aggregate per date
                                                          // kind.
                                                          MinPlanStart = g.Min(p => p.Field<DateTime?>("PLAN_START_DATE")),
                                                          MinForecastStart = g.Min(p => p.Field<DateTime?>("FORECAST_START_DATE")),
                                                          MinActualStart = g.Min(p => p.Field<DateTime?>("ACT_START_DATE")),
                                                          MaxPlanFinish = g.Max(p => p.Field<DateTime?>("PLAN_FINISH_DATE")),
                                                          MaxForecastFinish = g.Max(p => p.Field<DateTime?>("FORECAST_FINISH_DATE")),
                                                          MaxActFinish = g.Max(p => p.Field<DateTime?>("ACT_FINISH_DATE"))

                                                      }).ToList();

                                    if (minMaxInfo != null)
                                    {
                                        // A date kind is compared only when both the aggregate and
                                        // the task's own value are present; a null on either side
                                        // means that kind cannot mark a violation.
                                        if (minMaxInfo[0].MinPlanStart != null && oWBSRow[0]["PLAN_START_DATE"] != DBNull.Value)
                                        {
                                            // A child starting before the summary is a violation.
                                            // For example, a summary planned to start on day 5
                                            // whose children's earliest plan start is day 3 gives
                                            // 3 < 5, which sets bFound.
                                            if (minMaxInfo[0].MinPlanStart < Convert.ToDateTime(oWBSRow[0]["PLAN_START_DATE"]))
                                            {
                                                bFound = true;
                                            }
                                        }
                                    }

                                    // The same earliest-start test repeats for forecast and then
                                    // actual dates, each only if no earlier test has already
                                    // matched.
                                    if (!bFound && minMaxInfo != null)
                                    {
                                        if (minMaxInfo[0].MinForecastStart != null && oWBSRow[0]["FORECAST_START_DATE"] != DBNull.Value)
                                        {
                                            if (minMaxInfo[0].MinForecastStart < Convert.ToDateTime(oWBSRow[0]["FORECAST_START_DATE"]))
                                            {
                                                bFound = true; 
                                            }
                                        }
                                    }

                                    if (!bFound && minMaxInfo != null)
                                    {
                                        if (minMaxInfo[0].MinActualStart != null && oWBSRow[0]["ACT_START_DATE"] != DBNull.Value)
                                        {
                                            if (minMaxInfo[0].MinActualStart < Convert.ToDateTime(oWBSRow[0]["ACT_START_DATE"]))
                                            {
                                                bFound = true;
                                            }
                                        }
                                    }

                                    if (!bFound && minMaxInfo != null)
                                    {
                                        if (minMaxInfo[0].MaxPlanFinish != null && oWBSRow[0]["PLAN_FINISH_DATE"] != DBNull.Value)
                                        {
                                            // Finish checks mirror the start checks: the latest
                                            // child finish must not pass the summary's finish. A
                                            // child ending on day 12 under a summary ending on day
                                            // 10 gives 12 > 10, a violation.
                                            if (minMaxInfo[0].MaxPlanFinish > Convert.ToDateTime(oWBSRow[0]["PLAN_FINISH_DATE"]))
                                            {
                                                  bFound = true;
                                            }
                                        }
                                    }

                                    if (!bFound && minMaxInfo != null)
                                    {
                                        if (minMaxInfo[0].MaxForecastFinish != null && oWBSRow[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                                        {
                                            if (minMaxInfo[0].MaxForecastFinish > Convert.ToDateTime(oWBSRow[0]["FORECAST_FINISH_DATE"]))
                                            {
                                                bFound = true; 
                                            }
                                        }
                                    }

                                    if (!bFound && minMaxInfo != null)
                                    {
                                        if (minMaxInfo[0].MaxActFinish != null && oWBSRow[0]["ACT_FINISH_DATE"] != DBNull.Value)
                                        {
                                            if (minMaxInfo[0].MaxActFinish > Convert.ToDateTime(oWBSRow[0]["ACT_FINISH_DATE"]))
                                            {
                                                bFound = true; 
                                            }
                                        }
                                    }
 
                                }
                            }
                           
                            // Rows of this task linked to a G_PARENT_ID other than itself. This
                            // check runs for summary and non-summary tasks alike whenever the
                            // summary check found nothing.
                            oNonRows = odsInput.Tables[0].Select("TASK_ID = " + iTaskId + " AND G_PARENT_ID <> " + iTaskId);
                            if (!bFound && oNonRows != null && oNonRows.Length > 0)
                            {
                                // Matches every row of the whole table whose TASK_ID equals a
                                // G_PARENT_ID from oNonRows and aggregates only those matched rows
                                // (t1). Both columns must hold int values for the casts; otherwise
                                // the exception is caught below and the method returns Fail.
                                var minMaxNonInfo = (from g in odsInput.Tables[0].AsEnumerable().Join(oNonRows.AsEnumerable(), t1 => (int)t1["TASK_ID"], t2 => (int)t2["G_PARENT_ID"], (t1, t2) => new { t1, t2 })
                                                     group g by 1 into g
                                                     select new
                                                     {
                                                         // Latest starts and earliest finishes are taken
                                                         // here, the opposite extremes to the summary check,
                                                         // because here the task must fit inside the range of
                                                         // the matched rows.
                                                         MaxPlanStart = g.Max(p => p.t1.Field<DateTime?>("PLAN_START_DATE")),
                                                         MaxForecastStart = g.Max(p => p.t1.Field<DateTime?>("FORECAST_START_DATE")),
                                                         MaxActualStart = g.Max(p => p.t1.Field<DateTime?>("ACT_START_DATE")),
                                                         MinPlanFinish = g.Min(p => p.t1.Field<DateTime?>("PLAN_FINISH_DATE")),
                                                         MinForecastFinish = g.Min(p => p.t1.Field<DateTime?>("FORECAST_FINISH_DATE")),
                                                         MinActFinish = g.Min(p => p.t1.Field<DateTime?>("ACT_FINISH_DATE"))

                                                     }).ToList();
                                // The direction is reversed from the summary case. The matched
                                // rows' latest start must not fall after the task's start, and
                                // their earliest finish must not fall before the task's finish.
                                if (minMaxNonInfo != null)
                                {
                                    if (minMaxNonInfo[0].MaxPlanStart != null && oWBSRow[0]["PLAN_START_DATE"] != DBNull.Value)
                                    {
                                        // For example, matched rows with plan starts on days 4 and
                                        // 6 and a task plan start of day 5 give a maximum of 6 >
                                        // 5, which marks a violation.
                                        if (minMaxNonInfo[0].MaxPlanStart > Convert.ToDateTime(oWBSRow[0]["PLAN_START_DATE"]))
                                        {
                                            bFound = true; 
                                        }
                                    }
                                }

                                if (!bFound && minMaxNonInfo != null)
                                {
                                    if (minMaxNonInfo[0].MaxForecastStart != null && oWBSRow[0]["FORECAST_START_DATE"] != DBNull.Value)
                                    {
                                        if (minMaxNonInfo[0].MaxForecastStart > Convert.ToDateTime(oWBSRow[0]["FORECAST_START_DATE"]))
                                        {
                                            bFound = true; 
                                        }
                                    }
                                }

                                if (!bFound && minMaxNonInfo != null)
                                {
                                    if (minMaxNonInfo[0].MaxActualStart != null && oWBSRow[0]["ACT_START_DATE"] != DBNull.Value)
                                    {
                                        if (minMaxNonInfo[0].MaxActualStart > Convert.ToDateTime(oWBSRow[0]["ACT_START_DATE"]))
                                        {
                                            bFound = true; 
                                        }
                                    }
                                }

                                if (!bFound && minMaxNonInfo != null)
                                {
                                    if (minMaxNonInfo[0].MinPlanFinish != null && oWBSRow[0]["PLAN_FINISH_DATE"] != DBNull.Value)
                                    {
                                        // For example, matched rows finishing on days 20 and 15
                                        // and a task planned to finish on day 18 give a minimum of
                                        // 15 < 18, which marks a violation.
                                        if (minMaxNonInfo[0].MinPlanFinish < Convert.ToDateTime(oWBSRow[0]["PLAN_FINISH_DATE"]))
                                        {
                                            bFound = true; 
                                        }
                                    }
                                }

                                if (!bFound && minMaxNonInfo != null)
                                {
                                    if (minMaxNonInfo[0].MinForecastFinish != null && oWBSRow[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                                    {
                                        if (minMaxNonInfo[0].MinForecastFinish < Convert.ToDateTime(oWBSRow[0]["FORECAST_FINISH_DATE"]))
                                        {
                                            bFound = true; 
                                        }
                                    }
                                }

                                if (!bFound && minMaxNonInfo != null)
                                {
                                    if (minMaxNonInfo[0].MinActFinish != null && oWBSRow[0]["ACT_FINISH_DATE"] != DBNull.Value)
                                    {
                                        if (minMaxNonInfo[0].MinActFinish < Convert.ToDateTime(oWBSRow[0]["ACT_FINISH_DATE"]))
                                        {
                                            bFound = true;
                                        }
                                    }
                                }
                            }

                            // Only tasks found in violation get the per-task update; tasks within
                            // range are not written by this loop.
                            if (bFound)
                            {
                                //Build the SQL
                                lsSQLParameter = new List<string>();
                                lsSQLParameter.Add(iTaskId.ToString());

                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WRKGRP, (int)CEnumerator.SQLFunctionCode.WBS.UpdateTBAScheduleViolationbytaskid, lsSQLParameter);

                                //call database
                                if (oDBManager.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Fail)
                                {
                                    return eRetVal;
                                }
                            }
                        }
                    }
                }
                // Reached after every distinct task has been processed, or when the relation query
                // returned no usable table.
                eRetVal = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // The raw exception text is added without a message type, and eRetVal stays Fail.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // The finally block runs on every exit, including the early returns, so each enter
                // diagnosis is paired with a leave.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LeaveApplication);
                oDiagnostics = null;
                lsSQLParameter = null;
                lsSQL = null;
                
            }
            return eRetVal;
        }

        #region

        //Function to retrieve the default schema for CBetaDistributeTask
        public DataSet GetSchemaBetaDistributeTask()
        {
            // Builds an empty DataSet with a single INPUT_MAIN table of int PROCESS_ID and TASK_ID
            // columns, keyed on PROCESS_ID, for callers to fill. There is no catch, so an
            // exception from CTools reaches the caller after the leave diagnosis is logged.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsSchema = new DataSet();
            DataTable odtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterApplication);
                odtSchema = new DataTable();

                CTools oTools = new CTools(ref moBaton);

                //*** INPUT PARAM (no update)
                odtSchema.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref odtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref odtSchema, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, false, false);                

                // The table is added before the key is set, because the key below reaches the
                // table and column through the DataSet's collection by name.
                odsSchema.Tables.Add(odtSchema);

                //[CONSTRAINT] ALL TABLES
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };                
            }            
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LeaveApplication);
                oDiagnostics = null;
                // Clearing the local reference leaves the table intact, since the returned DataSet
                // still holds it.
                odtSchema = null;
            }

            return odsSchema;
        }


        //Function to validate data sent by the presentation layer
        private CEnumerator.ReturnCode ValidateDataBetaDistributeTask(DataSet oDsInput)
        {
            // Returns Success only when ValidateInputDataTable accepts INPUT_MAIN. Null input or
            // an exception adds a user error to moBaton and leaves the result Fail.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            List<string> lsCustomMsgParam = null;
            List<CMessage> loMsgList = null;
            string sTableNameList = string.Empty;
            string sColumnNameList = string.Empty;
            string sPrimaryColumnNameList = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterApplication);
                //check if input is not null?
                if ((oDsInput != null))
                {
                    loMsgList = new List<CMessage>();
                    CTools oTools = new CTools(ref moBaton);

                    //parameter count
                    if (oDsInput.Tables.Count < 2)
                    {
                        // This table-count message goes into the local list only. It does not
                        // change the result by itself, since the return value depends solely on
                        // the INPUT_MAIN check below.
                        loMsgList.Add((CMessage)CMsgManager.GetMessage(CEnumerator.Modules.WRKGRP, 24, null, 1));

                    }
                    //validate main table
                    sTableNameList = "INPUT_MAIN";
                    sColumnNameList = "PROCESS_ID,TASK_ID";
                    sPrimaryColumnNameList = "PROCESS_ID,TASK_ID";
                    if ((oTools.ValidateInputDataTable(CEnumerator.Modules.WRKGRP, ref loMsgList, ref oDsInput, sTableNameList, sColumnNameList, sPrimaryColumnNameList) == true))
                    {
                        eRetVal = CEnumerator.ReturnCode.Success;
                    }

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRKGRP, 2, null, 1), type: CEnumerator.MessageType.UserError);
                }

            }
            catch (Exception ex)
            {
                lsCustomMsgParam = new List<string>();
                lsCustomMsgParam.Add(ex.Message);
                // The exception text is passed as the parameter of module message 1, so it appears
                // inside the user error added to moBaton.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRKGRP, 1, lsCustomMsgParam, 1), type: CEnumerator.MessageType.UserError);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LeaveApplication);
                oDiagnostics = null;
                loMsgList = null;
                lsCustomMsgParam = null;

            }
            return eRetVal;
        }

        #endregion

        #region

        /// <summary>
        /// Validates INPUT_MAIN on PROCESS_ID and TASK_ID, and INPUT_TASK_RELATED_FILE_CREATE on
        /// its eight file columns. It returns Success only when both pass, and moves any messages
        /// either check gathered into moBaton on exit.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAttachRelatedFile(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            string sPrimaryTableName = string.Empty;
            string sMainColumnNameList = string.Empty;
            string sMainPrimaryColumnNameList = string.Empty;
            bool blMainIsValid = false;
            bool blIsValid = false;


            List<CMessage> loMsgList = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterApplication);

                //check if input is not null?
                if ((oDsInput != null))
                {
                    CTools oTools = new CTools(ref moBaton);

                    loMsgList = new List<CMessage>();

                    //parameter count
                    if (oDsInput.Tables.Count < 2)
                    {
                        loMsgList.Add((CMessage)CMsgManager.GetMessage(CEnumerator.Modules.WRKGRP, 24, null, 1));
                    }

                    //validate main table
                    sPrimaryTableName = "INPUT_MAIN";
                    sMainColumnNameList = "PROCESS_ID,TASK_ID";
                    sMainPrimaryColumnNameList = "PROCESS_ID,TASK_ID";
                    // The result is stored rather than returned, so the file table is still
                    // checked and its messages collected even when INPUT_MAIN fails.
                    blMainIsValid = oTools.ValidateInputDataTable(CEnumerator.Modules.WRKGRP, ref loMsgList, ref oDsInput, sPrimaryTableName, sMainColumnNameList, sMainPrimaryColumnNameList);

                    sMainPrimaryColumnNameList = string.Empty;
                    //usage
                    sPrimaryTableName = "INPUT_TASK_RELATED_FILE_CREATE";
                    sMainColumnNameList = "PROCESS_ID,FILE_ID,PURPOSE_ID,REMARKS,FILE_URL,FILE_NAME,SOURCE_FILE_LOCATION,IS_ENCRYPTED";
                    // The five-argument overload is used, so the file table is checked for its
                    // listed columns without a primary column list.
                    blIsValid = oTools.ValidateInputDataTable(CEnumerator.Modules.WRKGRP, ref loMsgList, ref oDsInput, sPrimaryTableName, sMainColumnNameList);

                    // Both flags are already computed before they are combined here, and either
                    // one being false leaves the result Fail.
                    if ((blMainIsValid & blIsValid))
                    {
                        eRetVal = CEnumerator.ReturnCode.Success;
                    }

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRKGRP, 2, null, 1), type: CEnumerator.MessageType.UserError);
                    // Returning here still runs the finally block, where the message list is null,
                    // so nothing more is added.
                    return eRetVal;
                }

            }
            catch (Exception ex)
            {
                List<string> lsCustomMsgParam = new List<string>();
                lsCustomMsgParam.Add(ex.Message);
                // Any exception adds the same user error as null input and leaves the result Fail.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRKGRP, 2, null, 1), type: CEnumerator.MessageType.UserError);
            }
            finally
            {
                // Copying the collected messages in finally means they reach moBaton on success,
                // on validation failure and after an exception alike.
                if ((loMsgList != null))
                {
                    if ((loMsgList.Count > 0))
                    {
                        moBaton.Messages.AddRange(loMsgList);
                    }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LeaveApplication);
                oDiagnostics = null;
                loMsgList = null;
            }
            return eRetVal;
        }

        #endregion
    }
}
