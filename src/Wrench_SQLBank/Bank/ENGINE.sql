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
