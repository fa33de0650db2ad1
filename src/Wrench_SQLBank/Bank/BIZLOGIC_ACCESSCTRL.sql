--#202 GetOTPAuthdonUserRetry: Windows sign-in codes still kept (with none, sign-in clears the temporary files)
SELECT OTP_ID, CREATED_ON FROM LOGIN_OTP
--#204 ValidateUserNamePassword: whether the login name and (encrypted) password match a user
SELECT COUNT(*) AS LOGIN_COUNT FROM USER_MSTR
WHERE upper(LOGIN_NAME) = upper({0}) AND PASSWORD = {1} AND isnull(IS_DELETED, 0) = 0
--#208 GetAuthDetailsOnLoginName: the authentication mode and origin of a user
SELECT AUTHENTICATION_MODE, ORIGIN_ID FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0})
