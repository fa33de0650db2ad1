-- Rows a first start needs: this server, the system configuration, one administrator. No licence.
INSERT INTO SERVER_MST (SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID) VALUES (1, 'LOCALHOST', 1, NULL);
INSERT INTO SYS_CONFIG (SYSTEM_ID, NATIVE_SERVER_ID, CALENDAR_ID, TIME_OUT, IS_STRONG_PWD) VALUES (1, 1, NULL, 30, 0);
INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE, USERDISABLED, IS_DELETED) VALUES ('ADMIN', 'Administrator', 'en-US', 0, 0);
-- The administrator's password is Admin@123, stored as the code stores passwords (CCryptography.EncryptString
-- with the hosts' CryptographyKey "change-this-key-on-each-installation"; another key needs another value).
UPDATE USER_MSTR SET PASSWORD = 'TqVS8EyogenRVc//ZupFRQIvm0n4VHewp0brvTJGEqQ=', PRIVACY_POLICY_VERSION = 1, PWD_LAST_EDITED_ON = getdate() WHERE LOGIN_NAME = 'ADMIN';
INSERT INTO SYS_COUNTERS (NEXT_TOKEN_ID, NEXT_USER_LOG_ID, NEXT_OTP_ID, NEXT_GUEST_USER_ID, NEXT_GUEST_LOGIN_ID) VALUES (0, 0, 0, 0, 0);
INSERT INTO COUNTERS_MASTER (NEXT_OPERATION_LOG_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_MASTER);
