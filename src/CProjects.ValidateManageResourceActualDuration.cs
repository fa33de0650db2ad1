/*
 * Checks the add and update rows of a project's resource actual durations and returns Success only
 * when every check passes. It first checks the input's shape, the project's existence and the
 * caller's view right on the project; any failure there returns Failure at once. It then loads the
 * project dates and the system timelog settings once and reuses them for each row of
 * INPUT_ADD_RESOURCE_ACTUAL_DURATION and then INPUT_UPDATE_RESOURCE_ACTUAL_DURATION. Most row
 * failures add a message to moBaton.Messages and clear a shared validity flag, so later rows are
 * still checked. ToNumericSqlParameterOrEmpty normalises id values before they go into SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CProjects
	{
		/// <summary>
		/// Returns Failure unless every structural check passes and lbValid is still true after
		/// both row loops. Row checks add their messages to moBaton.Messages. Some missing-data
		/// cases (no query result, or an empty but non-null update field) return straight away and
		/// skip the remaining rows.
		/// </summary>
		private CEnumerator.ReturnCode ValidateManageResourceActualDuration(DataSet oDsInput)
		{
			// Logs method entry here and method exit in the finally block, so exit is logged on
			// every path, including the early returns.
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);

			// Starts as Failure, so each early return and the catch block report failure without
			// setting it again.
			CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Failure;

			CUtility oUtility = null;
			CDBManager oDBManager = null;

			DataSet oDsProjectDetails = null;
			DataSet oDsActivityDetails = null;
			DataSet oDsParameters = null;

			// new DateTime() is DateTime.MinValue. A START_DATE that is empty is never parsed and
			// stays at MinValue, so the "actual < start" test below can never be true and there is
			// no lower bound.
			DateTime ldPlannedStartDate = new DateTime();
			DateTime ldPlannedFinishDate = new DateTime();
			DateTime ldResourceActualDate = new DateTime();

			DataRow[] resourceActualDuration = null;

			List<string> loError = null;
			List<string> loParameters = null;
			List<string> lsBuilder = null;

			decimal pdDuration = 0;

			int liActivityID = 0;
			// Starts at -1. In the update loop it is reset to -1 for each row, so the group always
			// comes from the stored record there.
			int liGroupID = -1;
			int pRole_Mandatory_For_TimeSheet = 0;
			int pResourceActualID = 0;

			// Shared across all rows of both loops. Once it is false it is never set back to true,
			// so a single failing row is enough to fail the whole call.
			bool lbValid = true;
			// Both flags start true. lbStartDate only turns false when START_DATE is present but
			// unparsable. lbFinishDate also turns false when END_DATE is empty, which picks the
			// start-only range check below.
			bool lbStartDate = true;
			bool lbFinishDate = true;
			bool lbActualDate = true;

			string pStrDisciplineCode = string.Empty;

			DataSet oDSProjectMaster = null;

			// The -1 defaults hold when the settings query returns no row. Because the holiday
			// check tests for exactly 1, it stays off in that case.
			int BlockOldTimelogDays = -1;
			int DisallowNormalholidayTimelog = -1;
			int DisallowOTHolidayTimelog = -1;

			int pCalendarId = -1;

			DataSet oDSUserDetails = null;
			int pCount = -1;

			int pBookingCodeId = -1;

			string pStrLoginName = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
				oDBManager = new CDBManager(ref moBaton);

				//Parameter Check
				if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 2));
					return lReturnCode;
				}

				//DataSet Validation
				if (ValidateDataManageResourceActualDuration(oDsInput) != CEnumerator.ReturnCode.Success)
				{
					return lReturnCode;
				}

				//To check whether the Project is Valid
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out int liOrderID);

				CSQLManager.MakeParm(ref oDsParameters, "ORDER_ID", CEnumerator.DBManager.DataTypes.dbtNumeric, liOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equalsto);
				if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsParameters) < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 11, null, 1));
					return lReturnCode;
				}

				//Check User Rights.
				CSecurity oSecurity = new CSecurity(ref moBaton);

				//Context#2923(UF9t1) - Change System Permission Value to Project For Manage Resource Actual Duration || Date: June - 12 - 2018.
				if (oSecurity.CheckSecurity(CEnumerator.Objects.Project, liOrderID, CEnumerator.Project.Security.View, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
				{
					return lReturnCode;
				}

				oDBManager = new CDBManager(ref moBaton);

				oDsProjectDetails = new DataSet();

				loParameters = new List<string>();
				loParameters.Add(liOrderID.ToString());

				// Two queries in one batch. Table 0 holds the project row, cut down to its dates
				// and the role flag. Table 1 holds the stored actual records, which the update
				// loop searches by ORDER_RESOURCE_ACTUAL_ID.
				lsBuilder = new List<string> { CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ProjectMgt, 1, loParameters), "START_DATE,END_DATE,ROLE_MANDATORY_FOR_TIMESHEET"), CSQLManager.GetSQL(CEnumerator.Modules.ProjectMgt, 250, loParameters) };

				oDsProjectDetails = oDBManager.GetData(lsBuilder);

				// Only table 0 is required here. Table 1 is checked for separately in the update
				// loop.
				if (oDsProjectDetails == null || oDsProjectDetails.Tables.Count <= 0 || oDsProjectDetails.Tables[0].Rows.Count <= 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 11, null, 1));
					return lReturnCode;
				}


				if (!string.IsNullOrEmpty(oDsProjectDetails.Tables[0].Rows[0]["START_DATE"].ToString()))
				{
					if (!DateTime.TryParse(oDsProjectDetails.Tables[0].Rows[0]["START_DATE"].ToString(), out ldPlannedStartDate))
					{
						lbStartDate = false;
					}
				}

				if (!string.IsNullOrEmpty(oDsProjectDetails.Tables[0].Rows[0]["END_DATE"].ToString()))
				{
					if (!DateTime.TryParse(oDsProjectDetails.Tables[0].Rows[0]["END_DATE"].ToString(), out ldPlannedFinishDate))
					{
						lbFinishDate = false;
					}
				}
				else
				{
					lbFinishDate = false;
				}

				// When the value is missing or unparsable it becomes 0, which leaves the group
				// requirement off.
				int.TryParse(oDsProjectDetails.Tables[0].Rows[0]["ROLE_MANDATORY_FOR_TIMESHEET"].ToString(), out pRole_Mandatory_For_TimeSheet);
				oDSProjectMaster = new DataSet();
				oDsParameters = new DataSet();
				oDSUserDetails = new DataSet();

				// System-wide timelog settings, narrowed to the listed columns. Only the first row
				// is read.
				lsBuilder = new List<string> { CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Calendar, 13), "IS_PROJECT_MANDATORY,BLOCK_OLD_TIMELOG_DAYS,DISALLOW_NORMAL_HOLIDAY_TIMELOG,DISALLOW_OVERTIME_HOLIDAY_TIMELOG") };

				oDSProjectMaster = oDBManager.GetData(lsBuilder);

				if (oDSProjectMaster != null && oDSProjectMaster.Tables.Count > 0 && oDSProjectMaster.Tables[0].Rows.Count > 0)
				{

					int.TryParse(oDSProjectMaster.Tables[0].Rows[0]["BLOCK_OLD_TIMELOG_DAYS"].ToString(), out BlockOldTimelogDays);
					int.TryParse(oDSProjectMaster.Tables[0].Rows[0]["DISALLOW_NORMAL_HOLIDAY_TIMELOG"].ToString(), out DisallowNormalholidayTimelog);
					int.TryParse(oDSProjectMaster.Tables[0].Rows[0]["DISALLOW_OVERTIME_HOLIDAY_TIMELOG"].ToString(), out DisallowOTHolidayTimelog);
				}

				oUtility = new CUtility(ref moBaton);

				//A. For Add Resource Details
				if (oDsInput.Tables.Contains("INPUT_ADD_RESOURCE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
				{
					// For each new row, a batch of queries is built whose result tables keep a
					// fixed order. Table 0 is the resource count for the login, table 1 the
					// activity, table 2 the discipline, and table 3 the group, which is only
					// present when a GROUP_ID was given.
					for (int i = 0; i < oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count; i++)
					{
						lsBuilder = new List<string>();
						loParameters = new List<string>();
						//To Get actual resource details
						loParameters.Add("N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["LOGIN_NAME"] + "*_NCS_SINGLE_QUOTES_*");

						lsBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.ResourceMgt, 8, loParameters));

						loParameters = new List<string>();
						// An empty ACTIVITY_ID stays empty, and any other value is sent as an
						// integer. For example, "15" becomes "15" and "abc" becomes "0".
						loParameters.Add(ToNumericSqlParameterOrEmpty(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"]));
						lsBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.ResourceMgt, 88, loParameters));

						loParameters = new List<string>();
						loParameters.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString());
						lsBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.ResourceMgt, 89, loParameters));

						// Because the group query is added only for a non-empty GROUP_ID, the
						// group check below tests Tables.Count > 3 instead of assuming table 3
						// exists.
						if (oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["GROUP_ID"].ToString().Length > 0)
						{
							loParameters = new List<string>();
							loParameters.Add(ToNumericSqlParameterOrEmpty(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["GROUP_ID"]));
							lsBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.ResourceMgt, 54, loParameters));
						}

						oDsActivityDetails = new DataSet();
						oDsActivityDetails = oDBManager.GetData(lsBuilder);

						//2b: Check InputData
						if (oDsActivityDetails == null || oDsActivityDetails.Tables.Count < 1)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 154));
							return lReturnCode;
						}

						//2c: Check InputData
						lbActualDate = true;
						if (!DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out ldResourceActualDate))
						{
							lbActualDate = false;
						}

						// The holiday check runs only when the system setting is exactly 1. It
						// resolves the user's calendar and falls back to the system calendar when
						// none is found. It then reads that calendar's status for the actual date.
						if (DisallowNormalholidayTimelog == 1)
						{
							DateTime pdDate = new DateTime();
							DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out pdDate);

							List<string> oParameters = new List<string>();
							string lStrBuilder = string.Empty;
							DataSet oDs = new DataSet();

							oDs = new DataSet();

							oParameters.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["LOGIN_NAME"].ToString());
							lStrBuilder = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ResourceMgt, 51, oParameters), "CALENDAR_ID");

							oDs = oDBManager.GetData(lStrBuilder);

							if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
							{
								int.TryParse(oDs.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out pCalendarId);
							}

							if (pCalendarId < 1)
							{
								// A calendar id below 1 means the user has none, so the id from
								// SYS_CONFIG is used.
								oDBManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref pCalendarId, null);
							}

							// An unparsable date leaves pdDate at MinValue, and then the
							// day-status lookup is skipped.
							if (pdDate != DateTime.MinValue)
							{
								oParameters = new List<string>();
								oDs = new DataSet();
								oParameters.Add(pCalendarId.ToString());
								// The date is formatted with the invariant culture, so the
								// separators are always "/" whatever the server culture is.
								oParameters.Add(pdDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
								lStrBuilder = CSQLManager.GetSQL(CEnumerator.Modules.Calendar, 47, oParameters);
								oDs = oDBManager.GetData(lStrBuilder);
								if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
								{

									// A DAY_STATUS that is missing or unparsable also reads as 0
									// and is reported the same way as a status of 0. This message
									// is not deduplicated, so it is added once for each failing
									// row.
									int.TryParse(oDs.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out int DayStatus);
									if (DayStatus == 0)
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Calendar, 119));
										lbValid = false;
									}

								}
							}

						}

						// Only the calendar day is compared, so any time on today's date is
						// accepted. An unparsable date is MinValue and is never in the future. The
						// Contains test keeps the message to one copy.
						if ((ldResourceActualDate.Date > DateTime.Today.Date) && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 437)))
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 437));
							lbValid = false;
						}


						//Context Start #4764(cLWiW) - In the Resource Actuals grid of Project ‣ Timesheet ‣ Manage Actual Duration screen, Actual Date range is currently set as -7 to 0 however it should be project start date and project end date. 
						if (lbStartDate && lbFinishDate && lbActualDate)
						{


							if (ldResourceActualDate < ldPlannedStartDate || ldResourceActualDate > ldPlannedFinishDate)
							{
								// Later rows that fail the same range add nothing more, because
								// the first failure already added the message and cleared lbValid.
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 155)))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 155));
									lbValid = false;
								}
							}
						}
						else if (lbStartDate && !lbFinishDate && lbActualDate)
						{
							if (ldResourceActualDate < ldPlannedStartDate)
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 155)))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 155));
									lbValid = false;
								}
							}
						}

						//Context End #4764(cLWiW)
						if (oDsActivityDetails != null && oDsActivityDetails.Tables.Count > 0)
						{
							// Validate Resource
							int.TryParse(oDsActivityDetails.Tables[0].Rows[0]["COUNT"].ToString(), out pCount);
							if (pCount < 1)
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ResourceMgt, 33)))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ResourceMgt, 33));
									lbValid = false;
								}
							}
						}

						// Table 1 is empty when the activity query finds nothing for the given id.
						if (oDsActivityDetails != null && oDsActivityDetails.Tables.Count > 1 && oDsActivityDetails.Tables[1].Rows.Count < 1)
						{
							// Check if  Valid Activity is selected.
							if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 161)))
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 161));
								lbValid = false;
							}
						}

						if (oDsActivityDetails != null && oDsActivityDetails.Tables.Count > 2 && oDsActivityDetails.Tables[2].Rows.Count < 1)
						{
							// Validate Discipline
							if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 162)))
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 162));
								lbValid = false;
							}
						}


						if (oDsActivityDetails != null && oDsActivityDetails.Tables.Count > 3)
						{
							// Validate Group
							int.TryParse(oDsActivityDetails.Tables[3].Rows[0]["COUNT"].ToString(), out pCount);
							if (pCount < 1)
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 175)))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 175));
									lbValid = false;
								}
							}
						}

						// The time-span check needs a real date, so it is skipped when ACTUAL_DATE
						// did not parse. The date-parse failure itself adds no message here.
						if (lbActualDate)
						{
							decimal.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), out pdDuration);
							int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), out liActivityID);

							if (liActivityID > 0)
							{
								//Validate with Overtime and Normal Hours
								if (oUtility.CheckTimeSpanforActvity(liActivityID, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString(), ldResourceActualDate, pdDuration, 1, 0) == CEnumerator.ReturnCode.Failure)
								{
									lbValid = false;
								}
							}
							else
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 161)))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 161));
									lbValid = false;
								}
							}
						}

						//Group Id Validate.
						if (pRole_Mandatory_For_TimeSheet == 1 && oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["GROUP_ID"].ToString().Length == 0)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Calendar, 124));
							lbValid = false;
						}

						// These are parsed again here because the checks below need them whether
						// or not the date parsed. An empty GROUP_ID or BOOKING_CODE_ID becomes 0.
						int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), out liActivityID);
						int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["GROUP_ID"].ToString(), out liGroupID);
						int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), out pBookingCodeId);

						if (oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"] != null)
						{
							pStrDisciplineCode = oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString();
						}
						else
						{
							pStrDisciplineCode = string.Empty;
						}
						// validate whether booking code is Valid
						if (IsBookingCodeValid(liOrderID, liActivityID, pStrDisciplineCode, liGroupID, pBookingCodeId) == CEnumerator.ReturnCode.Failure)
						{
							lbValid = false;
						}

						// Resource Plan

						// Context #2923(tT0q8) - Add Condition For Timelog Resource Available Hours Send Flag As 'Timelog'
						if (IsResourceBookingAvailable(CEnumerator.Project.TimeBookingMode.Timelog, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["LOGIN_NAME"].ToString(), ldResourceActualDate, liOrderID, liActivityID, pStrDisciplineCode, liGroupID, 0) == CEnumerator.ReturnCode.Failure)
						{
							lbValid = false;
						}
						CTimeSheet oTimeSheet = new CTimeSheet(ref moBaton);

						// Context #2923(JMACE) - changed the Booking "Resource Mode"  by  Timelog || Date: June - 12 - 2018.
						// Context #IGlePj(ilw0N) - Parameters are changed. OrderResourceActualID parameters is added || Date: 31-07-2018.
						if (oTimeSheet.ValidateBasedOnBooking(liOrderID, CEnumerator.Project.TimeBookingMode.Timelog, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["LOGIN_NAME"].ToString(), 0, 0, pdDuration, pStrDisciplineCode, 0, liActivityID, ldResourceActualDate, moBaton.msLoginName) == CEnumerator.ReturnCode.Failure)
						{
							lbValid = false;
						}
					}
				}

				//B. For Update Resource Details
				if (oDsInput.Tables.Contains("INPUT_UPDATE_RESOURCE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
				{
					// Update rows are partial. A field left as DBNull keeps its stored value,
					// while a field that is present but empty is rejected outright.
					for (int i = 0; i < oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count; i++)
					{
						pResourceActualID = 0;
						liGroupID = -1;
						int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ORDER_RESOURCE_ACTUAL_ID"].ToString(), out pResourceActualID);
						//Validation for Update Resource Details

						// Activity Id Validation
						if ((oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"] != DBNull.Value) && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString().Length == 0)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 156));
							return lReturnCode;
						}

						// Discipline Code Validation
						if ((oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"] != DBNull.Value) && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString().Length == 0)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 157));
							return lReturnCode;
						}

						// Actual Date Validation
						if ((oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"] != DBNull.Value) && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString().Length == 0)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 159));
							return lReturnCode;
						}

						// Actual Duration Validation
						if ((oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"] != DBNull.Value) && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString().Length == 0)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 158));
							return lReturnCode;
						}

						// Here the batch has only two tables: table 0 is the activity and table 1
						// is the discipline. The indexes are therefore different from the add
						// loop.
						loParameters = new List<string>();
						lsBuilder = new List<string>();
						loParameters.Add(ToNumericSqlParameterOrEmpty(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"]));
						lsBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.ResourceMgt, 88, loParameters));

						loParameters = new List<string>();
						loParameters.Add(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString());
						lsBuilder.Add(CSQLManager.GetSQL(CEnumerator.Modules.ResourceMgt, 89, loParameters));

						oDsActivityDetails = new DataSet();
						oDsActivityDetails = oDBManager.GetData(lsBuilder);

						//2b: Check InputData
						if (oDsActivityDetails == null || oDsActivityDetails.Tables.Count < 1)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 154));
							return lReturnCode;
						}


						//2c: Check InputData
						lbActualDate = true;
						// When ACTUAL_DATE is DBNull its text is empty, so parsing fails and
						// ldResourceActualDate becomes MinValue. The holiday, future and range
						// checks that follow therefore act only on a newly supplied date.
						if (!DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out ldResourceActualDate))
						{
							lbActualDate = false;
						}
						if (DisallowNormalholidayTimelog == 1)
						{

							DateTime pdDate = new DateTime();


							DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out pdDate);


							List<string> oParameters = new List<string>();
							string lStrBuilder = string.Empty;
							DataSet oDs = new DataSet();
							string strLoginName = string.Empty;

							// The user's calendar is found through the login on the stored record,
							// because update rows do not carry a LOGIN_NAME.
							oDsParameters = new DataSet();

							CSQLManager.MakeParm(ref oDsParameters, "ORDER_RESOURCE_ACTUAL_ID", CEnumerator.DBManager.DataTypes.dbtNumeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ORDER_RESOURCE_ACTUAL_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equalsto);

							oDBManager.GetFieldValue("ORDER_RESOURCE_ACTUAL", "LOGIN_NAME", ref strLoginName, oDsParameters);

							oDs = new DataSet();

							oParameters.Add(strLoginName);
							lStrBuilder = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ResourceMgt, 51, oParameters), "CALENDAR_ID");

							oDs = oDBManager.GetData(lStrBuilder);

							if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
							{
								int.TryParse(oDs.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out pCalendarId);
							}

							if (pCalendarId < 1)
							{
								oDBManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref pCalendarId, null);
							}

							if (pdDate != DateTime.MinValue)
							{
								oParameters = new List<string>();
								oDs = new DataSet();
								oParameters.Add(pCalendarId.ToString());
								oParameters.Add(pdDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
								lStrBuilder = CSQLManager.GetSQL(CEnumerator.Modules.Calendar, 47, oParameters);
								oDs = oDBManager.GetData(lStrBuilder);
								if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
								{

									int.TryParse(oDs.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out int DayStatus);
									if (DayStatus == 0)
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Calendar, 119));
										lbValid = false;
									}

								}

							}
						}

						if ((ldResourceActualDate.Date > DateTime.Today.Date) && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 437)))
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 437));
							lbValid = false;
						}

						//Context Start #4764(cLWiW) - In the Resource Actuals grid of Project ‣ Timesheet ‣ Manage Actual Duration screen, Actual Date range is currently set as -7 to 0 however it should be project start date and project end date. 
						if (lbStartDate && lbFinishDate && lbActualDate)
						{

							// This is the same project-range rule as for new rows, applied to the
							// supplied date.
							if (ldResourceActualDate < ldPlannedStartDate || ldResourceActualDate > ldPlannedFinishDate)
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 155)))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 155));
									lbValid = false;
								}
							}
						}
						else if (lbStartDate && !lbFinishDate && lbActualDate)
						{
							if (ldResourceActualDate < ldPlannedStartDate)
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 155)))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 155));
									lbValid = false;
								}
							}
						}
						//Context End #4764(cLWiW)

						if (oDsActivityDetails != null && oDsActivityDetails.Tables.Count > 0 && oDsActivityDetails.Tables[0].Rows.Count < 1)
						{
							// Check if  Valid Activity is selected.
							if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 161)))
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 161));
								lbValid = false;
							}
						}

						if (oDsActivityDetails != null && oDsActivityDetails.Tables.Count > 1 && oDsActivityDetails.Tables[1].Rows.Count < 1)
						{
							// Validate Discipline
							if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 162)))
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 162));
								lbValid = false;
							}
						}


						// A missing or unparsable booking code becomes 0, and then the stored
						// value is used further down.
						int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), out pBookingCodeId);

						// Looks up the stored record so that fields left out of the update can be
						// filled in and the merged row can be checked as a whole.
						if (oDsProjectDetails.Tables.Count > 1)
						{

							// The filter is built as text. For example, an id of 42 gives
							// "ORDER_RESOURCE_ACTUAL_ID=42".
							resourceActualDuration = oDsProjectDetails.Tables[1].Select("ORDER_RESOURCE_ACTUAL_ID=" + oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ORDER_RESOURCE_ACTUAL_ID"]);
							if (resourceActualDuration != null && resourceActualDuration.Length > 0)
							{
								// DBNull produces empty text, so each field that was not supplied
								// falls back to its value in the stored record.
								if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString().Length == 0)
								{
									int.TryParse(resourceActualDuration[0]["ACTIVITY_ID"].ToString(), out liActivityID);
								}
								else
								{
									int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), out liActivityID);
								}

								if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString().Length == 0)
								{
									pStrDisciplineCode = resourceActualDuration[0]["DISCIPLINE_CODE"].ToString();
								}
								else
								{
									pStrDisciplineCode = oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString();
								}

								if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString().Length == 0)
								{
									decimal.TryParse(resourceActualDuration[0]["ACTUAL_DURATION"].ToString(), out pdDuration);
								}
								else
								{
									decimal.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), out pdDuration);
								}

								// After this step ldResourceActualDate holds either the stored
								// date or the supplied one, and the time-span, booking and
								// availability checks below use it.
								if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString().Length == 0)
								{
									DateTime.TryParse(resourceActualDuration[0]["ACTUAL_DATE"].ToString(), out ldResourceActualDate);
								}
								else
								{
									DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out ldResourceActualDate);
								}

								if (pBookingCodeId < 1)
								{
									int.TryParse(resourceActualDuration[0]["BOOKING_CODE_ID"].ToString(), out pBookingCodeId);
								}

								// liGroupID was reset to -1 for this row, so the group always
								// comes from the stored record.
								if (liGroupID < 1)
								{
									int.TryParse(resourceActualDuration[0]["GROUP_ID"].ToString(), out liGroupID);
								}

								int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ORDER_RESOURCE_ACTUAL_ID"].ToString(), out pResourceActualID);

								//Validation with Overtime and Normal
								if (liActivityID > 0)
								{
									//Validate with Overtime and Normal Hours
									if (oUtility.CheckTimeSpanforActvity(liActivityID, pStrDisciplineCode, ldResourceActualDate, pdDuration, 1, pResourceActualID) == CEnumerator.ReturnCode.Failure)
									{
										lbValid = false;
									}
								}
								else
								{
									if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 161)))
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 161));
										lbValid = false;
									}
								}
							}
							else
							{
								// No stored record matches the id, so the update target does not
								// exist.
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 163)))
								{
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectMgt, 163));
									lbValid = false;
								}
							}
						}

						// Runs whether or not the stored record was found. When it was not found,
						// the ids come from earlier assignments.
						if (IsBookingCodeValid(liOrderID, liActivityID, pStrDisciplineCode, liGroupID, pBookingCodeId) == CEnumerator.ReturnCode.Failure)
						{
							lbValid = false;
						}
						oDsParameters = new DataSet();
						pStrLoginName = string.Empty;
						// The login for the availability and booking checks is read from the
						// stored record, not from the input.
						CSQLManager.MakeParm(ref oDsParameters, "ORDER_RESOURCE_ACTUAL_ID", CEnumerator.DBManager.DataTypes.dbtNumeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ORDER_RESOURCE_ACTUAL_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equalsto);

						oDBManager.GetFieldValue("ORDER_RESOURCE_ACTUAL", "LOGIN_NAME", ref pStrLoginName, oDsParameters);

						// Context #2923(tT0q8) - Add Condition For Timelog Resource Available Hours Send Flag As 'Timelog'
						if (IsResourceBookingAvailable(CEnumerator.Project.TimeBookingMode.Timelog, pStrLoginName, ldResourceActualDate, liOrderID, liActivityID, pStrDisciplineCode, liGroupID, 0) == CEnumerator.ReturnCode.Failure)
						{
							lbValid = false;
						}

						CTimeSheet oTimeSheet = new CTimeSheet(ref moBaton);
						// Context #2923(JMACE) - changed the Booking "Resource Mode"  by  Timelog
						// Context #IGlePj(ilw0N) - Parameters are changed. OrderResourceActualID parameters is added || Date: 31-07-2018.
						if (oTimeSheet.ValidateBasedOnBooking(liOrderID, CEnumerator.Project.TimeBookingMode.Timelog, pStrLoginName, 0, pResourceActualID, pdDuration, pStrDisciplineCode, 0, liActivityID, ldResourceActualDate, moBaton.msLoginName) == CEnumerator.ReturnCode.Failure)
						{
							lbValid = false;
						}
					}
				}

				// Reached only when no early return or exception happened. Success then depends
				// only on whether any row check cleared lbValid.
				if (lbValid == true)
				{
					lReturnCode = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception e)
			{
				// Any exception, including one from a missing column or a bad filter, is turned
				// into a message carrying its text. The method then returns Failure.
				loError = new List<string>();
				loError.Add(e.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CalendarMgt, 1, loError, 1));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
				oDiag = null;
				oDBManager = null;
				loError = null;
				loParameters = null;
				lsBuilder = null;
				oDSUserDetails = null;
				oDSProjectMaster = null;
			}
			return lReturnCode;
		}

		/// <summary>
		/// Normalises a value that is about to be placed into SQL text. Null or DBNull gives "",
		/// and "" is returned unchanged. Any other text is parsed as an integer, and a parse
		/// failure yields "0". For example, " 7 " gives "7" and "12.5" gives "0".
		/// </summary>
		private static string ToNumericSqlParameterOrEmpty(object value)
		{
			string lsValue = Convert.ToString(value);
			if (lsValue.Length == 0)
			{
				return lsValue;
			}
			int.TryParse(lsValue, out int liValue);
			return liValue.ToString();
		}
	}
}
