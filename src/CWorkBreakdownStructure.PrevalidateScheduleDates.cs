/*
 * Checks the plan, forecast and actual start and finish dates submitted for work breakdown tasks
 * against dates read from the database. For each task it reports a coded violation for every date,
 * plus a flag for the task status. PrevalidateScheduleDates drives the work: it builds the empty
 * TASK_DETAILS result through SchemaResultPrevalidateScheduleDates, stops if
 * ValidateDataPrevalidateScheduleDates rejects the input, then for each INPUT_MAIN row sends
 * batched queries through CDBManager and fills one result row. Errors and validation messages go
 * to moBaton.Messages instead of reaching the caller as exceptions. The caller's input DataSet is
 * changed in place, because dates equal to the stored ones are blanked before checking.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region PrevalidateScheduleDates
        /// <summary>
        /// Builds only the result shape: a DataSet holding one empty TASK_DETAILS table with the
        /// three id columns copied from each input row and seven integer violation columns.
        /// </summary>
        private DataSet SchemaResultPrevalidateScheduleDates()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = new DataSet();
            DataTable oDt = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisSTART);
                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                oDt.TableName = "TASK_DETAILS";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DBManager.DataTypes.INT, true, true);
                oTools.AddInputDataColumn(ref oDt, "TASK_ID", DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref oDt, "PARENT_ID", DBManager.DataTypes.INT, true);
                // Every violation column gets "0" as its last argument, and
                // PrevalidateScheduleDates only ever writes 1, 2 or 3 into them, so a date that
                // passes its checks or is skipped keeps what this argument sets.
                oTools.AddInputDataColumn(ref oDt, "PLAN_START_VIOLATED", DBManager.DataTypes.INT, true, false, "0");
                oTools.AddInputDataColumn(ref oDt, "PLAN_FINISH_VIOLATED", DBManager.DataTypes.INT, true, false, "0");
                oTools.AddInputDataColumn(ref oDt, "FORECAST_START_VIOLATED", DBManager.DataTypes.INT, true, false, "0");
                oTools.AddInputDataColumn(ref oDt, "FORECAST_FINISH_VIOLATED", DBManager.DataTypes.INT, true, false, "0");
                oTools.AddInputDataColumn(ref oDt, "ACT_START_VIOLATED", DBManager.DataTypes.INT, true, false, "0");
                oTools.AddInputDataColumn(ref oDt, "ACT_FINISH_VIOLATED", DBManager.DataTypes.INT, true, false, "0");
                oTools.AddInputDataColumn(ref oDt, "TASK_STATUS_VIOLATED", DBManager.DataTypes.INT, true, false, "0");
                oDsResult.Tables.Add(oDt);

            }
            finally
            {
                // END is logged in the finally block, so the START/END pair closes even if adding
                // a column throws.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisEND);
                oDiagnostics = null;
                oDt = null;
            }
            return oDsResult;
        }

        /// <summary>
        /// Returns SUCCESS only when ValidateInputDataTable accepts INPUT_MAIN with the listed
        /// mandatory fields and PROCESS_ID as key. Every other path, including null input and a
        /// caught exception, yields SHOW_MESSAGE.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataPrevalidateScheduleDates(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as failure, so any early return or caught exception reports SHOW_MESSAGE.
            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.SHOW_MESSAGE;
            string sTableName = string.Empty;
            string sDetailTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            List<CMessage> oMessages = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisSTART);
                if (oDsInput != null)
                {
                    CTools oTools = new CTools(ref moBaton);
                    oMessages = new List<CMessage>();
                    // An empty DataSet only queues a message here. Validation still goes on to
                    // ValidateInputDataTable, whose result decides the return code.
                    if (oDsInput.Tables.Count < 1)
                    {
                        oMessages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CWorkBreakdownStructure,
                        ModuleMessages.CWorkBreakdownStructure.INVALID_INPUT));
                    }
                    string sMandatoryFields;
                    sDetailTableName = "INPUT_MAIN";
                    // All six date columns and VALIDATE_IF_CHANGED are listed as mandatory
                    // together with the three ids, and PrevalidateScheduleDates later reads each
                    // of them by name from every INPUT_MAIN row.
                    sMandatoryFields = "PROCESS_ID,TASK_ID,PARENT_ID,PLAN_START_DATE,PLAN_FINISH_DATE,FORECAST_START_DATE,FORECAST_FINISH_DATE,ACT_START_DATE,ACT_FINISH_DATE,VALIDATE_IF_CHANGED";
                    sPrimaryKey = "PROCESS_ID";
                    // oMessages and oDsInput are passed by ref, so the table validator can append
                    // its own messages, which the finally block then moves to moBaton.
                    if (oTools.ValidateInputDataTable(
                        Wrench_Shared.CEnumerator.Modules.CWorkBreakdownStructure,
                        ref oMessages,
                        ref oDsInput, sDetailTableName,
                        sMandatoryFields,
                        sPrimaryKey))
                    {
                        eRet = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // Null input is reported straight to moBaton. The return still runs the
                    // finally block, but oMessages is null there, so nothing more is added.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CWorkBreakdownStructure,
                        ModuleMessages.CWorkBreakdownStructure.INVALID_INPUT));
                    return eRet;
                }
            }
            catch (Exception ex)
            {
                List<string> oParams = new List<string>();
                oParams.Add(ex.Message);
                // Any exception is reported with the general INVALID_INPUT message, not its own
                // text, and eRet stays SHOW_MESSAGE.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CWorkBreakdownStructure,
                        ModuleMessages.CWorkBreakdownStructure.INVALID_INPUT));
            }
            finally
            {
                // Messages collected in the try block, including those from
                // ValidateInputDataTable, reach moBaton only here, so they are published whether
                // validation passed, failed or threw.
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisEND);
                oDiagnostics = null;
                oMessages = null;
            }
            return eRet;
        }
        /// <summary>
        /// Validates Plan, Forecast and Actual Dates in WBS
        /// </summary>
        /// <param name="oDsInput">
        ///<Table1 mapping= "INPUT_MAIN">
        /// <column name = "PROCESS_ID" required="true" default = "-1">
        /// <column name = "TASK_ID" required="true">
        /// <column name = "PARENT_ID" required="false">
        /// <column name = "VALIDATE_IF_CHANGED" required="true">
        /// <column name = "PLAN_START_DATE" required="false">
        /// <column name = "PLAN_FINISH_DATE" required="false">
        /// <column name = "FORECAST_START_DATE" required="false">
        /// <column name = "FORECAST_FINISH_DATE" required="false">
        /// <column name = "ACT_START_DATE" required="false">
        /// <column name = "ACT_FINISH_DATE" required="false">
        /// </Table1> 
        /// </param>
        /// <returns>TASK_DETAILS table with the date and status violations of each task</returns>
        public DataSet PrevalidateScheduleDates(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBmanager = null;
            List<string> oParams = null;
            DataRow oDRWResult = null;
            int iTaskId = -1;
            int iParentId = -1;
            DataSet oDBResults = null;
            // bPlanStart and bPlanFinish serve as the two sides of every date check below, not
            // only the plan checks. The first marks a breach against Tables[0] of the batch
            // result; the second marks a breach against Tables[1], or Tables[2] for actual dates.
            bool bPlanStart = false;
            bool bPlanFinish = false;
            // Tells whether the row names an existing task; a TASK_ID that is missing, not numeric
            // or not positive makes it false.
            bool bTaskIdCheck = true;
            DataSet oDsValidateSchema = null;
            List<SQL> moSQL = null;
            string sSQL = string.Empty;
            int iCheckIfChanged = -1;
            DataSet oDsParent = null;
            int iStatus = -1;
            
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisSTART);
                oDBmanager = new CDBManager(ref moBaton);
                
                // This exception is caught by the method's own catch, which only records the
                // message. oDsValidateSchema is still null at that point, so the caller gets null
                // back, not an empty result.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CWorkBreakdownStructure,
                        ModuleMessages.CWorkBreakdownStructure.INVALID_INPUT));
                }
                // Built before validation, so rejected input still returns a well-formed but empty
                // TASK_DETAILS table.
                oDsValidateSchema = SchemaResultPrevalidateScheduleDates();
                if (ValidateDataPrevalidateScheduleDates(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return oDsValidateSchema;
                }
                // Each pass creates a result row, copies the ids, runs the checks and appends the
                // row at the end. An exception in any row ends the whole loop, so only the rows
                // before it stay in the result.
                for (int iRow = 0; iRow < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iRow++)
                {
                    // NewRow gives the row the TASK_DETAILS columns, but the row only joins the
                    // table at Rows.Add at the end of the pass.
                    oDRWResult = oDsValidateSchema.Tables["TASK_DETAILS"].NewRow();
                    oDRWResult["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PROCESS_ID"];
                    oDRWResult["TASK_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["TASK_ID"];
                    oDRWResult["PARENT_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PARENT_ID"];
                    // int.TryParse sets its out value to 0 when parsing fails. A DBNull or blank
                    // TASK_ID (ToString gives an empty string) therefore becomes 0 and counts as a
                    // new task below, and values from the previous row never carry over.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["TASK_ID"].ToString(), out iTaskId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PARENT_ID"].ToString(), out iParentId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["VALIDATE_IF_CHANGED"].ToString(), out iCheckIfChanged);
                    // Only existing tasks with VALIDATE_IF_CHANGED set to 1 go through the change
                    // filter; any other value leaves every submitted date in play.
                    if (iTaskId > 0 && iCheckIfChanged == 1)
                    {
                        moSQL = new List<SQL>();
                        oParams = new List<string>();
                        oParams.Add(iTaskId.ToString());
                        // FilterFields narrows the PREV_GET_TASK_DATES query to the listed
                        // columns, and the task id is its only parameter.
                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.CWorkBreakdownStructure,
                            CEnumerator.ModSQLs.PREV_GET_TASK_DATES),
                             "TASK_ID, PARENT_ID,PLAN_START_DATE,PLAN_FINISH_DATE,FORECAST_START_DATE,FORECAST_FINISH_DATE,ACT_START_DATE,ACT_FINISH_DATE");
                        moSQL.Add(new SQL
                        {
                            Query = sSQL,
                            Parameter = oParams
                        });
                        oDsParent = new DataSet();
                        oDsParent = oDBmanager.GetData(moSQL);
                        // Each submitted date that equals the stored one is set to DBNull in the
                        // caller's row, so its checks below are skipped. object.Equals needs the
                        // same boxed type and value: two DBNulls match, as do two equal DateTimes,
                        // but a date string never equals a DateTime. This must run before the
                        // batch is built, because clearing both actual dates also drops the
                        // GET_CHILD_ACT_DATES query.
                        if (oDsParent != null && oDsParent.Tables.Count > 0 && oDsParent.Tables[0].Rows.Count > 0)
                        {
                            if (oDsParent.Tables[0].Rows[0]["PLAN_START_DATE"].Equals(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_START_DATE"]))
                                oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_START_DATE"] = DBNull.Value;
                            if (oDsParent.Tables[0].Rows[0]["PLAN_FINISH_DATE"].Equals(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_FINISH_DATE"]))
                                oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_FINISH_DATE"] = DBNull.Value;
                            if (oDsParent.Tables[0].Rows[0]["FORECAST_START_DATE"].Equals(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_START_DATE"]))
                                oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_START_DATE"] = DBNull.Value;
                            if (oDsParent.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].Equals(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_FINISH_DATE"]))
                                oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_FINISH_DATE"] = DBNull.Value;
                            if (oDsParent.Tables[0].Rows[0]["ACT_START_DATE"].Equals(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_START_DATE"]))
                                oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_START_DATE"] = DBNull.Value;
                            if (oDsParent.Tables[0].Rows[0]["ACT_FINISH_DATE"].Equals(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_FINISH_DATE"]))
                                oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_FINISH_DATE"] = DBNull.Value;

                        }
                        

                    }
                    // The Tables[0] side of every check, and the status check, run only for
                    // existing tasks. For a new row, only the Tables[1] or Tables[2] bounds can
                    // flag a violation.
                    if(iTaskId <= 0)
                    {
                        bTaskIdCheck = false;
                    }
                    else
                    {
                        bTaskIdCheck = true;
                    }
                    // A new list is built for each row. An existing task passes its own id twice,
                    // while a new task is looked up by its parent id with -1 as the second value.
                    // All queries in the batch share this one list object.
                    oParams = new List<string>();
                    if (bTaskIdCheck)
                    {                      
                        oParams.Add(iTaskId.ToString());
                        oParams.Add(iTaskId.ToString());
                    }                    
                    else
                    {                       
                        oParams.Add(iParentId.ToString());
                        oParams.Add("-1");
                    }
                    // The plan and forecast queries are always batched. The actual-dates query is
                    // added only when at least one actual date survived the change filter, which
                    // is why the actual-date checks guard on Tables.Count > 2.
                    moSQL = new List<SQL>();
                    sSQL = CSQLManager.GetSQL(Modules.CWorkBreakdownStructure, CEnumerator.ModSQLs.GET_CHILD_PLAN_DATES);
                    moSQL.Add(new SQL
                    {
                        Query = sSQL,
                        Parameter = oParams
                    });
                    sSQL = CSQLManager.GetSQL(Modules.CWorkBreakdownStructure, CEnumerator.ModSQLs.GET_CHILD_FORECAST_DATES);
                    moSQL.Add(new SQL
                    {
                        Query = sSQL,
                        Parameter = oParams
                    });
                    
                    // DBNull.Value is a singleton, so these reference comparisons detect a null
                    // cell, and a date cleared by the change filter counts as absent here.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_START_DATE"] != DBNull.Value
                        || oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_FINISH_DATE"] != DBNull.Value)
                    {
                        sSQL = CSQLManager.GetSQL(Modules.CWorkBreakdownStructure, CEnumerator.ModSQLs.GET_CHILD_ACT_DATES);
                        moSQL.Add(new SQL
                        {
                            Query = sSQL,
                            Parameter = oParams
                        });
                    }
                    oDBResults = new DataSet();
                    // Each check reads only row 0 of a result table and compares the values
                    // through Convert.ToDateTime of their ToString text. A value that does not
                    // parse as a date under the current culture throws and ends processing through
                    // the outer catch.
                    oDBResults = oDBmanager.GetData(moSQL);
                    // Start-date coding: the first flag is set when the submitted start is later
                    // than the Tables[0] start, the second when it is earlier than the Tables[1]
                    // start. Both flags give 3, only the second gives 2, only the first gives 1,
                    // and neither leaves the column untouched. For example, a start of day 12
                    // against day 10 and day 15 gives 3; against day 10 and day 11 it gives 1.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_START_DATE"] != DBNull.Value &&
                        oDBResults != null && oDBResults.Tables.Count > 0)
                    {
                        bPlanStart = false;
                        bPlanFinish = false;
                        if (oDBResults.Tables[0].Rows.Count > 0 && oDBResults.Tables[0].Rows[0]["PLAN_START_DATE"] != DBNull.Value
                            && bTaskIdCheck && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_START_DATE"].ToString()) >
                            Convert.ToDateTime(oDBResults.Tables[0].Rows[0]["PLAN_START_DATE"].ToString()))
                        {
                            bPlanStart = true;
                        }
                        if (oDBResults.Tables[1].Rows.Count > 0 && oDBResults.Tables[1].Rows[0]["PLAN_START_DATE"] != DBNull.Value
                            && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_START_DATE"].ToString()) <
                            Convert.ToDateTime(oDBResults.Tables[1].Rows[0]["PLAN_START_DATE"].ToString()))
                        {
                            bPlanFinish = true;
                        }
                        if (bPlanStart && bPlanFinish)
                        {
                            oDRWResult["PLAN_START_VIOLATED"] = 3;
                        }
                        else if (bPlanFinish)
                        {
                            oDRWResult["PLAN_START_VIOLATED"] = 2;
                        }
                        else if (bPlanStart)
                        {
                            oDRWResult["PLAN_START_VIOLATED"] = 1;
                        }
                    }
                    // Same coding for the forecast start. The guard is Tables.Count > 1 because
                    // the check reads Tables[1].
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_START_DATE"] != DBNull.Value &&
                        oDBResults != null && oDBResults.Tables.Count > 1)
                    {
                        bPlanStart = false;
                        bPlanFinish = false;
                        if (oDBResults.Tables[0].Rows.Count > 0 && oDBResults.Tables[0].Rows[0]["FORECAST_START_DATE"] != DBNull.Value
                            && bTaskIdCheck && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_START_DATE"].ToString()) >
                            Convert.ToDateTime(oDBResults.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString()))
                        {
                            bPlanStart = true;
                        }
                        if (oDBResults.Tables[1].Rows.Count > 0 && oDBResults.Tables[1].Rows[0]["FORECAST_START_DATE"] != DBNull.Value
                            && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_START_DATE"].ToString()) <
                            Convert.ToDateTime(oDBResults.Tables[1].Rows[0]["FORECAST_START_DATE"].ToString()))
                        {
                            bPlanFinish = true;
                        }
                        if (bPlanStart && bPlanFinish)
                        {
                            oDRWResult["FORECAST_START_VIOLATED"] = 3;
                        }
                        else if (bPlanFinish)
                        {
                            oDRWResult["FORECAST_START_VIOLATED"] = 2;
                        }
                        else if (bPlanStart)
                        {
                            oDRWResult["FORECAST_START_VIOLATED"] = 1;
                        }
                    }
                    // The actual start takes its second bound from Tables[2] instead of Tables[1],
                    // and runs only when the third query was batched.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_START_DATE"] != DBNull.Value &&
                        oDBResults != null && oDBResults.Tables.Count > 2)
                    {
                        bPlanStart = false;
                        bPlanFinish = false;
                        if (oDBResults.Tables[0].Rows.Count > 0 && oDBResults.Tables[0].Rows[0]["ACT_START_DATE"] != DBNull.Value
                            && bTaskIdCheck && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_START_DATE"].ToString()) >
                            Convert.ToDateTime(oDBResults.Tables[0].Rows[0]["ACT_START_DATE"].ToString()))
                        {
                            bPlanStart = true;
                        }
                        if (oDBResults.Tables[2].Rows.Count > 0 && oDBResults.Tables[2].Rows[0]["ACT_START_DATE"] != DBNull.Value
                            && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_START_DATE"].ToString()) <
                            Convert.ToDateTime(oDBResults.Tables[2].Rows[0]["ACT_START_DATE"].ToString()))
                        {
                            bPlanFinish = true;
                        }
                        if (bPlanStart && bPlanFinish)
                        {
                            oDRWResult["ACT_START_VIOLATED"] = 3;
                        }
                        else if (bPlanFinish)
                        {
                            oDRWResult["ACT_START_VIOLATED"] = 2;
                        }
                        else if (bPlanStart)
                        {
                            oDRWResult["ACT_START_VIOLATED"] = 1;
                        }
                    }

                    // Finish dates reverse the comparisons: the first flag is set when the
                    // submitted finish is earlier than the Tables[0] finish, the second when it is
                    // later than the Tables[1] finish, with the same 3, 2, 1 coding. For example,
                    // a finish of day 20 against day 22 and day 18 gives 3; against day 18 and day
                    // 25 neither flag is set and the column is untouched.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_FINISH_DATE"] != DBNull.Value &&
                        oDBResults != null && oDBResults.Tables.Count > 0)
                    {
                        bPlanStart = false;
                        bPlanFinish = false;
                        if (oDBResults.Tables[0].Rows.Count > 0 && oDBResults.Tables[0].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value
                            && bTaskIdCheck && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_FINISH_DATE"].ToString()) <
                            Convert.ToDateTime(oDBResults.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString()))
                        {
                            bPlanStart = true;
                        }
                        if (oDBResults.Tables[1].Rows.Count > 0 && oDBResults.Tables[1].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value
                            && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["PLAN_FINISH_DATE"].ToString()) >
                            Convert.ToDateTime(oDBResults.Tables[1].Rows[0]["PLAN_FINISH_DATE"].ToString()))
                        {
                            bPlanFinish = true;
                        }
                        if (bPlanStart && bPlanFinish)
                        {
                            oDRWResult["PLAN_FINISH_VIOLATED"] = 3;
                        }
                        else if (bPlanFinish)
                        {
                            oDRWResult["PLAN_FINISH_VIOLATED"] = 2;
                        }
                        else if (bPlanStart)
                        {
                            oDRWResult["PLAN_FINISH_VIOLATED"] = 1;
                        }
                    }
                    // The forecast finish uses the same reversed tests against Tables[0] and
                    // Tables[1].
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_FINISH_DATE"] != DBNull.Value &&
                        oDBResults != null && oDBResults.Tables.Count > 1)
                    {
                        bPlanStart = false;
                        bPlanFinish = false;
                        if (oDBResults.Tables[0].Rows.Count > 0 && oDBResults.Tables[0].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value 
                            && bTaskIdCheck && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_FINISH_DATE"].ToString()) <
                            Convert.ToDateTime(oDBResults.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()))
                        {
                            bPlanStart = true;
                        }
                        if (oDBResults.Tables[1].Rows.Count > 0 && oDBResults.Tables[1].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value
                            && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["FORECAST_FINISH_DATE"].ToString()) >
                            Convert.ToDateTime(oDBResults.Tables[1].Rows[0]["FORECAST_FINISH_DATE"].ToString()))
                        {
                            bPlanFinish = true;
                        }
                        if (bPlanStart && bPlanFinish)
                        {
                            oDRWResult["FORECAST_FINISH_VIOLATED"] = 3;
                        }
                        else if (bPlanFinish)
                        {
                            oDRWResult["FORECAST_FINISH_VIOLATED"] = 2;
                        }
                        else if (bPlanStart)
                        {
                            oDRWResult["FORECAST_FINISH_VIOLATED"] = 1;
                        }
                    }
                    // The actual finish takes its second bound from Tables[2]. This block also
                    // holds the status check, so that check runs only when an actual finish date
                    // is still present after the change filter.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_FINISH_DATE"] != DBNull.Value &&
                        oDBResults != null && oDBResults.Tables.Count > 2)
                    {
                        bPlanStart = false;
                        bPlanFinish = false;
                        if (oDBResults.Tables[0].Rows.Count > 0 && oDBResults.Tables[0].Rows[0]["ACT_FINISH_DATE"] != DBNull.Value
                            && bTaskIdCheck && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_FINISH_DATE"].ToString()) <
                            Convert.ToDateTime(oDBResults.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString()))
                        {
                            bPlanStart = true;
                        }
                        if (oDBResults.Tables[2].Rows.Count > 0 && oDBResults.Tables[2].Rows[0]["ACT_FINISH_DATE"] != DBNull.Value
                            && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["ACT_FINISH_DATE"].ToString()) >
                            Convert.ToDateTime(oDBResults.Tables[2].Rows[0]["ACT_FINISH_DATE"].ToString()))
                        {
                            bPlanFinish = true;
                        }
                        if (bPlanStart && bPlanFinish)
                        {
                            oDRWResult["ACT_FINISH_VIOLATED"] = 3;
                        }
                        else if (bPlanFinish)
                        {
                            oDRWResult["ACT_FINISH_VIOLATED"] = 2;
                        }
                        else if (bPlanStart)
                        {
                            oDRWResult["ACT_FINISH_VIOLATED"] = 1;
                        }
                        // STATUS is read from row 0 of Tables[0], and only for an existing task.
                        // Any parsed status other than COMPLETED sets TASK_STATUS_VIOLATED to 1;
                        // otherwise the column is left untouched.
                        if (oDBResults.Tables[0].Rows.Count > 0 && oDBResults.Tables[0].Rows[0]["STATUS"] != DBNull.Value 
                            && bTaskIdCheck)
                        {
                            int.TryParse(oDBResults.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                            if(iStatus != (int)CEnumerator.TaskStatus.COMPLETED)
                            {
                                oDRWResult["TASK_STATUS_VIOLATED"] = 1;
                            }
                            
                        }
                    }
                    
                    // The row is appended only after all its checks, so a row whose processing
                    // threw is missing from the result.
                    oDsValidateSchema.Tables["TASK_DETAILS"].Rows.Add(oDRWResult);
                }

            }
            catch (Exception ex)
            {
                // Only the exception text is recorded, and nothing is rethrown. The caller gets
                // whatever TASK_DETAILS held at that point, or null if the schema was never built.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // END is logged here on every path, including the early return after failed
                // validation.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.DiagnosisEND);
                oDiagnostics = null;
                oParams = null;
                moSQL = null;
            }
            return oDsValidateSchema;
        }
        #endregion
    }
}
