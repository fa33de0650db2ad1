--#8 GetTimeSheetDetails: the time logs of login {1} (all logs for an approver, {3} = 1) with the WBS name expression {5} and the dynamic fields {4}; {0} is a row limit (empty), {2} the system calendar; the caller's filter names the columns of the result
SELECT {0} * FROM (SELECT T.TL_ID, T.TL_DATE, T.LOGIN_NAME, T.STATUS, T.ACTIVITY_ID, A.ACTIVITY_DESCRIPTION, T.SUB_ACTIVITY_ID, T.SUB_ACTIVITY, T.DISCIPLINE_CODE,
    T.ORDER_ID, T.TASK_ID, {5} AS WBS_NAME, T.REMARKS, T.START_TIME, T.END_TIME, T.DURATION, T.IS_OVERTIME, T.BILLABLE, T.GROUP_ID, T.GROUP_CODE,
    T.BOOKING_CODE_ID, T.CREATED_BY, T.LAST_EDITED_BY, T.LAST_EDITED_ON, {2} AS CALENDAR_ID {4}
FROM TSHT_TIME_LOGS T LEFT JOIN TSHT_ACTIVITY_MASTER A ON A.ACTIVITY_ID = T.ACTIVITY_ID LEFT JOIN WBS_DETAILS ON WBS_DETAILS.TASK_ID = T.TASK_ID) TS
WHERE (TS.LOGIN_NAME = '{1}' OR {3} = 1)
--#1@CTimeSheet.9 UpdateTimesheet (GET_TIMESHEET): the time logs of group {0} that match the criteria {1} (TTL the group's log, T1 the same log)
SELECT TTL.TL_ID FROM TSHT_TIME_LOGS TTL JOIN TSHT_TIME_LOGS T1 ON {1} WHERE TTL.GROUP_ID = {0}
--#2@CTimeSheet.9 UpdateTimesheet (GET_TIMESHEET_FOR_PROGRESS_TASK): the task of time log {0} and the hours logged on it
SELECT T.TASK_ID, (SELECT SUM(L.DURATION) FROM TSHT_TIME_LOGS L WHERE L.TASK_ID = T.TASK_ID) AS DURATION FROM TSHT_TIME_LOGS T WHERE T.TL_ID = {0} AND T.TASK_ID > 0
--#3@CTimeSheet.9 UpdateTimesheet (UPDATE_TIMESHEET): sets {0} on time log {1}
UPDATE TSHT_TIME_LOGS SET {0} WHERE TL_ID = {1}
--#4@CTimeSheet.9 UpdateTimesheet (UPD_REMAININGTIMESHEETS_IN_GROUP): sets {0} on the time logs of group {1}
UPDATE TSHT_TIME_LOGS SET {0} WHERE GROUP_ID = {1}
--#44@CTimeSheet.2 ValidateSubmitTimeSheet: the timesheet settings that limit a day's and a week's hours
SELECT RESTRICT_TL_MORE_THAN_CALENDER_HRS, RESTRICT_TL_LESS_THAN_CALENDER_HRS, ENABLE_DAILY_WORK_HOUR_LIMIT, DISALLOW_NORMAL_HOLIDAY_TIMELOG,
    DISALLOW_OVERTIME_HOLIDAY_TIMELOG FROM CONFIG_TIMESHEET
