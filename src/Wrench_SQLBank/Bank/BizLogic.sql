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
--#12 HasRelatedPrivilege: the rights a user holds on one object ({0} login, {1} object id; {2} the object kind is not compared: ManageObjectSecurity stores a document under its own type 0)
SELECT S.* FROM OBJECT_USER_SECURITY S WHERE upper(S.LOGIN_NAME) = upper({0}) AND S.OBJECT_ID = {1}
--#16 WithRelPrivilege: the rights a user holds on one object through the groups he is in ({0} login, {1} object id, {2} object kind as in #12, {3} further AND conditions)
SELECT S.* FROM OBJECT_GROUP_SECURITY S INNER JOIN USERS_IN_GROUP G ON G.GROUP_CODE = S.GROUP_ID
WHERE upper(G.LOGIN_NAME) = upper('{0}') AND S.OBJECT_ID = {1} {3}
