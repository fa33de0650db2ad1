--#250 GetMessageToUser: the messages sent to the signed-in user ({0} login name), newest first
SELECT MESSAGE_ID, LOGIN_NAME, SUBJECT, POPUP_MESSAGE, POPUP_STATUS, DISPLAY_MODE, SENT_BY, SENT_ON, SENT_TO_USER_ID, SENT_BY_USER_ID
FROM MESSAGE_QUEUE WHERE upper(LOGIN_NAME) = upper('{0}') ORDER BY SENT_ON DESC, MESSAGE_ID DESC
--#1063 UpdateMessageToUserStatus: sets the columns {0} of message {1}
UPDATE MESSAGE_QUEUE SET {0} WHERE MESSAGE_ID = {1}
