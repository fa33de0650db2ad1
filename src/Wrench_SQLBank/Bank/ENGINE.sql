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
