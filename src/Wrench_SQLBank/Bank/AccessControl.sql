--#1 GetNextId: advances a counter ({0} table, {1} column) by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#11 ReuseExistingLogin: open sessions of a user whose (encrypted) password matches
SELECT COUNT(*) AS LOGIN_COUNT FROM LOGIN_DETAILS LD
JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(LD.LOGIN_NAME)
WHERE upper(LD.LOGIN_NAME) = upper({0}) AND U.PASSWORD = {1} AND LD.LOGOUT_TIME IS NULL
--#18 TerminateIdleAdminLicense: the open session of a login name on a server that was used least recently
SELECT LD.LOGIN_ID FROM LOGIN_DETAILS LD JOIN USED_LICENSE UL ON UL.LOGIN_ID = LD.LOGIN_ID
WHERE upper(LD.LOGIN_NAME) = upper({0}) AND LD.SERVER_ID = {1} AND LD.LOGOUT_TIME IS NULL
ORDER BY LD.LAST_ACCESS_TIME LIMIT 1
--#1007 ResetProcessStatus: no session is in a process any more
UPDATE LOGIN_DETAILS SET IS_IN_PROCESS = 0 WHERE IS_IN_PROCESS <> 0
--#3001 the licence in force for a server (started, not expired)
SELECT LICENSE_ID, SERVER_ID, TOTAL_NO_OF_LICENSE, LICENSED_MODULES, START_DATE, EXPIRY_DATE FROM LICENSE_DETAILS
WHERE SERVER_ID = {0} AND START_DATE <= getdate() AND EXPIRY_DATE >= getdate()
ORDER BY EXPIRY_DATE DESC LIMIT 1
--#3002 the sessions holding a licence seat
SELECT LOGIN_ID FROM USED_LICENSE
--#3003 opens a session
INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}, {1}, {2}, {3}, {4})
--#3004 takes a licence seat for a session
INSERT INTO USED_LICENSE (LOGIN_ID) VALUES ({0})
