--#23@CMeeting.ValidateUpdateMinutes ValidateUpdateMinutes validMeeting: minute {0} with its description, due date, status (MINUTES_STATUS) and completion type, and its meeting's STATUS, START_TIME and MEETING_ACCESS_TYPE
SELECT M.MINUTES_ID, M.MEETING_ID, M.DESCRIPTION, M.DUE_DATE, M.STATUS AS MINUTES_STATUS, M.COMPLETION_TYPE, H.STATUS, H.START_TIME, H.MEETING_ACCESS_TYPE
FROM MEETING_MINUTES M JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID WHERE M.MINUTES_ID = {0}
--#9@CMeeting.ValidateUpdateMinutes ValidateUpdateMinutes minuteActionee: the actionees of minute {0}
SELECT MINUTES_ID, ACTIONEE, ACTIONEE_TYPE, STATUS FROM MEETING_MINUTES_ACTIONEE WHERE MINUTES_ID = {0}
--#37@CMeeting.ValidateUpdateMinutes ValidateUpdateMinutes minuteNonInvitee: the non-invitees of minute {0}
SELECT MINUTES_ID, LOGIN_NAME FROM MEETING_MINUTES_NON_INVITEE WHERE MINUTES_ID = {0}
--#61@CMeeting.ValidateUpdateMinutes ValidateUpdateMinutes minuteEscalation: the escalations of minute {0}
SELECT MINUTES_ESCALATION_ID, USER_ID FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ID = {0}
