--#1 AUTHENTICATE_APPLICATION_LOGIN: whether the login name and (encrypted) password match a user
SELECT COUNT(*) AS LOGIN_COUNT FROM USER_MSTR
WHERE upper(LOGIN_NAME) = upper('{0}') AND PASSWORD = '{1}' AND isnull(IS_DELETED, 0) = 0
