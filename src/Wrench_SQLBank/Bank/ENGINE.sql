--#36 system mail settings of one mail operation ({0}), or of all with -1
SELECT OPERATION_ID AS MAIL_OPERATION_ID, OPERATION_NAME AS MAIL_OPERATION_NAME, MAIL_SUBJECT, ENABLE_INT_MAIL, ENABLE_EXT_MAIL, IMMEDIATE_EXT_MAIL_REQD, ENABLE_SMS,
       ENABLE_SUBJECT_PREFIX, ENABLE_LINK_IN_INT_MAIL, ENABLE_LINK_IN_EXT_MAIL
FROM MAIL_SETTINGS_SYS WHERE ({0} = -1 OR OPERATION_ID = {0}) ORDER BY OPERATION_ID
--#1001 the mail subject prefix of the system ({0}: SET list)
UPDATE SYS_CONFIG SET {0}
--#1007 one statement of a mail-settings save
{0}
--#1013 the system mail settings of a mail operation ({0}: SET list, {1}: mail operation id)
UPDATE MAIL_SETTINGS_SYS SET {0} WHERE OPERATION_ID = {1}
--#3002 the mail settings of login {1} (user {2}) for mail operation {0}: internal {3}, external {4}, immediate external {5}
INSERT INTO USER_MAIL_SETTINGS (OPERATION_ID, LOGIN_NAME, USER_ID, ENABLE_INT_MAIL, ENABLE_EXT_MAIL, IMMEDIATE_EXT_MAIL_REQD)
VALUES ({0}, '{1}', {2}, COALESCE(CAST(NULLIF('{3}', '') AS integer), 1), COALESCE(CAST(NULLIF('{4}', '') AS integer), 0), COALESCE(CAST(NULLIF('{5}', '') AS integer), 0))
ON CONFLICT (OPERATION_ID, LOGIN_NAME) DO UPDATE SET USER_ID = EXCLUDED.USER_ID, ENABLE_INT_MAIL = EXCLUDED.ENABLE_INT_MAIL, ENABLE_EXT_MAIL = EXCLUDED.ENABLE_EXT_MAIL,
    IMMEDIATE_EXT_MAIL_REQD = EXCLUDED.IMMEDIATE_EXT_MAIL_REQD
--#37 the mail settings of login {1} for mail operation {0} (all with -1): the system's, with the user's own where set
SELECT S.OPERATION_ID AS MAIL_OPERATION_ID, S.OPERATION_NAME AS MAIL_OPERATION_NAME, S.MAIL_SUBJECT, COALESCE(U.ENABLE_INT_MAIL, S.ENABLE_INT_MAIL) AS ENABLE_INT_MAIL,
    COALESCE(U.ENABLE_EXT_MAIL, S.ENABLE_EXT_MAIL) AS ENABLE_EXT_MAIL, COALESCE(U.IMMEDIATE_EXT_MAIL_REQD, S.IMMEDIATE_EXT_MAIL_REQD) AS IMMEDIATE_EXT_MAIL_REQD,
    CASE WHEN U.LOGIN_NAME IS NULL THEN 0 ELSE 1 END AS IS_USER_SETTING
FROM MAIL_SETTINGS_SYS S LEFT JOIN USER_MAIL_SETTINGS U ON U.OPERATION_ID = S.OPERATION_ID AND U.LOGIN_NAME = '{1}'
WHERE ({0} = -1 OR S.OPERATION_ID = {0}) ORDER BY S.OPERATION_ID
--#1001@CDocument updates a document ({0} set statement, {1} IDOC_ID)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
--#1007@CDocument updates a file ({0} set statement, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#13@CDocument a document's record ({0} IDOC_ID)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#1031@CDocument marks a file registered ({0} set statement, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#3008@CDocument who checked a document in and when ({0} login name, {1} date, {2} IDOC_ID)
UPDATE DOC_INFO SET LAST_EDITED_BY = '{0}', LAST_EDITED_ON = '{1}' WHERE IDOC_ID = {2}
--#1036@CDocument who checked the new file of a document in and when ({0} FILE_ID, {1} login name, {2} date, {3} IDOC_ID)
UPDATE FILE_INDEX SET LOGIN_NAME = '{1}', CREATED_ON = '{2}' WHERE FILE_ID = {0} AND EXISTS (SELECT 1 FROM DOC_INFO WHERE IDOC_ID = {3} AND FILE_ID = {0})
--#420@CDocument whether a file is open to the origin of the user who checks it in ({0} FILE_ID, {1} ORIGIN_ID of the user; a user of no origin, 0, has none to share it with)
SELECT FILE_ID, ORIGIN_ID, SHARE_TYPE FROM FILE_ORIGIN WHERE FILE_ID = {0} AND ORIGIN_ID = {1}
UNION ALL SELECT {0}, {1}, NULL WHERE {1} <= 0
--#1017@CDocument updates a revision of a document ({0} set statement, {1} IDOC_ID, {2} INT_REV_NO)
UPDATE DOC_INFO_REV SET {0} WHERE IDOC_ID = {1} AND INT_REV_NO = {2}
--#1047@CDocument moves a version of a document to another revision ({0} set statement, {1} IDOC_ID, {2} INT_REV_NO, {3} VERSION_NO)
UPDATE DOC_INFO_VER SET {0} WHERE IDOC_ID = {1} AND INT_REV_NO = {2} AND VERSION_NO = {3}
