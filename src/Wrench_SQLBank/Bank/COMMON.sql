--#6 COMMON_CONFIG_SQL: the authentication settings of a user by login name
SELECT U.USER_ID, U.AUTHENTICATION_MODE, U.ORIGIN_ID, SC.MULTI_FACTOR_AUTH_OTP_SOURCE
FROM USER_MSTR U CROSS JOIN SYS_CONFIG SC WHERE upper(U.LOGIN_NAME) = upper({0})
--#21 SEL_OTP_SQL: the one-time passwords of a registration code ({1}: further AND conditions)
SELECT OTP_ID, AUTHENTICATION_TYPE, AUTHENTICATION_ID, OTP, OBJECT_TYPE, OBJECT_ID, OTP_TYPE, OTP_COUNTER, CREATED_ON, LAST_EDITED_ON
FROM WRENCH_OTP WHERE AUTHENTICATION_ID = '{0}' {1}
--#1035 GetNextID of CTimeSheet: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
