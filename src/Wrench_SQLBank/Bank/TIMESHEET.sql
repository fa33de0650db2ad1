--#8 GetTimeSheetDetails: the time logs of login {1} (all logs for an approver, {3} = 1) with the WBS name expression {5} and the dynamic fields {4}; {0} is a row limit (empty), {2} the system calendar; the caller's filter names the columns of the result
SELECT {0} * FROM (SELECT T.TL_ID, T.TL_DATE, T.LOGIN_NAME, T.STATUS, T.ACTIVITY_ID, A.ACTIVITY_DESCRIPTION, T.SUB_ACTIVITY_ID, T.SUB_ACTIVITY, T.DISCIPLINE_CODE,
    T.ORDER_ID, T.TASK_ID, {5} AS WBS_NAME, T.REMARKS, T.START_TIME, T.END_TIME, T.DURATION, T.IS_OVERTIME, T.BILLABLE, T.GROUP_ID, T.GROUP_CODE,
    T.BOOKING_CODE_ID, T.CREATED_BY, T.LAST_EDITED_BY, T.LAST_EDITED_ON, {2} AS CALENDAR_ID {4}
FROM TSHT_TIME_LOGS T LEFT JOIN TSHT_ACTIVITY_MASTER A ON A.ACTIVITY_ID = T.ACTIVITY_ID LEFT JOIN WBS_DETAILS ON WBS_DETAILS.TASK_ID = T.TASK_ID) TS
WHERE (TS.LOGIN_NAME = '{1}' OR {3} = 1)
--#1@CTimeSheet.UpdateTimesheet UpdateTimesheet (GET_TIMESHEET): the time logs of group {0} that match the criteria {1} (TTL the group's log, T1 the same log)
SELECT TTL.TL_ID FROM TSHT_TIME_LOGS TTL JOIN TSHT_TIME_LOGS T1 ON {1} WHERE TTL.GROUP_ID = {0}
--#2@CTimeSheet.UpdateTimesheet UpdateTimesheet (GET_TIMESHEET_FOR_PROGRESS_TASK): the task of time log {0} and the hours logged on it
SELECT T.TASK_ID, (SELECT SUM(L.DURATION) FROM TSHT_TIME_LOGS L WHERE L.TASK_ID = T.TASK_ID) AS DURATION FROM TSHT_TIME_LOGS T WHERE T.TL_ID = {0} AND T.TASK_ID > 0
--#3@CTimeSheet.UpdateTimesheet UpdateTimesheet (UPDATE_TIMESHEET): sets {0} on time log {1}
UPDATE TSHT_TIME_LOGS SET {0} WHERE TL_ID = {1}
--#4@CTimeSheet.UpdateTimesheet UpdateTimesheet (UPD_REMAININGTIMESHEETS_IN_GROUP): sets {0} on the time logs of group {1}
UPDATE TSHT_TIME_LOGS SET {0} WHERE GROUP_ID = {1}
--#44@CTimeSheet.ValidateSubmitTimeSheet ValidateSubmitTimeSheet: the timesheet settings that limit a day's and a week's hours
SELECT RESTRICT_TL_MORE_THAN_CALENDER_HRS, RESTRICT_TL_LESS_THAN_CALENDER_HRS, ENABLE_DAILY_WORK_HOUR_LIMIT, DISALLOW_NORMAL_HOLIDAY_TIMELOG,
    DISALLOW_OVERTIME_HOLIDAY_TIMELOG FROM CONFIG_TIMESHEET
--#1 the time log {0} (Approve, Reject and their checks read its owner, status, project and day)
SELECT * FROM TSHT_TIME_LOGS WHERE TL_ID = {0}
--#5 the timesheet approvers of login {0}: the project's ({1}) and the user's own (ORDER_ID empty)
SELECT APPROVER, ORDER_ID FROM (SELECT APPROVER, ORDER_ID FROM TSHT_APPROVAL_SETTINGS WHERE USERS = '{0}' AND ORDER_ID = {1}
    UNION SELECT A.LOGIN_NAME AS APPROVER, NULL::integer AS ORDER_ID FROM TSHT_APROVERS_MST M JOIN USER_MSTR U ON U.USER_ID = M.USER_ID
    JOIN USER_MSTR A ON A.USER_ID = M.APPROVER_USER_ID WHERE U.LOGIN_NAME = '{0}') AP
