/*
 * Runs timesheet bulk updates and the lookups and checks used around timesheet logs. BulkUpdate
 * splits a multi-record input into one dataset per PROCESS_ID, builds a timesheet row from each,
 * and calls UpdateTimesheet on it. It writes each result's status and message text back into the
 * caller's input, and when a bulk operation id is given it records total, progress and final
 * status through CUtility. GetTimeSheetCustomPropertyDetails reads a configured field list, then
 * runs two queries for a set of log ids. ValidateTimeLogBasedOnCalendarHrs compares a duration
 * against the remaining hours that GetMaxAcceptableHrsForTheDay returns for the user's
 * client-local date. Every method reports problems through moBaton.Messages and a return code, and
 * brackets its work with diagnosis Entry and Exit calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Radar;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Reflection.Emit;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// Processes every INPUT_MAIN row in order, one process at a time, and keeps going after a
        /// record fails. The value returned is nRetVal: the UpdateTimesheet result of the last
        /// record processed, Failed if an exception was caught, and Failed when there are no
        /// records. nAggregateRetVal combines all records' results, but it only drives
        /// moBaton.Messages.ProcessStatus and is not returned.
        /// </summary>
        public CEnumerator.ReturnCode BulkUpdate(DataSet oDsInput)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
           
            CDBManager objDBMagr = new CDBManager(ref moBaton);
           
            CTools objTool = new CTools(ref moBaton);
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.Failed;
            // Defaults marks that no record has been processed yet, so the first record's result
            // is taken as it is.
            CEnumerator.ReturnCode nAggregateRetVal = CEnumerator.ReturnCode.Defaults;
            List<string> liCustomMessageParam = null;
            CUtility objUtility = null;
            DataSet oDsSingleInputData, oDsObj, oDsSchTimesheet;
            DataRow oDrTimeSheet;
            string szSQL = string.Empty;
            int nTotalNoOfRecords = 0;
            int nProcessId = 0;
            // Stays at or below zero unless the input carries a positive BULK_OPERATION_ID, and
            // every progress and status write below is skipped in that case.
            int iBulkOperationID = -1;
            DataSet dsBulkOpr = null;
            DataRow drBulkOpr = null;
            // Sentinel value that is replaced by Failure, PartialFailure or Success before it is
            // written.
            int iFinalProcessStatus = -5;
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                objUtility = new CUtility(ref moBaton);
                // Rejects a null dataset, one with no tables, one without INPUT_MAIN, or one whose
                // INPUT_MAIN is empty, with timesheet message 2, before any record is touched.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2, liCustomMessageParam), "", -1, -1, "",
                                         1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return CEnumerator.ReturnCode.Failed;
                }
                // ValidateDataBulkUpdate is assumed to post its own messages, because this path
                // returns Failed without adding one.
                if (ValidateDataBulkUpdate(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                // The empty schema is loaded once and copied for each record at the top of the
                // loop, so each UpdateTimesheet call gets a fresh dataset holding only that
                // record.
                oDsSchTimesheet = GetSchemaUpdateTimesheet(); // getting schema
                
                nTotalNoOfRecords = oDsInput.Tables["INPUT_MAIN"].Rows.Count;

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                {
                    // The bulk operation id is read from the first row only. A value that does not
                    // parse makes TryParse set the id to 0, which disables tracking.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationID);
                    if (iBulkOperationID > 0)   // updating values to BULK OPERATION TABLE
                    {   // SET - INITIAL VALUES
                        dsBulkOpr = new DataSet();
                        dsBulkOpr = objUtility.GetSchemaBulkOperation();
                        drBulkOpr = dsBulkOpr.Tables["INPUT_MAIN"].NewRow();
                        drBulkOpr["PROCESS_ID"] = 1; // dummy
                        drBulkOpr["BULK_OPERATION_ID"] = iBulkOperationID;
                        // The total is recorded before the loop starts, so progress can be read as
                        // PROCESS_COUNT out of TOTAL_COUNT while records are still running.
                        drBulkOpr["TOTAL_COUNT"] = nTotalNoOfRecords;
                        dsBulkOpr.Tables["INPUT_MAIN"].Rows.Add(drBulkOpr);
                        objUtility.UpdateBulkOperation(dsBulkOpr);
                    }
                }

                for (int nIndex = 0; nIndex < nTotalNoOfRecords; nIndex++)
                {
                    oDsSingleInputData = new DataSet();
                    // A PROCESS_ID that does not parse becomes 0 and is still used to select and
                    // label the record.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[nIndex]["PROCESS_ID"].ToString(), out nProcessId);
                    // Extracts the tables belonging to this process id from the full input. The
                    // copies below read Rows[0], so the extract must hold at least one INPUT_MAIN
                    // row.
                    oDsSingleInputData = objTool.GetSingleProcessInputData<DataSet>(nProcessId, oDsInput, true);

                    oDsObj = oDsSchTimesheet.Copy();

                    // Set before UpdateTimesheet and ManageMessage run, so the message context
                    // refers to the current record.
                    moBaton.Messages.ProcessId = nProcessId;

                    oDrTimeSheet = oDsObj.Tables["INPUT_MAIN"].NewRow();

                    // getting data by names from oDsSingleInputData and passing it to this new row

                    oDrTimeSheet["PROCESS_ID"] = nProcessId;
                    // Each column is copied by name from the record's own INPUT_MAIN row into the
                    // schema row. Every listed column must exist in both tables, or the indexer
                    // throws and the catch ends the whole batch.
                    oDrTimeSheet["TL_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["TL_ID"];
                    oDrTimeSheet["TL_DATE"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"];
                    oDrTimeSheet["ACTIVITY_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"];
                    oDrTimeSheet["ORDER_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"];
                    oDrTimeSheet["DISCIPLINE_CODE"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"];
                    oDrTimeSheet["SUB_ACTIVITY_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"];
                    oDrTimeSheet["REMARKS"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["REMARKS"];
                    oDrTimeSheet["START_TIME"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["START_TIME"];
                    oDrTimeSheet["END_TIME"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["END_TIME"];
                    oDrTimeSheet["DURATION"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["DURATION"];
                    oDrTimeSheet["TASK_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"];
                    oDrTimeSheet["IDOC_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"];
                    oDrTimeSheet["COMPLETION_PERCENT"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"];
                    oDrTimeSheet["TIME_ZONE_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"];
                    oDrTimeSheet["BILLABLE"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"];
                    oDrTimeSheet["IS_OVERTIME"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"];
                    oDrTimeSheet["IS_BOOKING"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["IS_BOOKING"];
                    oDrTimeSheet["TASK_GENO_KEY"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"];
                    oDrTimeSheet["SYSTEM_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"];
                    oDrTimeSheet["DOC_INT_REV_NO"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"];
                    oDrTimeSheet["SUB_ACTIVITY"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"];
                    oDrTimeSheet["GROUP_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["GROUP_ID"];
                    oDrTimeSheet["GROUP_CODE"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"];
                    oDrTimeSheet["BOOKING_CODE_ID"] = oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"];

                    oDsObj.Tables["INPUT_MAIN"].Rows.Add(oDrTimeSheet);
                    // Custom property rows for the record travel alongside the main row in the
                    // same dataset passed to UpdateTimesheet.
                    oDsObj.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Merge(oDsSingleInputData.Tables["TIME_SHEET_CUSTOM_PROPERTY"]);
                    // Commits the newly added rows so that UpdateTimesheet receives them in the
                    // Unchanged state.
                    oDsObj.AcceptChanges();
                    nRetVal = UpdateTimesheet(oDsObj);

                    if (iBulkOperationID > 0)       // updating values to BULK OPERATION TABLE
                    {
                        dsBulkOpr = new DataSet();
                        dsBulkOpr = objUtility.GetSchemaBulkOperation();
                        drBulkOpr = dsBulkOpr.Tables["INPUT_MAIN"].NewRow();
                        drBulkOpr["PROCESS_ID"] = 1; // dummy
                        drBulkOpr["BULK_OPERATION_ID"] = iBulkOperationID;
                        // Progress counts records handled so far, whatever their outcome; after
                        // the third record it is 3.
                        drBulkOpr["PROCESS_COUNT"] = nIndex+1;
                        dsBulkOpr.Tables["INPUT_MAIN"].Rows.Add(drBulkOpr);
                        objUtility.UpdateBulkOperation(dsBulkOpr);
                    }
                    // Folds this record's result into the running aggregate: Failed overrides
                    // everything and never changes back, and Suspended is overridden only by
                    // Failed. For example, the results Success, Suspended, Success leave
                    // Suspended, and any later Failed makes it Failed.
                    switch (nAggregateRetVal)
                    {
                        case CEnumerator.ReturnCode.Defaults:
                            {
                                nAggregateRetVal = nRetVal;
                                break;
                            }
                        case CEnumerator.ReturnCode.Success:
                            {
                                if (nRetVal == CEnumerator.ReturnCode.Failed || nRetVal == CEnumerator.ReturnCode.Success || nRetVal == CEnumerator.ReturnCode.Suspended)
                                {
                                    nAggregateRetVal = nRetVal;
                                }
                                break;
                            }
                        case CEnumerator.ReturnCode.Suspended:
                            {
                                if (nRetVal == CEnumerator.ReturnCode.Failed)
                                {
                                    nAggregateRetVal = nRetVal;
                                }
                                break;
                            }
                        case CEnumerator.ReturnCode.Failed:
                            {
                                break;
                            }
                    }
                    // Cleared so that ManageMessage fills it by reference with this record's text
                    // only, which is then stored as the record's error message.
                    szSQL = string.Empty;
                    objTool.ManageMessage(nProcessId, ref szSQL);
                    // The status and message columns are added only when absent, so inputs that
                    // already carry them keep their types.
                    if (oDsSingleInputData.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_") == false)
                    {
                        oDsSingleInputData.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(int));
                    }
                    if (oDsSingleInputData.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_") == false)
                    {
                        oDsSingleInputData.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                    }
                    // Stores the record's own result, not the aggregate, as its integer status.
                    oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)nRetVal;
                    oDsSingleInputData.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = szSQL;
                    oDsSingleInputData.AcceptChanges();
                    // Merge updates matching rows when INPUT_MAIN has a primary key; without one,
                    // the record's rows are appended to the caller's table. The final count below
                    // reads that table.
                    oDsInput.Tables["INPUT_MAIN"].Merge(oDsSingleInputData.Tables["INPUT_MAIN"]);
                    // PROCESS_DETAILS is copied back only when the extract has it, and the
                    // caller's dataset must then contain a table with the same name.
                    if (oDsSingleInputData.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsSingleInputData.Tables["PROCESS_DETAILS"]);
                    }
                    oDsInput.AcceptChanges();
                    // Once any record has failed, the batch's process status is marked Failed
                    // after each remaining record.
                    if (nAggregateRetVal == CEnumerator.ReturnCode.Failed)
                    {
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    }
                }
                if (iBulkOperationID > 0)
                {
                    // get count and update
                    DataRow[] foundRows = null;
                    // Counts the rows whose stored status differs from 1. If every row matches,
                    // the final status is Failure; if some do, PartialFailure; if none do,
                    // Success. For example, 10 rows with 3 matching give PartialFailure.
                    foundRows = oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + 1.ToString());
                    if (foundRows.Length > 0)
                    {
                        if (foundRows.Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)    // all are failure
                        {
                            iFinalProcessStatus = (int)CEnumerator.ProcessStatus.Failure;
                        }
                        else
                        {
                            iFinalProcessStatus = (int)CEnumerator.ProcessStatus.PartialFailure;
                        }
                    }
                    else
                    {
                        iFinalProcessStatus = (int)CEnumerator.ProcessStatus.Success;
                    }
                    // The final write carries only the id and PROCESS_STATUS, alongside the
                    // earlier writes that set TOTAL_COUNT and PROCESS_COUNT.
                    dsBulkOpr = new DataSet();
                    dsBulkOpr = objUtility.GetSchemaBulkOperation();
                    drBulkOpr = dsBulkOpr.Tables["INPUT_MAIN"].NewRow();
                    drBulkOpr["PROCESS_ID"] = 1; // dummy
                    drBulkOpr["BULK_OPERATION_ID"] = iBulkOperationID;
                    drBulkOpr["PROCESS_STATUS"] = iFinalProcessStatus;
                    dsBulkOpr.Tables["INPUT_MAIN"].Rows.Add(drBulkOpr);
                    objUtility.UpdateBulkOperation(dsBulkOpr);
                }
            }
            catch (Exception oExp)
            {
                // An exception from any step, including a missing column or table, ends the loop.
                // Records after it are not processed, and their status columns are left unset.
                nRetVal = CEnumerator.ReturnCode.Failed;
                liCustomMessageParam = new List<string>();
                liCustomMessageParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 1, liCustomMessageParam), "", -1, -1, "",
                                     1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the diagnosis Exit call
                // always pairs with the Entry call.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                objDiag = null;
                objDBMagr = null;
                objTool = null;
                liCustomMessageParam = null;
                oDsSingleInputData = null;
                oDsObj = null;
                oDsSchTimesheet = null;
                oDrTimeSheet = null;
                dsBulkOpr = null;
                drBulkOpr = null;
                szSQL = string.Empty;
                objUtility = null;
            }
            return nRetVal;
        }

        /// <summary>
        /// Fills the caller's dataset with two tables for the given log ids: CUSTOM_DETAILS and
        /// LOV_DETAILS. The method returns Success only when both queries produce a result. Any
        /// other outcome leaves a message and returns Failed.
        /// </summary>
        public CEnumerator.ReturnCode GetTimeSheetCustomPropertyDetails(List<int> liTlIds, ref DataSet oDsCustomTimeLogDetails)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CDBManager objDBMgr = null;
            CEnumerator.ReturnCode objRetVal = CEnumerator.ReturnCode.Failed;
            List<string> liSQLParam = null;
            List<string> liCustomMessageParam = null;
            DataSet oDsProj = new DataSet();
            DataSet oDsTlObj, oDsLovObj;
            DataSet dsCPLS = null;
            string szSQL = string.Empty;
            string szFieldList = string.Empty;
            string szTlIds = string.Empty;

            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                objDBMgr = new CDBManager(ref moBaton);
                CTools objTools = new CTools(ref moBaton);
                // An empty list throws, and the catch below turns the exception into the module's
                // generic error message with its text. A null list also ends there, through the
                // Count access.
                if (liTlIds.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 2, null));
                }
                 // Check for records <= 1000
                if (liTlIds.Count > 1000)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 79, null), "", -1, -1, "",
                                   1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return CEnumerator.ReturnCode.Failed;
                }
               
				//get the field names to be used in SP from CUSTOM_DATA_SCHEMA

                oDsTlObj = null;
                oDsTlObj = new DataSet();
                liSQLParam = new List<string>();
                // The view code selects which field list the utilities query returns; here it is
                // the timesheet custom property one.
                liSQLParam.Add(((int)CEnumerator.viewCODE.TimeSheetCustomProperty).ToString());
                szSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES,
                                                     (int)CEnumerator.UtilitiesQuery.GetQuery_to_get_the_sp_fieldlist_from_serviceID, liSQLParam);
                oDsTlObj = objDBMgr.GetData(szSQL, false);
                if (oDsTlObj != null && oDsTlObj.Tables.Count > 0 && oDsTlObj.Tables[0].Rows.Count > 0 &&
                    oDsTlObj.Tables[0].Rows[0]["FIELDS_LIST"].ToString().Length > 0)
                {
                    // The list gets a leading " , " so it can be appended after other columns in
                    // the first query. When no list is configured, szFieldList stays empty and
                    // nothing is appended.
                    szFieldList = szFieldList + " , " + oDsTlObj.Tables[0].Rows[0]["FIELDS_LIST"].ToString();
                }
                //get custom details for given tls
                oDsCustomTimeLogDetails = new DataSet();
                List<string> liSQLList = new List<string>();
                liSQLParam = new List<string>();
                // Ids are joined without spaces; for example, 5, 7 and 9 become "5,7,9", and that
                // string is passed to both queries.
                szTlIds = String.Join(",", liTlIds);
                liSQLParam.Add(szFieldList.ToString());
                liSQLParam.Add(szTlIds.ToString());
                liSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMELOG,
                                                                (int)CEnumerator.TimeLogManagerQueries.GetQuery_To_Get_Time_Sheet_Custom_property_1, liSQLParam));
                liSQLParam = new List<string>();
                liSQLParam.Add(szTlIds.ToString());
                liSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMELOG,
                                                                (int)CEnumerator.TimeLogManagerQueries.GetQuery_To_Get_Time_Sheet_Custom_property_2, liSQLParam));
                // Both queries run in one call, and their results arrive as Tables[0] and
                // Tables[1] in the order they were added to the list.
                oDsCustomTimeLogDetails = objDBMgr.GetData(liSQLList, true);
                // The caller's dataset has already been replaced by this point, so on this failure
                // it holds whatever GetData returned.
                if (oDsCustomTimeLogDetails == null || oDsCustomTimeLogDetails.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 85, liCustomMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return CEnumerator.ReturnCode.Failed;
                }
                // The result tables are renamed by position so that callers can address them by
                // name.
                oDsCustomTimeLogDetails.Tables[0].TableName = "CUSTOM_DETAILS";
                oDsCustomTimeLogDetails.Tables[1].TableName = "LOV_DETAILS";
                objRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                liCustomMessageParam = new List<string>();
                liCustomMessageParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 1, liCustomMessageParam), "", -1, -1, "",
                                     1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                objDiag = null;
                objDBMgr = null;

                oDsTlObj = null;              

                szSQL = string.Empty;               
                szFieldList = string.Empty;
                szTlIds = string.Empty;              

                liSQLParam = null;
                liCustomMessageParam = null;
                dsCPLS = null;
            }
            return objRetVal;
        }

        /// <summary>
        /// Decides whether a log of dDuration hours fits the user's remaining calendar hours on the
        /// log date. It checks against the week when submission is weekly and against the day
        /// otherwise. The check runs only when the RESTRICT_TL_MORE_THAN_CALENDER_HRS setting is
        /// non-zero. If an exception is caught, the method returns Failed after posting the generic
        /// message.
        /// </summary>
        private CEnumerator.ReturnCode ValidateTimeLogBasedOnCalendarHrs(decimal dDuration, int iUserId, DateTime dtLogDate, int iOperationId, int iTLId, int iTimeZone)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CDBManager objDBMgr;
            CEnumerator.ReturnCode objRetVal = CEnumerator.ReturnCode.Failed;
            string szSQL = string.Empty;
            List<string> liCustomMessageParam = null;
            int iSubmissionLocking = -1;
            DataSet oDsRestrictInfo = null;
            DataSet oDsQryResult = null;
            int iAllowDate = 0;
            int iNonWorkingDate = 0;
            decimal dDay = 0;
            decimal dWeek = 0;
            string szDay="0",szWeek="0";
            int iBasedOnSubmission = -1;
            int iSubmissionMode = 0;
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                objDBMgr = new CDBManager(ref moBaton);
                // A negative duration or an unset date fails at once with message 2, before any
                // query runs.
                if (iUserId.ToString().Length == 0 || dDuration < 0 || dtLogDate == DateTime.MinValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 2, null), "", -1, -1, "",
                                         1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return CEnumerator.ReturnCode.Failed;
                }
                szSQL = CSQLManager.GetSQL(CEnumerator.Modules.TIMELOG,
                                                (int)CEnumerator.TimeLogManagerQueries.GetQuery_to_Get_Restrict_Info);
                oDsRestrictInfo = new DataSet();
                oDsRestrictInfo = objDBMgr.GetData(szSQL, false);
                if (oDsRestrictInfo != null && oDsRestrictInfo.Tables.Count > 0 && oDsRestrictInfo.Tables[0].Rows.Count > 0)
                {
                    // Settings that are missing or do not parse read as 0. With no settings row at
                    // all, both flags are 0 as well.
                    Int32.TryParse(oDsRestrictInfo.Tables[0].Rows[0]["RESTRICT_TL_MORE_THAN_CALENDER_HRS"].ToString(), out iAllowDate);
                    Int32.TryParse(oDsRestrictInfo.Tables[0].Rows[0]["RESTRICT_TL_LESS_THAN_CALENDER_HRS"].ToString(), out iNonWorkingDate);
                }
                else
                {
                    iNonWorkingDate = 0;
                    iAllowDate = 0;
                }
                // A zero flag switches the restriction off, so every duration passes.
                if (iAllowDate == 0)
                {
                    objRetVal = CEnumerator.ReturnCode.Success;
                    return objRetVal;
                }
                oDsQryResult = new DataSet();
                szSQL = string.Empty;
                iSubmissionLocking = -1;
                // Supplies the remaining day and week durations, the configured hours per day and
                // week, and the submission mode for the user's client-local date.
                oDsQryResult = GetMaxAcceptableHrsForTheDay(iUserId, dtLogDate, iTLId, iTimeZone);
                if (oDsQryResult != null && oDsQryResult.Tables.Count > 0 && oDsQryResult.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(oDsQryResult.Tables[0].Rows[0]["ENABLE_SUBMISSION_LOCKING"].ToString(), out iSubmissionLocking);
                    Int32.TryParse(oDsQryResult.Tables[0].Rows[0]["SUBMISSION_MODE"].ToString(), out iSubmissionMode);
                    if (iSubmissionMode == 2)  // weekly submission mode
                    {
                        iBasedOnSubmission = 1;
                    }
                    else
                    {
                        iBasedOnSubmission = 0;
                    }
                    // When the query returns no row, dDay and dWeek stay 0 and the mode stays -1.
                    // This leads to the daily branch, where any positive duration fails; for
                    // example, 2 hours against 0 remaining.
                    Decimal.TryParse(oDsQryResult.Tables[0].Rows[0]["REM_DAY_DURATION"].ToString(), out dDay);
                    Decimal.TryParse(oDsQryResult.Tables[0].Rows[0]["REM_WEEK_DURATION"].ToString(), out dWeek);
                    // The configured hours are kept as text only to fill the message parameter.
                    szDay = oDsQryResult.Tables[0].Rows[0]["HOURS_DAY"].ToString();
                    szWeek = oDsQryResult.Tables[0].Rows[0]["HOURS_WEEK"].ToString();
                }
                    if (iBasedOnSubmission == 1)
                    {
                        // In weekly mode, only a negative remaining week blocks the log, and only
                        // for operation ids other than 0 and 1. It fails with message 120 and the
                        // weekly hours.
                        if (dWeek < 0 && iOperationId != 0 && iOperationId != 1)
                        {
                            liCustomMessageParam = new List<string>();
                            liCustomMessageParam.Add(szWeek);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 120, liCustomMessageParam), "", -1, -1, "",
                                                 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            objRetVal = CEnumerator.ReturnCode.Failed;
                            return objRetVal;
                        }
                        else if (dWeek < dDuration)
                        {
                            objRetVal = CEnumerator.ReturnCode.Success;
                            return objRetVal;
                        }
                        objRetVal = CEnumerator.ReturnCode.Success;
                        return objRetVal;
                    }
                    else
                    {
                        // In daily mode, the duration must not exceed the remaining day. For
                        // example, 1.5 hours remaining allows 1.5 but rejects 2.
                        if (dDay < dDuration)
                        {
                            liCustomMessageParam = new List<string>();

                            // The message depends on the operation: id 3 gets 111, id 1 or an
                            // existing log id gets 181, and anything else gets 121. Each message
                            // carries the hours per day.
                            if (iOperationId == 3) // update
                            {
                                liCustomMessageParam.Add(szDay);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 111, liCustomMessageParam), "", -1, -1, "",
                                                     1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            }
                            else if (iOperationId == 1 || iTLId > 0) // add child or update time log
                            {
                                liCustomMessageParam.Add(szDay);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 181, liCustomMessageParam), "", -1, -1, "",
                                                     1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            }
                            else
                            {
                                liCustomMessageParam.Add(szDay);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 121, liCustomMessageParam), "", -1, -1, "",
                                                     1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            }
                            objRetVal = CEnumerator.ReturnCode.Failed;
                            return objRetVal;
                        }
                        objRetVal = CEnumerator.ReturnCode.Success;
                        return objRetVal;

                    }
            }
            catch (Exception oExp)
            {
                liCustomMessageParam = new List<string>();
                liCustomMessageParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 1, liCustomMessageParam), "", -1, -1, "",
                                     1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                objDiag = null;
                objDBMgr = null;
                liCustomMessageParam = null;

                szSQL = string.Empty;

                oDsRestrictInfo = null;
                iSubmissionLocking = -1;
                oDsQryResult = null;
            }
            return objRetVal;
        }

        /// <summary>
        /// Returns the query result holding remaining and configured hours for the user on the
        /// log's client-local date. When validation fails, when date conversion fails, or when an
        /// exception is caught, it returns an empty DataSet with no tables, so callers must check
        /// Tables.Count.
        /// </summary>
        public DataSet GetMaxAcceptableHrsForTheDay(int iUserId, DateTime dtTLDate, int iTlID, int iTimeZone = -1)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CDBManager objDBMgr = null;
            List<string> liCustomMessageParam = null;
            List<string> liLogFilter = null;
            string szQuery = string.Empty;
            DataSet oDsAcceptableHrs = new DataSet();
            CUtility objUtility = null;
            DateTime dtLogDate = default(DateTime);
            DataSet oDs = null;
            try
            {

                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                objDBMgr = new CDBManager(ref moBaton);
                CTools objTools = new CTools(ref moBaton);
                objUtility = new CUtility(ref moBaton);

                // A date of DateTime.MinValue throws, and the catch turns the exception into
                // message 1. The initial empty dataset is then returned.
                if (iUserId.ToString().Length == 0 || dtTLDate == DateTime.MinValue)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 2, null));
                }
                // For an existing log with no time zone given (the default is -1), the time zone
                // is read from that log's stored TSHT_TIME_LOGS row by TL_ID.
                if ((iTlID > 0) && (iTimeZone < 1))
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "TL_ID", CEnumerator.DBManager.DataTypes.Integer, iTlID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    objDBMgr.GetFieldValue("TSHT_TIME_LOGS", "TIME_ZONE", ref iTimeZone, oDs);

                }
                // Converts the given date into the client's calendar date for the time zone. If
                // the conversion fails or gives the default date, no query runs.
                if (GetClientDate(dtTLDate, ref dtLogDate, iTimeZone) != CEnumerator.ReturnCode.Success || dtLogDate == default(DateTime))
                {
                    return oDsAcceptableHrs;
                }

                oDsAcceptableHrs = new DataSet();
                szQuery = string.Empty;
                liLogFilter = new List<string>();
                liLogFilter.Add(iUserId.ToString());
                // The date is formatted with the invariant culture, so the query text does not
                // vary with the server's culture settings.
                liLogFilter.Add(dtLogDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                liLogFilter.Add(iTlID.ToString());
                // The offset comes from the client time zone held on moBaton, not from iTimeZone.
                liLogFilter.Add((objUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString())));

                szQuery = CSQLManager.GetSQL(CEnumerator.Modules.TIMELOG, (int)CEnumerator.TimeLogManagerQueries.GetQuery_To_Get_MaxAcceptableHrs_For_the_day, liLogFilter);
                oDsAcceptableHrs = objDBMgr.GetData(szQuery, false);
            }
            catch (Exception oExp)
            {
                liCustomMessageParam = new List<string>();
                liCustomMessageParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMELOG, 1, liCustomMessageParam), "", -1, -1, "",
                                     1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                objDiag = null;
                objDBMgr = null;
                liCustomMessageParam = null;
                liLogFilter = null;
                szQuery = string.Empty;
                objDBMgr = null;
                objUtility = null;
            }
            return oDsAcceptableHrs;
        }
    }
}
