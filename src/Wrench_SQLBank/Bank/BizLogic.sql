--#3 GetLoginDetailsQry: the open session of a login id
SELECT LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, LOGIN_TIME, LAST_ACCESS_TIME
FROM LOGIN_DETAILS
WHERE LOGIN_ID = {0} AND LOGOUT_TIME IS NULL
--#6 GetUpdateLoginDetailLogoutQry: closes a session
UPDATE LOGIN_DETAILS SET LOGOUT_TIME = getdate(), LOGIN_STATUS = 0 WHERE LOGIN_ID = {0}
--#7 GetUserCodeFromLoginName: the user of a login name
SELECT USER_ID, USER_NAME, LANGUAGE FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0}) AND isnull(IS_DELETED, 0) = 0
--#10 ReleaseUsedLicenceQry: frees the licence seat of a session
DELETE FROM USED_LICENSE WHERE LOGIN_ID = {0}
--#1 a WBS with the dates, status and progress mode of its project ({0} WBS_ID)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, O.START_DATE, O.END_DATE, O.IS_PACKAGE_BASED_PROGRESS, O.STATUS, H.IS_LOCKED, H.LOCKED_BY
               FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
--#1 MEETING_GET_NEXT_ID (CMeeting.GetNextId): advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
