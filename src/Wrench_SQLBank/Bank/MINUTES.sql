--#3@CMeeting.21 ValidateCompleteMinutes ValidateExistingMinuteByID: minute {0} with its description, status (MINUTES_STATUS), completion type and meeting, and the meeting's STATUS
SELECT M.MINUTES_ID, M.MEETING_ID, M.DESCRIPTION, M.STATUS AS MINUTES_STATUS, M.COMPLETION_TYPE, H.STATUS
FROM MEETING_MINUTES M JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID WHERE M.MINUTES_ID = {0}
--#1@CMeeting.21 ValidateDeleteMinutes / ValidateCompleteMinutes GetAttendeeStatus: login {1} in meeting {0}, USER_STATUS 1 (enabled) unless he declined it (MeetingUserStatus.Declined 3)
SELECT LOGIN_NAME, CASE WHEN COALESCE(STATUS, 0) = 3 THEN 3 ELSE 1 END AS USER_STATUS FROM MEETING_USERS WHERE MEETING_ID = {0} AND LOGIN_NAME = '{1}'
--#2@CMeeting.21 ValidateCompleteMinutes GetMinutesIsPercent100: the action of login {0} (a quoted literal) on minute {1} with its status
SELECT MINUTES_ID, ACTIONEE, STATUS FROM MEETING_MINUTES_ACTIONEE WHERE ACTIONEE = {0} AND MINUTES_ID = {1}
