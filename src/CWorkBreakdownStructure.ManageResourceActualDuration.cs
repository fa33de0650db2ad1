/*
 * Records, edits and removes the time resources actually spent on a work breakdown task, reads
 * those entries back, checks a booking against an order's budget, and builds an empty input table
 * for baselines. ManageResourceActualDuration reads a task id from INPUT_MAIN and turns each row
 * of the optional remove, add and update tables into one SQL string. It collects the strings in
 * that order and hands the whole list to a single ExecuteSQL call. The two read methods share one
 * pattern: they read WBS_LEVEL_DISPLAY_STYLE from CONFIG_WBS, pick a numeric or alphabetic
 * fragment template, mask its single quotes with a placeholder and embed it in an outer query.
 * Each method brackets its work with CDiagnostics Start and End on the shared moBaton, and the
 * four ReturnCode methods report exceptions as messages on moBaton instead of rethrowing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Web.Services;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Project;
using static Wrench_Shared.CEnumerator.WorkBreakdownStructure;
using Identifiers = Wrench_Shared.CEnumerator.Project.Identifiers;
using SQLs = Wrench_Shared.CEnumerator.Project.SQLs;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
		/// to Manage Resource Actual Duration
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		public ReturnCode ManageResourceActualDuration(DataSet oDsInput)
        {
            // Only created in the catch block, to carry the exception text into the error message.
            List<string> oParameters = null;
            // Starts as Failed so every early return and every exception reports failure; only a
            // successful ExecuteSQL or an input with nothing to do changes it.
            ReturnCode eReturnCode = ReturnCode.Failed;

            // Start is logged at the top of the try and End in the finally, so End is also logged
            // on the early returns below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            DataSet oDsCommon = null;
            List<string> oSQLCommands = null;
            List<string> oSQLCommand = null;
            string sQuery = string.Empty;

            int iTaskId = -1;
            int iResourceActualDurationID = -1;
            int iBookingCodeId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                // Requires an INPUT_MAIN table with at least one row, because only row 0 is read
                // for TASK_ID; anything less posts message 2 and returns Failed before any
                // database object is created.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ApplicationsMaintenance, 2, null, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
                    return eReturnCode;
                }

                // A Failed validation returns at once with nothing written, and no message is
                // added here.
                if (ValidateManageResourceActualDuration(oDsInput) == ReturnCode.Failed)
                    return eReturnCode;

                // Every statement is gathered into this list before anything runs: deletes first,
                // then inserts, then updates, and that is the order they reach ExecuteSQL.
                oSQLCommands = new List<string>();
                oDBManager = new CDBManager(ref moBaton);

                // TryParse writes 0 into iTaskId when TASK_ID is not an integer, so the -1
                // starting value never reaches an insert.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);

                // for Remove/Delete
                if (oDsInput.Tables.Contains("INPUT_REMOVE_RESOURCE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Each row of the remove table yields one statement from the
                    // DELETE_RESOURCE_ACTUAL_DURATION template, with the row id as its only
                    // argument.
                    for (int i = 0; i < oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        oSQLCommand = new List<string>();
                        // The id goes through int.Parse and back to text, so " 42" becomes "42",
                        // and a non-integer throws into the catch, which abandons the whole batch
                        // before anything has run.
                        oSQLCommand.Add(int.Parse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"].Rows[i]["WBS_TASK_RESOURCE_ACTUAL_ID"].ToString()).ToString());
                        oSQLCommands.Add(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.DELETE_RESOURCE_ACTUAL_DURATION, oSQLCommand));
                    }
                }

                // for Add Resource Actual Duration
                if (oDsInput.Tables.Contains("INPUT_ADD_RESOURCE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        // A new key is requested for each added row, one id per call, and passed
                        // as WBS_TASK_RESOURCE_ACTUAL_ID.
                        iResourceActualDurationID = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.ResourceActualId, 1);

                        // A fresh parameter set for each row keeps values from the previous row
                        // out of this row's statement.
                        oDsCommon = new DataSet();

                        // Each MakeParm adds one column with its declared type and its value as
                        // text; the task id comes from INPUT_MAIN and not from the row.
                        CSQLManager.MakeParm(ref oDsCommon, "WBS_TASK_RESOURCE_ACTUAL_ID", DBManager.DataTypes.Numeric, iResourceActualDurationID.ToString(), DBManager.DBOperators.Default);
                        CSQLManager.MakeParm(ref oDsCommon, "TASK_ID", DBManager.DataTypes.Numeric, iTaskId.ToString(), DBManager.DBOperators.Default);
                        CSQLManager.MakeParm(ref oDsCommon, "LOGIN_NAME", DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["LOGIN_NAME"].ToString(), DBManager.DBOperators.Default);
                        CSQLManager.MakeParm(ref oDsCommon, "GROUP_ID", DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["GROUP_ID"].ToString(), DBManager.DBOperators.Default);
                        CSQLManager.MakeParm(ref oDsCommon, "ACTIVITY_ID", DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), DBManager.DBOperators.Default);
                        CSQLManager.MakeParm(ref oDsCommon, "DISCIPLINE_CODE", DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString(), DBManager.DBOperators.Default);
                        CSQLManager.MakeParm(ref oDsCommon, "ACTUAL_DATE", DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), DBManager.DBOperators.Default);
                        CSQLManager.MakeParm(ref oDsCommon, "ACTUAL_DURATION", DBManager.DataTypes.Float, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), DBManager.DBOperators.Default);

                        // BOOKING_CODE_ID is optional for inserts.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"] != null)
                        {
                            // It is included only when it parses to an integer above zero: "15" is
                            // added, while "0", "-3", empty or text leave the column out of the
                            // insert.
                            if (int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId) && iBookingCodeId > 0)
                                CSQLManager.MakeParm(ref oDsCommon, "BOOKING_CODE_ID", DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), DBManager.DBOperators.Default);
                        }

                        // This GetSQL overload takes a table name and the parameter set rather
                        // than a template number, and builds the statement for the new row from
                        // the collected columns.
                        oSQLCommands.Add(CSQLManager.GetSQL("WBS_TASK_RESOURCE_ACTUAL ", oDsCommon));
                    }
                }

                // for update
                if (oDsInput.Tables.Contains("INPUT_UPDATE_RESOURCE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        // For updates, a column is sent only when its value is not DBNull, so a
                        // DBNull column keeps its stored value.
                        oDsCommon = new DataSet();

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"] != DBNull.Value)
                            CSQLManager.MakeParm(ref oDsCommon, "ACTIVITY_ID", DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), DBManager.DBOperators.Default);
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"] != DBNull.Value)
                            CSQLManager.MakeParm(ref oDsCommon, "DISCIPLINE_CODE", DBManager.DataTypes.String, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString(), DBManager.DBOperators.Default);
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"] != DBNull.Value)
                            CSQLManager.MakeParm(ref oDsCommon, "ACTUAL_DATE", DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), DBManager.DBOperators.Default);
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"] != DBNull.Value)
                            CSQLManager.MakeParm(ref oDsCommon, "ACTUAL_DURATION", DBManager.DataTypes.Float, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), DBManager.DBOperators.Default);
                        // BOOKING_CODE_ID is also left out when its text is exactly "0"; the
                        // comparison is on the string, not on a parsed number.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString() != "0")
                            CSQLManager.MakeParm(ref oDsCommon, "BOOKING_CODE_ID", DBManager.DataTypes.String, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), DBManager.DBOperators.Default);

                        // A row with every optional column DBNull produces no parameters, and no
                        // UPDATE is emitted for it.
                        if (oDsCommon != null && oDsCommon.Tables.Count > 0 && oDsCommon.Tables[0].Rows.Count > 0)
                        {
                            oSQLCommand = new List<string>();

                            // The SET fragment is built from the parameters together with
                            // moBaton.clientTimeZone; it becomes the template's first argument and
                            // the row id its second, matching the order the UPDATE template
                            // expects.
                            sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsCommon);
                            oSQLCommand.Add(sQuery);

                            // Same int.Parse round trip as for deletes: a malformed id throws and
                            // the whole batch is dropped.
                            oSQLCommand.Add(int.Parse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["WBS_TASK_RESOURCE_ACTUAL_ID"].ToString()).ToString());
                            oSQLCommands.Add(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.UPDATE_RESOURCE_ACTUAL_DURATION, oSQLCommand));
                        }
                    }
                }

                // ExecuteSQL runs only when at least one statement was built; any result other
                // than Successful leaves the return code at Failed.
                if (oSQLCommands.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSQLCommands) == ReturnCode.Successful)
                        eReturnCode = ReturnCode.Successful;
                }
                else
                {
                    // None tells the caller that the input held nothing to remove, add or update,
                    // which is different from both Failed and Successful.
                    eReturnCode = ReturnCode.None;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure above, becomes message 1 of the
                // ApplicationsMaintenance module with ex.Message as its parameter, and the method
                // returns Failed.
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ApplicationsMaintenance, 1, oParameters, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

                // References are cleared only after End is logged; the returned code is not
                // affected.
                oDiagnostics = null;
                oParameters = null;
                oDBManager = null;
                oDsCommon = null;
                oSQLCommands = null;
                oSQLCommand = null;
            }

            return eReturnCode;
        }

        /// <summary>
		/// to Get Resource Actual Duration List
		/// </summary>
		/// <param name="sFilterCondition"></param>
		/// <param name="oDsResourceActualDurationList"></param>
		/// <returns></returns>
		public ReturnCode GetResourceActualDurationList(String sFilterCondition, ref DataSet oDsResourceActualDurationList)
        {
            // Builds a filtered list query. A WBS-number fragment chosen by configuration is
            // embedded inside the SELECT_WBS_TASK_RESOURCE_ACTUAL_DETAILS template, and the result
            // of running that query is handed back through the ref parameter.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            ReturnCode eReturnCode = ReturnCode.Failed;
            List<String> oParameters = null;
            List<String> oSQLParameters = null;
            String sQuery = String.Empty;
            String sResourceActualDurationList = String.Empty;

            // If the configuration value matches neither Numeric nor Alphabetic, the default
            // branch uses the numeric fragment.
            int iWBSLevelDisplayStyle = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);
                // Reads the single WBS_LEVEL_DISPLAY_STYLE value from CONFIG_WBS into
                // iWBSLevelDisplayStyle.
                oDBManager.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWBSLevelDisplayStyle);

                oSQLParameters = new List<string>();
                // "WD." is the only argument passed to either fragment template.
                oSQLParameters.Add("WD.");

                switch (iWBSLevelDisplayStyle)
                {
                    case (int)WBSLevelDisplayStyle.Numeric:
                        sResourceActualDurationList = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_WBS_TASK_RESOURCE_ACTUAL_NUMERIC, oSQLParameters);
                        break;
                    case (int)WBSLevelDisplayStyle.Alphabetic:
                        sResourceActualDurationList = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_WBS_TASK_RESOURCE_ACTUAL_ALPHABETIC, oSQLParameters);
                        break;
                    default:
                        sResourceActualDurationList = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_WBS_TASK_RESOURCE_ACTUAL_NUMERIC, oSQLParameters);
                        break;
                }

                // This empty DataSet is replaced by whatever GetData returns, so that result is
                // what the caller receives.
                oDsResourceActualDurationList = new DataSet();

                // The list is rebuilt, because the outer template takes a different pair of
                // arguments: the filter first, the fragment second.
                oSQLParameters = new List<string>();

                // A null or empty filter is passed as an empty string, so the template still
                // receives both arguments.
                if (sFilterCondition != null && !string.IsNullOrEmpty(sFilterCondition) && sFilterCondition.Length > 0)
                    oSQLParameters.Add(sFilterCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                else
                    oSQLParameters.Add(string.Empty);

                // The generated fragment gets the same quote masking before it is embedded as the
                // second argument.
                oSQLParameters.Add(sResourceActualDurationList.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                sQuery = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_WBS_TASK_RESOURCE_ACTUAL_DETAILS, oSQLParameters);

                oDsResourceActualDurationList = oDBManager.GetData(sQuery);

                // Success is set once GetData returns, whether or not any rows came back.
                eReturnCode = ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                // Exceptions are reported as message 1 of the WorkBreakdownStructure module, and
                // the method returns Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 1, oParameters, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

                oDiagnostics = null;
                oParameters = null;
                oSQLParameters = null;
                oDBManager = null;
            }

            return eReturnCode;
        }

        /// <summary>
		/// to Get Resource Actual Duration Details
		/// </summary>
		/// <param name="iWBSTaskResoureActualId"></param>
		/// <param name="oDsResourceActualDurationDetails"></param>
		/// <returns></returns>
		public ReturnCode GetResourceActualDurationDetails(int iWBSTaskResoureActualId, ref DataSet oDsResourceActualDurationDetails)
        {
            // Fetches the entries for one resource actual id. It chooses the fragment the same way
            // as the list method, then fills the SELECT_WBS_TASK_RESOURCE_ACTUAL_LIST template
            // with the id and the masked fragment.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            ReturnCode eReturnCode = ReturnCode.Failed;
            List<String> oParameters = null;
            List<String> oSQLParameters = null;
            String sQuery = String.Empty;
            String sResourceActualDurationDetails = String.Empty;
            int iWBSLevelDisplayStyle = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                // Ids below 1 are rejected with message 2 before any database object is created;
                // the ref DataSet is left as the caller passed it.
                if (iWBSTaskResoureActualId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 2, null, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oDBManager.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWBSLevelDisplayStyle);

                oSQLParameters = new List<string>();
                oSQLParameters.Add("WD.");

                // Same choice as in the list method: Alphabetic gets its own fragment, and every
                // other value uses the numeric one.
                switch (iWBSLevelDisplayStyle)
                {
                    case (int)WBSLevelDisplayStyle.Numeric:
                        sResourceActualDurationDetails = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_WBS_TASK_RESOURCE_ACTUAL_NUMERIC, oSQLParameters);
                        break;
                    case (int)WBSLevelDisplayStyle.Alphabetic:
                        sResourceActualDurationDetails = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_WBS_TASK_RESOURCE_ACTUAL_ALPHABETIC, oSQLParameters);
                        break;
                    default:
                        sResourceActualDurationDetails = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_WBS_TASK_RESOURCE_ACTUAL_NUMERIC, oSQLParameters);
                        break;
                }

                oDsResourceActualDurationDetails = new DataSet();

                oSQLParameters = new List<string>();

                // The id is the template's first argument and the masked fragment its second, so
                // the two Add calls must stay in this order.
                oSQLParameters.Add(iWBSTaskResoureActualId.ToString());

                oSQLParameters.Add(sResourceActualDurationDetails.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                sQuery = CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_WBS_TASK_RESOURCE_ACTUAL_LIST, oSQLParameters);

                oDsResourceActualDurationDetails = oDBManager.GetData(sQuery);

                // Success means the query ran; an id with no rows still returns Successful with
                // whatever GetData produced.
                eReturnCode = ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 1, oParameters, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

                oDiagnostics = null;
                oParameters = null;
                oSQLParameters = null;
                oDBManager = null;
            }

            return eReturnCode;
        }

        /// <summary>
		/// To Validate Resource Booking Duration
		/// </summary>
		/// <param name="iOrderId"></param>
		/// <param name="eTimeBookingMode"></param>
		/// <param name="sResourceId"></param>
		/// <param name="dBudgetedDuration"></param>
		/// <param name="iBookingId"></param>
		/// <returns></returns>
		private ReturnCode ValidateResourceBookingDuration(int iOrderId, TimeBookingMode eTimeBookingMode, string sResourceId, decimal dBudgetedDuration, int iBookingId)
        {
            // Checks whether a new budgeted duration fits the order's budget for a resource or
            // group. Validation applies only when the order has VALIDATE_RESOURCE_BOOKING set to 1
            // and time booking at Order level. In that case the mode-specific queries fetch the
            // order budget (ORDER_BUDGET) and the amount already booked (WBS_BUDGET). The method
            // then requires ORDER_BUDGET to be at least WBS_BUDGET plus dBudgetedDuration.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            ReturnCode eReturnCode = ReturnCode.Failed;
            List<String> oParameters = null;
            List<String> oSQLCommand = null;
            DataSet oDsOutput = null;
            DataSet oDsCommon = null;
            decimal dResourceBooking = 0, dBookingDuration = 0;
            int iTimeBookingLevel = 0, iValidateResourceBooking = 0;
            Boolean bWBSBudget = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);

                // An order id of 0 or less throws; the catch below turns it into message 1 with
                // message 2's text as parameter, and the method returns Failed.
                if (iOrderId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 2, null, 1));
                }

                oDsOutput = new DataSet();

                oParameters = new List<string>();
                oParameters.Add(iOrderId.ToString());

                // FilterFields narrows the time booking query to the two columns read below.
                oDsOutput = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.OrderProcessing, (int)SQLs.SELECT_TIME_BOOKING_DETAILS, oParameters), "TIME_BOOKING_LEVEL,VALIDATE_RESOURCE_BOOKING"));

                // If no row is found, both settings stay 0, so the next check returns Successful
                // without validating.
                if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsOutput.Tables[0].Rows[0]["VALIDATE_RESOURCE_BOOKING"].ToString(), out iValidateResourceBooking);
                    int.TryParse(oDsOutput.Tables[0].Rows[0]["TIME_BOOKING_LEVEL"].ToString(), out iTimeBookingLevel);
                }

                // For example, VALIDATE_RESOURCE_BOOKING 0, or a booking level other than Order,
                // returns Successful at once.
                if (iValidateResourceBooking != 1 || iTimeBookingLevel != (int)TimeBookingLevel.Order)
                    return ReturnCode.Successful;

                // For a mode that is neither ResourceWise nor GroupWise, both branches are skipped
                // and both totals stay 0. The final check then fails for any dBudgetedDuration
                // above 0 and passes for 0 or less.
                if (eTimeBookingMode == TimeBookingMode.ResourceWise)
                {
                    oDsCommon = new DataSet();

                    CSQLManager.MakeParm(ref oDsCommon, "ORDER_ID", DBManager.DataTypes.Numeric, iOrderId.ToString(), DBManager.DBOperators.Default);

                    // The order needs at least one ORDER_RESOURCE_BOOKING row; none posts the
                    // ResourceBudgetedValidation message and returns Failed.
                    if (oDBManager.GetRowCount("ORDER_RESOURCE_BOOKING", "ORDER_RESOURCE_BOOKING_ID", oDsCommon) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, (int)SubModules.ResourceBudgetedValidation, null, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
                        return eReturnCode;
                    }

                    oSQLCommand = new List<string>();

                    // Both templates take the same three arguments (resource id, order id, booking
                    // id), so the list is rebuilt with identical values for each.
                    oParameters = new List<string>();
                    oParameters.Add(sResourceId);
                    oParameters.Add(iOrderId.ToString());
                    oParameters.Add(iBookingId.ToString());

                    oSQLCommand.Add(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_BOOKINGID_BUDGETEDCOST_EXCLUDE_BUDGETEDCOST_BY_SEARCH, oParameters));

                    oParameters = new List<string>();
                    oParameters.Add(sResourceId);
                    oParameters.Add(iOrderId.ToString());
                    oParameters.Add(iBookingId.ToString());

                    oSQLCommand.Add(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_RESOURCE_WISE_WBSBUDGET_SUM, oParameters));

                    oDsOutput = new DataSet();
                    // Both queries are sent in one GetData call; the code expects the order budget
                    // in table 0 and the booked sum in table 1.
                    oDsOutput = oDBManager.GetData(oSQLCommand);

                    // With fewer than two tables, both totals stay 0 and bWBSBudget stays true, so
                    // the decision falls to the final comparison.
                    if (oDsOutput != null && oDsOutput.Tables.Count > 1)
                    {
                        if (oDsOutput.Tables[0].Rows.Count > 0)
                        {
                            // A DBNull ORDER_BUDGET counts as no budget and fails below; an empty
                            // table 0 does not set the flag.
                            if (oDsOutput.Tables[0].Rows[0]["ORDER_BUDGET"] == DBNull.Value)
                                bWBSBudget = false;

                            decimal.TryParse(oDsOutput.Tables[0].Rows[0]["ORDER_BUDGET"].ToString(), out dResourceBooking);
                        }

                        // A missing or unparsable WBS_BUDGET leaves the booked total at 0.
                        if (oDsOutput.Tables[1].Rows.Count > 0)
                            decimal.TryParse(oDsOutput.Tables[1].Rows[0]["WBS_BUDGET"].ToString(), out dBookingDuration);
                    }

                    if (!bWBSBudget)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, (int)SubModules.ResourceBudgetedValidation, null, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
                        return eReturnCode;
                    }

                }
                else if (eTimeBookingMode == TimeBookingMode.GroupWise)
                {
                    // The group branch mirrors the resource branch, but uses ORDER_GROUP_BOOKING,
                    // the group templates and the ResourceGroupBudgetValidation message.
                    oDsCommon = new DataSet();

                    CSQLManager.MakeParm(ref oDsCommon, "ORDER_ID", DBManager.DataTypes.Numeric, iOrderId.ToString(), DBManager.DBOperators.Default);

                    if (oDBManager.GetRowCount("ORDER_GROUP_BOOKING", "ORDER_GROUP_BOOKING_ID", oDsCommon) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, (int)SubModules.ResourceGroupBudgetValidation, null, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
                        return eReturnCode;
                    }

                    oSQLCommand = new List<string>();

                    oParameters = new List<string>();
                    oParameters.Add(sResourceId);
                    oParameters.Add(iOrderId.ToString());
                    oParameters.Add(iBookingId.ToString());

                    oSQLCommand.Add(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_BOOKINGID_BUDGETEDCOST_EXCLUDE_GROUP_BUDGETEDCOST, oParameters));

                    oParameters = new List<string>();
                    oParameters.Add(sResourceId);
                    oParameters.Add(iOrderId.ToString());
                    oParameters.Add(iBookingId.ToString());

                    oSQLCommand.Add(CSQLManager.GetSQL(Modules.WorkBreakdownStructure, (int)SQLs.SELECT_GROUP_WISE_WBSBUDGET_SUM, oParameters));

                    oDsOutput = new DataSet();
                    oDsOutput = oDBManager.GetData(oSQLCommand);

                    if (oDsOutput != null && oDsOutput.Tables.Count > 1)
                    {
                        if (oDsOutput.Tables[0].Rows.Count > 0)
                        {
                            if (oDsOutput.Tables[0].Rows[0]["ORDER_BUDGET"] == DBNull.Value)
                                bWBSBudget = false;

                            decimal.TryParse(oDsOutput.Tables[0].Rows[0]["ORDER_BUDGET"].ToString(), out dResourceBooking);
                        }

                        if (oDsOutput.Tables[1].Rows.Count > 0)
                            decimal.TryParse(oDsOutput.Tables[1].Rows[0]["WBS_BUDGET"].ToString(), out dBookingDuration);
                    }

                    if (!bWBSBudget)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, (int)SubModules.ResourceGroupBudgetValidation, null, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
                        return eReturnCode;
                    }

                }

                // Fails when the budget is below what is booked plus the new duration:
                // ORDER_BUDGET 40, WBS_BUDGET 32 and dBudgetedDuration 10 give 40 < 42 and fail,
                // while dBudgetedDuration 8 gives 40 < 40, which is false, so equality passes.
                if (dResourceBooking < dBookingDuration + dBudgetedDuration)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, (int)SubModules.ValidateBudgetedByResource, null, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
                    return eReturnCode;
                }

                eReturnCode = ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkBreakdownStructure, 1, oParameters, 1), "", -1, -1, string.Empty, (int)MessageFlags.Show, null, MessageType.Error, null, ReturnCode.Failed);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

                oDiagnostics = null;
                oDsOutput = null;
                oDsCommon = null;
                oParameters = null;
                oDBManager = null;
                oSQLCommand = null;
            }

            return eReturnCode;
        }

        /// <summary>
		/// to Get Schema Baseline WBS
		/// </summary>
		/// <returns></returns>
		public DataSet GetSchemaBaselineWBS()
        {
            // Returns an empty DataSet whose single INPUT_MAIN table has numeric PROCESS_ID and
            // WBS_ID columns and a string COMMENTS column, ready for a caller to fill. There is no
            // catch here, so an exception from CTools reaches the caller after End is logged.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataSet oDs = null;
            DataTable oDt = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                oDs = new DataSet();

                oDt.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDt, "WBS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDt, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.String);

                oDs.Tables.Add(oDt);
                // With PROCESS_ID as the primary key, the DataTable rejects a row whose PROCESS_ID
                // duplicates an existing one, and the column no longer accepts DBNull.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

                oDiagnostics = null;
                // Clearing oDt drops only the local reference; the table stays inside the returned
                // DataSet.
                oDt = null;
            }

            return oDs;
        }
    }
}
