--#1 RejectMeeting InsertMeetingNotification: the active workflow stage of object {0} of type '{1}' (its code) that is with login {2}, whose run the rejection sends back
SELECT S.RUN_ID, S.ROUTING_ID, S.ROUTING_SUB_ID, S.SENT_TO_STAGE_ID AS STAGE_ID FROM WF_RUN_STAGES S
WHERE S.OBJECT_ID = {0} AND S.OBJECT_TYPE = '{1}' AND S.LOGIN_NAME = '{2}' AND S.IS_ACTIVE = 1 ORDER BY S.ROUTING_ID DESC, S.ROUTING_SUB_ID DESC
