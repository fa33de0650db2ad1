--#4001 GetNextId: advances a counter ({0} table, {1} column) by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#11 ReuseExistingLogin: open sessions of a user whose (encrypted) password matches
SELECT COUNT(*) AS LOGIN_COUNT FROM LOGIN_DETAILS LD
JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(LD.LOGIN_NAME)
WHERE upper(LD.LOGIN_NAME) = upper({0}) AND U.PASSWORD = {1} AND LD.LOGOUT_TIME IS NULL
--#18 TerminateIdleAdminLicense: the open session of a login name on a server that was used least recently
SELECT LD.LOGIN_ID FROM LOGIN_DETAILS LD JOIN USED_LICENSE UL ON UL.LOGIN_ID = LD.LOGIN_ID
WHERE upper(LD.LOGIN_NAME) = upper({0}) AND LD.SERVER_ID = {1} AND LD.LOGOUT_TIME IS NULL
ORDER BY LD.LAST_ACCESS_TIME LIMIT 1
--#1007 ResetProcessStatus: no session is in a process any more
UPDATE LOGIN_DETAILS SET IS_IN_PROCESS = 0 WHERE IS_IN_PROCESS <> 0
--#3001 the licence in force for a server (started, not expired)
SELECT LICENSE_ID, SERVER_ID, TOTAL_NO_OF_LICENSE, LICENSED_MODULES, START_DATE, EXPIRY_DATE FROM LICENSE_DETAILS
WHERE SERVER_ID = {0} AND START_DATE <= getdate() AND EXPIRY_DATE >= getdate()
ORDER BY EXPIRY_DATE DESC LIMIT 1
--#3002 the sessions holding a licence seat
SELECT LOGIN_ID FROM USED_LICENSE
--#3003 opens a session
INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}, {1}, {2}, {3}, {4})
--#3004 takes a licence seat for a session
INSERT INTO USED_LICENSE (LOGIN_ID) VALUES ({0})
--#1 SEL_DEFAULT_MFA_SETTINGS_SQL: the one-time password source of an origin
SELECT ORIGIN_ID, MULTI_FACTOR_AUTH_OTP_SOURCE FROM ORIGIN WHERE ORIGIN_ID = {0}
--#2 SEL_ORIGIN_MFA_SETTINGS_SQL: the one-time password source of the system
SELECT MULTI_FACTOR_AUTH_OTP_SOURCE FROM SYS_CONFIG
--#3 SEL_USER_SQL: the contact details of a user by login name
SELECT USER_ID, LOGIN_NAME, USER_NAME, EXT_MAIL_ID, MOBILE FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0})
--#10 the sign-in settings of the system
SELECT ALLOW_LOGIN_WITH_EMAIL, ALLOW_LOGIN_WITH_MOBILE_NO, NATIVE_SERVER_ID, PRIVACY_POLICY_VERSION, GUEST_USER_LOGIN_NAME FROM SYS_CONFIG
--#24 the guest user of an object type, access code and (encrypted) password
SELECT GUEST_USER_ID, OBJECT_TYPE, OBJECT_ID, AUTHENTICATION_ID FROM GUEST_USER
WHERE OBJECT_TYPE = {0} AND AUTHENTICATION_ID = {1} AND PASSWORD = {2}
--#25 the native server of the system (guest sign-in)
SELECT NATIVE_SERVER_ID FROM SYS_CONFIG
--#26 the guest user of an object type, access code and password on one object (reviewer)
SELECT GUEST_USER_ID, OBJECT_ID FROM GUEST_USER
WHERE OBJECT_TYPE = {0} AND AUTHENTICATION_ID = {1} AND PASSWORD = {2} AND OBJECT_ID = {3}
--#106 the user signing in by login name or e-mail address
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR
WHERE (upper(LOGIN_NAME) = upper({0}) OR upper(EXT_MAIL_ID) = upper({0})) AND isnull(IS_DELETED, 0) = 0
--#114 the sign-in details of a user (USER_DTL of GetLoginPrerequisites)
SELECT USER_ID, LOGIN_NAME, USER_NAME, AUTHENTICATION_MODE, ORIGIN_ID, LANGUAGE, PRIVACY_POLICY_VERSION FROM USER_MSTR WHERE USER_ID = {0}
--#132 the user signing in by login name or mobile number
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR
WHERE (upper(LOGIN_NAME) = upper({0}) OR MOBILE = {0}) AND isnull(IS_DELETED, 0) = 0
--#133 the user signing in by login name, e-mail address or mobile number
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR
WHERE (upper(LOGIN_NAME) = upper({0}) OR upper(EXT_MAIL_ID) = upper({0}) OR MOBILE = {0}) AND isnull(IS_DELETED, 0) = 0
--#318 the authentication settings of an origin (CONFIG_DTL)
SELECT ORIGIN_ID, AUTHENTICATION_MODE, MULTI_FACTOR_AUTH_OTP_SOURCE FROM ORIGIN WHERE ORIGIN_ID = {0}
--#319 the authentication settings of the system (CONFIG_DTL)
SELECT AUTHENTICATION_MODE, MULTI_FACTOR_AUTH_OTP_SOURCE FROM SYS_CONFIG
--#33 ValidateManageOrigin: the users of origin {0}
SELECT COUNT(*) AS COUNT FROM USER_MSTR WHERE ORIGIN_ID = {0}
--#12 ValidateWindowsLogin: the user a Windows account ({0} domain, {1} user name) signs in as
SELECT U.LOGIN_NAME, U.PASSWORD FROM USER_AUTHENTICATION_DETAILS A INNER JOIN USER_MSTR U ON U.USER_ID = A.USER_ID
WHERE upper(A.DOMAIN_MACID) = upper({0}) AND upper(A.WINDOWS_USER_NAME) = upper({1}) AND isnull(U.IS_DELETED, 0) = 0
--#20 ValidateSAMLLogin: the user whose e-mail address ({0}) the identity provider gives
SELECT LOGIN_NAME, PASSWORD FROM USER_MSTR WHERE (upper(EXT_MAIL_ID) = upper({0}) OR upper(EMAIL_ADDRESS) = upper({0})) AND isnull(IS_DELETED, 0) = 0
--#30 ValidateSAMLLogin: the user whose directory account ({0}, user name or domain\user name) the identity provider gives
SELECT U.LOGIN_NAME, U.PASSWORD FROM USER_AUTHENTICATION_DETAILS A INNER JOIN USER_MSTR U ON U.USER_ID = A.USER_ID
WHERE (upper(A.WINDOWS_USER_NAME) = upper({0}) OR upper(A.DOMAIN_MACID || '\' || A.WINDOWS_USER_NAME) = upper({0})) AND isnull(U.IS_DELETED, 0) = 0
--#23 Login: the user and origin of a session ({0} login id)
SELECT U.USER_ID, U.ORIGIN_ID FROM LOGIN_DETAILS LD INNER JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(LD.LOGIN_NAME) WHERE LD.LOGIN_ID = {0}
--#1001 SAMLLogin: keeps the identity provider's token on a session ({0} the SET list, {1} login id)
UPDATE LOGIN_DETAILS SET {0} WHERE LOGIN_ID = {1}
--#1009 AcceptPrivacyPolicy: the user ({0} login name) accepts the privacy policy in force
UPDATE USER_MSTR SET PRIVACY_POLICY_VERSION = (SELECT PRIVACY_POLICY_VERSION FROM SYS_CONFIG LIMIT 1) WHERE upper(LOGIN_NAME) = upper('{0}')
