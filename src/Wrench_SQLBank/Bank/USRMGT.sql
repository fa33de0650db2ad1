--#2 whether a user ({0}) may receive external mail
SELECT USER_ID, LOGIN_NAME, ALLOW_EXTERNAL_MAIL, DENY_EXT_MAIL FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0})
