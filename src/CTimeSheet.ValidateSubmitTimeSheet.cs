/*
 * Decides whether a set of time log entries may be submitted, and adds an error message to
 * moBaton.Messages for each rule that fails. The method first checks the input tables and resolves
 * who owns the submission, the user's calendar and the time sheet settings. It then runs the
 * checks that depend on submission mode: the per-date all-or-nothing rule, the weekly and daily
 * hour limits, and the week-completeness checks. After that it walks every SUBMIT_DTL row to check
 * its status, approver, activity, duration, day total and calendar week. It ends with
 * CanSubmitTimeSheet and the booking-code checks. Some failures return at once, while others only
 * clear blnFine, so several messages can build up before the final result is chosen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
namespace PelvaNix
{
	public partial class CTimeSheet
	{
		/// <summary>
		/// Validates a time sheet submission. It returns Success only when every check passes.
		/// Error text is added to moBaton.Messages, and rc stays Failure on any early return or
		/// exception.
		/// </summary>
		private CEnumerator.ReturnCode ValidateSubmitTimeSheet(DataSet oDsInput)
		{
			// The diagnostics object is created before the try block, so the End trigger in
			// finally can log even when an early return or an exception leaves the try.
			CDiagnostics objForLogDiagnostics = new CDiagnostics(roBaton: ref moBaton);
			// The database manager is assigned only after the two input checks pass. Every later
			// lookup, query and field read goes through this one instance.
			CDBManager objForDBManager;
			CUtility objForCUtility = null;
			// rc is set to Success in exactly one place, the final blnFine check. Every return
			// before that point reports the initial Failure.
			CEnumerator.ReturnCode rc;
			rc = CEnumerator.ReturnCode.Failure;
			DataSet oDs = null;
			DataSet oDsTemp = null;
			DataSet oDsTemp1 = null;
			DataSet oDsTemp2 = null;
			DataSet oDsTemp3 = null;
			DataSet oDsTemp4 = null;
			DataSet oDsTemp5 = null;
			DataSet oDsTemp8 = null;
			DataSet oDsTimeLogs = null;
			DataSet dsTimeSheetConfig = null;
			DataSet dsForTimeZoneIssue = null;
			DataSet dsTemp4 = null;
			DataSet dsTemp6 = null;
			DataSet dsTemp7 = null;
			DataSet oDs1 = null;
			DataSet oDs2 = null;
			DataSet dsForTimeZone = null;
			DateTime dtDateForEndDayCheck = default(DateTime);
			DateTime dtTimeLog = default(DateTime);
			DateTime date1 = default(DateTime);
			DateTime date2 = default(DateTime);
			DateTime dtTLDate = default(DateTime);
			DataTable dtDistDates = null;
			DataRow[] drRows = null;
			DataRow[] drTimeLogsIdsByDate = null;
			DataRow[] drStatusRows = null;
			DataRow[] drFiltered = null;
			DataRow[] drOpenDays = null;
			DataRow[] drMinMaxDate = null;
			DataRow[] drApprover = null;
			// blnFine collects failures that do not stop validation at once. A check that clears
			// it lets later checks add their own messages, and at the end it decides whether rc
			// becomes Success.
			bool blnFine = true;
			string strDays = string.Empty;
			string strForDownStream = string.Empty;
			string strParentLogInUserName = string.Empty;
			List<string> lstForCheckAdmin = null;
			List<string> lstSubParams = null;
			List<string> lstParams = null;
			// -1 marks "not read yet". iStat relies on this for the first loop row, and iOrderId
			// and iTLId are overwritten for each entry.
			int iOrderId = -1;
			int iStat = -1;
			int iTLId = -1;
			int iApp = 0;
			// Set to 1 only when SUBMIT_APPROVE_MODE is 2 or 3. In the entry loop it suppresses
			// the message for a missing general approver.
			int iAllowOvertimeRequest = 0;
			int iSubmitApproveMode = 0;
			// iNew and iNot are 0/1 flags derived from SUBMISSION_MODE. At most one of them is 1.
			int iNew = 0;
			int iNot = 0;
			// The calendar id can be resolved up to three times below: once for the hour limits,
			// once inside the mode 2 week checks, and once more before the entry loop. Each
			// resolution uses the same user lookup with a SYS_CONFIG fallback.
			int calendar_id = 0;
			int approvalcount = -1;
			int iTimeSheetWeekYear = -1;
			int iTSWeekNumber = -1;
			// iMaxValue and iMinValue stay -1 only until the config row is read. A missing row or
			// an empty field sets them to 0, which turns the matching hour limit off.
			int iMaxValue = -1;
			int iMinValue = -1;
			// If the config query returns no row, iHoliday, iOvertimeHoliday and
			// iValueforDailyLimit keep -1. This means holiday exclusion and the forced daily limit
			// are both off.
			int iHoliday = -1;
			int iOvertimeHoliday = -1;
			int iValueforDailyLimit = -1;
			decimal duration = 0;
			decimal decCalanderHrPerWeek = 0;
			decimal dHrDay = 0;
			decimal dHours = 0;
			decimal decSessionHr = 0;
			decimal decWeekHrWithoutHolyDay = 0;
			decimal hrWrkd = 0;
			bool forpreapprove = false;
			bool forpreapprovewithoutorder = false;
			string strTimeLogIds = string.Empty;
			string strTimeLogsDatewise = string.Empty;
			string strDateTimeLogIds = string.Empty;
			string strTSLoginName = string.Empty;
			bool blnNoSubItems = false;
			bool blnApp = false;
			bool blnNoActivity = false;
			bool blnERROR = false;
			bool blnHasPermission = false;
			// Only the week-year comparison in the mode 2 branch clears this flag. Once it is
			// false, the stricter unsaved-day and entry-count rules apply.
			bool boolForTSApprovalCheck = true;
			bool blnApproverFound = false;
			bool blnApproverFoundFirst = false;
			// Persists across entry rows. After the order-approver message has been added once,
			// later rows skip that message.
			bool blnAppLetmeSave = false;
			var objCExtendedUtility = new CTools(roBaton: ref moBaton);
			CMessage objCMessageForEndDay = null;
			int LogInEmpId = -1;
			int iOrdAppLevel = 0;
			int iIsFromResubmit = 0;
			int iIsOverTimeLogOnly = 0;
			// Nothing in this method assigns iTimeZone, so ValidateTimeLogBasedOnCalendarHrs
			// always receives -1.
			int iTimeZone = -1;
			int iApprovalLevel = 0;

			try
			{
				// Marks the start of the diagnosis. The matching End call sits in finally, so
				// every exit path closes it.
				objForLogDiagnostics.WrenchDiagnosis(trigger: CEnumerator.DiagnosisTrigger.Start);
				// The utility object turns the client time zone id into the UTC offset string.
				// Most of the queries below take that string as their last or third parameter.
				objForCUtility = new CUtility(roBaton: ref moBaton);
				// The input must hold at least two tables. INPUT_MAIN and SUBMIT_DTL are both read
				// below.
				if (oDsInput == null || oDsInput.Tables.Count < 2)
				{
					// Message 2 of the TimeSheet module is reported with no parameters. Because rc
					// is still Failure, the method returns it straight away.
					moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 2, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
					return rc;
				}

				// A Failure from the data check ends validation at once. No message is added here,
				// so any text the caller sees comes from that check itself.
				if (ValidateDataSubmitTimeSheet(oDsInput) == CEnumerator.ReturnCode.Failure)
				{
					rc = CEnumerator.ReturnCode.Failure;
					return rc;
				}

				objForDBManager = new CDBManager(ref moBaton);
				CSecurity objSecurity = new CSecurity(roBaton: ref moBaton);
				// The admin check uses object TimeSheet, id 14 and right Admin for the current
				// login. A grant is used only to skip the all-or-nothing per-date check below.
				if (objSecurity.CheckSecurity(CEnumerator.Objects.TimeSheet, 14, CEnumerator.TimeSheet.Security.Admin, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Granted)
				{
					blnHasPermission = true;
				}
				else
				{
					// A denied admin check is not a validation error here. The most recent message
					// is dropped so the denial does not reach the caller alongside the real
					// validation messages.
					moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
				}

				// NEED_AUTO_SUBMIT is read only when the column exists and its text is not empty.
				// Rows[0] is indexed directly, so INPUT_MAIN must contain at least one row.
				if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEED_AUTO_SUBMIT") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEED_AUTO_SUBMIT"].ToString().Length > 0)
					_ = int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEED_AUTO_SUBMIT"].ToString(), out iApp);

				// A DataRow cell is never null, so this test passes whenever the column exists. A
				// DBNull value turns into empty text, TryParse fails, and iIsFromResubmit becomes
				// 0.
				if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_FROM_RESUBMIT") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FROM_RESUBMIT"] != null)
					_ = int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FROM_RESUBMIT"].ToString(), out iIsFromResubmit);

				// The return code is not checked. iSubmitApproveMode starts at 0, so only values 2
				// and 3 read from the config change the approver handling.
				objForDBManager.GetFieldValue(TableName: "CONFIG_TIMESHEET", FieldName: "SUBMIT_APPROVE_MODE", FieldValue: ref iSubmitApproveMode, colNameValue: null);
				// Submit/approve modes 2 and 3 let entries without an approver pass, as checked at
				// the approver lookup below.
				if (iSubmitApproveMode == 2 || iSubmitApproveMode == 3)
				{
					iAllowOvertimeRequest = 1;
				}

				// The owner of the first entry's TL_ID is taken as the owner of the whole
				// submission.
				_ = int.TryParse(oDsInput.Tables["SUBMIT_DTL"].Rows[0]["TL_ID"].ToString(), out iTLId);

				oDsTemp = new DataSet();
				// The single TL_ID parameter selects the first entry's log row. LOGIN_NAME is then
				// read from TSHT_TIME_LOGS into strTSLoginName.
				_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "TL_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: iTLId.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
				if (objForDBManager.GetFieldValue(TableName: "TSHT_TIME_LOGS", FieldName: "LOGIN_NAME", FieldValue: ref strTSLoginName, colNameValue: oDsTemp) == CEnumerator.ReturnCode.Failure)
				{
					// Without an owner login, neither the user id lookup nor the ownership
					// comparisons below can work, so validation stops with message 84.
					moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 84, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
					return rc;
				}

				oDsTemp = new DataSet();
				// The owner's login, not the current user's, is used to find USER_ID. The result
				// in LogInEmpId is passed on only to the calendar-hours check.
				_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "LOGIN_NAME", oDataType: CEnumerator.DBManager.DataTypes.Text, strValue: strTSLoginName, oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
				if (objForDBManager.GetFieldValue(TableName: "USER_MSTR", FieldName: "USER_ID", FieldValue: ref LogInEmpId, colNameValue: oDsTemp) == CEnumerator.ReturnCode.Failure)
				{
					// The message comes from the Admin module, number 284. The method returns
					// Failure with no further checks.
					moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Admin, i: 284, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
					return rc;
				}

				// SUBMISSION_MODE is read into iOrdAppLevel and kept there. Later code tests it
				// again for the weekly check (value 2) and the daily check (values 0 and 1).
				objForDBManager.GetFieldValue(TableName: "CONFIG_TIMESHEET", FieldName: "SUBMISSION_MODE", FieldValue: ref iOrdAppLevel, colNameValue: null);
				// Submission mode 1 turns on pre-approval by order. Mode 2 turns on pre-approval
				// without an order. Any other value turns both off.
				if (iOrdAppLevel == 1)
				{
					iNew = 1;
				}
				else if (iOrdAppLevel == 2)
				{
					iNot = 1;
				}
				else
				{
					iNew = 0;
					iNot = 0;
				}

				// Pre-approval by order is on only when submission mode is 1.
				if (iNew == 1)
				{
					forpreapprove = true;
				}

				// Admins skip the all-or-nothing per-date check.
				if (forpreapprove && !blnHasPermission)
				{
					// Builds a comma-separated list of every input TL_ID in row order. For
					// example, rows with ids 5, 7 and 9 give "5,7,9".
					for (int iIndex = 0; iIndex < oDsInput.Tables["SUBMIT_DTL"].Rows.Count; iIndex++)
					{
						if (strTimeLogIds.Length == 0)
						{
							strTimeLogIds = oDsInput.Tables["SUBMIT_DTL"].Rows[iIndex]["TL_ID"].ToString();
						}
						else
						{
							strTimeLogIds += "," + oDsInput.Tables["SUBMIT_DTL"].Rows[iIndex]["TL_ID"].ToString();
						}
					}

					// Query 22 takes its parameters in this order: the id list, the current login,
					// then the UTC offset. The header list names the three columns that are read
					// from its result.
					lstSubParams = new List<string>();
					lstSubParams.Add(item: strTimeLogIds);
					lstSubParams.Add(item: moBaton.msLoginName.ToString());
					lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
					strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 22, forParams: lstSubParams), headerFields: "TL_DATE,STATUS,TL_ID");
					oDsTimeLogs = new DataSet();
					// The next steps use only the first table, and only when it has rows. An empty
					// result skips the all-or-nothing rule entirely.
					oDsTimeLogs = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
					if (oDsTimeLogs != null && oDsTimeLogs.Tables.Count > 0 && oDsTimeLogs.Tables[0].Rows.Count > 0)
					{
						dtDistDates = new DataTable();
						// DataView.ToTable with distinct set to true keeps one row per TL_DATE
						// value, so each date is examined once.
						dtDistDates = new DataView(table: oDsTimeLogs.Tables[0]).ToTable(distinct: true, columnNames: new string[] { "TL_DATE" });

						if (dtDistDates != null && dtDistDates.Rows.Count > 0)
						{
							for (int iIndex = 0; iIndex < dtDistDates.Rows.Count; iIndex++)
							{
								// Once one date fails the all-or-nothing rule, the remaining dates
								// are not examined, so message 46 is added at most once.
								if (!blnNoSubItems)
								{
									// The filter compares against a yyyy/MM/dd string, so TL_DATE
									// values that carry a time part will not match this equality
									// filter.
									drRows = oDsTimeLogs.Tables[0].Select(filterExpression: "TL_DATE ='" + Convert.ToDateTime(value: dtDistDates.Rows[iIndex]["TL_DATE"].ToString()).ToString(format: "yyyy/MM/dd") + "'");
									if (drRows != null && drRows.Length != 0)
									{
										// The list is cleared before it is rebuilt from drRows, so
										// it holds only the ids logged on the current date.
										strDateTimeLogIds = string.Empty;
										for (int iTempIndex = 0; iTempIndex < drRows.Length; iTempIndex++)
										{
											if (strDateTimeLogIds.Length == 0)
											{
												strDateTimeLogIds = drRows[iTempIndex]["TL_ID"].ToString();
											}
											else
											{
												strDateTimeLogIds += "," + drRows[iTempIndex]["TL_ID"].ToString();
											}
										}
									}

									if (strDateTimeLogIds.Length > 0)
									{
										// The IN filter selects the input rows whose TL_ID belongs
										// to this date. Comparing that count with drRows.Length
										// shows whether the date is only partly submitted.
										drTimeLogsIdsByDate = oDsInput.Tables["SUBMIT_DTL"].Select(filterExpression: "TL_ID IN(" + strDateTimeLogIds + ")");
										// Entries of one date are submitted all or nothing. If the
										// input holds some, but not all, of that date's logs (for
										// example 2 of 3), the submission is rejected.
										if (drTimeLogsIdsByDate != null && drTimeLogsIdsByDate.Length != 0 && drTimeLogsIdsByDate.Length != drRows.Length)
										{
											moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 46, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
											// Message 46 clears blnFine and sets blnNoSubItems,
											// but it does not return. Later checks still run and
											// can add their own messages.
											blnFine = false;
											blnNoSubItems = true;
										}
									}
								}
							}
						}
					}
				}

				strDays = string.Empty;
				oDsTemp2 = new DataSet();
				lstSubParams = new List<string>();
				// The calendar is resolved for the current login, not the owner. In query 51 of
				// the Radar module, only CALENDAR_ID is kept from the response.
				lstSubParams.Add(item: moBaton.msLoginName.ToString());
				strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.Radar, i: 51, forParams: lstSubParams), headerFields: "CALENDAR_ID");
				oDsTemp2 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
				if (oDsTemp2 != null && oDsTemp2.Tables.Count > 0 && oDsTemp2.Tables[0].Rows.Count > 0)
				{
					// The first row's CALENDAR_ID is used. A value that does not parse leaves
					// calendar_id at 0, which then triggers the SYS_CONFIG fallback.
					_ = int.TryParse(oDsTemp2.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out calendar_id);
				}
				// A calendar id below 1 falls back to the system default in SYS_CONFIG.
				if (calendar_id < 1)
				{
					_ = objForDBManager.GetFieldValue(TableName: "SYS_CONFIG", FieldName: "CALENDAR_ID", FieldValue: ref calendar_id, colNameValue: null);
				}
				oDsTemp = new DataSet();
				_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "CALENDAR_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: calendar_id.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
				// The return code is not checked here. dHrDay is later replaced by the per-date
				// hours in the daily check and re-read before the entry loop.
				_ = objForDBManager.GetFieldValue(TableName: "CALENDAR_MASTER", FieldName: "HOURS_DAY", FieldValue: ref dHrDay, colNameValue: oDsTemp);

				// Query 44 returns the time sheet settings row. Its first row supplies the limit
				// flags, the daily limit switch and the two holiday switches.
				strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 44);
				dsTimeSheetConfig = new DataSet();
				dsTimeSheetConfig = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
				if (dsTimeSheetConfig != null && dsTimeSheetConfig.Tables.Count > 0 && dsTimeSheetConfig.Tables[0].Rows.Count > 0)
				{
					if (dsTimeSheetConfig.Tables[0].Rows[0]["RESTRICT_TL_MORE_THAN_CALENDER_HRS"].ToString().Length > 0)
					{
						// Text that does not parse as a number also yields 0, because TryParse
						// sets its output to 0 on failure. For example, "1" enables the limit,
						// while "" or "x" leaves it off.
						_ = int.TryParse(dsTimeSheetConfig.Tables[0].Rows[0]["RESTRICT_TL_MORE_THAN_CALENDER_HRS"].ToString(), out iMaxValue);
					}
					else
					{
						iMaxValue = 0;
					}

					if (dsTimeSheetConfig.Tables[0].Rows[0]["RESTRICT_TL_LESS_THAN_CALENDER_HRS"].ToString().Length > 0)
					{
						_ = int.TryParse(dsTimeSheetConfig.Tables[0].Rows[0]["RESTRICT_TL_LESS_THAN_CALENDER_HRS"].ToString(), out iMinValue);
					}
					else
					{
						iMinValue = 0;
					}

					// These three flags stay at -1 only when the config query returns no row. A
					// DBNull cell parses to 0.
					_ = int.TryParse(dsTimeSheetConfig.Tables[0].Rows[0]["ENABLE_DAILY_WORK_HOUR_LIMIT"].ToString(), out iValueforDailyLimit);
					_ = int.TryParse(dsTimeSheetConfig.Tables[0].Rows[0]["DISALLOW_NORMAL_HOLIDAY_TIMELOG"].ToString(), out iHoliday);
					_ = int.TryParse(dsTimeSheetConfig.Tables[0].Rows[0]["DISALLOW_OVERTIME_HOLIDAY_TIMELOG"].ToString(), out iOvertimeHoliday);
				}
				else
				{
					// With no config row, both limits are 0, so the whole hour-limit block below
					// is skipped.
					iMinValue = 0;
					iMaxValue = 0;
				}

				// The weekly and daily limits run only when at least one of the two restrictions
				// is set to 1.
				if (iMaxValue == 1 || iMinValue == 1)
				{
					// The log query is rerun only when the pre-approve branch above did not
					// already build the id list and fetch the logs.
					if (strTimeLogIds.Length == 0 || oDsTimeLogs == null)
					{
						// This rebuild runs only when the pre-approve branch did not run or
						// fetched nothing, so strTimeLogIds is built from the input rows here.
						for (int iIndex = 0; iIndex < oDsInput.Tables["SUBMIT_DTL"].Rows.Count; iIndex++)
						{
							if (strTimeLogIds.Length == 0)
							{
								strTimeLogIds = oDsInput.Tables["SUBMIT_DTL"].Rows[iIndex]["TL_ID"].ToString();
							}
							else
							{
								strTimeLogIds += "," + oDsInput.Tables["SUBMIT_DTL"].Rows[iIndex]["TL_ID"].ToString();
							}
						}
						// Query 55 takes the id list, the current login and the UTC offset. Its
						// first table is then used in the same way as the query 22 result.
						lstSubParams = new List<string>();
						lstSubParams.Add(item: strTimeLogIds);
						lstSubParams.Add(item: moBaton.msLoginName.ToString());
						lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
						strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 55, forParams: lstSubParams);
						oDsTimeLogs = new DataSet();
						oDsTimeLogs = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
					}

					// Field<DateTime?> requires TL_DATE to be a DateTime column. Null dates are
					// skipped, and .Date removes the time part, so two logs on the same day count
					// as one date.
					if (oDsTimeLogs != null && oDsTimeLogs.Tables.Count > 0 && oDsTimeLogs.Tables[0].Rows.Count > 0)
					{
						string otlforgrid = string.Empty;
						DataSet ot = null;
						DateTime[] distinctDates = oDsTimeLogs.Tables[0].AsEnumerable()
		.Where(row => row.Field<DateTime?>("TL_DATE").HasValue)
		.Select(row => Convert.ToDateTime(row.Field<DateTime?>("TL_DATE")).Date)
		.Distinct()
		.ToArray();

						if (strTimeLogIds.Length > 0)
						{
							// IsOverTimeLogOnly writes its answer into iIsOverTimeLogOnly. The
							// answer stays 0 when no ids exist, and 0 means the limits are
							// checked.
							IsOverTimeLogOnly(sTlIds: strTimeLogIds, IsOverTimeLogOnly: ref iIsOverTimeLogOnly);
						}

						// Entries that are all overtime are exempt from the weekly and daily hour
						// limits.
						if (iIsOverTimeLogOnly == 0)
						{
							// The weekly totals are checked only in submission mode 2. The daily
							// check below uses its own condition.
							if (iOrdAppLevel == 2)
							{
								// Query 132 takes its parameters in this order: ids, UTC offset,
								// login, calendar. The order differs from the other queries, so
								// keep it when editing.
								lstSubParams = new List<string>();
								lstForCheckAdmin = new List<string>();
								lstSubParams.Add(item: strTimeLogIds);
								lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
								lstSubParams.Add(item: moBaton.msLoginName);
								lstSubParams.Add(item: calendar_id.ToString());
								lstForCheckAdmin.Add(item: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 132, forParams: lstSubParams));
								ot = new DataSet();
								ot = objForDBManager.GetData(sSqlI: lstForCheckAdmin, bDistinct: false);
								if (ot != null && ot.Tables.Count > 0 && ot.Tables[0].Rows.Count > 0)
								{
									// Field<string> requires TL_ID to be a string column in the
									// query 132 result. The distinct ids are joined with commas,
									// for example "12,15".
									otlforgrid = string.Join(separator: ",", values: ot.Tables[0].AsEnumerable()
									   .Select(X => X.Field<string>("TL_ID")).Distinct().ToList());
								}
								lstSubParams = new List<string>();
								lstForCheckAdmin = new List<string>();
								if (otlforgrid.Length > 0)
								{
									// Extra log ids returned by query 132 are appended so the
									// weekly total covers the whole week, not only the rows being
									// submitted.
									lstSubParams.Add(item: strTimeLogIds + "," + otlforgrid);
								}
								else
								{
									lstSubParams.Add(item: strTimeLogIds);
								}
								lstSubParams.Add(item: calendar_id.ToString());
								lstSubParams.Add(item: moBaton.msLoginName);
								lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
								// Query 123 takes the extended id list, the calendar, the login
								// and the offset. It is sent in the same batch as query 122.
								lstForCheckAdmin.Add(item: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 123, forParams: lstSubParams));

								lstSubParams = new List<string>();
								lstSubParams.Add(item: strTimeLogIds);
								lstSubParams.Add(item: calendar_id.ToString());
								lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
								// Both statements go to the database in one GetData call. The code
								// reads Tables[0] for DURATION and Tables[1] for the calendar
								// hours, matching the order in which the statements were added.
								lstForCheckAdmin.Add(item: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 122, forParams: lstSubParams));
								dsTemp4 = new DataSet();
								dsTemp4 = objForDBManager.GetData(sSqlI: lstForCheckAdmin, bDistinct: false);
								// Both result tables, weekly durations and calendar hours, must
								// return rows. Otherwise message 46 is added and the submission is
								// marked as failed.
								if (dsTemp4 == null || dsTemp4.Tables.Count == 0 || dsTemp4.Tables[0].Rows.Count == 0 || dsTemp4.Tables.Count < 1 || dsTemp4.Tables[1].Rows.Count == 0)
								{
									moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 46, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
									blnFine = false;
									blnNoSubItems = true;
								}
								string weekid = string.Empty;
								// Each distinct non-null WEEK_YEAR in the duration table is
								// checked once. Rows without a week value are ignored.
								int[] weeks = dsTemp4.Tables[0].AsEnumerable()
      .Where(row => row.Field<int?>("WEEK_YEAR").HasValue)
      .Select(row => row.Field<int?>("WEEK_YEAR").Value)
      .Distinct().ToArray();
								for (int k = 0; k < weeks.Length; k++)
								{
									weekid = weeks[k].ToString();
									// Only the first matching row's DURATION is used. If a week
									// has no row here, duration keeps the value parsed for the
									// previous week, or 0 for the first week.
									drFiltered = dsTemp4.Tables[0].Select(filterExpression: "WEEK_YEAR = '" + weekid + "'");
									if (drFiltered != null && drFiltered.Length != 0)
									{
										_ = decimal.TryParse(s: drFiltered[0]["DURATION"].ToString(), result: out duration);
									}
									drFiltered = dsTemp4.Tables[1].Select(filterExpression: "WEEK_YEAR = '" + weekid + "'");
									if (drFiltered != null && drFiltered.Length != 0)
									{
										// hoursWeek starts as the full calendar week and switches
										// to the holiday-free hours only when holiday logging is
										// disallowed.
										decimal hoursWeek = 0;
										_ = decimal.TryParse(s: drFiltered[0]["CM_HOURS"].ToString(), result: out decCalanderHrPerWeek);
										_ = decimal.TryParse(s: drFiltered[0]["SESSION_HOURS"].ToString(), result: out decSessionHr);
										_ = decimal.TryParse(s: drFiltered[0]["WEEK_HOURS_WITHOUT_HOLLYDAY"].ToString(), result: out decWeekHrWithoutHolyDay);
										hoursWeek = decCalanderHrPerWeek;
										// When holiday logging is disallowed, the weekly target
										// excludes holiday hours. For example, a 40 h calendar
										// week with one 8 h holiday gives a target of 32 h.
										if (iHoliday == 1)
										{
											hoursWeek = decWeekHrWithoutHolyDay;
										}
										// With only the minimum limit on, each week must reach the
										// target. For example, 30 h logged against a 32 h target
										// fails with message 171.
										if (iMaxValue == 0 && iMinValue == 1)
										{
											if (duration >= hoursWeek)
											{
												// continue moves on to the next week. The method
												// returns only when a week fails.
												continue;
											}
											else
											{
												lstParams = new List<string>();
												lstParams.Add(item: hoursWeek.ToString());
												moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 171, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
												return rc;
											}
										}
										else if (iMaxValue == 1 && iMinValue == 0)
										{
											// The maximum is always measured against the full
											// calendar week, whatever iHoliday says. For example,
											// 42 h logged against a 40 h week fails with message
											// 172, and "40" is passed as the parameter.
											if (duration <= decCalanderHrPerWeek)
											{
												continue;
											}
											else
											{
												lstParams = new List<string>();
												lstParams.Add(item: decCalanderHrPerWeek.ToString());
												moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 172, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
												return rc;
											}
										}
										else if (iMaxValue == 1 && iMinValue == 1)
										{
											// With both limits on and holidays excluded, the total
											// must lie between the week without holidays and the
											// full week. For example, with limits of 32 and 40, 35
											// h passes and 41 h fails.
											if (iHoliday == 1)
											{
												if (duration >= decWeekHrWithoutHolyDay && duration <= decCalanderHrPerWeek)
												{
													continue;
												}
												lstParams = new List<string>();
												// Message 173 reports a single exact value and 174
												// reports a range. They are chosen by whether both
												// bounds are equal.
												if (hoursWeek == decCalanderHrPerWeek)
												{
													lstParams.Add(item: hoursWeek.ToString());
													moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 173, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
												}
												else
												{
													lstParams.Add(item: hoursWeek.ToString());
													lstParams.Add(item: decCalanderHrPerWeek.ToString());
													moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 174, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
												}
												return rc;
											}
											else
											{
												// With both limits on and holidays counted, the
												// weekly total must match the calendar hours
												// exactly.
												if (duration == hoursWeek)
												{
													continue;
												}
												lstParams = new List<string>();
												lstParams.Add(item: hoursWeek.ToString());
												moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 173, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
												return rc;
											}
										}
									}
								}
							}

							// The daily check runs for submission modes 0 and 1, or whenever the
							// daily work hour limit is enabled.
							if (iOrdAppLevel == 1 || iOrdAppLevel == 0 || iValueforDailyLimit == 1)
							{
								// Each distinct calendar date from the fetched logs is checked on
								// its own. The first date that fails ends validation.
								for (int _index = 0; _index < distinctDates.Length; _index++)
								{
									dtTimeLog = distinctDates[_index].Date;
									// The range from midnight up to, but not including, the next
									// midnight catches every log of that date whatever its time
									// part.
									drFiltered = oDsTimeLogs.Tables[0].Select(filterExpression: "TL_DATE >= '" + dtTimeLog + "' AND TL_DATE < '" + dtTimeLog.AddDays(1).ToString() + "'");
									if (drFiltered != null && drFiltered.Length != 0)
									{
										// The id list is cleared for each date, so it holds only
										// the ids of logs that fall within this date's range.
										strTimeLogsDatewise = string.Empty;
										for (int iTempIndex = 0; iTempIndex < drFiltered.Length; iTempIndex++)
										{
											if (strTimeLogsDatewise.Length == 0)
											{
												strTimeLogsDatewise = drFiltered[iTempIndex]["TL_ID"].ToString();
											}
											else
											{
												strTimeLogsDatewise += "," + drFiltered[iTempIndex]["TL_ID"].ToString();
											}
										}
										lstForCheckAdmin = new List<string>();
										lstSubParams = new List<string>();
										if (strTimeLogsDatewise.Length > 0)
										{
											iIsOverTimeLogOnly = 0;
											// Each date is checked on its own, so a day holding
											// only overtime skips the daily limit even when other
											// days do not.
											IsOverTimeLogOnly(sTlIds: strTimeLogsDatewise, IsOverTimeLogOnly: ref iIsOverTimeLogOnly);
											if (iIsOverTimeLogOnly == 0)
											{
												// Query 66 takes the login, the date as yyyy/MM/dd
												// in invariant culture, the day's ids and the
												// offset. Its result is expected in Tables[0] with
												// DURATION.
												lstSubParams.Add(item: moBaton.msLoginName);
												lstSubParams.Add(item: dtTimeLog.ToString(format: "yyyy/MM/dd", provider: System.Globalization.CultureInfo.InvariantCulture));
												lstSubParams.Add(item: strTimeLogsDatewise);
												lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
												lstForCheckAdmin.Add(item: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 66, forParams: lstSubParams));

												lstSubParams = new List<string>();
												// Query 121 takes the day's ids, the calendar and
												// the offset. Its HOURS_DAY is read from Tables[1]
												// of the combined result.
												lstSubParams.Add(item: strTimeLogsDatewise);
												lstSubParams.Add(item: calendar_id.ToString());
												lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
												lstForCheckAdmin.Add(item: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 121, forParams: lstSubParams));
												dsForTimeZoneIssue = new DataSet();
												dsForTimeZoneIssue = objForDBManager.GetData(sSqlI: lstForCheckAdmin, bDistinct: false);
												if (dsForTimeZoneIssue != null && dsForTimeZoneIssue.Tables.Count > 0 && dsForTimeZoneIssue.Tables[0].Rows.Count > 0)
												{
													// If the first table has no row, hrWrkd keeps the
													// value from the previous date, or 0 for the first
													// date.
													_ = decimal.TryParse(s: dsForTimeZoneIssue.Tables[0].Rows[0]["DURATION"].ToString(), result: out hrWrkd);
												}
												if (dsForTimeZoneIssue != null && dsForTimeZoneIssue.Tables.Count > 1 && dsForTimeZoneIssue.Tables[1].Rows.Count > 0)
												{
													// Likewise, dHours keeps its previous value,
													// starting at 0, when the second table is empty.
													// dHrDay is then copied from it.
													_ = decimal.TryParse(s: dsForTimeZoneIssue.Tables[1].Rows[0]["HOURS_DAY"].ToString(), result: out dHours);
												}

												if (iOrdAppLevel == 1 || iOrdAppLevel == 0 || iValueforDailyLimit == 1)
												{
													// This condition repeats the enclosing one, so the
													// per-date calendar hours from query 121 always
													// replace the HOURS_DAY value read earlier.
													dHrDay = dHours;
												}

												// A day whose calendar hours are zero, such as a
												// non-working day, is not held to any daily limit.
												if (dHrDay > 0.0M)
												{
													if (iMaxValue == 0 && iMinValue == 1)
													{
														// With only the minimum on, a day must reach its
														// calendar hours. For example, 6.5 worked against
														// 8.00 fails, and message 110 shows "8:00".
														if (hrWrkd >= dHrDay)
														{
															// continue moves on to the next date, so the
															// remaining dates are still checked.
															continue;
														}
														else
														{
															lstParams = new List<string>();
															// The hours are shown in the message with ':' in
															// place of '.'. For example, a decimal of 7.50 is
															// displayed as "7:50".
															lstParams.Add(item: dHrDay.ToString().Replace(".", ":"));
															moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 110, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
															return rc;
														}
													}
													else if (iMaxValue == 1 && iMinValue == 0)
													{
														// With only the maximum on, a day must not exceed
														// its calendar hours. For example, 9.25 against 8.00
														// fails with message 111, which shows "8:00".
														if (hrWrkd <= dHrDay)
														{
															continue;
														}
														else
														{
															lstParams = new List<string>();
															lstParams.Add(item: dHrDay.ToString().Replace(".", ":"));
															moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 111, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
															return rc;
														}
													}
													else if (iMaxValue == 1 && iMinValue == 1)
													{
														// With both limits on, each day must match the
														// calendar hours exactly. For example, 8.00 against
														// 8.00 passes and 7.75 fails with message 112.
														if (hrWrkd == dHrDay)
														{
															continue;
														}
														lstParams = new List<string>();
														lstParams.Add(item: dHrDay.ToString().Replace(".", ":"));
														moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 112, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
														return rc;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}

				// Pre-approval without an order is on only in submission mode 2, the same mode
				// that ran the weekly check above.
				if (iNot == 1)
				{
					forpreapprovewithoutorder = true;
				}

				if (forpreapprovewithoutorder)
				{
					// The week-based checks below apply only when users submit their own time
					// sheet.
					if (strTSLoginName.ToUpper() == moBaton.msLoginName.ToUpper())
					{
						// The calendar is looked up again only when no valid id was found earlier.
						if (calendar_id < 1)
						{
							// This repeats the user calendar lookup and the SYS_CONFIG fallback
							// used earlier, but runs only if calendar_id is still below 1.
							strDays = string.Empty;
							oDsTemp2 = new DataSet();
							lstSubParams = new List<string>();
							lstSubParams.Add(item: moBaton.msLoginName.ToString());
							strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.Radar, i: 51, forParams: lstSubParams), headerFields: "CALENDAR_ID");
							oDsTemp2 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
							if (oDsTemp2 != null && oDsTemp2.Tables.Count > 0 && oDsTemp2.Tables[0].Rows.Count > 0)
							{
								_ = int.TryParse(oDsTemp2.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out calendar_id);
							}

							if (calendar_id < 1)
							{
								_ = objForDBManager.GetFieldValue(TableName: "SYS_CONFIG", FieldName: "CALENDAR_ID", FieldValue: ref calendar_id, colNameValue: null);
							}
						}

						for (int iIndex = 0; iIndex < oDsInput.Tables["SUBMIT_DTL"].Rows.Count; iIndex++)
						{
							if (strTimeLogIds.Length == 0)
							{
								strTimeLogIds = oDsInput.Tables["SUBMIT_DTL"].Rows[iIndex]["TL_ID"].ToString();
							}
							else
							{
								strTimeLogIds += "," + oDsInput.Tables["SUBMIT_DTL"].Rows[iIndex]["TL_ID"].ToString();
							}
						}
						strDays = string.Empty;
						// Query 35 takes the id list, the calendar and the UTC offset. Only its
						// row count is examined.
						dsTemp6 = new DataSet();
						lstSubParams = new List<string>();
						lstSubParams.Add(item: strTimeLogIds);
						lstSubParams.Add(item: calendar_id.ToString());
						lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
						strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 35, forParams: lstSubParams);
						dsTemp6 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
						// Query 35 must return at most one row. Two or more rows reject the
						// submission with message 59.
						if (dsTemp6 != null && dsTemp6.Tables.Count > 0 && dsTemp6.Tables[0].Rows.Count > 0 && dsTemp6.Tables[0].Rows.Count > 1)
						{
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 59, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							return rc;
						}

						lstForCheckAdmin = new List<string>();
						// Two statements, 36 then 34, are run in one batch with the same
						// parameters: the first entry's TL_ID, the calendar, the login and the
						// offset. The code reads their results as Tables[0] and Tables[1].
						oDsTemp5 = new DataSet();
						lstSubParams = new List<string>();
						lstSubParams.Add(item: iTLId.ToString());
						lstSubParams.Add(item: calendar_id.ToString());
						lstSubParams.Add(item: moBaton.msLoginName.ToString());
						lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
						lstForCheckAdmin.Add(item: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 36, forParams: lstSubParams));
						lstSubParams = new List<string>();
						lstSubParams.Add(item: iTLId.ToString());
						lstSubParams.Add(item: calendar_id.ToString());
						lstSubParams.Add(item: moBaton.msLoginName.ToString());
						lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
						lstForCheckAdmin.Add(item: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 34, forParams: lstSubParams));
						oDsTemp5 = objForDBManager.GetData(sSqlI: lstForCheckAdmin, bDistinct: false);
						if (oDsTemp5 != null && oDsTemp5.Tables.Count > 0 && oDsTemp5.Tables[0].Rows.Count > 0)
						{
							// The week year comes from the first row of the first table. If the
							// value does not parse, it is 0.
							_ = int.TryParse(oDsTemp5.Tables[0].Rows[0]["WEEK_YEAR"].ToString(), out iTimeSheetWeekYear);
							dsTemp6 = new DataSet();
							lstSubParams = new List<string>();
							lstSubParams.Add(item: calendar_id.ToString());
							// Query 37 takes only the calendar id and supplies WEEK_NUMBER. An
							// empty result leaves iTSWeekNumber at -1.
							strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 37, forParams: lstSubParams);
							dsTemp6 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
							if (dsTemp6 != null && dsTemp6.Tables.Count > 0 && dsTemp6.Tables[0].Rows.Count > 0)
							{
								_ = int.TryParse(dsTemp6.Tables[0].Rows[0]["WEEK_NUMBER"].ToString(), out iTSWeekNumber);
							}
							// Week year 1, or a week year equal to the calendar's week number,
							// keeps the approval check on. Any other value turns on the stricter
							// checks below.
							if (iTimeSheetWeekYear != 1 && iTimeSheetWeekYear != iTSWeekNumber)
							{
								// For example, week year 5 with week number 4 turns the check off.
								// Week year 1, or week year 4 with week number 4, leaves it on.
								boolForTSApprovalCheck = false;
							}
							if (!boolForTSApprovalCheck)
							{
								// When the check is off, a row without a TL_ID means an unsaved
								// day in the week, and that blocks submission.
								drStatusRows = oDsTemp5.Tables[0].Select(filterExpression: "TL_ID IS NULL");
								if (drStatusRows.Length != 0)
								{
									moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 51, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
									return rc;
								}
							}

							drStatusRows = null;
							// The second table is tested for STATUS 0 or 3. Whether every row
							// matches, only some, or none decides which of the three branches
							// below runs.
							drStatusRows = oDsTemp5.Tables[1].Select(filterExpression: "STATUS = 0 OR STATUS = 3");
							if (drStatusRows.Length != 0)
							{
								// This branch is taken only when every row in the second table has
								// status 0 or 3.
								if (drStatusRows.Length == oDsTemp5.Tables[1].Rows.Count)
								{
									// DAY_STATUS 0 rows count as open days. Any open day skips the
									// weekly total and its calendar reads.
									drOpenDays = oDsTemp5.Tables[1].Select(filterExpression: "DAY_STATUS = 0");
									// When the check is off, the input must contain exactly as
									// many entries as the week holds.
									if (!boolForTSApprovalCheck && oDsInput.Tables["SUBMIT_DTL"].Rows.Count != oDsTemp5.Tables[1].Rows.Count)
									{
										moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 54, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
										return rc;
									}
									// The weekly total is computed only when no day is open and
									// both tables cover the same number of rows.
									if (drOpenDays.Length < 1 && oDsTemp5.Tables[1].Rows.Count == oDsTemp5.Tables[0].Rows.Count)
									{
										// In a DataTable filter, MIN(TL_DATE) is an aggregate over
										// the whole column, so this selects the row or rows
										// holding the earliest date. Only the first match is used.
										drMinMaxDate = oDsTemp5.Tables[0].Select(filterExpression: "TL_DATE = MIN(TL_DATE)");
										if (drMinMaxDate != null && drMinMaxDate.Length != 0)
										{
											// If the date does not parse, date1 and date2 stay at
											// DateTime's default and are still passed to query 49.
											_ = DateTime.TryParse(s: drMinMaxDate[0]["TL_DATE"].ToString(), result: out date1);
										}

										drMinMaxDate = oDsTemp5.Tables[0].Select(filterExpression: "TL_DATE = MAX(TL_DATE)");
										if (drMinMaxDate != null && drMinMaxDate.Length != 0)
										{
											_ = DateTime.TryParse(s: drMinMaxDate[0]["TL_DATE"].ToString(), result: out date2);
										}

										lstSubParams = new List<string>();
										lstSubParams.Add(item: moBaton.msLoginName);
										lstSubParams.Add(item: date1.ToString(format: "yyyy/MM/dd", provider: System.Globalization.CultureInfo.InvariantCulture));
										lstSubParams.Add(item: date2.ToString(format: "yyyy/MM/dd", provider: System.Globalization.CultureInfo.InvariantCulture));
										lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
										// Query 49 takes the login, the first and last dates in
										// invariant yyyy/MM/dd form, and the offset. An empty
										// result stops validation with Common message 26.
										strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 49, forParams: lstSubParams);
										oDs1 = new DataSet();
										oDs1 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
										if (oDs1 == null || oDs1.Tables.Count < 1 || oDs1.Tables[0].Rows.Count == 0)
										{
											moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Common, i: 26, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
											return rc;
										}
										_ = decimal.TryParse(s: oDs1.Tables[0].Rows[0]["DURATION"].ToString(), result: out duration);
										oDsTemp = new DataSet();
										_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "CALENDAR_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: calendar_id.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
										// A failed HOURS_WEEK read from CALENDAR_MASTER for the
										// chosen calendar stops validation with Radar message 415.
										if (objForDBManager.GetFieldValue(TableName: "CALENDAR_MASTER", FieldName: "HOURS_WEEK", FieldValue: ref decCalanderHrPerWeek, colNameValue: oDsTemp) == CEnumerator.ReturnCode.Failure)
										{
											moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Radar, i: 415, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
											return rc;
										}
									}
									oDsTemp = new DataSet();
									_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "CALENDAR_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: calendar_id.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
									// HOURS_DAY is re-read for the same calendar. This read is
									// done whenever the all-open branch is taken, whether or not
									// the weekly total was computed.
									if (objForDBManager.GetFieldValue(TableName: "CALENDAR_MASTER", FieldName: "HOURS_DAY", FieldValue: ref dHrDay, colNameValue: oDsTemp) == CEnumerator.ReturnCode.Failure)
									{
										moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Radar, i: 415, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
										return rc;
									}
								}
								else
								{
									drStatusRows = null;
									// If only some rows in the second table have status 0 or 3,
									// the calendar day hours are still checked for readability
									// when the first table has any status -1, 0 or 3.
									drStatusRows = oDsTemp5.Tables[0].Select(filterExpression: "STATUS = -1 OR STATUS = 0 OR STATUS = 3");
									if (drStatusRows.Length != 0)
									{
										oDsTemp = new DataSet();
										_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "CALENDAR_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: calendar_id.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
										if (objForDBManager.GetFieldValue(TableName: "CALENDAR_MASTER", FieldName: "HOURS_DAY", FieldValue: ref dHrDay, colNameValue: oDsTemp) == CEnumerator.ReturnCode.Failure)
										{
											moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Radar, i: 415, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
											return rc;
										}
									}
								}
							}
							else
							{
								drStatusRows = null;
								// If no row in the second table has status 0 or 3, the calendar
								// read happens only when the first table contains a status -1 row.
								drStatusRows = oDsTemp5.Tables[0].Select(filterExpression: "STATUS = -1");
								if (drStatusRows.Length != 0)
								{
									oDsTemp = new DataSet();
									_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "CALENDAR_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: calendar_id.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
									if (objForDBManager.GetFieldValue(TableName: "CALENDAR_MASTER", FieldName: "HOURS_DAY", FieldValue: ref dHrDay, colNameValue: oDsTemp) == CEnumerator.ReturnCode.Failure)
									{
										moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Radar, i: 415, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
										return rc;
									}
								}
							}
						}
					}

					// The calendar-hours check uses the date of the first submitted entry and the
					// owner's login.
					_ = int.TryParse(oDsInput.Tables["SUBMIT_DTL"].Rows[0]["TL_ID"].ToString(), out iTLId);
					// The TL_DATE lookup filters by both the first entry's TL_ID and the owner
					// login. If that lookup fails, the calendar-hours check is skipped without a
					// message.
					oDsTemp = new DataSet();
					_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "TL_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: oDsInput.Tables["SUBMIT_DTL"].Rows[0]["TL_ID"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
					_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "LOGIN_NAME", oDataType: CEnumerator.DBManager.DataTypes.Text, strValue: strTSLoginName, oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
					if (objForDBManager.GetFieldValue(TableName: "TSHT_TIME_LOGS", FieldName: "TL_DATE", FieldValue: ref dtTLDate, colNameValue: oDsTemp) == CEnumerator.ReturnCode.Success)
					{
						// The literal arguments are passed unchanged. A failure from this check
						// ends validation immediately.
						if (ValidateTimeLogBasedOnCalendarHrs(0M, LogInEmpId, dtTLDate, 3, 0, iTimeZone) == CEnumerator.ReturnCode.Failure)
						{
							return rc;
						}
					}
				}

				if (!oDsInput.Tables["SUBMIT_DTL"].Columns.Contains("STATUS"))
				{
					// The STATUS column is added when it is missing, so the loop below can write
					// each entry's stored status back into the input.
					oDsInput.Tables["SUBMIT_DTL"].Columns.Add("STATUS", typeof(int));
				}

				// The calendar is resolved a third time, again for the current login. Unlike the
				// earlier reads, a failure to read HOURS_DAY here returns at once.
				strDays = string.Empty;
				oDsTemp2 = new DataSet();
				lstSubParams = new List<string>();
				lstSubParams.Add(item: moBaton.msLoginName.ToString());
				strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.Radar, i: 51, forParams: lstSubParams), headerFields: "CALENDAR_ID");
				oDsTemp2 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
				if (oDsTemp2 != null && oDsTemp2.Tables.Count > 0 && oDsTemp2.Tables[0].Rows.Count > 0)
				{
					_ = int.TryParse(oDsTemp2.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out calendar_id);
				}
				// The calendar falls back to the system default when the user has no calendar with
				// an id of 1 or more.
				if (calendar_id < 1)
				{
					_ = objForDBManager.GetFieldValue(TableName: "SYS_CONFIG", FieldName: "CALENDAR_ID", FieldValue: ref calendar_id, colNameValue: null);
				}
				oDsTemp = new DataSet();
				_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "CALENDAR_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: calendar_id.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
				// If the calendar row cannot be read, validation stops before the per-entry
				// checks.
				if (objForDBManager.GetFieldValue(TableName: "CALENDAR_MASTER", FieldName: "HOURS_DAY", FieldValue: ref dHrDay, colNameValue: oDsTemp) == CEnumerator.ReturnCode.Failure)
				{
					moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Radar, i: 415, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
					return rc;
				}

				// The per-entry flags are reset on every row. blnApp, blnAppLetmeSave,
				// blnNoActivity and blnERROR persist across rows so each of their messages appears
				// only once.
				for (int iIndex = 0; iIndex < oDsInput.Tables["SUBMIT_DTL"].Rows.Count; iIndex++)
				{
					iApprovalLevel = 0;
					approvalcount = 0;
					blnApproverFound = false;
					blnApproverFoundFirst = false;
					// iTLId is overwritten for each row. After the loop it holds the id of the
					// last row processed, including the row on which the loop stopped.
					_ = int.TryParse(oDsInput.Tables["SUBMIT_DTL"].Rows[iIndex]["TL_ID"].ToString(), out iTLId);
					lstSubParams = new List<string>();
					lstSubParams.Add(item: iTLId.ToString());
					lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
					// Query 131 takes the entry's TL_ID and the UTC offset. Only TL_DATE,
					// LOGIN_NAME, STATUS, ORDER_ID and ACTIVITY_ID are kept from the response.
					strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 131, forParams: lstSubParams), headerFields: "TL_DATE,LOGIN_NAME,STATUS,ORDER_ID,ACTIVITY_ID");
					oDs = new DataSet();
					oDs = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
					if (oDs == null || oDs.Tables.Count < 1)
					{
						// A missing result table is reported as Common message 26. This is
						// separate from an empty table, which the next check handles.
						moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Common, i: 26, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
						return rc;
					}

					// A TL_ID that no longer returns a row fails the whole submission.
					if (oDs.Tables[0].Rows.Count < 1)
					{
						lstParams = new List<string>();
						lstParams.Add(item: "Time Sheet");
						moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 1, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
						return rc;
					}

					// iStat has not been read for this row yet, so it still holds the previous
					// row's status. On the first row it is -1, so this ownership check is skipped.
					if (iStat == 0 || iStat == 3)
					{
						// strTSLoginName may already have been replaced by an earlier row's owner
						// at the order lookup. The comparison therefore uses the most recent order
						// owner, not always the first entry's owner.
						if (!strTSLoginName.ToUpper().Equals(moBaton.msLoginName.ToUpper()))
						{
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 77, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							return rc;
						}
					}
					// Renaming the result table to INPUT_MAIN lets the lines below address it by
					// name.
					oDs.Tables[0].TableName = "INPUT_MAIN";
					_ = int.TryParse(oDs.Tables["INPUT_MAIN"].Rows[0]["STATUS"].ToString(), out iStat);
					// The status read from the database is written back into the input row, so the
					// caller sees each entry's stored state.
					oDsInput.Tables["SUBMIT_DTL"].Rows[iIndex]["STATUS"] = iStat;
					_ = int.TryParse(oDs.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
					// strForDownStream holds this entry's owner. It is passed to the general
					// approver query, query 55 and query 8.
					strForDownStream = oDs.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString();
					// Once one row has failed for a missing general approver, blnApp is true and
					// later rows skip this lookup.
					if (!blnApp)
					{
						if (iStat == 0 || iStat == 3)
						{
							// An entry without an order needs a general approver from query 5,
							// which is called with order "0".
							if (iOrderId <= 0)
							{
								lstSubParams = new List<string>();
								lstSubParams.Add(item: strForDownStream);
								lstSubParams.Add(item: "0");
								// Query 5 is called with the owner and "0" to ask for a general
								// approver. The APPROVER column of the first row decides the
								// outcome.
								strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 5, forParams: lstSubParams), headerFields: "APPROVER");
								oDsTemp1 = new DataSet();
								oDsTemp1 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
								if (oDsTemp1 == null || oDsTemp1.Tables.Count < 1)
								{
									moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Common, i: 26, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
									blnFine = false;
								}

								// oDsTemp1 is read here even on the path where it was reported as
								// empty.
								if (oDsTemp1.Tables[0].Rows.Count < 1 || oDsTemp1.Tables[0].Rows[0]["APPROVER"].ToString().Length == 0)
								{
									// In submit/approve modes 2 and 3, a missing approver is
									// allowed. This is what iAllowOvertimeRequest tracks.
									if (iAllowOvertimeRequest == 0)
									{
										// Mode 2 or 3 skips this message. Otherwise the text of
										// message 23 is fetched so the prefix can be placed in
										// front of it.
										objCMessageForEndDay = CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 23, forParams: null, subId: 1);
										// The fixed prefix is placed in front of the text of
										// message 23.
										objCMessageForEndDay.Text = "Failed to submit." + (string)objCMessageForEndDay;
										moBaton.Messages.Add(MessageText: objCMessageForEndDay, MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
										blnFine = false;
										blnApp = true;
									}
								}
							}
						}
					}
					// Any positive order id triggers the order-specific approver lookup, whatever
					// the entry's status.
					if (iOrderId > 0)
					{
						// strTSLoginName is replaced with the entry's owner. Later comparisons
						// against the current login use this value.
						strTSLoginName = oDs.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString();
						strDays = string.Empty;
						lstSubParams = new List<string>();
						lstSubParams.Add(item: strTSLoginName.ToString());
						lstSubParams.Add(item: iOrderId.ToString());
						// Query 5 now takes the owner and the order id. Only rows whose ORDER_ID
						// equals this order count as a found approver.
						strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 5, forParams: lstSubParams), headerFields: "APPROVER,ORDER_ID");
						dsTemp7 = new DataSet();
						dsTemp7 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
						if (dsTemp7 != null && dsTemp7.Tables.Count > 0 && dsTemp7.Tables[0].Rows.Count > 0)
						{
							drApprover = dsTemp7.Tables[0].Select(filterExpression: "ORDER_ID = " + iOrderId + "");
							if (drApprover != null && drApprover.Length != 0)
							{
								blnApproverFound = true;
							}
						}

						oDsTemp = new DataSet();
						_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "ORDER_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: iOrderId.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
						// iApprovalLevel is reset to 0 at the top of each row, and the return code
						// of this read is not checked.
						_ = objForDBManager.GetFieldValue(TableName: "ORDER_SETTINGS", FieldName: "TIMESHEET_APPROVAL_LEVEL", FieldValue: ref iApprovalLevel, colNameValue: oDsTemp);

						// An approval level other than 0 or 1 sets approvalcount to 1, which lets
						// entries with status 1 pass further down.
						if (iApprovalLevel != 0 && iApprovalLevel != 1)
						{
							// For example, an approval level of 2 gives approvalcount 1, while
							// levels 0 and 1 leave it at 0. The value is reset to 0 for each row.
							approvalcount = 1;
						}

						if (blnApproverFound)
						{
							// The same query 5 is run a second time. blnApproverFoundFirst is set
							// only if this second run also returns a row for the order.
							strDays = string.Empty;
							lstSubParams = new List<string>();
							lstSubParams.Add(item: strTSLoginName);
							lstSubParams.Add(item: iOrderId.ToString());
							strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 5, forParams: lstSubParams), headerFields: "APPROVER,ORDER_ID");
							dsTemp7 = new DataSet();
							dsTemp7 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
							if (dsTemp7 != null && dsTemp7.Tables.Count > 0 && dsTemp7.Tables[0].Rows.Count > 0)
							{
								drApprover = dsTemp7.Tables[0].Select(filterExpression: "ORDER_ID = " + iOrderId + "");
								if (drApprover != null && drApprover.Length != 0)
								{
									blnApproverFoundFirst = true;
								}
							}
							// blnAppLetmeSave limits the missing-approver message to its first
							// occurrence.
							if (!blnApproverFoundFirst && !blnAppLetmeSave)
							{
								// Status 0 or 3 adds message 23, and status 1 or 4 adds message
								// 66. Any other status adds nothing here, and blnAppLetmeSave
								// stays false.
								if (iStat == 0 || iStat == 3)
								{
									moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 23, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
									blnFine = false;
									blnAppLetmeSave = true;
								}
								else if (iStat == 1 || iStat == 4)
								{
									moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 66, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
									blnFine = false;
									blnAppLetmeSave = true;
								}
							}
						}
					}
					// The activity message is added at most once for the whole submission, because
					// blnNoActivity stays set for all later rows.
					if (!blnNoActivity)
					{
						// int.Parse throws on a non-numeric ACTIVITY_ID. The catch block turns
						// that into a generic message 1 and returns Failure.
						if (oDs.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString().Length == 0 || int.Parse(s: oDs.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString()) <= 0)
						{
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 24, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							blnFine = false;
							blnNoActivity = true;
						}
					}
					// Status 2 can never be submitted.
					if (iStat == 2)
					{
						// Message 28 clears blnFine, and the loop stops after this row's remaining
						// checks.
						moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 28, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
						blnFine = false;
					}
					else if (iStat == 1)
					{
						// Status 1 can be submitted only when the order has more than one approval
						// level, and only when the current user owns no log with this TL_ID.
						if (approvalcount != 1)
						{
							// approvalcount is 1 only when the order's approval level is above 1.
							// Entries without an order always get message 109 here.
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 109, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							blnFine = false;
						}
						else
						{
							oDsTemp = new DataSet();
							_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "TL_ID", oDataType: CEnumerator.DBManager.DataTypes.Numeric, strValue: iTLId.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
							_ = CSQLManager.MakeParm(oDataSet: ref oDsTemp, strParameter: "LOGIN_NAME", oDataType: CEnumerator.DBManager.DataTypes.Text, strValue: moBaton.msLoginName.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.EqualTo);
							// GetRowCount counts TSHT_TIME_LOGS rows that match both this TL_ID
							// and the current login. A count of one or more means the current user
							// owns the log, so message 109 is added.
							if (objForDBManager.GetRowCount(TableName: "TSHT_TIME_LOGS", FieldName: "TL_DATE", colNameValue: oDsTemp) >= 1)
							{
								moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 109, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
								blnFine = false;
							}
						}
					}
					else if (iStat == 4)
					{
						// Query 33 takes the TL_ID and the status "4". Its first row supplies
						// SENT_TO and SENT_TO_USER_NAME.
						strDays = string.Empty;
						oDsTemp8 = new DataSet();
						lstSubParams = new List<string>();
						lstSubParams.Add(item: iTLId.ToString());
						lstSubParams.Add(item: iStat.ToString());
						strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 33, forParams: lstSubParams);
						oDsTemp8 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
						if (oDsTemp8 != null && oDsTemp8.Tables.Count > 0 && oDsTemp8.Tables[0].Rows.Count > 0)
						{
							strParentLogInUserName = oDsTemp8.Tables[0].Rows[0]["SENT_TO"].ToString();
							// A status 4 entry must have been sent to the current user. An empty
							// SENT_TO is not treated as a mismatch.
							if (strParentLogInUserName.ToUpper() != moBaton.msLoginName.ToUpper() && strParentLogInUserName.Length > 0)
							{
								lstParams = new List<string>();
								// Message 55 receives two parameters: the text of message 80 and
								// the name of the user the entry was sent to.
								lstParams.Add(item: (string)CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 80, forParams: null, subId: 1));
								lstParams.Add(item: oDsTemp8.Tables[0].Rows[0]["SENT_TO_USER_NAME"].ToString());
								moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 55, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
								blnFine = false;
							}
						}
					}
					if (!blnERROR)
					{
						lstSubParams = new List<string>();
						lstSubParams.Add(item: iTLId.ToString());
						// Query 11 takes the TL_ID and supplies DURATION for this entry. Once one
						// entry has failed this check, blnERROR skips it for later rows.
						strDays = CSQLManager.FilterFields(responseString: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 11, forParams: lstSubParams), headerFields: "DURATION");
						oDsTemp3 = new DataSet();
						oDsTemp3 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
						if (oDsTemp3 == null || oDsTemp3.Tables.Count < 1)
						{
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Common, i: 26, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							blnFine = false;
						}

						// A missing, empty, zero or negative duration fails. decimal.Parse throws
						// on non-numeric text, and that exception is caught below.
						if (oDsTemp3.Tables[0].Rows.Count < 1 || oDsTemp3.Tables[0].Rows[0]["DURATION"].ToString().Length == 0 || decimal.Parse(s: oDsTemp3.Tables[0].Rows[0]["DURATION"].ToString()) <= 0.0M)
						{
							// For example, a duration of "0" or "-1.5" fails with message 97, and
							// so does an empty or missing row.
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 97, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							blnFine = false;
							blnERROR = true;
						}
					}
					// Query 55 takes the TL_ID, the owner and the offset, and its TL_DATE selects
					// the day to total. The parameter order differs from the earlier call to query
					// 55.
					lstSubParams = new List<string>();
					lstSubParams.Add(item: iTLId.ToString());
					lstSubParams.Add(item: strForDownStream);
					lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
					strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 55, forParams: lstSubParams);
					oDs2 = new DataSet();
					oDs2 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
					lstSubParams = new List<string>();
					lstSubParams.Add(item: strForDownStream);
					if (oDs2 != null && oDs2.Tables.Count > 0 && oDs2.Tables[0].Rows.Count > 0)
					{
						// If query 55 returns no row, the date from the previous entry, or
						// DateTime's default, is used for the day-total check.
						_ = DateTime.TryParse(s: oDs2.Tables[0].Rows[0]["TL_DATE"].ToString(), result: out dtDateForEndDayCheck);
					}

					// Query 8 takes the owner, the day as yyyy/MM/dd and the offset. It returns
					// the day's total DURATION.
					lstSubParams.Add(item: dtDateForEndDayCheck.ToString(format: "yyyy/MM/dd", provider: System.Globalization.CultureInfo.InvariantCulture));
					lstSubParams.Add(item: objForCUtility.GetUTCOffsetValue(sTimeZoneId: moBaton.clientTimeZone.Id.ToString()));
					strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 8, forParams: lstSubParams);
					oDs1 = new DataSet();
					oDs1 = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
					if (oDs1 == null || oDs1.Tables.Count < 1)
					{
						moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.Common, i: 26, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
						blnFine = false;
					}
					else if (oDs1.Tables[0].Rows.Count < 1 || oDs1.Tables[0].Rows[0]["DURATION"].ToString().Length == 0 || decimal.Parse(s: oDs1.Tables[0].Rows[0]["DURATION"].ToString()) > 24)
					{
						lstParams = new List<string>();
						lstParams.Add(item: objCExtendedUtility.FormatDate(dtDateForEndDayCheck.ToString(), CEnumerator.Utilities.CustomDateFormat.DDMMYYYY));
						moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 29, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
						blnFine = false;
					}

					// The calendar-week mapping is checked only in submission mode 2, with a
					// calendar id above 0, and when the current owner name matches the login,
					// ignoring case.
					if (forpreapprovewithoutorder && calendar_id > 0 && strTSLoginName.ToUpper() == moBaton.msLoginName.ToUpper())
					{
						// The date now comes from this entry's query 131 row. It replaces the
						// query 55 date and carries over into the next row if query 55 returns
						// nothing there.
						_ = DateTime.TryParse(oDs.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"].ToString(), out dtDateForEndDayCheck);
						lstSubParams = new List<string>();
						lstForCheckAdmin = new List<string>();
						lstSubParams.Add(item: calendar_id.ToString());
						lstSubParams.Add(item: dtDateForEndDayCheck.ToString(format: "yyyy/MM/dd", provider: System.Globalization.CultureInfo.InvariantCulture));
						// Query 17 takes the calendar id and the entry date. It returns the
						// WEEK_YEAR and WEEK_MONTH of that date in the calendar.
						lstForCheckAdmin.Add(item: CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 17, forParams: lstSubParams));
						oDsTemp4 = new DataSet();
						int iWeekYear = 0;
						int iWeekMonth = 0;
						oDsTemp4 = objForDBManager.GetData(sSqlI: lstForCheckAdmin, bDistinct: false);
						if (oDsTemp4 != null && oDsTemp4.Tables.Count > 0 && oDsTemp4.Tables[0].Rows.Count > 0)
						{
							_ = int.TryParse(oDsTemp4.Tables[0].Rows[0]["WEEK_YEAR"].ToString(), out iWeekYear);
							_ = int.TryParse(oDsTemp4.Tables[0].Rows[0]["WEEK_MONTH"].ToString(), out iWeekMonth);
						}

						// The entry's date must map to a calendar week and month in this calendar.
						// A missing mapping adds message 67.
						if (iWeekYear == 0 || iWeekMonth == 0)
						{
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 67, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							blnFine = false;
						}
					}
					// The loop stops at the first entry that fails, so later entries add no
					// further messages.
					if (!blnFine) { break; }
				}

				// This comparison ignores case using the current culture, whereas earlier
				// comparisons upper-case both sides. The owner name here is the last value left in
				// strTSLoginName.
				if (string.Equals(a: strTSLoginName, b: moBaton.msLoginName, comparisonType: StringComparison.CurrentCultureIgnoreCase))
				{
					// The TL_ID passed here is the one from the last entry processed by the loop.
					if (!CanSubmitTimeSheet(iTLID: iTLId))
					{
						// CanSubmitTimeSheet only clears blnFine. Any message it needs to show
						// must come from that method itself.
						blnFine = false;
					}
				}

				// The booking-code checks cover every distinct TL_ID in the input, not only the
				// rows the loop reached before it stopped.
				if (oDsInput.Tables["SUBMIT_DTL"].Rows.Count > 0)
				{
					lstSubParams = new List<string>();
					// Field<int> requires TL_ID to be typed as int in the input table. Any other
					// column type throws, and the catch block handles it.
					lstSubParams.Add(item: string.Join<int>(separator: ",", values: oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Select(x => x.Field<int>("TL_ID")).Distinct().ToList<int>()));
					// Query 120 takes the comma-joined distinct ids. Each result row describes one
					// entry's saved and current booking code.
					strDays = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: 120, forParams: lstSubParams);
					dsForTimeZone = new DataSet();
					dsForTimeZone = objForDBManager.GetData(sSqlI: strDays, bDistinct: false);
					if (dsForTimeZone != null && dsForTimeZone.Tables.Count > 0 && dsForTimeZone.Tables[0].Rows.Count > 0)
					{
						// A row with no saved booking code, while a current code does exist, fails
						// with message 168.
						if (dsForTimeZone.Tables[0].AsEnumerable().Where(x => x.Field<int?>("SAVED_BOOKINGCODE_ID") == 0 && x.Field<int?>("SAVED_BOOKINGCODE_ID_EXISTS") == 0 && x.Field<int?>("LATEST_EXISTS") == 1).ToList<DataRow>().Count > 0)
						{
							// Field<int?> requires these flag columns to be int columns. The
							// checks for message 168 and message 169 are exclusive because of the
							// else-if, so at most one of them is added.
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 168, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							blnFine = false;
						}
						else if (dsForTimeZone.Tables[0].AsEnumerable().Where(x => x.Field<int?>("SAVED_BOOKINGCODE_ID") > 0 && x.Field<int?>("SAVED_BOOKINGCODE_ID_EXISTS") == 0).ToList<DataRow>().Count > 0)
						{
							// A saved booking code above 0 whose existence flag is 0 fails with
							// message 169, but only when no row met the message 168 condition.
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 169, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							blnFine = false;
						}

						// A saved booking code with status 2 fails with message 170. This check
						// runs independently of the two checks above.
						if (dsForTimeZone.Tables[0].AsEnumerable().Where(x => x.Field<int?>("SAVED_BOOKINGCODE_ID") > 0 && x.Field<int?>("SAVED_BOOKINGCODE_STATUS") == 2).ToList<DataRow>().Count > 0)
						{
							moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 170, forParams: null, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
							blnFine = false;
						}
					}
				}
				// Checks that only cleared blnFine, rather than returning early, take effect here.
				if (blnFine)
				{
					// At this point no early return has happened, and every check that clears
					// blnFine has passed.
					rc = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				// An exception is reported through message 1 carrying the exception text, and rc
				// stays Failure.
				lstParams = new List<string>();
				// The exception text is the only parameter of message 1. This catch also covers
				// the parse errors of int.Parse, decimal.Parse and Field<T> mentioned above.
				lstParams.Add(item: ex.Message);
				moBaton.Messages.Add(MessageText: CMsgManager.GetMessage(intModule: CEnumerator.Modules.TimeSheet, i: 1, forParams: lstParams, subId: 1), MessageDetail: "", intChildLevel: -1, intParentLevel: -1, DiagnosisNo: "", Order: 1, Amount: default(int?), MsgIconType: CEnumerator.MessageType.ErrorMessage, intRowNumber: default(int?));
			}
			finally
			{
				// finally runs after every early return and after the catch, so the End trigger is
				// logged once per call.
				objForLogDiagnostics.WrenchDiagnosis(trigger: CEnumerator.DiagnosisTrigger.End);
				// The remaining assignments only drop local references. They do not change rc or
				// the messages already added.
				objForLogDiagnostics = null;
				objForDBManager = null;
				lstSubParams = null;
				dsForTimeZone = null;
				lstParams = null;
				oDs = null;
				oDsTemp1 = null;
				oDsTemp3 = null;
				oDs1 = null;
				dsTimeSheetConfig = null;
				oDsTemp4 = null;
				oDsTimeLogs = null;
				dtDistDates = null;
				oDsTemp = null;
				oDsTemp2 = null;
				dsTemp6 = null;
				lstForCheckAdmin = null;
				oDsTemp5 = null;
				dsTemp7 = null;
				oDsTemp8 = null;
				objCExtendedUtility = null;
				objForCUtility = null;
			}
			// Reached after normal completion or after the catch. In both cases rc is Success only
			// if the blnFine check above set it.
			return rc;
		}
	}
}
