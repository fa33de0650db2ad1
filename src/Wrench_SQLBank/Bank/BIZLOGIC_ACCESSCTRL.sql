--#202 GetOTPAuthdonUserRetry: one-time passwords still open (not used and not expired)
SELECT OTP_ID, LOGIN_NAME FROM LOGIN_OTP WHERE isnull(IS_USED, 0) = 0 AND EXPIRY_ON > getdate()
--#204 ValidateUserNamePassword: whether the login name and (encrypted) password match a user
SELECT COUNT(*) AS LOGIN_COUNT FROM USER_MSTR
WHERE upper(LOGIN_NAME) = upper({0}) AND PASSWORD = {1} AND isnull(IS_DELETED, 0) = 0
--#208 GetAuthDetailsOnLoginName: the authentication mode and origin of a user
SELECT AUTHENTICATION_MODE, ORIGIN_ID FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0})
