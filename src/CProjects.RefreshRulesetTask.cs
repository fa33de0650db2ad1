/*
 * Rebuilds the rule rows of project tasks from a database query and sends them through the work
 * breakdown structure's task update, and sets a project's AREA_RELEASED flag on or off. Every
 * method starts okReturn at GS_NOT_OK, reports problems by adding numbered messages to
 * moBaton.Messages, and wraps its work in entry and exit diagnosis calls. ReleaseArea and
 * RevokeArea each call their private validator first and stop if it fails. The validators run all
 * their checks before deciding, so one call can add several messages. Both writes use SQL template
 * 1001 with a SET clause built from a single parameter, and only ReleaseArea wraps its write in an
 * explicit begin, commit or rollback.
 */
#region NameSpaces.
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Takes an order id, a task id and four switches. A switch equal to 1 turns on copying of
        /// the plan finish date, the forecast finish date, the completion percentage or the rule
        /// texts into update rows, in that order. Returns GS_OK only after ManageTask has succeeded
        /// for every distinct task the query returned. Most early returns leave GS_NOT_OK and still
        /// run the finally block.
        /// </summary>
        public CEnumerator.ReturnCode RefreshRulesetTask(int iOrderID, int iUpdPlanFinish, int iUpdForecastFinish, int iUpdPercentCompltn, int iUpdCriteria, int iTaskId)
        {
            #region Initial
            // Created before the try block so that the finally block can always log the exit, even
            // after an early return or an exception.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as GS_NOT_OK so that the early returns and the catch path report failure
            // without setting it again; only the last statement of the try block turns it into
            // GS_OK.
            CEnumerator.ReturnCode okReturn = CEnumerator.ReturnCode.GS_NOT_OK;
            CDBManager oDBManager = null;
            CWorkBreakdownStructure oWrkBrkdwnstrc = null;
            DataSet oDsTasks = null;
            DataSet oDsGetAll = null;
            DataSet oDsManageTaskSchema = null;
            DataSet oDssubtablesSchema = null;
            DataTable oDtTask = null;
            DataRow oDr = null;
            DataRow[] oDrs = null;
            DataRow[] oDrsSubtableRows = null;
            List<string> lstErr = null;
            List<string> lstSql = null;
            string sSql = string.Empty;
            // Counts INPUT_MAIN rows across all tasks in this call, and each rule row carries the
            // current value to link it to its task's main row. For example, the first task
            // processed gets PROCESS_ID 1 and the second gets 2, because the counter is not reset
            // when the schema is cloned per task.
            int iProcessId = 0;
            int iTaskID = 0;
            int iWBSID = 0;
            int iProgressValueType = 0;
            #endregion Initial.
            try
            {
                #region Initialisation.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Zero or negative order ids are rejected with message 2 before any database work
                // is done.
                if (iOrderID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 2), "", -1, -1, "", 1);
                    return okReturn;
                }
                oDsGetAll = new DataSet();
                // Builds a one-condition filter, ORDER_ID equal to iOrderID, into oDsGetAll, which
                // GetRowCount then applies to ORDER_MASTER.
                CSQLManager.MakeParm(ref oDsGetAll, "ORDER_ID", CEnumerator.DBManager.DataTypes.DT_INT, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.GS_EQ);
                oDBManager = new CDBManager(ref moBaton);
                lstErr = new List<string>();
                // An order with no ORDER_MASTER row gets message 246 and never reaches the task
                // query.
                if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsGetAll) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 246), "", -1, -1, "", 1);
                    return okReturn;
                }
                // Template 98 receives the order id, then the "=" operator text, then the task id;
                // changing the order of these Add calls changes what GetSQL receives.
                lstSql = new List<string>();
                lstSql.Add(iOrderID.ToString());
                lstSql.Add("=");
                lstSql.Add(iTaskId.ToString());
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.GS_BIZ_LOGIC, 98, lstSql);
                oDsTasks = new DataSet();
                // The new DataSet is replaced by whatever GetData returns, which the check below
                // allows to be null or empty.
                oDsTasks = oDBManager.GetData(sSql);
                #endregion Initialisation.
                if (oDsTasks != null && oDsTasks.Tables.Count > 0 && oDsTasks.Tables[0].Rows.Count > 0)
                {
                    // A missing or non-numeric WBS_ID leaves iWBSID at 0, because int.TryParse
                    // writes 0 when parsing fails.
                    int.TryParse(oDsTasks.Tables[0].Rows[0][CEnumerator.TableAttributes.WBS_ID.ToString()].ToString(), out iWBSID);

                    #region Code for Task Rule.
                    oWrkBrkdwnstrc = new CWorkBreakdownStructure(ref moBaton);
                    // ToTable with distinct set to true keeps one row per TASK_ID. For example,
                    // query rows for tasks 7, 7 and 9 give a table with 7 and 9, so each task is
                    // processed once however many rule rows it has.
                    oDtTask = new DataView(oDsTasks.Tables[0]).ToTable(true, new string[] { CEnumerator.TableAttributes.TASK_ID.ToString() });
                    oDssubtablesSchema = new DataSet();
                    if (oDtTask != null && oDtTask.Rows.Count > 0)
                    {
                        // The update input schema is fetched once for all tasks; a failure here
                        // returns GS_NOT_OK before any task is touched.
                        if (oWrkBrkdwnstrc.GetInputSchemaManageTask(CEnumerator.Task.Operations.TK_UPDATE, ref oDssubtablesSchema) == CEnumerator.ReturnCode.GS_NOT_OK) { return okReturn; }
                        // Adds SKIP_TASK_RULE_CUSTOM_PROPERTY when the schema lacks it, so the
                        // INPUT_MAIN rows below can set it. Assigning to a column the table does
                        // not have would throw, and the exception would end in the catch block.
                        if (!oDssubtablesSchema.Tables[CEnumerator.INPUTNode.INPUT_MAIN.ToString()].Columns.Contains(CEnumerator.TableAttributes.SKIP_TASK_RULE_CUSTOM_PROPERTY.ToString()))
                        {
                            oDssubtablesSchema.Tables[CEnumerator.INPUTNode.INPUT_MAIN.ToString()].Columns.Add(CEnumerator.TableAttributes.SKIP_TASK_RULE_CUSTOM_PROPERTY.ToString(), typeof(int));
                        }
                        for (int iCounter = 0; iCounter < oDtTask.Rows.Count; iCounter++)
                        {
                            oDsManageTaskSchema = null;
                            oDsManageTaskSchema = new DataSet();
                            // Clone copies the tables and columns, including the column added
                            // above, but no rows. Each task therefore starts with empty input
                            // tables, and ManageTask sees only that task's rows.
                            oDsManageTaskSchema = oDssubtablesSchema.Clone();
                            // A non-numeric TASK_ID parses to 0, and the Select below then filters
                            // on TASK_ID=0.
                            int.TryParse(oDtTask.Rows[iCounter][CEnumerator.TableAttributes.TASK_ID.ToString()].ToString(), out iTaskID);
                            oDrs = null;
                            // Filters the full query result, not the distinct table, so every rule
                            // row of this task is gathered.
                            oDrs = oDsTasks.Tables[0].Select(CEnumerator.TableAttributes.TASK_ID.ToString() + "=" + iTaskID.ToString());
                            if (oDrs != null && oDrs.Length != 0)
                            {
                                for (int iRule = 0; iRule < oDrs.Length; iRule++)
                                {
                                    // The schema is cloned per task, so INPUT_MAIN is empty on the
                                    // first rule row of a task and afterwards holds that task's
                                    // row. This gives exactly one main row per task: task 7 with
                                    // rules r1 and r2 gets a main row with the next PROCESS_ID on
                                    // r1, and r2 finds it and adds nothing.
                                    if (oDsManageTaskSchema.Tables[CEnumerator.INPUTNode.INPUT_MAIN.ToString()].Rows.Count < 1)
                                    {
                                        iProcessId++;
                                        oDr = oDsManageTaskSchema.Tables[CEnumerator.INPUTNode.INPUT_MAIN.ToString()].NewRow();
                                        oDr[CEnumerator.TableAttributes.PROCESS_ID.ToString()] = iProcessId;
                                        oDr[CEnumerator.TableAttributes.TASK_ID.ToString()] = iTaskID;
                                        // Every main row built in this method sets this flag to 1.
                                        oDr[CEnumerator.TableAttributes.SKIP_TASK_RULE_CUSTOM_PROPERTY.ToString()] = 1;
                                        oDsManageTaskSchema.Tables[CEnumerator.INPUTNode.INPUT_MAIN.ToString()].Rows.Add(oDr);
                                    }
                                    else
                                    {
                                        // Looks up an existing main row for this task, and adds a
                                        // new one with the next PROCESS_ID only when none matches.
                                        oDrsSubtableRows = null;
                                        oDrsSubtableRows = oDsManageTaskSchema.Tables[CEnumerator.INPUTNode.INPUT_MAIN.ToString()].Select(CEnumerator.TableAttributes.TASK_ID.ToString() + "=" + iTaskID.ToString());
                                        if (oDrsSubtableRows == null || oDrsSubtableRows.Length < 1)
                                        {
                                            iProcessId++;
                                            oDr = oDsManageTaskSchema.Tables[CEnumerator.INPUTNode.INPUT_MAIN.ToString()].NewRow();
                                            oDr[CEnumerator.TableAttributes.PROCESS_ID.ToString()] = iProcessId;
                                            oDr[CEnumerator.TableAttributes.TASK_ID.ToString()] = iTaskID;
                                            oDr[CEnumerator.TableAttributes.SKIP_TASK_RULE_CUSTOM_PROPERTY.ToString()] = 1;
                                            oDsManageTaskSchema.Tables[CEnumerator.INPUTNode.INPUT_MAIN.ToString()].Rows.Add(oDr);
                                        }
                                    }

                                    // "U" builds an update row and "I" builds a create row. The
                                    // comparison is case-sensitive, so "u", "i", an empty value or
                                    // DBNull add no rule row, although the task's main row is
                                    // still sent to ManageTask.
                                    if (oDrs[iRule]["OP_TYPE"].ToString().Equals("U"))
                                    {
                                        oDr = null;
                                        oDr = oDsManageTaskSchema.Tables[CEnumerator.TableAttributes.INPUT_RULE_UPDATE.ToString()].NewRow();
                                        // Uses the current counter value, which is the PROCESS_ID
                                        // of this task's main row, because at most one main row
                                        // exists per cloned dataset.
                                        oDr[CEnumerator.TableAttributes.PROCESS_ID.ToString()] = iProcessId;
                                        oDr[CEnumerator.TableAttributes.RULE_ID.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.RULE_ID.ToString()];
                                        oDr[CEnumerator.TableAttributes.RULE_DESCRIPTION.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.RULE_DESCRIPTION.ToString()].ToString();
                                        oDr[CEnumerator.TableAttributes.SL_NO.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.SL_NO.ToString()];
                                        // CUST_PLANNED_VALUE is copied from
                                        // COMPLETION_CUST_PERCENTAGE_RULE on every update row,
                                        // whatever the switches say.
                                        oDr[CEnumerator.TableAttributes.CUST_PLANNED_VALUE.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.COMPLETION_CUST_PERCENTAGE_RULE.ToString()];
                                        // Only the value 1 turns copying on; 0, 2 or any other
                                        // value leaves the column unset in the new row.
                                        if (iUpdPlanFinish == 1)
                                            oDr[CEnumerator.TableAttributes.PLAN_FINISH_DATE.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.PLAN_FINISH_DATE.ToString()];
                                        if (iUpdForecastFinish == 1)
                                            oDr[CEnumerator.TableAttributes.FORECAST_FINISH_DATE.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.FORECAST_FINISH_DATE.ToString()];
                                        if (iUpdPercentCompltn == 1)
                                        {
                                            // The progress value type is read only when the query
                                            // result has that column.
                                            if (oDrs[iRule].Table.Columns.Contains(CEnumerator.TableAttributes.PROGRESS_VALUE_TYPE.ToString()))
                                            {
                                                int.TryParse(oDrs[iRule][CEnumerator.TableAttributes.PROGRESS_VALUE_TYPE.ToString()].ToString(), out iProgressValueType);
                                            }
                                            // A progress value type of 2 keeps
                                            // COMPLETION_PERCENTAGE out of the update row even
                                            // when iUpdPercentCompltn is 1.
                                            if (iProgressValueType != 2)
                                            {
                                                oDr[CEnumerator.TableAttributes.COMPLETION_PERCENTAGE.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.COMPLETION_PERCENTAGE_RULE.ToString()];
                                            }
                                        }
                                        if (iUpdCriteria == 1)
                                        {
                                            // DBNull.ToString returns an empty string, so a null
                                            // rule text and an empty one both become string.Empty
                                            // in the update row rather than DBNull.
                                            if (oDrs[iRule][CEnumerator.TableAttributes.RULE_TEXT.ToString()].ToString().Length == 0)
                                                oDr[CEnumerator.TableAttributes.RULE_TEXT.ToString()] = string.Empty;
                                            else
                                                oDr[CEnumerator.TableAttributes.RULE_TEXT.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.RULE_TEXT.ToString()];

                                            // Same rule as for RULE_TEXT: a null or empty internal
                                            // text is written as string.Empty.
                                            if (oDrs[iRule][CEnumerator.TableAttributes.RULE_TEXT_INTERNAL.ToString()].ToString().Length == 0)
                                                oDr[CEnumerator.TableAttributes.RULE_TEXT_INTERNAL.ToString()] = string.Empty;
                                            else
                                                oDr[CEnumerator.TableAttributes.RULE_TEXT_INTERNAL.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.RULE_TEXT_INTERNAL.ToString()];
                                        }
                                        oDsManageTaskSchema.Tables[CEnumerator.TableAttributes.INPUT_RULE_UPDATE.ToString()].Rows.Add(oDr);
                                    }
                                    // Create rows copy every field unconditionally, ignoring the
                                    // four switches, and always get the NORMAL rule type.
                                    if (oDrs[iRule]["OP_TYPE"].ToString().Equals("I"))
                                    {
                                        oDr = null;
                                        oDr = oDsManageTaskSchema.Tables[CEnumerator.TableAttributes.INPUT_RULE_CREATE.ToString()].NewRow();
                                        oDr[CEnumerator.TableAttributes.PROCESS_ID.ToString()] = iProcessId;
                                        oDr[CEnumerator.TableAttributes.RULE_ID.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.RULE_ID.ToString()];
                                        oDr[CEnumerator.TableAttributes.SL_NO.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.SL_NO.ToString()];
                                        oDr[CEnumerator.TableAttributes.RULE_TYPE.ToString()] = (int)CEnumerator.Rule.RuleType.NORMAL;
                                        oDr[CEnumerator.TableAttributes.RULE_DESCRIPTION.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.RULE_DESCRIPTION.ToString()].ToString();
                                        oDr[CEnumerator.TableAttributes.PLAN_FINISH_DATE.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.PLAN_FINISH_DATE.ToString()];
                                        oDr[CEnumerator.TableAttributes.FORECAST_FINISH_DATE.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.FORECAST_FINISH_DATE.ToString()];
                                        oDr[CEnumerator.TableAttributes.COMPLETION_PERCENTAGE.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.COMPLETION_PERCENTAGE_RULE.ToString()];

                                        oDr[CEnumerator.TableAttributes.CUST_PLANNED_VALUE.ToString()] = oDrs[iRule][CEnumerator.TableAttributes.COMPLETION_CUST_PERCENTAGE_RULE.ToString()];
                                        oDsManageTaskSchema.Tables[CEnumerator.TableAttributes.INPUT_RULE_CREATE.ToString()].Rows.Add(oDr);
                                    }

                                }
                                // One ManageTask call is made per task with that task's dataset. A
                                // failure returns at once, after ManageTask has already run for
                                // earlier tasks and before later tasks are reached.
                                if (oWrkBrkdwnstrc.ManageTask(ref oDsManageTaskSchema, CEnumerator.Task.Operations.TK_UPDATE) == CEnumerator.ReturnCode.GS_NOT_OK) { return okReturn; }
                            }
                        }
                    }
                    #endregion Code for Task Rule.
                }
                else
                {
                    // No rows from template 98 gives message 201, built with an empty parameter
                    // list.
                    lstErr = new List<string>();
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 201, lstErr), "", -1, -1, "", 1);
                    // This path returns the enum's zero value instead of the initial GS_NOT_OK.
                    // Callers comparing the result against GS_NOT_OK see whichever member has the
                    // value 0.
                    okReturn = default(CEnumerator.ReturnCode);
                    return okReturn;
                }
                // Reached only after every distinct task has been sent to ManageTask without a
                // failure.
                okReturn = CEnumerator.ReturnCode.GS_OK;
            }
            catch (Exception ex)
            {
                // Any exception adds message 1 carrying the exception text, and okReturn keeps
                // GS_NOT_OK because the assignment to GS_OK is the last statement of the try
                // block.
                lstErr = new List<string>();
                lstErr.Add(ex.Message);
                #region Log error to table.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 1, lstErr), "", -1, -1, "", 1);
                #endregion Log error to table.
            }
            finally
            {
                // Runs after early returns too, so every exit path logs the exit diagnosis;
                // nulling the locals does not affect okReturn, which is returned afterwards.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oWrkBrkdwnstrc = null;
                oDsGetAll = null;
                oDsTasks = null;
                oDsManageTaskSchema = null;
                oDssubtablesSchema = null;
                oDtTask = null;
                oDr = null;
                oDrs = null;
                oDrsSubtableRows = null;
                lstErr = null;
                lstSql = null;
            }
            return okReturn;
        }

        #region Release Area
        /// <summary>
        /// Runs four checks: access rights, a closed order, rows from template 146, and an area not
        /// already released. Each failed check sets bResult to false and the method carries on, so
        /// one call can add several messages. Returns GS_OK only when no check failed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateReleaseArea(int iOrderId)
        {
            #region Initialisation.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CSecurity oSecurity = null;
            CEnumerator.ReturnCode okReturn = CEnumerator.ReturnCode.GS_NOT_OK;
            List<string> lstErr = null;
            List<string> lstSql = null;
            string sql = string.Empty;
            // Starts at -1 to mark that no value was read. If the AREA_RELEASED query returns no
            // row, it stays -1, so the already-released check fails only for a value actually read
            // from a row.
            int isAreaReleased = -1;
            DataSet oDsResult = null;
            bool bResult = true;
            int orderStatus = 0;
            int isProjectEnquiry = 0;
            string selectColumn = string.Empty;
            DataSet oDsOrderStatus = null;
            #endregion
            try
            {
                //Entry in the log table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //DB object.
                oDBManager = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);

                //check user authentication rights.
                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN") &&
                    oSecurity.CheckSecurity(CEnumerator.Objects.PROJECT, iOrderId, CEnumerator.Project.Security.ChpAll, moBaton.msLoginName) != CEnumerator.SecurityAccess.ChpAll)
                {
                    // A login other than ADMIN (compared case-insensitively through ToUpper)
                    // without ChpAll access fails validation here but adds no message of its own.
                    bResult = false;
                }

                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref moBaton);
                }

                lstSql = new List<string>();
                lstSql.Add(iOrderId.ToString());
                oDsOrderStatus = new DataSet();
                // Concatenating the enum with a string uses the member name, giving the list
                // "PROJECT_ENQUIRY,ORDER_STATUS" that FilterFields applies to template 1.
                selectColumn = CEnumerator.TableAttributes.PROJECT_ENQUIRY + ",ORDER_STATUS";
                sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.GS_BIZ_LOGIC, 1, lstSql),selectColumn);
                oDsOrderStatus = oDBManager.GetData(sql);
                if (oDsOrderStatus != null && oDsOrderStatus.Tables.Count > 0 && oDsOrderStatus.Tables[0].Rows.Count > 0)
                {
                    // A missing or non-numeric status or enquiry flag parses to 0.
                    int.TryParse(oDsOrderStatus.Tables[0].Rows[0][CEnumerator.TableAttributes.ORDER_STATUS.ToString()].ToString(), out orderStatus);
                    int.TryParse(oDsOrderStatus.Tables[0].Rows[0][CEnumerator.TableAttributes.PROJECT_ENQUIRY.ToString()].ToString(), out isProjectEnquiry);
                    // A closed order fails validation, with message 379 when the order is an
                    // enquiry and 380 otherwise.
                    if (orderStatus == (int)CEnumerator.Project.OrderStatus.Closed)
                    {
                        lstErr = new List<string>();
                        if (isProjectEnquiry == (int)CEnumerator.Project.ProjectEnquiry.Enquiry)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 379), "", -1, -1, "", 1);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 380), "", -1, -1, "", 1);
                        }
                        
                        bResult = false;
                    }
                }

                lstSql = new List<string>();
                lstSql.Add(iOrderId.ToString());
                //create sql
                sql = CSQLManager.GetSQL(CEnumerator.Modules.GS_BIZ_LOGIC, 146, lstSql);
                oDsResult = new DataSet();
                oDsResult = oDBManager.GetData(sql);

                // Template 146 must return at least one row for the order; a null, table-less or
                // empty result adds message 95.
                if (oDsResult == null || oDsResult.Tables.Count <= 0 || oDsResult.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 95), "", -1, -1, "", 1);
                    bResult = false;
                }

                lstSql = new List<string>();
                lstSql.Add(iOrderId.ToString());

                //create sql
                sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.GS_BIZ_LOGIC, 1, lstSql), CEnumerator.TableAttributes.AREA_RELEASED.ToString());

                oDsResult = new DataSet();
                oDsResult = oDBManager.GetData(sql);
                if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                {
                    // An empty AREA_RELEASED, including DBNull, counts as NO; a non-empty value
                    // that is not numeric parses to 0.
                    if (oDsResult.Tables[0].Rows[0][CEnumerator.TableAttributes.AREA_RELEASED.ToString()].ToString().Length > 0)
                    {
                        int.TryParse(oDsResult.Tables[0].Rows[0][CEnumerator.TableAttributes.AREA_RELEASED.ToString()].ToString(), out isAreaReleased);
                    }
                    else
                    {
                        isAreaReleased = (int)CEnumerator.Project.AreaReleased.NO;
                    }
                }

                // An area already marked YES cannot be released again and adds message 98.
                if (isAreaReleased == (int)CEnumerator.Project.AreaReleased.YES)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 98), "", -1, -1, "", 1);
                    bResult = false;
                }

                // bResult is still true only when none of the checks above failed.
                if (bResult)
                {
                    okReturn = CEnumerator.ReturnCode.GS_OK;
                }
            }
            catch (Exception ex)
            {
                lstErr = new List<string>();
                lstErr.Add(ex.Message);
                //log error to table.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 1, lstErr), "", -1, -1, "", 1);
            }
            finally
            {
                //Wrapping up.
                //Entry in the log table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oSecurity = null;
                oDsOrderStatus = null;
                oDBManager = null;
                lstErr = null;
                lstSql = null;
                oDsResult = null;
            }
            return okReturn;
        }

        /// <summary>
        /// Validates the order, checks the area hierarchy for package-based orders, then sets
        /// AREA_RELEASED to 1 inside a transaction and logs the operation. The finally block
        /// commits on success and rolls back on failure, but only once the transaction has begun.
        /// </summary>
        public CEnumerator.ReturnCode ReleaseArea(int iOrderId)
        {
            #region Initialisation.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode okReturn = CEnumerator.ReturnCode.GS_NOT_OK;
            DataSet oDsData = null;
            CTools oTools = new CTools(ref moBaton);
            // Holds the result of the begin call. The finally block touches the transaction only
            // while this holds GS_OK, and resets it before committing or rolling back.
            CEnumerator.ReturnCode transactionReturn = default(CEnumerator.ReturnCode);
            List<string> lstErr = null;
            List<string> lstSql = null;
            string sql = string.Empty;
            DataSet oDsAreaLock = null;
            string sAreaLockSet = string.Empty;
            int isPackageBasedProgress = 0;
            #endregion
            try
            {
                //Entry in the log table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A failed validation returns before any transaction begins or any row is written.
                if (ValidateReleaseArea(iOrderId) == CEnumerator.ReturnCode.GS_NOT_OK) { return okReturn; }

                //DB object.
                oDBManager = new CDBManager(ref moBaton);

                oDsData = new DataSet();
                CSQLManager.MakeParm(ref oDsData, CEnumerator.TableAttributes.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.DT_INT, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.GS_EQ);
                // A failed read adds message 232 but does not stop the method; processing
                // continues with whatever value isPackageBasedProgress holds, 0 unless the call
                // changed it.
                if (oDBManager.GetFieldValue(CEnumerator.TableNames.ORDER_MASTER.ToString(), CEnumerator.TableAttributes.IS_PACKAGE_BASED_PROGRESS.ToString(), ref isPackageBasedProgress, oDsData) != CEnumerator.ReturnCode.GS_OK)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 232), "", -1, -1, "", 1);
                }
                // Only the value 1 runs ValidateAreaHierarchy, and its failure returns before the
                // transaction begins.
                if (isPackageBasedProgress == 1)
                {
                    if (ValidateAreaHierarchy(iOrderId) != CEnumerator.ReturnCode.GS_OK) { return okReturn; }
                }
                // The transaction begins only after all validation has passed, so validation
                // failures leave nothing to roll back.
                transactionReturn = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.GS_BEGIN);
                if (transactionReturn == CEnumerator.ReturnCode.GS_NOT_OK) { return CEnumerator.ReturnCode.GS_NOT_OK; }

                oDsAreaLock = null;
                // oDsAreaLock is passed as null by reference for MakeParm to fill with the single
                // condition AREA_RELEASED = 1. GetSetStatement then turns that condition into SET
                // text, using the client time zone.
                CSQLManager.MakeParm(ref oDsAreaLock, CEnumerator.TableAttributes.AREA_RELEASED.ToString(), CEnumerator.DBManager.DataTypes.DT_INT, "1", CEnumerator.DBManager.DBOperators.GS_EQ);
                sAreaLockSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone,oDsAreaLock);
                lstSql = new List<string>();
                // Template 1001 receives the SET text first and the order id second.
                lstSql.Add(sAreaLockSet.ToString());
                lstSql.Add(iOrderId.ToString());
                sql = CSQLManager.GetSQL(CEnumerator.Modules.GS_BIZ_LOGIC, 1001, lstSql);
                // An empty SQL string skips execution and the method still reports success. A
                // failed execution adds message 26 of the asset usage module and returns, which
                // leads the finally block to roll back.
                if (sql.ToString().Trim().Length > 0 && oDBManager.ExecuteSQL(sql) != CEnumerator.ReturnCode.GS_OK)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_ASSETUSAGE, 26), "", -1, -1, "", 1);
                    return okReturn;
                }
                // The operation is logged before the commit in the finally block, while the
                // transaction is still open.
                LogOperation(CEnumerator.Project.Operations.PROJECT_RELEASE, CEnumerator.Objects.PROJECT, iOrderId, 0, "Project Area Released.");
                okReturn = CEnumerator.ReturnCode.GS_OK;
            }
            catch (Exception ex)
            {
                lstErr = new List<string>();
                lstErr.Add(ex.Message);
                //log error to table.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 1, lstErr), "", -1, -1, "", 1);
            }
            finally
            {
                #region Transaction Handling.
                // Commits only when both the method and the begin call succeeded. A failed commit
                // is logged and turns the result into GS_NOT_OK, so the caller does not see
                // success for an uncommitted write.
                if (okReturn == CEnumerator.ReturnCode.GS_OK)
                {
                    if (transactionReturn == CEnumerator.ReturnCode.GS_OK)
                    {
                        transactionReturn = default(CEnumerator.ReturnCode);
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.GS_COMMIT) != CEnumerator.ReturnCode.GS_OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : UpdateProject" + "\t" + " Transaction Commit Failed", null);
                            okReturn = CEnumerator.ReturnCode.GS_NOT_OK;
                        }
                    }
                }
                else//ErrorInProcedure
                {
                    // Any failure after the begin call, including an exception, rolls back. A
                    // failed rollback is logged and the result stays GS_NOT_OK.
                    if (transactionReturn == CEnumerator.ReturnCode.GS_OK)
                    {
                        transactionReturn = default(CEnumerator.ReturnCode);
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.GS_ROLLBACK) != CEnumerator.ReturnCode.GS_OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : UpdateProject" + "\t" + " Transaction Rollback Failed", null);
                            okReturn = CEnumerator.ReturnCode.GS_NOT_OK;
                        }
                    }
                }
                #endregion Transaction Handling
                //Wrapping up.
                //Entry in the log table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDsData = null;
                oDsAreaLock = null;
                lstSql = null;
                lstErr = null;
            }
            return okReturn;
        }
        #endregion

        #region Revoke Area
        /// <summary>
        /// Runs two checks, access rights and the current AREA_RELEASED value, and always runs
        /// both. Returns GS_OK only when both pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRevokeArea(int iOrderId)
        {
            #region Initialisation.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CSecurity oSecurity = null;
            CEnumerator.ReturnCode okReturn = CEnumerator.ReturnCode.GS_NOT_OK;
            List<string> lstErr = null;
            List<string> lstSql = null;
            string sql = string.Empty;
            bool bResult = true;
            DataSet oDsResult = null;
            // Stays -1 when the query returns no row, so the not-released check fails only for a
            // value read from a row.
            int isAreaReleased = -1;
            #endregion
            try
            {
                //Entry in the log table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //DB object.
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                //check user authentication rights.
                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN") &&
                    oSecurity.CheckSecurity(CEnumerator.Objects.PROJECT, iOrderId, CEnumerator.Project.Security.ChpAll, moBaton.msLoginName) != CEnumerator.SecurityAccess.ChpAll)
                {
                    // As in ValidateReleaseArea, a login other than ADMIN without ChpAll access
                    // fails without adding a message.
                    bResult = false;
                }

                lstSql = new List<string>();
                lstSql.Add(iOrderId.ToString());

                //create sql
                sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.GS_BIZ_LOGIC, 1, lstSql), CEnumerator.TableAttributes.AREA_RELEASED.ToString());
                oDsResult = new DataSet();
                oDsResult = oDBManager.GetData(sql);
                if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                {
                    // An empty or DBNull AREA_RELEASED counts as NO, which then fails the check
                    // below.
                    if (oDsResult.Tables[0].Rows[0][CEnumerator.TableAttributes.AREA_RELEASED.ToString()].ToString().Length > 0)
                    {
                        int.TryParse(oDsResult.Tables[0].Rows[0][CEnumerator.TableAttributes.AREA_RELEASED.ToString()].ToString(), out isAreaReleased);
                    }
                    else
                    {
                        isAreaReleased = (int)CEnumerator.Project.AreaReleased.NO;
                    }
                }

                // An area that is not released cannot be revoked and adds message 96.
                if (isAreaReleased == (int)CEnumerator.Project.AreaReleased.NO)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 96), "", -1, -1, "", 1);
                    bResult =false;
                }

                if (bResult == true)
                    okReturn = CEnumerator.ReturnCode.GS_OK;
            }
            catch (Exception ex)
            {
                lstErr = new List<string>();
                lstErr.Add(ex.Message);
                //log error to table.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 1, lstErr), "", -1, -1, "", 1);
            }
            finally
            {
                //Wrapping up.
                //Entry in the log table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oSecurity = null;
                lstSql = null;
                lstErr = null;
                oDsResult = null;
            }
            return okReturn;
        }

        /// <summary>
        /// Validates, then writes AREA_RELEASED = 0 through template 1001 using the list overload
        /// of ExecuteSQL. Unlike ReleaseArea, this method begins, commits and rolls back no
        /// transaction of its own.
        /// </summary>
        public CEnumerator.ReturnCode RevokeArea(int iOrderId)
        {
            #region Initialisation.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode okReturn = CEnumerator.ReturnCode.GS_NOT_OK;
            List<string> lstErr = null;
            List<string> lstSql = null;
            List<string> lAreaRevokeSqls;
            string sql = string.Empty;
            DataSet oDsData = null;
            string sAreaRevokeSet = string.Empty;
            #endregion
            try
            {
                //Entry in the log table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (ValidateRevokeArea(iOrderId) == CEnumerator.ReturnCode.GS_NOT_OK) { return okReturn; }

                //DB object.
                oDBManager = new CDBManager(ref moBaton);

                // The list holds exactly one statement, so the Count check below is always true
                // and ExecuteSQL is always called.
                lAreaRevokeSqls = new List<string>();
                oDsData = null;
                // Passed as null by reference for MakeParm to fill with AREA_RELEASED = 0; the
                // resulting SET text goes first in the template parameters, followed by the order
                // id.
                CSQLManager.MakeParm(ref oDsData, CEnumerator.TableAttributes.AREA_RELEASED.ToString(), CEnumerator.DBManager.DataTypes.DT_INT, "0", CEnumerator.DBManager.DBOperators.GS_EQ);
                sAreaRevokeSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone,oDsData);
                lstSql = new List<string>();
                lstSql.Add(sAreaRevokeSet.ToString());
                lstSql.Add(iOrderId.ToString());
                lAreaRevokeSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.GS_BIZ_LOGIC, 1001, lstSql));
                if (lAreaRevokeSqls.Count > 0 && oDBManager.ExecuteSQL(lAreaRevokeSqls) != CEnumerator.ReturnCode.GS_OK)
                {
                    // An execution failure adds the same message 26 of the asset usage module that
                    // ReleaseArea uses.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_ASSETUSAGE, 26), "", -1, -1, "", 1);
                    return okReturn;
                }
                // Logged with the same PROJECT_RELEASE operation code as a release; only the text
                // tells a revoke apart.
                LogOperation(CEnumerator.Project.Operations.PROJECT_RELEASE, CEnumerator.Objects.PROJECT, iOrderId, 0, "Project Area Revoked.");
                okReturn = CEnumerator.ReturnCode.GS_OK;
            }
            catch (Exception ex)
            {
                lstErr = new List<string>();
                lstErr.Add(ex.Message);
                //log error to table.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GS_BIZ_LOGIC, 1, lstErr), "", -1, -1, "", 1);
            }
            finally
            {
                //Wrapping up.
                //Entry in the log table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                lstSql = null;
                lstErr = null;
                // Cleanup runs on every exit path after the exit diagnosis; okReturn is returned
                // unchanged afterwards.
                lAreaRevokeSqls = null;
            }
            return okReturn;
        }
        #endregion Revoke Area
    }
}
