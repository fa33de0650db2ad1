--#13@CProjects.ValidateManageResourceActualDuration the time sheet settings (IS_PROJECT_MANDATORY, BLOCK_OLD_TIMELOG_DAYS, DISALLOW_NORMAL_HOLIDAY_TIMELOG, DISALLOW_OVERTIME_HOLIDAY_TIMELOG are kept)
SELECT * FROM CONFIG_TIMESHEET
--#47@CProjects.ValidateManageResourceActualDuration the status of a day in a calendar ({0} CALENDAR_ID, {1} the day as yyyy/MM/dd; DAY_STATUS is read, 0 a holiday)
SELECT CALENDAR_ID, CALENDAR_DATE, DAY_STATUS FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0} AND CALENDAR_DATE = to_date('{1}', 'YYYY/MM/DD')
--#1@CWorkBreakdownStructure.ValidateManageResourceActualDuration DAYS_CALENDAR: the status of a day in a calendar ({0} CALENDAR_ID, {1} the day as yyyy/MM/dd; DAY_STATUS is read, 0 a holiday)
SELECT CALENDAR_ID, CALENDAR_DATE, DAY_STATUS FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0} AND CALENDAR_DATE = to_date('{1}', 'YYYY/MM/DD')
