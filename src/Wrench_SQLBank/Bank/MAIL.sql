--#9501 EXT_MAIL_HEADER: the subject and object of a saved mail, and the e-mail address of its sender
SELECT B.MAIL_ID, B.SUBJECT, B.OBJECT_ID, B.OBJECT_TYPE, B.OPERATION_ID, COALESCE(NULLIF(U.EXT_MAIL_ID, ''), U.EMAIL_ADDRESS) AS SENDER_EMAIL
FROM MAIL_BOX B LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(B.MAIL_FROM) WHERE B.MAIL_ID = {0}
--#9502 EXT_MAIL_RECIPIENTS: the external recipients of a saved mail
SELECT EXTERNAL_EMAIL_ID AS EXTERNAL_MAIL_ID, MAIL_MODE FROM MAIL_RECIPIENTS_EXTERNAL WHERE MAIL_ID = {0}
--#9503 EXT_MAIL_SENT: a saved mail is no longer pending for external sending, nor are its external recipients (ProcessInternalMail saves them pending; the sweeps read either flag)
UPDATE MAIL_BOX SET EXT_MAIL_PENDING = 0 WHERE MAIL_ID = {0}; UPDATE MAIL_RECIPIENTS_EXTERNAL SET EXT_MAIL_PENDING = 0 WHERE MAIL_ID = {0}
--#9504 EXT_MAIL_RECIPIENT_STATUS: the send status and remarks of a mail's external recipients
UPDATE MAIL_RECIPIENTS_EXTERNAL SET MAIL_STATUS = {1}, REMARKS = '{2}' WHERE MAIL_ID = {0}
--#66 the mails sent to a login ({0}), with an operation clause ({1}) and a filter clause ({2})
SELECT * FROM (SELECT MB.MAIL_ID, MB.MAIL_FROM, MR.MAIL_TO, MB.SUBJECT, MB.DATE_SENT, MB.PRIORITY, MB.HAS_ATTACHMENT, MB.OBJECT_ID,
       MB.OBJECT_TYPE, MB.OPERATION_ID, MR.MAIL_MODE, MR.FOLDER_ID, MR.MAIL_STATUS
FROM MAIL_BOX MB JOIN MAIL_RECIPIENTS MR ON MR.MAIL_ID = MB.MAIL_ID) MAILS
WHERE upper(MAIL_TO) = upper('{0}') {1} {2}
--#32 the subject prefix of the system
SELECT SUBJECT_PREFIX FROM SYS_CONFIG
--#1012 a new mail ({0}) starts its own thread
UPDATE MAIL_BOX SET THREAD_ID = MAIL_ID WHERE MAIL_ID = {0} AND THREAD_ID IS NULL
--#2@CMail MailOperations: the system mail settings of mail operation {0}
SELECT OPERATION_ID, OPERATION_NAME, MAIL_SUBJECT, ENABLE_INT_MAIL, ENABLE_EXT_MAIL, IMMEDIATE_EXT_MAIL_REQD, ENABLE_SMS FROM MAIL_SETTINGS_SYS WHERE OPERATION_ID = {0}
--#1@CMail.UpdateBatchMailIdTimeSheetReject ChangeFolder (CHANGE_FOLDER_DELETED_MAIL): sets {0} on mail {1} in the mailbox of login {2}
UPDATE MAIL_RECIPIENTS SET {0} WHERE MAIL_ID = {1} AND upper(MAIL_TO) = upper('{2}')
--#2@CMail.UpdateBatchMailIdTimeSheetReject DeleteMail (DELETE_FROM_TRASH): removes mail {0} from the mailbox of login {1} for good
DELETE FROM MAIL_RECIPIENTS WHERE MAIL_ID = {0} AND upper(MAIL_TO) = upper('{1}')
--#3@CMail.UpdateBatchMailIdTimeSheetReject DeleteMail (DELETE_TO_TRASH): moves mail {0} of login {1} to the deleted items (folder -1)
UPDATE MAIL_RECIPIENTS SET FOLDER_ID = -1 WHERE MAIL_ID = {0} AND upper(MAIL_TO) = upper('{1}')
--#4@CMail.UpdateBatchMailIdTimeSheetReject ExternalMailOperations (EXTERNAL_MAILS): the mails sent since {0} whose internal recipients still wait for the copy to their e-mail, of the servers {1} (on MB.MAIL_ID as text)
SELECT MB.MAIL_ID FROM (SELECT CAST(B.MAIL_ID AS varchar) AS MAIL_ID, B.DATE_SENT FROM MAIL_BOX B
    WHERE EXISTS (SELECT 1 FROM MAIL_RECIPIENTS R WHERE R.MAIL_ID = B.MAIL_ID AND R.EXT_MAIL_PENDING = 1)) MB
