--#2 GetQuery_to_Get_Restrict_Info: whether time logs are held to the calendar hours
SELECT RESTRICT_TL_MORE_THAN_CALENDER_HRS, RESTRICT_TL_LESS_THAN_CALENDER_HRS FROM CONFIG_TIMESHEET
--#1 GetQuery_To_Get_MaxAcceptableHrs_For_the_day: the day's and week's hours of the calendar of user {0} (USER_MSTR's, else SYS_CONFIG's, as CTimeSheet.CanSubmitTimeSheet takes it) and what the user's other time logs (not {2}; TL_DATE shifted by the client's UTC offset {3}) leave of them on day {1} and its week (from the calendar's WEEK_STARTS_ON, 1 Sunday), with the submission settings
SELECT CT.ENABLE_SUBMISSION_LOCKING, CT.SUBMISSION_MODE, CM.HOURS_DAY, CM.HOURS_WEEK,
    CM.HOURS_DAY - coalesce((SELECT SUM(L.DURATION) FROM TSHT_TIME_LOGS L WHERE L.LOGIN_NAME = U.LOGIN_NAME AND L.TL_ID <> {2}
        AND (L.TL_DATE + '{3}'::interval)::date = '{1}'::date), 0) AS REM_DAY_DURATION,
    CM.HOURS_WEEK - coalesce((SELECT SUM(L.DURATION) FROM TSHT_TIME_LOGS L WHERE L.LOGIN_NAME = U.LOGIN_NAME AND L.TL_ID <> {2}
        AND (L.TL_DATE + '{3}'::interval)::date BETWEEN W.WEEK_START AND W.WEEK_START + 6), 0) AS REM_WEEK_DURATION
FROM USER_MSTR U JOIN CALENDAR_MASTER CM ON CM.CALENDAR_ID = coalesce(U.CALENDAR_ID, (SELECT S.CALENDAR_ID FROM SYS_CONFIG S LIMIT 1))
    CROSS JOIN CONFIG_TIMESHEET CT
    CROSS JOIN LATERAL (SELECT '{1}'::date - ((extract(dow FROM '{1}'::date)::int + 8 - coalesce(CM.WEEK_STARTS_ON, 1)) % 7) AS WEEK_START) W
WHERE U.USER_ID = {0}
