/*
 * Applies one booking-change request to an order's resource loading. It reads an input DataSet,
 * decides which booking mode applies, queues remove, update and insert statements for either role
 * bookings or resource bookings, runs them in one ExecuteSQL call and logs the result against the
 * order. The order and mode come from ORDER_MASTER when INPUT_MAIN carries a positive ORDER_ID,
 * and otherwise from the existing booking named by BOOKING_ID. Only row 0 of each input table is
 * read. Entry and Exit diagnostics bracket every path, and the method returns RetPositive only
 * when the queued batch executes successfully.
 */
#region "Directives"

using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Expects oDsInput to hold an INPUT_MAIN table plus INPUT_ADD_RESOURCE_BOOKING,
        /// INPUT_UPDATE_RESOURCE_BOOKING and INPUT_REMOVE_RESOURCE_BOOKING tables. If a table is
        /// missing, the DataSet name indexer returns null and the following Rows access throws. The
        /// catch then turns that into a technical message and a RetNegative result. One request may
        /// combine remove, update and add rows, and all of them are queued into a single batch. The
        /// return value starts negative and becomes positive only after that batch succeeds.
        /// </summary>
        public CEnumerator.ReturnCode ManageResourceLoading(DataSet oDsInput)
        {
            // Built from the shared baton. Its Entry call is the first step inside try and its
            // Exit call is in finally, so every way out of the method, including the early
            // returns, records an exit.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            // Stays RetNegative on every path except a successful ExecuteSQL. Each early return
            // and the catch therefore hand back a negative code without assigning it again.
            CEnumerator.ReturnCode ManageResourceLoadingRetCode = CEnumerator.ReturnCode.RetNegative;

            // oDsParams holds the columns of one update or insert. oDsKeyInput holds the ORDER_ID
            // key for the ORDER_MASTER lookup. oDsType receives the booking row fetched by booking
            // id.
            DataSet oDsParams = null;
            DataSet oDsKeyInput = null;
            DataSet oDsType = null;

            // These start at -1, but int.TryParse writes 0 to its out argument when parsing fails.
            // After a failed parse they hold 0, not -1, and the later "> 0" checks treat both
            // values alike.
            int order_id = -1;
            // Decides the branch taken below: role booking mode, resource booking mode, or
            // neither, in which case no statement is queued.
            int loadingtype_no = -1;
            // Holds a booking id in turn. First it is the id used to find the mode, then the row
            // being removed or updated, and finally the key of a new booking when an add is
            // queued.
            int id = -1;
            // Each queued operation overwrites this text. When one request removes, updates and
            // adds, only the last one's text (the "added" message) reaches LogOperation.
            string strMessage = string.Empty;
            string setStatement = string.Empty;

            // arrParms is rebuilt for every numbered SQL template and reused for the error text in
            // the catch. arrQueries collects the statements to run, in the order they are queued.
            List<string> arrParms = null;
            List<string> arrQueries = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Created before validation so it is ready for the ORDER_MASTER lookup or the
                // booking lookup below. On a validation failure it is simply released in finally.
                oDBManager = new CDBManager(ref moBaton);
                // Validation runs before any input table is read. A negative result returns at
                // once with the negative code, and any explanatory message is left to
                // ValidateManageResourceLoading.
                if (ValidateManageResourceLoading(oDsInput) == CEnumerator.ReturnCode.RetNegative)
                {
                    return ManageResourceLoadingRetCode;
                }
                // An ORDER_ID of "" or "abc" fails to parse and leaves order_id at 0. That sends
                // control to the booking-id path in the else branch.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out order_id);

                // A positive order id anchors the request to a known order. The booking mode is
                // then read from that order rather than from an existing booking.
                if (order_id > 0)
                {
                    oDsKeyInput = new DataSet();
                    // Builds a key parameter set holding ORDER_ID = order_id for the single-field
                    // lookup that follows.
                    CSQLManager.MakeParm(ref oDsKeyInput, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, order_id.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // Reads ORDER_MASTER.TIME_BOOKING_MODE for this order into loadingtype_no by
                    // reference. That value later selects the role branch or the resource branch.
                    if (oDBManager.GetFieldValue("ORDER_MASTER", "TIME_BOOKING_MODE", ref loadingtype_no, oDsKeyInput) == CEnumerator.ReturnCode.RetNegative)
                    {
                        // A failed lookup posts BizLogic message 11 as a pop-up. The method then
                        // returns negative before any statement is queued.
                        moBaton.Messages.Add((CMessage)CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 11), string.Empty, -1, -1, string.Empty, 1, null,
                            CEnumerator.MessageType.PopUp, null, CEnumerator.ReturnCode.RetNegative, null);
                        return ManageResourceLoadingRetCode;
                    }

                }
                else
                {
                    // Without a positive order id, an add row is rejected with message 2 before
                    // the booking tables are looked at. The insert needs an ORDER_ID, and on this
                    // path none comes from the input.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        moBaton.Messages.Add((CMessage)CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), string.Empty, -1, -1, string.Empty, 1, null,
                            CEnumerator.MessageType.PopUp, null, CEnumerator.ReturnCode.RetNegative, null);
                        return ManageResourceLoadingRetCode;
                    }


                    // Update takes precedence over remove when finding the booking id. If the
                    // update table has a row, the remove table is not consulted here, even when
                    // the update row's BOOKING_ID fails to parse.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // Example: an update row with BOOKING_ID "57" sets id to 57. An empty
                        // BOOKING_ID sets id to 0, which leads to message 2 below.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out id);
                    }
                    else if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // Reached only when the update table has no rows; the remove row's
                        // BOOKING_ID then identifies the booking.
                        int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out id);
                    }

                    // id is still -1 when neither the update nor the remove table has a row, and 0
                    // after a failed parse. Both cases fall to the else branch and message 2.
                    if (id > 0)
                    {

                        // The empty DataSet is replaced by GetData's result two lines down; the
                        // null check after that covers a null return.
                        oDsType = new DataSet();
                        arrParms = new List<string>();
                        // The id is passed as text and substituted into numbered template 208 by
                        // GetSQL.
                        arrParms.Add(id.ToString());
                        // The first row returned supplies the booking mode and the owning order
                        // for the rest of the method.
                        oDsType = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 208, arrParms), false);
                        // If no row comes back, loadingtype_no stays -1 and order_id keeps the
                        // value parsed from INPUT_MAIN. In that case neither booking branch below
                        // queues a statement.
                        if (oDsType != null && oDsType.Tables.Count > 0 && oDsType.Tables[0].Rows.Count > 0)
                        {
                            // Both columns are parsed leniently, so a missing or non-numeric value
                            // becomes 0.
                            int.TryParse(oDsType.Tables[0].Rows[0]["BOOKING_MODE"].ToString(), out loadingtype_no);
                            // order_id is replaced here so that LogOperation records the change
                            // against the booking's own order.
                            int.TryParse(oDsType.Tables[0].Rows[0]["ORDER_ID"].ToString(), out order_id);
                        }
                    }
                    else
                    {
                        // Posts BizLogic message 2 as a pop-up, the same message used for an add
                        // without an order, and returns negative.
                        moBaton.Messages.Add((CMessage)CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), string.Empty, -1, -1, string.Empty, 1, null,
                            CEnumerator.MessageType.PopUp, null, CEnumerator.ReturnCode.RetNegative, null);
                        return ManageResourceLoadingRetCode;
                    }
                }

                // Starts a fresh list. Within whichever mode branch runs, statements are appended
                // in the fixed order remove, update, add.
                arrQueries = new List<string>();
                // Both sides are widened to decimal, so this is a plain numeric comparison between
                // the stored mode and the enum's value. A mode that matches neither enum value
                // leaves arrQueries empty.
                if (loadingtype_no == (decimal)CEnumerator.Resource.BookingMode.RoleBookMode)
                {

                    // Removal is queued first, so in a combined request the 2108 statement comes
                    // before any update or insert in the batch.
                    if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // The remove id is parsed again from its own table because on the order-id
                        // path id has not been set yet. On the booking-id path with no update row,
                        // this yields the same value found earlier.
                        int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out id);
                        arrParms = new List<string>();
                        arrParms.Add(id.ToString());
                        // Numbered template 2108 takes the booking id as its only argument.
                        arrQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2108, arrParms));
                        // If update or add rows are also present, their messages overwrite this
                        // one.
                        strMessage = "Role booking removed.";
                    }

                    // Each optional update column is added only when it is not DBNull. A DBNull
                    // column is left out of the parameter set handed to GetSetStatement.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // Overwrites id with the update row's BOOKING_ID, which is the id passed
                        // to the update template below.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out id);
                        // A new parameter set for this operation keeps the update values apart
                        // from the insert values built later.
                        oDsParams = new DataSet();

                        // Dates are passed as the string produced by DataRow.ToString(), typed
                        // DateTime, for the SQL manager to convert.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // ACTIVITY_ID also requires non-empty text, so an empty string is skipped
                        // just like DBNull instead of being passed as an Int.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // DISCIPLINE_CODE has three outcomes. Non-empty text is passed as
                        // NVarChar, an empty string still adds a DISCIPLINE_CODE entry whose value
                        // is null, and DBNull leaves the column out.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.NVarChar, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString() == string.Empty)
                        {
                            // Unlike the DBNull case, an empty code still puts DISCIPLINE_CODE
                            // into oDsParams, with null as its value.
                            CSQLManager.MakeParm(ref oDsParams, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Int, null, CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // Like ACTIVITY_ID, an empty BUDGETED_DURATION is skipped. The remaining
                        // columns check only for DBNull, so an empty string in any of them is
                        // passed through as the value.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // On update there is no fallback to BUDGETED_DURATION. When
                        // FORECAST_DURATION is DBNull, the forecast is simply left out.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // The distribution settings DISTRIBUTION, LOADING_TYPE and
                        // DISTRIBUTION_MODE are passed as Int. The shape values ALPHA_VALUE and
                        // BETA_VALUE are passed as Double.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // Example: an update row where only ALPHA_VALUE is 0.5 and every other
                        // optional column is DBNull yields a parameter set holding only
                        // ALPHA_VALUE = "0.5".
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // WEEK and MONTH_END are passed as Int. Each is optional and independent
                        // of the others.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "WEEK", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "MONTH_END", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // DISTRIBUTION_DATE is typed DateTime like the plan dates and uses the
                        // same DBNull-only check.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // EARNED_PERCENTAGE is typed Double. For example, "12.5" goes through as
                        // that string for the SQL manager to convert.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // The forecast dates are optional and separate from the plan dates; either
                        // one may be supplied alone.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // This is the last optional column. The set text is built from whichever
                        // of the columns above were supplied.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // The list is copied here before the update statement is queued. Any
                        // statement queued earlier in this call stays part of what is
                        // executed.
                        arrQueries = new List<string>(arrQueries);
                        // Cleared before each build so the length check below tests only this
                        // update's set text.
                        setStatement = String.Empty;
                        // GetSetStatement receives the client time zone from the baton together
                        // with the collected parameters and returns the set text for the update
                        // template.
                        setStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
                        // Empty set text means no update is queued. strMessage is still set just
                        // below and is logged if the batch succeeds.
                        if (setStatement.Length != 0)
                        {
                            arrParms = new List<string>();
                            arrParms.Add(setStatement);
                            arrParms.Add(id.ToString());
                            // Template 1035 receives the set text first and the booking id second,
                            // in the order they were added to arrParms.
                            arrQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1035, arrParms));
                        }
                        // If an add row follows, the add message replaces this one.
                        strMessage = "Role booking updated.";

                    }

                    // An add can only reach this point with a positive order id. On the booking-id
                    // path, any add row already returned with message 2.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // The new booking's key is drawn from GetNextId when the insert is queued,
                        // before anything is executed.
                        id = GetNextId(CEnumerator.Project.Identifiers.OrderResourceBooking);
                        oDsParams = new DataSet();
                        // Role bookings store the new key as ORDER_GROUP_BOOKING_ID and the
                        // input's RESOURCE_ID as GROUP_ID, typed Int.
                        CSQLManager.MakeParm(ref oDsParams, "ORDER_GROUP_BOOKING_ID", CEnumerator.DBManager.DataTypes.Int, id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, order_id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "GROUP_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // These required columns are read without a DBNull check. A DBNull value
                        // becomes an empty string through ToString() and is passed as that empty
                        // string.
                        CSQLManager.MakeParm(ref oDsParams, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.NVarChar, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                        // With no forecast given, the forecast duration is seeded from
                        // BUDGETED_DURATION. For example, BUDGETED_DURATION 40 with
                        // FORECAST_DURATION DBNull inserts 40 for both.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // From here on, each optional column follows the same rule as in the
                        // update: it is added only when it is not DBNull, with the same Int or
                        // Double or DateTime typing.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "WEEK", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "MONTH_END", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // Builds the statement for ORDER_GROUP_BOOKING from the table name and the
                        // collected parameters. It is queued after any remove and update from the
                        // same request.
                        arrQueries.Add(CSQLManager.GetSQL("ORDER_GROUP_BOOKING", oDsParams));
                        strMessage = "New role booking added.";
                    }


                }
                else if (loadingtype_no == (decimal)CEnumerator.Resource.BookingMode.ResouceBookModel)
                {
                    // Mirrors the role branch column for column. The differences are the templates
                    // 2109 and 1036, the target table ORDER_RESOURCE_BOOKING, and how RESOURCE_ID
                    // is stored.
                    if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // The remove id is parsed from its own table for the same reason as in the
                        // role branch.
                        int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out id);

                        arrParms = new List<string>();
                        arrParms.Add(id.ToString());
                        // Template 2109 is used here in place of 2108 and also takes only the
                        // booking id.
                        arrQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2109, arrParms));
                        strMessage = "Resource booking removed.";
                    }

                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // As in the role branch, id now points to the booking being updated.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out id);
                        oDsParams = new DataSet();

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // The same three-way DISCIPLINE_CODE rule applies: text is passed as
                        // NVarChar, an empty string is passed as null, and DBNull is left out.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.NVarChar, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString() == string.Empty)
                        {
                            // An empty code still adds a DISCIPLINE_CODE entry, with null as its
                            // value.
                            CSQLManager.MakeParm(ref oDsParams, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Int, null, CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // Empty text is skipped here as for ACTIVITY_ID. The DBNull-only checks
                        // that follow pass empty strings through.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // On update the forecast again has no fallback to the budgeted duration.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "WEEK", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "MONTH_END", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // As in the role branch, the list is copied here. Statements queued
                        // earlier in this call are still executed.
                        arrQueries = new List<string>(arrQueries);
                        setStatement = String.Empty;
                        // Called with the client time zone and this update's parameters, exactly
                        // as in the role branch.
                        setStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
                        // With no supplied columns the set text is empty and no update is queued,
                        // but the update message is still set.
                        if (setStatement.Length != 0)
                        {
                            arrParms = new List<string>();
                            arrParms.Add(setStatement);
                            arrParms.Add(id.ToString());
                            // Template 1036, used here instead of 1035, receives the set text and
                            // the booking id in the same order.
                            arrQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1036, arrParms));
                        }
                        // An add row in the same request replaces this text.
                        strMessage = "Resource booking updated.";
                    }


                    // As in the role branch, an add here implies a positive order id taken from
                    // INPUT_MAIN.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        // The resource insert draws its key from the same GetNextId identifier as
                        // the role insert.
                        id = GetNextId(CEnumerator.Project.Identifiers.OrderResourceBooking);
                        oDsParams = new DataSet();
                        // Here the key column is ORDER_RESOURCE_BOOKING_ID and RESOURCE_ID is
                        // stored as LOGIN_NAME, typed NVarChar, so the resource id is passed as
                        // text rather than as an Int.
                        CSQLManager.MakeParm(ref oDsParams, "ORDER_RESOURCE_BOOKING_ID", CEnumerator.DBManager.DataTypes.Int, id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, order_id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarChar, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // Required columns are again read without DBNull checks, so DBNull arrives
                        // as an empty string.
                        CSQLManager.MakeParm(ref oDsParams, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.NVarChar, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParams, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                        // The same fallback applies: BUDGETED_DURATION "8" with FORECAST_DURATION
                        // DBNull gives a forecast of "8".
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "WEEK", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "MONTH_END", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Double, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // Builds the ORDER_RESOURCE_BOOKING statement from the collected
                        // parameters and queues it last.
                        arrQueries.Add(CSQLManager.GetSQL("ORDER_RESOURCE_BOOKING", oDsParams));
                        strMessage = "New resource booking added.";
                    }

                }

                // All queued statements go to one ExecuteSQL call in queue order. For example, a
                // role-mode request with a remove row and an add row sends the 2108 statement
                // first and the ORDER_GROUP_BOOKING statement second.
                if (oDBManager.ExecuteSQL(arrQueries) == CEnumerator.ReturnCode.RetPositive)
                {
                    // This is the only assignment that makes the method succeed. A non-positive
                    // ExecuteSQL result leaves RetNegative, and this method adds no message for
                    // it.
                    ManageResourceLoadingRetCode = CEnumerator.ReturnCode.RetPositive;
                    // The text is non-empty only when some branch queued an operation. When
                    // neither mode matched, strMessage stays empty and nothing is logged.
                    if (strMessage.Trim().Length > 0)
                    {
                        // Logs against the order using the last operation's text. order_id comes
                        // from INPUT_MAIN, or on the booking-id path from query 208.
                        LogOperation(CEnumerator.Project.Operations.ManageDeliveryResource, CEnumerator.Objects.Order, order_id, 0, strMessage);
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception raised in try ends up here, including a missing input table or a
                // missing column. Its text becomes the argument of BizLogic message 1.
                arrParms = new List<string>();
                arrParms.Add(e.Message);
                // Posted as a technical message. The return code stays RetNegative because the
                // catch never sets it.
                moBaton.Messages.Add((CMessage)CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, arrParms), string.Empty, -1, -1, string.Empty, 1, null,
                                            CEnumerator.MessageType.Technical, null, CEnumerator.ReturnCode.RetNegative, null);
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so each Entry call
                // is matched by an Exit call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // References are cleared after the Exit call. The return value is a local enum and
                // is unaffected.
                oDiagnostics = null;
                oDBManager = null;
                oDsKeyInput = null;
                oDsParams = null;
                oDsType = null;
                arrParms = null;
                arrQueries = null;
            }
            // Reached after the catch or when try finishes normally. The early returns inside try
            // leave with the same variable's RetNegative value.
            return ManageResourceLoadingRetCode;
        }
    }
}
