--#4 USER_SELECT: the state of a user by login name
SELECT USER_ID, USER_NAME, LOGIN_NAME, USERDISABLED, IS_DELETED, VALID_FROM, VALID_TO
FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0})
--#1@CPersonalFolder.35 GetUserFromUserID: the names of users ({0}: 5,7,9) a personal folder is published to or withdrawn from, for its log
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
