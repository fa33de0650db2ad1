/*
 * Applies one request to add, update or remove a task's resource or role booking. It reads the
 * first row of the INPUT_MAIN, INPUT_ADD_RESOURCE_BOOKING, INPUT_UPDATE_RESOURCE_BOOKING and
 * INPUT_REMOVE_RESOURCE_BOOKING tables of the input DataSet. It first settles a task id and a
 * booking mode, either from the task's order through TIME_BOOKING_MODE on ORDER_MASTER or, when no
 * positive task id is given, from the stored booking named by BOOKING_ID. Mode 0 works on
 * WBS_TASK_GROUP_BOOKING and mode 1 on WBS_TASK_RESOURCE_BOOKING; in each, remove, update and add
 * are handled in that order and their statements are queued in one list that ExecuteSQL runs at
 * the end. Changes to the task's BOOK_RESOURCE flag go through UpdateTask at once, before the
 * queued statements run, and problems are reported through the shared moBaton message list with a
 * Failure result.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;


namespace PelvaNix
{
	public partial class CWorkBreakdownStructure
	{

		/// <summary>
		/// Only row 0 of each input table is looked at, so a request carries at most one add, one
		/// update and one remove. The method returns Success only after the queued statements
		/// execute; a validation failure, a lookup failure, a failed UpdateTask, a failed
		/// ExecuteSQL or a caught exception all return Failure.
		/// </summary>
		public CEnumerator.ReturnCode ManageResourceLoading(DataSet oDsInput)
		{
			// The diagnostics and database helpers receive moBaton by reference, the same object
			// this method later reads messages and the client time zone from. Entry is recorded
			// here and Exit in the finally block, so both are logged on every return path, early
			// returns included.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;

			// Failure is the default, and it is changed to Success in one place only, after
			// ExecuteSQL succeeds. Because of this, every early return inside the try reports
			// Failure without setting anything.
			CEnumerator.ReturnCode ReturnValue = CEnumerator.ReturnCode.Failure;

			List<string> oSQL = null;
			List<string> oErrorData = null;
			List<string> oSqlData = null;
			DataSet oDsSelect = null;
			DataSet oDsData = null;
			DataSet oDsParm = null;
			DataSet oDsIsBilled = null;

			// -1 marks an id or mode that was never found, but int.TryParse writes 0 when parsing
			// fails, so a value that was read but unreadable ends up as 0 rather than -1. For
			// example, a TASK_ID of "abc" gives iTaskId 0, which takes the same no-task path as a
			// missing id.
			int iTaskId = -1;
			int iBookingMode = -1;
			int iLogOpId = -1;
			// Holds the booking id being updated or removed, and later the newly generated key of
			// an added booking.
			int iWtstTaskId = -1;

			string sLogOpStr = string.Empty;
			string sUpdateStr = string.Empty;
			string sTemp = string.Empty;
			string sTrxLog = string.Empty;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
				oDBManager = new CDBManager(ref moBaton);

				// Validation runs before any input table is read. No message is added here when it
				// fails; the method just returns the Failure default.
				if (ValidateManageResourceLoading(oDsInput) == CEnumerator.ReturnCode.Failure)
				{
					return ReturnValue;
				}

				// A DBNull TASK_ID turns into an empty string through ToString and parses to 0, so
				// it is treated as no task.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);

				// With a positive task id, the booking mode comes from the task's order. Otherwise
				// it has to come from an existing booking, which rules out adding.
				if (iTaskId > 0)
				{
					oDsData = new DataSet();
					oSqlData = new List<string>();
					oSqlData.Add(iTaskId.ToString());
					// WBS query 267 is built with the task id as its only argument. Its first
					// row's ORDER_ID becomes the order key used in the ORDER_MASTER lookup below.
					oDsData = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 267, oSqlData), "ORDER_ID"), false);

					if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
					{
						// If the query returns no row, iLogOpId stays -1 and the lookup below
						// still runs with that value.
						int.TryParse(oDsData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iLogOpId);
					}

					oDsSelect = new DataSet();
					CSQLManager.MakeParm(ref oDsSelect, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, iLogOpId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

					// TIME_BOOKING_MODE is read from the ORDER_MASTER row whose ORDER_ID equals
					// iLogOpId. A Failure from GetFieldValue stops the method with Info message
					// 11.
					if (oDBManager.GetFieldValue<int>("ORDER_MASTER", "TIME_BOOKING_MODE", ref iBookingMode, oDsSelect) == CEnumerator.ReturnCode.Failure)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Info, 11), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
						return ReturnValue;
					}
				}
				else
				{
					// An addition needs a task to attach to, so without one it is refused with WBS
					// message 2. Update is checked before remove, so when both tables have rows,
					// the update row's BOOKING_ID is the one used to find the task and mode.
					if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
						return ReturnValue;
					}
					else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						// A DBNull or non-numeric BOOKING_ID parses to 0 here, which leads to the
						// WBS message 2 branch below.
						int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iWtstTaskId);
					}
					else if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iWtstTaskId);
					}

					if (iWtstTaskId > 0)
					{
						oDsData = new DataSet();
						oSqlData = new List<string>();
						oSqlData.Add(iWtstTaskId.ToString());
						// WBS query 271 is built from the booking id. Its first row supplies both
						// BOOKING_MODE and TASK_ID, so from here on iTaskId is the booking's own
						// task.
						oDsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 271, oSqlData), false);

						if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
						{
							// If query 271 returns no row, iBookingMode stays -1 and neither mode
							// branch below matches.
							int.TryParse(oDsData.Tables[0].Rows[0]["BOOKING_MODE"].ToString(), out iBookingMode);
							int.TryParse(oDsData.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId);
						}
					}
					else
					{
						// When no positive booking id was found, whether none was supplied or it
						// did not parse, the request gets the same WBS message 2 as an add without
						// a task.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
						return ReturnValue;
					}
				}

				// Statements from every section of the chosen mode are collected here. ExecuteSQL
				// runs them together only after all sections are done.
				oSQL = new List<string>();

				// Mode 0 stores the input RESOURCE_ID as a numeric GROUP_ID. Remove, update and
				// add are separate ifs, so a request with rows in several tables performs each of
				// them, and sUpdateStr keeps the text of the last one for the log.
				if (iBookingMode == 0) //// WBS
				{
					if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						// The id is read again from the remove table. On the no-task path
						// iWtstTaskId may have come from the update row instead, and this keeps
						// the delete aimed at the remove row's booking.
						int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iWtstTaskId);

						oSqlData = new List<string>();
						oSqlData.Add(iWtstTaskId.ToString());
						// Statement 2054 is only queued here; it does not run until ExecuteSQL
						// near the end.
						oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2054, oSqlData));
						sUpdateStr = "Role booking removed.";

						oDsData = new DataSet();
						oSqlData = new List<string>();
						oSqlData.Add(iWtstTaskId.ToString());
						oSqlData.Add(iTaskId.ToString());
						// Query 277 receives the booking id and then the task id. It runs while
						// the booking is still stored, because the queued delete has not executed
						// yet. An empty result is what triggers the flag reset below.
						oDsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 277, oSqlData), false);

						//// No bookings left on the task --> reset the task's booking flag
						if (oDsData == null || oDsData.Tables.Count <= 0 || oDsData.Tables[0].Rows.Count <= 0)
						{
							// GetSchemaUpdateTask supplies an empty DataSet in the shape
							// UpdateTask reads. One INPUT_MAIN row names the task and one
							// INPUT_TASK_DETAILS row carries BOOK_RESOURCE 0, and both rows use
							// PROCESS_ID 1.
							DataSet oDsUpdateTemplate = GetSchemaUpdateTask();
							DataRow oDrTemp = null;

							oDrTemp = oDsUpdateTemplate.Tables["INPUT_MAIN"].NewRow();
							oDrTemp["PROCESS_ID"] = 1; 
							oDrTemp["TASK_ID"] = iTaskId; 
							oDsUpdateTemplate.Tables["INPUT_MAIN"].Rows.Add(oDrTemp);
							// AcceptChanges marks the newly added row as Unchanged before the set
							// is passed to UpdateTask; it is repeated after the second row for the
							// same reason.
							oDsUpdateTemplate.AcceptChanges();

							oDrTemp = oDsUpdateTemplate.Tables["INPUT_TASK_DETAILS"].NewRow();
							oDrTemp["PROCESS_ID"] = 1; 
							oDrTemp["BOOK_RESOURCE"] = 0;
							oDsUpdateTemplate.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDrTemp);
							oDsUpdateTemplate.AcceptChanges();

							// UpdateTask runs immediately rather than through oSQL, so the flag is
							// reset before the queued delete runs. If it fails, the method returns
							// Failure and nothing in oSQL is executed.
							if (UpdateTask(ref oDsUpdateTemplate) != CEnumerator.ReturnCode.Success)
							{
								return ReturnValue;
							}
						}
					}

					// Each column is added to oDsParm only when its input cell is not DBNull, so
					// GetSetStatement receives only the columns the caller supplied.
					if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						// This is read from the update table so the statement targets the update
						// row's booking, even when a remove row with a different id was handled
						// just above.
						int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iWtstTaskId);

						oDsParm = new DataSet();

						// Dates are passed as their ToString text with the Date type; any
						// conversion is left to GetSetStatement, which also receives the client
						// time zone.
						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// ACTIVITY_ID must also have non-empty text; an empty string is skipped
						// just as a null would be.
						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString().Length > 0)
						{
							CSQLManager.MakeParm(ref oDsParm, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// Non-empty DISCIPLINE_CODE text is sent as Text. An empty but non-null
						// value goes to the branch below instead of being skipped.
						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString().Length > 0)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}
						else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString() == string.Empty)
						{
							// A blank DISCIPLINE_CODE is still sent, with a null value and the
							// Numeric type, so an explicit blank reaches GetSetStatement while a
							// DBNull leaves the column out.
							CSQLManager.MakeParm(ref oDsParm, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Numeric, null, CEnumerator.DBManager.DBOperators.Equals);
						}

						// BUDGETED_DURATION, like ACTIVITY_ID, is skipped when it is empty text as
						// well as when it is DBNull.
						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0)
						{
							CSQLManager.MakeParm(ref oDsParm, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// From here on, columns are tested only for DBNull, so an empty string in
						// one of them is still passed to MakeParm.
						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "WEEK", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "MONTH_END", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "EARNED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ETC_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "ETC_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ETC_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// The list is copied into a new List, so any delete already queued by the
						// remove section stays in it.
						oSQL = new List<string>(oSQL);
						sTemp = string.Empty;
						// GetSetStatement turns the collected parameters into SET text. For
						// example, with only PLAN_START_DATE and WEEK supplied, oDsParm holds two
						// parameters and the text covers just those two columns.
						sTemp = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);

						// If no column was supplied, sTemp is empty and no update statement is
						// queued. sUpdateStr below is still set, so the log records an update
						// anyway.
						if (sTemp.Length > 0)
						{
							oSqlData = new List<string>();
							oSqlData.Add(sTemp);
							oSqlData.Add(iWtstTaskId.ToString());
							// Statement 1145 gets the SET text as its first argument and the
							// booking id as its second.
							oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1145, oSqlData));
						}

						sUpdateStr = "Role booking updated.";
					}

					// An add can only reach this point on the task-id path, because the no-task
					// path refuses an add with WBS message 2 before choosing a mode.
					if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						//// Check if WBS_DETAILS record exists; if not --> insert record
						oDsIsBilled = new DataSet();
						// The count looks for a WBS_DETAILS row of this task whose BOOK_RESOURCE
						// is 1. When none exists, UpdateTask sets the flag to 1 before the booking
						// insert is queued.
						CSQLManager.MakeParm(ref oDsIsBilled, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsIsBilled, "BOOK_RESOURCE", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equals);

						if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDsIsBilled) < 1)
						{
							DataSet oDsUpdateTemplate = GetSchemaUpdateTask();
							DataRow oDrTemp = null;

							oDrTemp = oDsUpdateTemplate.Tables["INPUT_MAIN"].NewRow();
							oDrTemp["PROCESS_ID"] = 1; 
							oDrTemp["TASK_ID"] = iTaskId; 
							oDsUpdateTemplate.Tables["INPUT_MAIN"].Rows.Add(oDrTemp);
							oDsUpdateTemplate.AcceptChanges();

							oDrTemp = oDsUpdateTemplate.Tables["INPUT_TASK_DETAILS"].NewRow();
							oDrTemp["PROCESS_ID"] = 1; 
							oDrTemp["BOOK_RESOURCE"] = 1;
							oDsUpdateTemplate.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDrTemp);
							oDsUpdateTemplate.AcceptChanges();

							// As in the remove section, this runs at once. A failure returns
							// Failure before the new booking's statement is built or anything
							// queued is executed.
							if (UpdateTask(ref oDsUpdateTemplate) != CEnumerator.ReturnCode.Success)
							{
								return ReturnValue;
							}
						}

						// The new booking's key is taken from the WTSTTaskId counter before the
						// parameters are built. Both modes draw from this same identifier.
						iWtstTaskId = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.WTSTTaskId);  //// increment TaskId = PrimaryKey

						// Unlike the update section, the first eight columns are always set. A
						// DBNull cell becomes an empty string through ToString, so missing
						// mandatory values reach MakeParm as empty text rather than being left
						// out.
						oDsParm = new DataSet();
						CSQLManager.MakeParm(ref oDsParm, "WBS_TASK_GROUP_BOOKING_ID", CEnumerator.DBManager.DataTypes.Numeric, iWtstTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "GROUP_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

						// FORECAST_DURATION falls back to BUDGETED_DURATION. For example,
						// BUDGETED_DURATION 40 with a null FORECAST_DURATION stores a forecast of
						// 40.
						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}
						else
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// The optional columns that follow are each added only when not DBNull, so
						// any omitted one is left out of the statement entirely.
						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "WEEK", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "MONTH_END", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "EARNED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ETC_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "ETC_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ETC_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// The statement is built from the table name and the parameter set, with
						// the key from GetNextId as WBS_TASK_GROUP_BOOKING_ID. It is queued behind
						// any delete and update statements.
						oSQL.Add(CSQLManager.GetSQL("WBS_TASK_GROUP_BOOKING", oDsParm));
						sUpdateStr = "New role booking added.";
					}
				}
				else if (iBookingMode == 1) //// RTBKG
				{
					// Mode 1 mirrors mode 0 against WBS_TASK_RESOURCE_BOOKING, using statements
					// 2055, 278 and 1146 in place of 2054, 277 and 1145. Any other mode value,
					// including -1, matches neither branch, and oSQL stays empty.
					if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						// As in mode 0, the id is re-read so the delete uses the remove row's
						// booking rather than one taken from the update row.
						int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iWtstTaskId);

						oSqlData = new List<string>();
						oSqlData.Add(iWtstTaskId.ToString());
						oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2055, oSqlData));

						sUpdateStr = "Resource booking removed.";

						oDsData = new DataSet();
						oSqlData = new List<string>();
						oSqlData.Add(iWtstTaskId.ToString());
						oSqlData.Add(iTaskId.ToString());
						// Query 278 gets the booking id and the task id, and it runs before the
						// queued 2055 delete. An empty result is what resets the task flag below.
						oDsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 278, oSqlData), false);

						//// No bookings left on the task --> reset the task's booking flag
						if (oDsData == null || oDsData.Tables.Count <= 0 || oDsData.Tables[0].Rows.Count <= 0)
						{
							// Builds the same two-row UpdateTask input as in mode 0, with
							// BOOK_RESOURCE 0 for this task.
							DataSet oDsUpdateTemplate = GetSchemaUpdateTask();
							DataRow oDrTemp = null;

							oDrTemp = oDsUpdateTemplate.Tables["INPUT_MAIN"].NewRow();
							oDrTemp["PROCESS_ID"] = 1; 
							oDrTemp["TASK_ID"] = iTaskId; 
							oDsUpdateTemplate.Tables["INPUT_MAIN"].Rows.Add(oDrTemp);
							oDsUpdateTemplate.AcceptChanges();

							oDrTemp = oDsUpdateTemplate.Tables["INPUT_TASK_DETAILS"].NewRow();
							oDrTemp["PROCESS_ID"] = 1; 
							oDrTemp["BOOK_RESOURCE"] = 0;
							oDsUpdateTemplate.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDrTemp);
							oDsUpdateTemplate.AcceptChanges();

							// This runs immediately and ahead of every queued statement. A failure
							// returns Failure with oSQL left unexecuted.
							if (UpdateTask(ref oDsUpdateTemplate) != CEnumerator.ReturnCode.Success)
							{
								return ReturnValue;
							}
						}
					}

					if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						// This is read from the update table so the update targets the update
						// row's booking, whatever was removed above.
						int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out iWtstTaskId);

						oDsParm = new DataSet();

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// ACTIVITY_ID, and BUDGETED_DURATION further down, are skipped when empty
						// as well as when DBNull.
						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString().Length > 0)
						{
							CSQLManager.MakeParm(ref oDsParm, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString().Length > 0)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}
						else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString() == string.Empty)
						{
							// A blank, non-null DISCIPLINE_CODE is passed with a null value and
							// the Numeric type rather than being dropped.
							CSQLManager.MakeParm(ref oDsParm, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Numeric, null, CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0)
						{
							CSQLManager.MakeParm(ref oDsParm, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// The remaining columns are checked for DBNull only, so empty strings
						// still go to MakeParm.
						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "WEEK", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "MONTH_END", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "EARNED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["EARNED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ETC_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "ETC_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ETC_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// The copy keeps any 2055 delete queued earlier in this mode.
						oSQL = new List<string>(oSQL);
						sTemp = string.Empty;
						// As in mode 0, the SET text is built from only the supplied columns,
						// using the client time zone held by moBaton.
						sTemp = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);

						// With no supplied column, nothing is queued here, but sUpdateStr is still
						// set to the update text.
						if (sTemp.Length > 0)
						{
							oSqlData = new List<string>();
							oSqlData.Add(sTemp);
							oSqlData.Add(iWtstTaskId.ToString());
							// Statement 1146 takes the SET text first and the booking id second.
							oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 1146, oSqlData));
						}

						sUpdateStr = "Resource booking updated.";
					}

					//// >>> ADDITION OF RESOURCE BOOKING
					if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
					{
						//// Check if WBS_DETAILS record exists; if not --> insert record
						oDsIsBilled = new DataSet();
						CSQLManager.MakeParm(ref oDsIsBilled, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsIsBilled, "BOOK_RESOURCE", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.Equals);

						// The BOOK_RESOURCE check is the same as in mode 0. The task flag is set
						// to 1 through UpdateTask only when no matching WBS_DETAILS row exists.
						if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDsIsBilled) < 1)
						{
							DataSet oDsUpdateTemplate = GetSchemaUpdateTask();
							DataRow oDrTemp = null;

							oDrTemp = oDsUpdateTemplate.Tables["INPUT_MAIN"].NewRow();
							oDrTemp["PROCESS_ID"] = 1; 
							oDrTemp["TASK_ID"] = iTaskId; 
							oDsUpdateTemplate.Tables["INPUT_MAIN"].Rows.Add(oDrTemp);
							oDsUpdateTemplate.AcceptChanges();

							oDrTemp = oDsUpdateTemplate.Tables["INPUT_TASK_DETAILS"].NewRow();
							oDrTemp["PROCESS_ID"] = 1; 
							oDrTemp["BOOK_RESOURCE"] = 1;
							oDsUpdateTemplate.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDrTemp);
							oDsUpdateTemplate.AcceptChanges();

							// A failed flag update returns Failure before the booking insert is
							// queued.
							if (UpdateTask(ref oDsUpdateTemplate) != CEnumerator.ReturnCode.Success)
							{
								return ReturnValue;
							}
						}

						// The same WTSTTaskId counter as mode 0 supplies the key, here stored as
						// WBS_TASK_RESOURCE_BOOKING_ID.
						iWtstTaskId = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.WTSTTaskId);  //// increment TaskId = PrimaryKey

						oDsParm = new DataSet();
						CSQLManager.MakeParm(ref oDsParm, "WBS_TASK_RESOURCE_BOOKING_ID", CEnumerator.DBManager.DataTypes.Numeric, iWtstTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
						// In this mode RESOURCE_ID is stored as LOGIN_NAME text, where mode 0
						// stores it as a numeric GROUP_ID.
						CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						CSQLManager.MakeParm(ref oDsParm, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

						// When FORECAST_DURATION is null, it takes the BUDGETED_DURATION value,
						// just as in mode 0.
						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}
						else
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// Optional columns are added only when not DBNull and are otherwise left
						// out of the insert.
						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_MODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "BETA_VALUE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "WEEK", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "MONTH_END", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "EARNED_PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "EARNED_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["EARNED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ETC_DURATION"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "ETC_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ETC_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"] != DBNull.Value)
						{
							CSQLManager.MakeParm(ref oDsParm, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
						}

						// The statement is built from the table name and parameter set and queued
						// after any remove and update statements of this request.
						oSQL.Add(CSQLManager.GetSQL("WBS_TASK_RESOURCE_BOOKING", oDsParm));
						sUpdateStr = "New resource booking added.";
					}
				}

				// Every queued statement is handed to ExecuteSQL in the order it was added:
				// remove, then update, then add. A failure returns Failure and skips the log
				// entry.
				if (oDBManager.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
				{
					return ReturnValue;
				}

				// This is the only place Success is set. It happens before logging, so an
				// exception thrown by LogOperation still leaves Success as the result.
				ReturnValue = CEnumerator.ReturnCode.Success;

				// sUpdateStr stays empty when no section ran, for example with a mode other than 0
				// or 1, and then nothing is logged.
				if (sUpdateStr.Trim().Length > 0)
				{
					// The entry is logged against the resolved task id. On the no-task path that
					// is the TASK_ID returned by query 271, not the input value.
					LogOperation(CEnumerator.LogOperations.WBSUpdate, CEnumerator.Objects.WorkBreakdownStructure, iTaskId, 0, sUpdateStr);
				}
			}
			catch (Exception ex)
			{
				// The exception text becomes the argument of Info message 1. ReturnValue is left
				// as it was, which is Failure unless the throw came from LogOperation.
				oErrorData = new List<string>();
				oErrorData.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Info, 1, oErrorData), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
			}
			finally
			{
				// Finally also runs after every early return inside the try, so the Exit diagnosis
				// is recorded on every path.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiagnostics = null;
				oDBManager = null;
				oDsSelect = null;
				// Setting oDsInput to null only clears this method's own copy of the reference;
				// the caller's DataSet is untouched.
				oDsInput = null;
				oDsData = null;
				oDsParm = null;
				oSQL = null;
				oSqlData = null;
				oErrorData = null;
			}

			// This line is reached only after the catch block has run. Every return inside the try
			// exits earlier, though the finally block still runs first.
			return ReturnValue;
		}
	}
}
