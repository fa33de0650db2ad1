--#3 GetLoginDetailsQry: the open session of a login id
SELECT LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, LOGIN_TIME, LAST_ACCESS_TIME
FROM LOGIN_DETAILS
WHERE LOGIN_ID = {0} AND LOGOUT_TIME IS NULL
--#6 GetUpdateLoginDetailLogoutQry: closes a session
UPDATE LOGIN_DETAILS SET LOGOUT_TIME = getdate(), LOGIN_STATUS = 0 WHERE LOGIN_ID = {0}
--#7 GetUserCodeFromLoginName: the user of a login name
SELECT USER_ID, USER_NAME, LANGUAGE FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0}) AND isnull(IS_DELETED, 0) = 0
--#10 ReleaseUsedLicenceQry: frees the licence seat of a session
DELETE FROM USED_LICENSE WHERE LOGIN_ID = {0}
--#2 SQLGETMAILID: advances a mail counter ({0} table, {1} column) by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#1 SQLGETMAILFOLDERINFO: the folder a recipient ({0}) files the mails of a sender ({1}) into
SELECT FOLDER_ID FROM MAIL_FOLDER_RULES WHERE upper(LOGIN_NAME) = upper('{0}') AND upper(FROM_LOGIN_NAME) = upper('{1}')
