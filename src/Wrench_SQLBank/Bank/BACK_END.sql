--#5 the session when it has been idle longer than the time-out in minutes ({1})
SELECT LOGIN_ID FROM LOGIN_DETAILS
WHERE LOGIN_ID = {0} AND {1} > 0 AND LAST_ACCESS_TIME < getdate() - make_interval(mins => {1})
--#6 the idle time-out of the system (minutes)
SELECT SC.TIME_OUT FROM SYS_CONFIG SC CROSS JOIN LOGIN_DETAILS LD WHERE LD.LOGIN_ID = {0}
