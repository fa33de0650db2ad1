--#1 GET_MULTIPLE_ORGANIZATION_NAME: the organisations (ORIGIN_NAME) of Xchange systems ({0}: their system ids, quoted, comma separated), by the exchange details ManageOrigin keeps for them
SELECT X.SYSTEM_ID, O.ORIGIN_NAME FROM WRENCH_XCHANGE_ORIGIN_DETAILS X JOIN ORIGIN O ON O.ORIGIN_ID = X.ORIGIN_ID WHERE X.SYSTEM_ID IN ({0})
--#1@CMeeting.GetRoleBasedMeetingMail GetRoleBasedMeetingMail GetMessageByOperationAndSubOperation: the mail texts configured for meeting operation {0} and its sub-operations {1} (a comma list: the roles or events it mails), as the meeting operations' other texts (APPLICATION_CONFIGURATION #1, MEETING #8@CMeeting.GetMeetingMail)
SELECT OPERATION_ID, SUB_OPERATION_ID, SUBJECT, MESSAGE FROM MEETING_MAIL_CONFIG WHERE OPERATION_ID = {0} AND SUB_OPERATION_ID IN ({1})
