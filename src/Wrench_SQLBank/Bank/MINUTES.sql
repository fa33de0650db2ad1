--#3@CMeeting.21 ValidateCompleteMinutes ValidateExistingMinuteByID: minute {0} with its description, status (MINUTES_STATUS), completion type and meeting, and the meeting's STATUS
SELECT M.MINUTES_ID, M.MEETING_ID, M.DESCRIPTION, M.STATUS AS MINUTES_STATUS, M.COMPLETION_TYPE, H.STATUS
FROM MEETING_MINUTES M JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID WHERE M.MINUTES_ID = {0}
