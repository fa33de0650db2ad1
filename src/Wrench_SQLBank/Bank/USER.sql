--#4 USER_SELECT: the state of a user by login name
SELECT USER_ID, USER_NAME, LOGIN_NAME, USERDISABLED, IS_DELETED, VALID_FROM, VALID_TO
FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0})
--#1@CPersonalFolder.ManageLog GetUserFromUserID: the names of users ({0}: 5,7,9) a personal folder is published to or withdrawn from, for its log
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#1 GET_GROUP_COUNT (ValidateManageGenealogySecurity): how many of the listed group ids are groups ({0} ids, comma separated)
SELECT COUNT(*) FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#2 GET_LOGIN_COUNT (ValidateManageGenealogySecurity): how many of the listed logins are users ({0} quoted login names, comma separated)
SELECT COUNT(DISTINCT upper(LOGIN_NAME)) FROM USER_MSTR WHERE upper(LOGIN_NAME) IN (SELECT upper(L) FROM unnest(ARRAY[{0}]::text[]) AS L) AND isnull(IS_DELETED, 0) = 0
--#3@CUtility.CreateCache IsValidGroup (GROUP_SELECT): whether user group {0} exists, as COUNT
SELECT count(*) AS COUNT FROM USER_GROUP_MSTR WHERE GROUP_CODE = {0}