--#33 the users time log {0} was sent to in its operations of type {1}
SELECT SENT_TO FROM TSHT_TIME_LOG_OPERATIONS WHERE TL_ID = {0} AND OPERATION_TYPE = {1} ORDER BY OPERATION_ID DESC, ID DESC
--#46 the task of time log {0} and the hours logged on it
SELECT T.TASK_ID, (SELECT SUM(L.DURATION) FROM TSHT_TIME_LOGS L WHERE L.TASK_ID = T.TASK_ID) AS DURATION FROM TSHT_TIME_LOGS T WHERE T.TL_ID = {0} AND T.TASK_ID > 0
--#1002 sets {0} on time log {1} (approve, reject)
UPDATE TSHT_TIME_LOGS SET {0} WHERE TL_ID = {1}
--#131@CTimeSheet.ValidateSubmitTimeSheet ValidateSubmitTimeSheet: the time log {0} ({1} is the client's UTC offset)
SELECT TL_DATE, LOGIN_NAME, STATUS, ORDER_ID, ACTIVITY_ID FROM TSHT_TIME_LOGS WHERE TL_ID = {0}
--#1@CTimeSheet.SubmitTimeSheet SubmitTimeSheet (EP_TIMESHEET_BUSINESS_ROLES): the project approvers to be told of the sign-off of time logs {0} (status {1}; {2} 1 when approvers go by discipline)
SELECT T.TL_ID::bigint AS TL_ID, T.ORDER_ID, T.DISCIPLINE_CODE, T.ORDER_ID AS PROCESS_ID, A.APPROVER AS USER_NAME, 'TIMESHEET_APPROVER' AS ROLE_CODE
FROM TSHT_TIME_LOGS T JOIN TSHT_APPROVAL_SETTINGS A ON A.ORDER_ID = T.ORDER_ID AND A.USERS = T.LOGIN_NAME WHERE T.TL_ID IN ({0})
--#2@CTimeSheet.SubmitTimeSheet SubmitTimeSheet (EP_TIMESHEET_GET_ORDER_ID): the task of time log {0} and the hours logged on it
SELECT T.TASK_ID, (SELECT SUM(L.DURATION) FROM TSHT_TIME_LOGS L WHERE L.TASK_ID = T.TASK_ID) AS DURATION FROM TSHT_TIME_LOGS T WHERE T.TL_ID = {0} AND T.TASK_ID > 0
--#3@CTimeSheet.SubmitTimeSheet SubmitTimeSheet (EP_TIMESHEET_UPDATE_STATUS): sets {0} on time log {1}
UPDATE TSHT_TIME_LOGS SET {0} WHERE TL_ID = {1}
--#1@CTimeSheet.DeleteTimeSheet DeleteTimeSheet: keeps time log {0} among the deleted ones, deleted by user {1} on {2}
INSERT INTO TSHT_TIME_LOGS_DELETED (TL_ID, TL_DATE, LOGIN_NAME, STATUS, ACTIVITY_ID, SUB_ACTIVITY_ID, ORDER_ID, DISCIPLINE_CODE, TASK_ID, REMARKS, START_TIME,
    END_TIME, DURATION, CREATED_BY, DELETED_BY, DELETED_ON)
SELECT TL_ID, TL_DATE, LOGIN_NAME, STATUS, ACTIVITY_ID, SUB_ACTIVITY_ID, ORDER_ID, DISCIPLINE_CODE, TASK_ID, REMARKS, START_TIME, END_TIME, DURATION, CREATED_BY,
    {1}, CAST('{2}' AS timestamp) FROM TSHT_TIME_LOGS WHERE TL_ID = {0}
