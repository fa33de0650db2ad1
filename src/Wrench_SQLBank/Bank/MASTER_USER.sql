--#201 GetProfileIdByUserName: the user of a login name
SELECT USER_ID, USER_NAME, LOGIN_NAME, LANGUAGE FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0})
--#203 GetProfTmppwdPwdIP: the passwords and password state of a user
SELECT USER_ID, PASSWORD, TEMP_PASSWORD, IS_STRONG_PWD, PWD_LAST_EDITED_ON FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0})
--#205 GetAuthDetailsFromConfiguration: the authentication mode of the system
SELECT AUTHENTICATION_MODE FROM SYS_CONFIG
--#206 GetAuthDetailsFromOriginConfig: the authentication mode of an origin
SELECT AUTHENTICATION_MODE FROM ORIGIN WHERE ORIGIN_ID = {0}
--#207 EnableIsStrongPwdFlag: sets password flags of a user ({0}: SET list)
UPDATE USER_MSTR SET {0} WHERE upper(LOGIN_NAME) = upper('{1}')