WHERE MB.DATE_SENT >= CAST('{0}' AS date) {1}
--#5@CMail.UpdateBatchMailIdTimeSheetReject ExternalMailOperations (EXT_MAILS_OUT): the mails sent since {0} that still wait to go to their external recipients, of the servers {1} (on MB.MAIL_ID as text)
SELECT MB.MAIL_ID FROM (SELECT CAST(B.MAIL_ID AS varchar) AS MAIL_ID, B.DATE_SENT FROM MAIL_BOX B
    WHERE B.EXT_MAIL_PENDING = 1 OR EXISTS (SELECT 1 FROM MAIL_RECIPIENTS_EXTERNAL E WHERE E.MAIL_ID = B.MAIL_ID AND E.EXT_MAIL_PENDING = 1)) MB
WHERE MB.DATE_SENT >= CAST('{0}' AS date) {1}
--#8@CMail.UpdateBatchMailIdTimeSheetReject ExternalMailOperations (INCOMING_EXT_MAILS): the mails to login {0} since {1} whose copy to the login's e-mail still waits
SELECT B.MAIL_ID FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID
WHERE upper(R.MAIL_TO) = upper('{0}') AND R.EXT_MAIL_PENDING = 1 AND B.DATE_SENT >= CAST('{1}' AS date)
--#13@CMail.UpdateBatchMailIdTimeSheetReject ExternalMailOperations (OUTGOING_EXT_MAILS): the mails of login {0} since {1} that still wait to go to their external recipients
SELECT B.MAIL_ID FROM MAIL_BOX B WHERE upper(B.MAIL_FROM) = upper('{0}') AND B.DATE_SENT >= CAST('{1}' AS date)
    AND EXISTS (SELECT 1 FROM MAIL_RECIPIENTS_EXTERNAL E WHERE E.MAIL_ID = B.MAIL_ID AND E.EXT_MAIL_PENDING = 1)