--#2@CTimeSheet.DeleteTimeSheet DeleteTimeSheet (DeleteTimesheetTransactions): removes time log {0} and its operations
DELETE FROM TSHT_TIME_LOG_OPERATIONS WHERE TL_ID = {0};
DELETE FROM TSHT_TIME_LOGS WHERE TL_ID = {0}
--#3@CTimeSheet.DeleteTimeSheet DeleteTimeSheet (GetActualCPSForTimeLogId): task {1} and the hours approved on it without time log {0}
SELECT TASK_ID, COALESCE(SUM(DURATION), 0) AS DURATION FROM TSHT_TIME_LOGS WHERE TASK_ID = {1} AND TL_ID <> {0} AND STATUS = 2 GROUP BY TASK_ID
--#4@CTimeSheet.DeleteTimeSheet GetDeletedTimeLogs: the deleted time logs that match {0}
SELECT * FROM TSHT_TIME_LOGS_DELETED WHERE 1 = 1 {0}
--#5@CTimeSheet.DeleteTimeSheet ValidateDeleteTimeSheet (GetTimeLogDetails): the time log {0}
SELECT * FROM TSHT_TIME_LOGS WHERE TL_ID = {0}
--#7@CTimeSheet.DeleteTimeSheet DeleteTimeSheet (GetTimeLogTaskDetails): the task and status of time log {0}
SELECT TASK_ID, STATUS FROM TSHT_TIME_LOGS WHERE TL_ID = {0}
--#8@CTimeSheet.ValidateSubmitTimeSheet ValidateSubmitTimeSheet: the hours login {0} has logged on day {1} ({2} is the client's UTC offset)
SELECT COALESCE(SUM(DURATION), 0) AS DURATION FROM TSHT_TIME_LOGS WHERE LOGIN_NAME = '{0}' AND CAST(TL_DATE AS date) = CAST('{1}' AS date)
--#11@CTimeSheet.ValidateSubmitTimeSheet ValidateSubmitTimeSheet: the duration of time log {0}
SELECT DURATION FROM TSHT_TIME_LOGS WHERE TL_ID = {0}
--#55@CTimeSheet.ValidateSubmitTimeSheet ValidateSubmitTimeSheet: the time logs {0} of login {1} with their day ({2} is the client's UTC offset)
SELECT TL_ID, TL_DATE, STATUS, DURATION FROM TSHT_TIME_LOGS WHERE TL_ID IN ({0}) AND LOGIN_NAME = '{1}'
--#120@CTimeSheet.ValidateSubmitTimeSheet ValidateSubmitTimeSheet: the booking codes of time logs {0}: the saved one, whether it still exists and its status, whether the project has an active one
SELECT T.TL_ID, COALESCE(T.BOOKING_CODE_ID, 0) AS SAVED_BOOKINGCODE_ID,
    (CASE WHEN EXISTS (SELECT 1 FROM ORDER_TIMELOG_BOOKINGCODE B WHERE B.BOOKING_CODE_ID = T.BOOKING_CODE_ID) THEN 1 ELSE 0 END) AS SAVED_BOOKINGCODE_ID_EXISTS,
    (CASE WHEN EXISTS (SELECT 1 FROM ORDER_TIMELOG_BOOKINGCODE B WHERE B.ORDER_ID = T.ORDER_ID AND B.STATUS = 1) THEN 1 ELSE 0 END) AS LATEST_EXISTS,
    (SELECT B.STATUS FROM ORDER_TIMELOG_BOOKINGCODE B WHERE B.BOOKING_CODE_ID = T.BOOKING_CODE_ID) AS SAVED_BOOKINGCODE_STATUS
FROM TSHT_TIME_LOGS T WHERE T.TL_ID IN ({0})
--#31 Reject: the users told of the rejection of time log {0} (its owner)
SELECT U.USER_ID, U.LOGIN_NAME FROM TSHT_TIME_LOGS T JOIN USER_MSTR U ON U.LOGIN_NAME = T.LOGIN_NAME WHERE T.TL_ID = {0}
--#2@CTimeSheet.Validations ValidateSubmit/Review/RejectTimeRequest (GET_EMP_DETAILS_TO_SUBMIT): the time requests {0} with their user, status and project (0 when none)
SELECT REQUEST_ID, USER_ID, STATUS, COALESCE(CAST(NULLIF(ORDER_ID, '') AS integer), 0) AS ORDER_ID FROM TSHT_REQUEST WHERE REQUEST_ID IN ({0})
--#3@CTimeSheet.Validations ValidateSubmitTimeRequest (GET_ORDERS_TO_CHARGACCESS_BY_USER): the projects users {0} may charge time to (0: outside any project)
SELECT U.USER_ID, R.ORDER_ID FROM ORDER_RESOURCES R JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE U.USER_ID IN ({0}) AND COALESCE(R.ALLOW_TIMELOG, 1) = 1
UNION SELECT USER_ID, 0 AS ORDER_ID FROM USER_MSTR WHERE USER_ID IN ({0})
--#89@CTimesheet.ReviewTimeRequest ReviewTimeRequest: the time requests {0} with their user, status and project (0 when none)
SELECT R.REQUEST_ID, R.USER_ID, U.LOGIN_NAME, R.STATUS, COALESCE(CAST(NULLIF(R.ORDER_ID, '') AS integer), 0) AS ORDER_ID, R.REMARKS, R.START_TIME, R.END_TIME, R.DURATION
FROM TSHT_REQUEST R JOIN USER_MSTR U ON U.USER_ID = R.USER_ID WHERE R.REQUEST_ID IN ({0})
--#101@CTimesheet.ReviewTimeRequest ReviewTimeRequest: the approvers of the time requests of projects {0}: the project's timesheet approvers of each request's user
SELECT R.REQUEST_ID, CAST(R.ORDER_ID AS integer) AS ORDER_ID, S.APPROVER, A.USER_ID AS APPROVER_USER_ID FROM TSHT_REQUEST R JOIN USER_MSTR U ON U.USER_ID = R.USER_ID
    JOIN TSHT_APPROVAL_SETTINGS S ON S.ORDER_ID = CAST(NULLIF(R.ORDER_ID, '') AS integer) AND S.USERS = U.LOGIN_NAME JOIN USER_MSTR A ON A.LOGIN_NAME = S.APPROVER
