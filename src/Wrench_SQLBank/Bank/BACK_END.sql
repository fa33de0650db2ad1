--#5 the session when it has been idle longer than the time-out in minutes ({1})
SELECT LOGIN_ID FROM LOGIN_DETAILS
WHERE LOGIN_ID = {0} AND {1} > 0 AND LAST_ACCESS_TIME < getdate() - make_interval(mins => {1})
--#6 the idle time-out of the system (minutes)
SELECT SC.TIME_OUT FROM SYS_CONFIG SC CROSS JOIN LOGIN_DETAILS LD WHERE LD.LOGIN_ID = {0}
--#11 ReuseExistingToken: whether the login name and (encrypted) password match a user
SELECT COUNT(*) AS LOGIN_COUNT FROM USER_MSTR
WHERE upper(LOGIN_NAME) = upper('{0}') AND PASSWORD = '{1}' AND isnull(IS_DELETED, 0) = 0
--#23 the user of a session
SELECT U.USER_ID, U.USER_NAME, LD.LOGIN_NAME FROM LOGIN_DETAILS LD
JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(LD.LOGIN_NAME)
WHERE LD.LOGIN_ID = {0}
--#27 the last access time of a session
SELECT LAST_ACCESS_TIME FROM LOGIN_DETAILS WHERE LOGIN_ID = {0}
--#1003 closes the sign-in log entries of a session ({0}: SET list)
UPDATE USER_LOG SET {0} WHERE SRV_LOGIN_ID = {1}
--#1004 records the last sign-in of a user
UPDATE USER_MSTR SET LAST_LOGIN_ON = getdate() WHERE upper(LOGIN_NAME) = upper('{0}')
