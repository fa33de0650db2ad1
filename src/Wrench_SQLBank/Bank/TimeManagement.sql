--#1 ValidateUpdateTimesheet: the stored time log {0}, in the columns of the update input (the keys, owner, status and approval beside them)
SELECT T.TL_ID, T.LOGIN_NAME, T.STATUS, T.TL_DATE, T.ACTIVITY_ID, T.ORDER_ID, T.DISCIPLINE_CODE, T.SUB_ACTIVITY_ID, T.REMARKS, T.START_TIME, T.END_TIME,
    T.DURATION, T.TASK_ID, T.IDOC_ID, T.COMPLETION_PERCENT, Z.TIME_ZONE_ID, T.BILLABLE, T.IS_OVERTIME, T.TASK_GENO_KEY, T.SYSTEM_ID, T.DOC_INT_REV_NO,
    T.SUB_ACTIVITY, T.GROUP_ID, T.GROUP_CODE, T.BOOKING_CODE_ID, T.APPROVED_BY, T.APPROVED_ON, T.DURATION_BOOKED, Z.TIME_ZONE_NAME AS TIME_ZONE_DISPLAY_NAME
FROM TSHT_TIME_LOGS T LEFT JOIN TIME_ZONE_MASTER Z ON Z.TIME_ZONE_INT_ID = T.TIME_ZONE
WHERE T.TL_ID = {0}
--#33 ValidateUpdateTimesheet: the user time log {0} was last sent to in the operation of type {1}
SELECT SENT_TO FROM TSHT_TIME_LOG_OPERATIONS WHERE TL_ID = {0} AND OPERATION_TYPE = {1} ORDER BY OPERATION_ID DESC, ID DESC LIMIT 1
--#55 ValidateUpdateTimesheet: the day and time zone of time log {0} of login {1} (the day is stored as the client gave it; {2} is the client's UTC offset)
SELECT T.TL_DATE, Z.TIME_ZONE_ID FROM TSHT_TIME_LOGS T LEFT JOIN TIME_ZONE_MASTER Z ON Z.TIME_ZONE_INT_ID = T.TIME_ZONE
WHERE T.TL_ID = {0} AND (T.LOGIN_NAME = '{1}' OR T.CREATED_BY = '{1}')
--#58 ValidateUpdateTimesheet: the hours login {0} has logged on day {1} without time log {2}, plus the {3} hours of the change ({4} is the UTC offset of its zone)
SELECT COALESCE(SUM(DURATION), 0) + {3} AS DURATION FROM TSHT_TIME_LOGS
WHERE LOGIN_NAME = '{0}' AND CAST(TL_DATE AS date) = CAST('{1}' AS date) AND TL_ID <> {2}
