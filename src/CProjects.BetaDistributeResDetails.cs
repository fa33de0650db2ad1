/*
 * Builds resource-booking distribution rows and defines and checks the input schema for managing
 * resource loading. BetaDistributeResDetails reads one booking by BOOKING_ID from INPUT_MAIN and
 * picks a date criterion. It runs CUtility.BetaDistribution over either the planned dates or the
 * remaining forecast window, then attaches the result to the caller's DataSet as DISTRIBUTION_DTL.
 * GetSchemaManageResourceLoading returns the four empty input tables a caller fills, and
 * ValidateDataManageResourceLoading checks such a filled DataSet table by table. All three share
 * moBaton, which carries diagnostics and the message list that callers read after a Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO.Compression;
using System.Web.UI.WebControls;
using System.Web.Hosting;
using System.Web.UI;

using Wrench_Shared;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CProjects
    {
        //Method to beta distribute the details of a resource booking
        public CEnumerator.ReturnCode BetaDistributeResDetails(DataSet oDsInput)
        {
            #region Local variables declaration
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTools = new CTools(ref moBaton);
            CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

            // Starts as Failure so that every early return and the catch path report Failure; only
            // the assignment after the try body's last step turns it into Success.
            CEnumerator.ReturnCode enRetValue = CEnumerator.ReturnCode.Failure;

            List<string> oErrorString = null;
            List<string> oTableName = null;
            List<string> DatedOn_1 = null;
            DataSet oResultSet = null;
            DataSet oParameterDataSet = new DataSet();

            int TaskID = -1;
            int TaskOrderID = -1;
            double flAlpha = 0.0;
            double flBeta = 0.0;
            int iDistribution = -1;
            decimal flBudgetedQuantity = 0;
            int iMonthEnd = 0;
            int iWeek = -1;
            int iDistributionInt = -1;
            // The nonzero defaults of these settings only matter when the booking row is missing
            // or a column fails to parse.
            int iBetaMode = 1;
            int iMode = -1;
            int iBetaType = -1;
            DateTime FinishDate = DateTime.MinValue;
            DateTime oStartDateTime = DateTime.MinValue;
            DateTime oDistributionDateTime = DateTime.MinValue;
            DateTime ForecastStart = DateTime.MinValue;
            DateTime dtNextDistDate = DateTime.MinValue;
            decimal flActualQty = 0;
            // Equal_Division is the fallback when the booking row sets none of month end, week or
            // distribution date.
            CEnumerator.Task.BetaDistributionCriteria iBetaDistCriteria = CEnumerator.Task.BetaDistributionCriteria.Equal_Division;
            #endregion
            // Filled by reference by BetaDistribution. It is expected to hold DATE and VALUE
            // columns, which later steps rename or replace.
            DataTable dtOutput = new DataTable();
            DataColumn dtColOutput = null;
            try
            {
                // Paired with the End trigger in finally, which runs on every exit, including the
                // early returns below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                //create an instance of CDBManager class                  
                oDBMgr = new CDBManager(ref moBaton);
                // Validate input data
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLL, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return enRetValue;
                }
                if (ValidateBetaDistributeResDetails(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return enRetValue;
                }

                // Only the first INPUT_MAIN row is used. If BOOKING_ID does not parse as an int,
                // TryParse sets TaskID to 0 and the query below runs for booking 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_ID"].ToString(), out TaskID);

                //Read data
                oResultSet = new DataSet();
                DatedOn_1 = new List<string>();
                oErrorString = new List<string>();
                oErrorString.Add(TaskID.ToString());
                // SQL 208 takes the booking id as its single parameter; its first row supplies
                // every setting read below.
                DatedOn_1.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLL, 208, oErrorString));
                oResultSet = oDBMgr.GetData(DatedOn_1, false);
                if (oResultSet != null && oResultSet.Tables.Count > 0 && oResultSet.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oResultSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out TaskOrderID);                    
                    int.TryParse(oResultSet.Tables[0].Rows[0]["DISTRIBUTION"].ToString(), out iDistribution);                    
                    double.TryParse(oResultSet.Tables[0].Rows[0]["ALPHA_VALUE"].ToString(), out flAlpha);                    
                    double.TryParse(oResultSet.Tables[0].Rows[0]["BETA_VALUE"].ToString(), out flBeta);                    
                    int.TryParse(oResultSet.Tables[0].Rows[0]["MONTH_END"].ToString(), out iMonthEnd);
                    // The explicit reset matters: a failed TryParse sets iWeek to 0, and 0 would
                    // select Week_End. With the reset, an empty WEEK column stays -1 and falls
                    // through to the later criteria.
                    if (!int.TryParse(oResultSet.Tables[0].Rows[0]["WEEK"].ToString(), out iWeek)) { iWeek = -1; }
                    int.TryParse(oResultSet.Tables[0].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), out iDistributionInt);
                    int.TryParse(oResultSet.Tables[0].Rows[0]["DISTRIBUTION_MODE"].ToString(), out iMode);
                    // An empty DISTRIBUTION_DATE leaves oDistributionDateTime at MinValue, which
                    // the criterion choice below treats as "no distribution date".
                    if (oResultSet.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0)
                        oDistributionDateTime = Convert.ToDateTime(oResultSet.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString());

                    // The checks have a fixed priority. With MONTH_END 1, month end wins even if
                    // WEEK is 3. With MONTH_END 0 and WEEK 3, Week_End is chosen. With MONTH_END
                    // 0, WEEK empty and a date present, Distribution_Date is chosen. If none of
                    // these hold, Equal_Division stays.
                    if (iMonthEnd == 1)
                        iBetaDistCriteria = CEnumerator.Task.BetaDistributionCriteria.Month_End;
                    else if (iWeek >= 0)
                        iBetaDistCriteria = CEnumerator.Task.BetaDistributionCriteria.Week_End;
                    else if (oDistributionDateTime != DateTime.MinValue)
                        iBetaDistCriteria = CEnumerator.Task.BetaDistributionCriteria.Distribution_Date;

                    #region Distribution = Planned - Rate
                    // DISTRIBUTION 0 spreads the budgeted duration across the planned start and
                    // finish dates.
                    if (iDistribution == 0)
                    {
                        // Start Beta Distribution
                        DateTime.TryParse(oResultSet.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out oStartDateTime);
                        // Formatting to yyyy/MM/dd and parsing back drops the time of day, so a
                        // start at 14:30 becomes midnight of the same day. A failed first parse
                        // leaves MinValue, which this step keeps.
                        DateTime.TryParse(oStartDateTime.ToString("yyyy/MM/dd"), out oStartDateTime);
                        DateTime.TryParse(oResultSet.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out FinishDate);
                        DateTime.TryParse(FinishDate.ToString("yyyy/MM/dd"), out FinishDate);
                        // BUDGETED_DURATION is the total quantity handed to the distribution;
                        // nothing is subtracted from it in this branch.
                        decimal.TryParse(oResultSet.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out flBudgetedQuantity);
                        int.TryParse(oResultSet.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out iBetaType);

                        // The integer settings are cast straight to the enum types, so values
                        // outside those enums pass through unchecked. A non-Success result returns
                        // Failure without attaching any table.
                        if (oUtility.BetaDistribution(flAlpha, flBeta,
                                                                oStartDateTime,
                                                                FinishDate, (CEnumerator.Task.BetaDistibutionType)iBetaType,
                                                                (CEnumerator.Task.BetaTimeInterval)iDistributionInt,
                                                                iBetaDistCriteria, iWeek, oDistributionDateTime,
                                                                flBudgetedQuantity, 0,
                                                                ref dtOutput) != CEnumerator.ReturnCode.Success)
                            return enRetValue;

                        // DISTRIBUTION_MODE decides what the output carries. Mode 0 keeps the
                        // computed values under the name BUDGETED_DURATION. Mode 1 keeps only the
                        // dates and replaces the values with a decimal column defaulting to 0,
                        // which DataTable also applies to rows that already exist. Any other mode
                        // leaves VALUE unchanged.
                        if(dtOutput.Columns.Contains("VALUE"))
                        {
                            if (iMode == 0)
                            {
                                dtOutput.Columns["VALUE"].ColumnName = "BUDGETED_DURATION";
                            }
                            else if(iMode == 1)
                            {
                                dtOutput.Columns.Remove("VALUE");
                                dtColOutput = new DataColumn();
                                dtColOutput.ColumnName = "BUDGETED_DURATION";
                                dtColOutput.DataType = typeof(decimal);
                                dtColOutput.DefaultValue = 0;
                                dtOutput.Columns.Add(dtColOutput);
                            }
                        }
                        // Renames the date column so the attached table uses the same column name
                        // as the stored distribution rows read in the forecast branch.
                        if (dtOutput.Columns.Contains("DATE"))
                        {
                            dtOutput.Columns["DATE"].ColumnName = "DISTRIBUTION_DATE";
                        }
                        // The table is attached to the caller's own DataSet, so the result travels
                        // back through the argument rather than the return value.
                        oDsInput.Tables.Add(dtOutput);
                        // Index 1 names the table just added, which holds only if INPUT_MAIN is
                        // the sole table in oDsInput before this call.
                        oDsInput.Tables[1].TableName = "DISTRIBUTION_DTL";
                    }
                    #endregion

                    #region Distribution = Forecast - Actual

                    else if (iDistribution == 1)
                    {
                        // DISTRIBUTION 1 covers the forecast case. SQL 209 loads the booking's
                        // existing distribution rows so the new forecast values can be merged into
                        // them rather than appended blindly.
                        DatedOn_1 = new List<string>();
                        oErrorString = new List<string>();
                        oErrorString.Add(TaskID.ToString());
                        DatedOn_1.Add(CSQLManager.GetSQL(CEnumerator.Modules.BLL, 209, oErrorString));
                        oParameterDataSet = oDBMgr.GetData(DatedOn_1, false);

                        // The window starts today at day accuracy, or at FORECAST_START_DATE when
                        // that is later. For example, a forecast start three days ahead replaces
                        // today, while one in the past is ignored.
                        DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Day, false), out oStartDateTime);
                        if (oResultSet.Tables[0].Rows[0]["FORECAST_START_DATE"] != null)
                        {
                            DateTime.TryParse(oResultSet.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(), out ForecastStart);
                            if (ForecastStart > oStartDateTime)
                                oStartDateTime = ForecastStart;
                        }
                        // The finish date's time of day is stripped a few lines below, the same
                        // way as in the planned branch.
                        DateTime.TryParse(oResultSet.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out FinishDate);

                        decimal.TryParse(oResultSet.Tables[0].Rows[0]["FORECAST_DURATION"].ToString(), out flBudgetedQuantity);
                        DateTime.TryParse(FinishDate.ToString("yyyy/MM/dd"), out FinishDate);                       
                        decimal.TryParse(oResultSet.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(),out flActualQty);
                        // Only the quantity not yet consumed is spread. For example, a
                        // FORECAST_DURATION of 100 with an ACTUAL_DURATION of 40 distributes 60.
                        // An unparsable column counts as 0.
                        flBudgetedQuantity = (flBudgetedQuantity - flActualQty);
                        int.TryParse(oResultSet.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out iBetaType);

                        if (oUtility.BetaDistribution(flAlpha, flBeta,
                                                                oStartDateTime,
                                                                FinishDate, (CEnumerator.Task.BetaDistibutionType)iBetaType,
                                                                (CEnumerator.Task.BetaTimeInterval)iDistributionInt,
                                                                iBetaDistCriteria, iWeek, oDistributionDateTime,
                                                                flBudgetedQuantity, 0,
                                                                ref dtOutput) != CEnumerator.ReturnCode.Success)
                            return enRetValue;
                        // Stays at DateTime's default (MinValue) when no stored rows exist, so the
                        // out-of-order check below can never trigger in that case.
                        DateTime nextDistDate = new DateTime();
                        if (dtOutput != null && dtOutput.Rows.Count > 0)
                        {
                            DataRow[] dr1 = null;
                            if (oParameterDataSet != null && oParameterDataSet.Tables.Count > 0 && oParameterDataSet.Tables[0].Rows.Count > 0)
                            {
                                // Finds the latest stored distribution date. It is the boundary
                                // used later to reject new dates that would fall among the
                                // existing ones.
                                dr1 = oParameterDataSet.Tables[0].Select("DISTRIBUTION_DATE = MAX(DISTRIBUTION_DATE)");
                                DateTime.TryParse(dr1[0]["DISTRIBUTION_DATE"].ToString(), out nextDistDate);

                                // Blanks FORECAST_DURATION on every stored row first. Dates that
                                // the new distribution also produces get refilled, and any stored
                                // date it no longer produces ends up with a null forecast.
                                oParameterDataSet.Tables[0].AsEnumerable().OfType<DataRow>().ToList().ForEach(r => r["FORECAST_DURATION"] = DBNull.Value);
                            }

                            #region Divide equally

                            // Merges each generated date into the stored rows. A date that matches
                            // a stored row updates that row, and a new date is appended unless it
                            // falls before the latest stored date.
                            for (int i = 0; i < dtOutput.Rows.Count; i++)
                            {
                                if (oParameterDataSet != null && oParameterDataSet.Tables.Count > 0 && oParameterDataSet.Tables[0].Rows.Count > 0)
                                {
                                    // Matches a stored row by the generated date's string form, so
                                    // the DATE value's ToString output has to be a form the Select
                                    // filter compares equal to the stored DISTRIBUTION_DATE.
                                    dr1 = oParameterDataSet.Tables[0].Select("DISTRIBUTION_DATE = '" + dtOutput.Rows[i]["DATE"].ToString() + "'");
                                    if (dr1 != null && dr1.Length > 0)
                                    {
                                        // The mode rule from the planned branch applies here too:
                                        // mode 0 stores the computed value and mode 1 stores 0.
                                        // The continue then skips the append, so a matched date
                                        // never produces a second row.
                                        if (iMode == 0)
                                        {
                                            dr1[0]["FORECAST_DURATION"] = dtOutput.Rows[i]["VALUE"];
                                        }
                                        else if (iMode == 1)
                                        {
                                            dr1[0]["FORECAST_DURATION"] = 0;
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        // An unmatched date that is earlier than the latest stored
                                        // date and also earlier than the finish date aborts the
                                        // whole method with message 148. For example, with stored
                                        // dates D1 and D3 and a generated D2 between them, the
                                        // method fails before attaching anything.
                                        DateTime.TryParse(dtOutput.Rows[i]["DATE"].ToString(), out dtNextDistDate);
                                        if (nextDistDate > dtNextDistDate && dtNextDistDate < FinishDate)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLL, 148), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                            return enRetValue;
                                        }
                                    }
                                }

                                // Reached for unmatched dates that pass the check, and for every
                                // date when SQL 209 returned no rows. In that case the stored
                                // table is simply built up from the generated dates.
                                DataRow dr = oParameterDataSet.Tables[0].NewRow();
                                // SL_NO continues the count of the current rows: with 5 rows
                                // already present, the new row gets 6, and the next appended row
                                // gets 7.
                                dr["SL_NO"] = oParameterDataSet.Tables[0].Rows.Count + 1;
                                dr["DISTRIBUTION_DATE"] = dtOutput.Rows[i]["DATE"];
                                // Mode 0 copies the computed value, and mode 1 writes 0. Any other
                                // mode leaves FORECAST_DURATION at the column's default.
                                if(iMode == 0)
                                {
                                    dr["FORECAST_DURATION"] = dtOutput.Rows[i]["VALUE"];
                                }
                                else if(iMode == 1)
                                {
                                    dr["FORECAST_DURATION"] = 0;
                                }                                
                                oParameterDataSet.Tables[0].Rows.Add(dr);
                            }
                            // Copy creates a separate table that can be added to oDsInput, because
                            // the original still belongs to oParameterDataSet. As in the planned
                            // branch, index 1 is the added table only when INPUT_MAIN was alone
                            // beforehand.
                            oDsInput.Tables.Add(oParameterDataSet.Tables[0].Copy());
                            oDsInput.Tables[1].TableName = "DISTRIBUTION_DTL";
                        
                            #endregion
                        }
                    }
                    #endregion
                }
                // Reaching this point means success, whether or not a DISTRIBUTION_DTL table was
                // produced.
                enRetValue = CEnumerator.ReturnCode.Success;

            }

            catch (Exception e)
            {
                //Add error string array with reference to the variable e
                oErrorString = new List<string>();
                // Any exception from parsing, querying or table manipulation becomes the general
                // BLL message 1 carrying the exception text, and the method returns Failure.
                oErrorString.Add(e.Message);
                //General Message 
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLL, 01, oErrorString), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //dispose oDiag object to unmanaged resource                                        
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

                oResultSet = null;
                oTableName = null;
                DatedOn_1 = null;
                oDBMgr = null;
                oErrorString = null;
                oTools = null;
                oUtility = null;
            }

            return enRetValue;

        }

        /// <summary>
        /// Returns an empty input DataSet with four tables: INPUT_MAIN, INPUT_ADD_RESOURCE_BOOKING,
        /// INPUT_UPDATE_RESOURCE_BOOKING and INPUT_REMOVE_RESOURCE_BOOKING. Callers fill these
        /// tables and pass them to ValidateDataManageResourceLoading. There is no catch block, so
        /// any exception while building the schema reaches the caller, although the End diagnostic
        /// still runs.
        /// </summary>
        public DataSet GetSchemaManageResourceLoading()
        {
            #region Local variables declaration
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable oDataTable = null;
            #endregion

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                CTools oTools = new CTools(ref moBaton);
                oDataSet = new DataSet();
                oDataTable = new DataTable();

                // INPUT_MAIN holds the process-level keys: PROCESS_ID, ORDER_ID and
                // BULK_OPERATION_ID.
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                // Each add row describes one new booking by RESOURCE_ID, together with the same
                // plan, forecast and distribution settings that BetaDistributeResDetails later
                // reads back per booking.
                oDataTable.TableName = "INPUT_ADD_RESOURCE_BOOKING";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "WEEK", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "MONTH_END", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                // Update rows identify the booking by BOOKING_ID instead of RESOURCE_ID. Several
                // columns here use BigInt where the add table uses Integer (ACTIVITY_ID,
                // DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, WEEK, MONTH_END and
                // DISTRIBUTION_INTERVAL), so the same setting has a different column type in the
                // two tables.
                oDataTable.TableName = "INPUT_UPDATE_RESOURCE_BOOKING";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "BOOKING_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "WEEK", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "MONTH_END", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                // Remove rows need only the process and booking ids.
                oDataTable.TableName = "INPUT_REMOVE_RESOURCE_BOOKING";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "BOOKING_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oDataSet.Tables.Add(oDataTable);

                // Setting PROCESS_ID as the primary key makes DataTable reject a second INPUT_MAIN
                // row with the same PROCESS_ID with a ConstraintException. It also lets rows be
                // looked up with Rows.Find.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                //dispose oDiag object to unmanaged resource   
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDataTable = null;
            }
            return oDataSet;
        }

        /// <summary>
        /// Expects the four-table layout from GetSchemaManageResourceLoading and checks each table
        /// through CTools.ValidateInputDataTable. Messages from that helper are gathered in a local
        /// list and moved to moBaton in finally. The method returns Failure when there are fewer
        /// than four tables or when any table check fails.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageResourceLoading(DataSet oDsInput)
        {
            #region Local variables declaration
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode enRetValue = CEnumerator.ReturnCode.Success;
            string strTableName = string.Empty;
            string strInputColumn = string.Empty;
            string strInputKeyColumns = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oErrorString = null;

            bool bMainStatus = true;
            // Starts true so that an add table with no rows counts as passing; the update and
            // remove flags start false but are always overwritten.
            bool bInsertStatus = true;
            bool bUpdateStatus = false;
            bool bRemoveStatus = false;
            #endregion

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                if (oDsInput!= null)
                {                    
                    // The table count is checked before any table is read by name. The lookups
                    // below still require the exact table names, and a missing name throws into
                    // the catch block.
                    if (oDsInput.Tables.Count < 4)
                    {
                        // This early return happens before oMessages is created, so only this WJC
                        // message reaches moBaton.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WJC, 36), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return CEnumerator.ReturnCode.Failure;
                    }

                    oMessages = new List<CMessage>();
                    oTools = new CTools(ref moBaton);

                    #region Validate Main Table

                    strTableName = "INPUT_MAIN";
                    // The first string lists the columns to check, and the second lists the key
                    // columns. The add check passes both, while the update and remove checks pass
                    // only the column list.
                    strInputColumn = "PROCESS_ID,ORDER_ID";
                    strInputKeyColumns = "PROCESS_ID";

                    bMainStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.BLL, ref oMessages, ref oDsInput, strTableName, strInputColumn, strInputKeyColumns);
                    #endregion
                
                    #region Validate Add Booking Table

                    // The add table is validated only when INPUT_MAIN passed and there is at least
                    // one add row.
                    if(bMainStatus && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        strTableName = "INPUT_ADD_RESOURCE_BOOKING";
                        // The column list carries line breaks and indentation inside the string
                        // itself, and the helper receives the string exactly as written.
                        strInputColumn = "PROCESS_ID,RESOURCE_ID,PLAN_START_DATE,PLAN_FINISH_DATE,ACTIVITY_ID,DISCIPLINE_CODE,BUDGETED_DURATION,FORECAST_DURATION,DISTRIBUTION\r\n" +
                                         "                                            ,LOADING_TYPE,DISTRIBUTION_MODE,ALPHA_VALUE,BETA_VALUE,WEEK,MONTH_END,DISTRIBUTION_DATE,EARNED_PERCENTAGE,FORECAST_START_DATE\r\n" +
                                         "                                            ,FORECAST_FINISH_DATE,DISTRIBUTION_INTERVAL,BETA_DISTRIBUTION_TYPE";
                        // Only PROCESS_ID, RESOURCE_ID and BUDGETED_DURATION are passed as key
                        // columns for new bookings.
                        strInputKeyColumns = "PROCESS_ID,RESOURCE_ID,BUDGETED_DURATION";

                        bInsertStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.BLL, ref oMessages, ref oDsInput, strTableName, strInputColumn, strInputKeyColumns);
                    }

                    #endregion

                    #region Validate Update Booking Table

                    // The update and remove tables are validated on every call, even when
                    // INPUT_MAIN failed or the table is empty.
                    strTableName = "INPUT_UPDATE_RESOURCE_BOOKING";
                    strInputColumn = "PROCESS_ID,BOOKING_ID,PLAN_START_DATE,PLAN_FINISH_DATE,ACTIVITY_ID,DISCIPLINE_CODE,BUDGETED_DURATION,FORECAST_DURATION,DISTRIBUTION\r\n" +
                                     "                                        ,LOADING_TYPE,DISTRIBUTION_MODE,ALPHA_VALUE,BETA_VALUE,WEEK,MONTH_END,DISTRIBUTION_DATE,EARNED_PERCENTAGE,FORECAST_START_DATE\r\n" +
                                     "                                        ,FORECAST_FINISH_DATE,DISTRIBUTION_INTERVAL,BETA_DISTRIBUTION_TYPE";

                    bUpdateStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.BLL, ref oMessages, ref oDsInput, strTableName, strInputColumn);
                    #endregion

                    #region Validate Remove Booking Table

                    strTableName = "INPUT_REMOVE_RESOURCE_BOOKING";
                    strInputColumn = "PROCESS_ID,BOOKING_ID";
                    
                    bRemoveStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.BLL, ref oMessages, ref oDsInput, strTableName, strInputColumn);
                    #endregion

                    // Any failed table check makes the whole result Failure. Each table's messages
                    // are still collected, so the caller sees every problem from one call.
                    if (!bMainStatus || !bInsertStatus || !bUpdateStatus || !bRemoveStatus)
                    {
                        enRetValue = CEnumerator.ReturnCode.Failure;
                    }
                }
                else
                {
                    // A null DataSet adds the generic BLL message 2 and skips every table check.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLL, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                }
            }
            catch (Exception e)
            {
                //Add error string array with reference to the variable e
                oErrorString = new List<string>();
                // The exception text is passed into the general BLL message 1.
                oErrorString.Add(e.Message);
                //General Message 
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLL, 01, oErrorString), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Runs on every exit, including exceptions thrown partway through, so messages
                // gathered from tables checked before the failure are still delivered.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                //dispose oDiag to unmanaged resource                
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

                oTools = null;
                oMessages = null;
                strInputColumn = null;
                oErrorString = null;
            }

            return enRetValue;
        }

    }

}