--#14@CMail.UpdateBatchMailIdTimeSheetReject ExternalMailOperations (PENDING_EXT_MAILS): the mails of login {0} since {1} still pending for external sending
SELECT B.MAIL_ID FROM MAIL_BOX B WHERE upper(B.MAIL_FROM) = upper('{0}') AND B.DATE_SENT >= CAST('{1}' AS date) AND B.EXT_MAIL_PENDING = 1
--#3@CMail.ManageBatchMail ManageBatchMail (GetMailMessages): the mails {0}, ranked by their recipient: the mails of one rank go out as one batch mail
SELECT B.MAIL_ID, DENSE_RANK() OVER (ORDER BY upper(R.MAIL_TO)) AS RNK FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID
WHERE B.MAIL_ID IN ({0}) ORDER BY RNK, B.MAIL_ID
--#6@CMail.ManageBatchMail ManageBatchMail (UpdateBatchMails): sets {0} on the mails {1} gathered into a batch mail
UPDATE MAIL_BOX SET {0} WHERE MAIL_ID IN ({1})
--#2@CMail.FetchMails FetchMails (FETCH_MAIL_SETTINGS): the system's mail server the mails are fetched from
SELECT MAIL_SERVER_TYPE, COALESCE(MAIL_FETCH_SERVER_NAME, MAIL_SERVER_NAME) AS MAIL_FETCH_SERVER_NAME, COALESCE(MAIL_FETCH_PORT, MAIL_PORT) AS MAIL_FETCH_PORT FROM CONFIG_MAIL LIMIT 1
--#1@CMail.FetchMails FetchMails (FETCH_MAIL_CLOUD_SETTINGS): the cloud sign-in of the system's mail server
SELECT CLIENT_ID, TENANT_ID, CLIENT_SECRET, SCOPE, OAUTH_TOKEN_URL, FETCH_MAIL_AUTHENTICATION_TYPE FROM CONFIG_MAIL LIMIT 1
--#3001@CUtility.AddMailMappingDetails the mail mapping of team {0}, object type {1}, source stage {2}, destination stage {3}, response {4} and mail type {7}: {5} the INSERT of its keys when there is none yet, then {6} the set clause (subject, message, mail type, editor)
DO $$ BEGIN
IF NOT EXISTS (SELECT 1 FROM WF_TEAM_MAIL_MAPPING_DTLS WHERE WF_TEAM_ID = {0} AND OBJECT_TYPE = {1} AND SOURCE_STAGE_ID = {2} AND DESTINATION_STAGE_ID = {3} AND RESPONSE = {4} AND isnull(WF_MAIL_TYPE, {7}) = {7}) THEN {5}; END IF;
UPDATE WF_TEAM_MAIL_MAPPING_DTLS SET {6} WHERE WF_TEAM_ID = {0} AND OBJECT_TYPE = {1} AND SOURCE_STAGE_ID = {2} AND DESTINATION_STAGE_ID = {3} AND RESPONSE = {4} AND isnull(WF_MAIL_TYPE, {7}) = {7};
END $$
--#2007@CUtility.AddMailMappingDetails the mail fields of content type {5} placed in the mapping of team {0}, object type {1}, source stage {2}, destination stage {3}, response {4} and mail type {6} (the new ones follow)
DELETE FROM WF_TEAM_MAIL_MAPPING_PROPERTY_DTLS WHERE isnull(CONTENT_TYPE, {5}) = {5} AND WF_MAIL_MAPPING_ID IN (SELECT WF_MAIL_MAPPING_ID FROM WF_TEAM_MAIL_MAPPING_DTLS
WHERE WF_TEAM_ID = {0} AND OBJECT_TYPE = {1} AND SOURCE_STAGE_ID = {2} AND DESTINATION_STAGE_ID = {3} AND RESPONSE = {4} AND isnull(WF_MAIL_TYPE, {6}) = {6})
--#10@CMail.GetDefaultMailObjectDetails GetDefaultMailStructure (Get_Default_Mail_WithoutObject): the default mail of operation {0}, sub-operation {1} and content type {2}
SELECT SUBJECT, MESSAGE FROM MAIL_DEFAULT_MESSAGE WHERE OPERATION_ID = {0} AND SUB_OPERATION_ID = {1} AND CONTENT_TYPE = {2}
--#289 PublishTender: the vendors (origins {0}: 12,15) a tender is published to, with their contact users
SELECT O.ORIGIN_ID, O.ORIGIN_NAME, O.ORIGIN_CODE, O.DEFAULT_USER_ID FROM ORIGIN O WHERE O.ORIGIN_ID IN ({0}) ORDER BY O.ORIGIN_ID
--#243 (CMail.NotifyNCR, read as LOGIN_NAME): the users {0} (a comma list of USER_ID) with their login names
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#17@CMail MailOperations (EXTERNAL_MAIL): the system mail settings of the operation of saved mail {0} (keyed by MAIL_ID, as #2@CMail by OPERATION_ID)
SELECT S.OPERATION_ID, S.ENABLE_INT_MAIL, S.ENABLE_EXT_MAIL, S.IMMEDIATE_EXT_MAIL_REQD FROM MAIL_BOX B JOIN MAIL_SETTINGS_SYS S ON S.OPERATION_ID = B.OPERATION_ID WHERE B.MAIL_ID = {0}
--#1@CMail.SendMailUsingSMTP SendMailUsingSMTP (Internal.Operations.UpdateMail): sets {0} (the ERROR of a failed send) on the SMTP log row {1}
UPDATE EXT_MAIL_LOG SET {0} WHERE LOG_ID = {1}
--#1034@CUtility.ManageScheduledProcess ManageScheduledProcess (operation 3): message content {1} takes the SET list {0} (the file its text was moved to, and the text cleared)
UPDATE MESSAGE_CONTENT_MASTER SET {0} WHERE MESSAGE_CONTENT_ID = {1}