WHERE NULLIF(R.ORDER_ID, '') IS NOT NULL AND CAST(R.ORDER_ID AS integer) IN ({0})
--#1010@CTimesheet.ReviewTimeRequest ReviewTimeRequest: sets status {1} (WRTimeStatus.Approved, approved by its reviewer) on time request {0} once its run is sent on
UPDATE TSHT_REQUEST SET STATUS = {1} WHERE REQUEST_ID = {0}
--#5@CTimeSheet.ReSubmitTimeSheet ValidateReSubmitTimeSheet (ValidateSubmittedTimeSheets): the time logs {0} that may not be resubmitted, those in a status of the list {1} (GEN_LOV type, then its ids: Draft, ReSubmission)
SELECT T.TL_ID, T.STATUS FROM TSHT_TIME_LOGS T JOIN GEN_LOV L ON L.LOV_VALUE = T.STATUS AND L.LOV_TYPE = (ARRAY[{1}])[1] AND L.LOV_ID = ANY ((ARRAY[{1}])[2:])
WHERE T.TL_ID IN ({0})
--#6@CTimeSheet.ReSubmitTimeSheet ReSubmitTimeSheet (ValidateTimesheetCancel): the time log {0} when its status is none of the list {1} (GEN_LOV type, then its ids: Draft, ReSubmission)
SELECT T.TL_ID FROM TSHT_TIME_LOGS T WHERE T.TL_ID = {0}
    AND T.STATUS NOT IN (SELECT L.LOV_VALUE FROM GEN_LOV L WHERE L.LOV_TYPE = (ARRAY[{1}])[1] AND L.LOV_ID = ANY ((ARRAY[{1}])[2:]))
--#2@CTimeSheet.ReSubmitTimeSheet ReSubmitTimeSheet (CancelTimesheetDtl): clears the submission and approval of time log {0}
UPDATE TSHT_TIME_LOGS SET SUBMITTED_ON = NULL, APPROVED_BY = NULL, APPROVED_ON = NULL WHERE TL_ID = {0}
--#3@CTimeSheet.ReSubmitTimeSheet ReSubmitTimeSheet (CancelTimesheetHeader): puts time log {0} back to the first status of the list {1} (Draft) unless it is in a status of the list
UPDATE TSHT_TIME_LOGS SET STATUS = (SELECT L.LOV_VALUE FROM GEN_LOV L WHERE L.LOV_TYPE = (ARRAY[{1}])[1] AND L.LOV_ID = (ARRAY[{1}])[2]) WHERE TL_ID = {0}
    AND STATUS NOT IN (SELECT L.LOV_VALUE FROM GEN_LOV L WHERE L.LOV_TYPE = (ARRAY[{1}])[1] AND L.LOV_ID = ANY ((ARRAY[{1}])[2:]))
--#1@CTimeSheet.ReSubmitTimeSheet ReSubmitTimeSheet (AuditTimeSheetMailTrigger): time log {2} when login {0} has edited it ({1} is its project)
SELECT TL_ID FROM TSHT_TIME_LOGS WHERE TL_ID = {2} AND LAST_EDITED_BY = '{0}'
--#4@CTimeSheet.ReSubmitTimeSheet ReSubmitTimeSheet (GetTimesheetApproversDetails): the approvers (user ids) of the time logs {0}: the user's own and the project's
SELECT T.TL_ID::bigint AS TL_ID, M.APPROVER_USER_ID FROM TSHT_TIME_LOGS T JOIN USER_MSTR U ON U.LOGIN_NAME = T.LOGIN_NAME JOIN TSHT_APROVERS_MST M ON M.USER_ID = U.USER_ID
WHERE T.TL_ID IN ({0})
UNION SELECT T.TL_ID::bigint AS TL_ID, A.USER_ID AS APPROVER_USER_ID FROM TSHT_TIME_LOGS T JOIN TSHT_APPROVAL_SETTINGS S ON S.ORDER_ID = T.ORDER_ID AND S.USERS = T.LOGIN_NAME
    JOIN USER_MSTR A ON A.LOGIN_NAME = S.APPROVER WHERE T.TL_ID IN ({0})
--#1@CMail.NotifyTimesheet NotifyTimesheet (GETTIMESHEET_WEEKLY_STATUS): the login names of the users {0} a timesheet mail goes to
SELECT LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#3@CTimeSheet.GetClientDate GetClientDate (GET_TIMEZONE_INFO_BY_ORDER_ID): the UTC offset now of time zone {0} (TIME_ZONE_MASTER.TIME_ZONE_INT_ID)
SELECT (now() AT TIME ZONE Z.TIME_ZONE_ID) - (now() AT TIME ZONE 'UTC') AS TIME_ZONE_OFFSET FROM TIME_ZONE_MASTER Z WHERE Z.TIME_ZONE_INT_ID = {0}
--#2@CTimeSheet.GetClientDate GetClientDate (GET_CLIENTDATE_BASEDON_TIMEZONE): the server time {0} at the client's UTC offset {1} (none when empty)
SELECT '{0}'::timestamp + coalesce(nullif('{1}', '')::interval, interval '0') AS CL_DATE
--#6@CTimeSheet.GetClientDate ValidateTimeLogBasedProjectLocking (VALIDATE_TIMELOG_BASED_PROJECT_LOCKING): the lower limit of project {1}'s timesheet locking, the last day on or before the client's today (UTC offset {3}) that the lock fell on (LOCKING_INTERVAL_TYPE 2 weekly: the weekday LOCKING_INTERVAL_VALUE, 1 Sunday; 1 monthly: that date, a shorter month's last day; 3 at the end of each month: the month's first day), and IS_VALID 1 when the client's log day {0} is on or after it; no row when the project does not lock its timesheets ({2}, the log's time zone, is already in {0})
SELECT CASE WHEN CAST('{0}' AS timestamp) >= L.LOWER_LIMIT THEN 1 ELSE 0 END AS IS_VALID, L.LOWER_LIMIT FROM (
SELECT (SELECT max(D) FROM generate_series(T.TODAY - interval '31 day', T.TODAY, interval '1 day') D
    WHERE (O.LOCKING_INTERVAL_TYPE = 2 AND extract(dow FROM D) + 1 = O.LOCKING_INTERVAL_VALUE)
    OR (O.LOCKING_INTERVAL_TYPE = 1 AND extract(day FROM D) = least(O.LOCKING_INTERVAL_VALUE, extract(day FROM date_trunc('month', D) + interval '1 month - 1 day')))
    OR (O.LOCKING_INTERVAL_TYPE = 3 AND extract(day FROM D) = 1)) AS LOWER_LIMIT
FROM ORDER_MASTER O, (SELECT date_trunc('day', (now() AT TIME ZONE 'UTC') + coalesce(nullif('{3}', '')::interval, interval '0')) AS TODAY) T
WHERE O.ORDER_ID = {1} AND O.ENABLE_TIMESHEET_LOCKING = 1) L
--#5@CTimeSheet.GetClientDate ValidateTimeLogBasedProjectLocking (LAST_TIMESHEET_LOCKED_BEYOND_PROJECT_SUBMISSION_THRESHOLD): a locked (submitted or approved) time log of user {1} on project {0} dated on or after the log day {2}; one lets the user log that day before the lower limit
SELECT L.TL_ID FROM TSHT_TIME_LOGS L JOIN USER_MSTR U ON U.LOGIN_NAME = L.LOGIN_NAME WHERE L.ORDER_ID = {0} AND U.USER_ID = {1} AND L.STATUS IN (1, 2)
    AND L.TL_DATE >= CAST('{2}' AS timestamp)
--#96@CTimeSheet.ApproveTimeRequest ApproveTimeRequest: the time requests {0} that user {1} approves, with their requester's login and status
SELECT R.REQUEST_ID, R.USER_ID, U.LOGIN_NAME, R.STATUS FROM TSHT_REQUEST R JOIN USER_MSTR U ON U.USER_ID = R.USER_ID WHERE R.REQUEST_ID IN ({0})
--#95@CTimeSheet.ApproveTimeRequest ApproveTimeRequest: those of the time requests {0} that user {1} must review first (submitted, 2, not yet reviewed)
SELECT R.REQUEST_ID, R.USER_ID FROM TSHT_REQUEST R WHERE R.REQUEST_ID IN ({0}) AND R.STATUS = 2
--#1@CTimeSheet.ApproveTimeRequest ApproveTimeRequest (FIND_IS_COMPLETED): sets status {1} (States.WF_APPROVAL, approved) on time request {0} once its run is completed
UPDATE TSHT_REQUEST SET STATUS = {1} WHERE REQUEST_ID = {0}
