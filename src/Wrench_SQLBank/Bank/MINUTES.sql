--#3@CMeeting.ValidateCompleteMinutes ValidateCompleteMinutes ValidateExistingMinuteByID: minute {0} with its description, status (MINUTES_STATUS), completion type and meeting, and the meeting's STATUS
SELECT M.MINUTES_ID, M.MEETING_ID, M.DESCRIPTION, M.STATUS AS MINUTES_STATUS, M.COMPLETION_TYPE, H.STATUS
FROM MEETING_MINUTES M JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID WHERE M.MINUTES_ID = {0}
--#1@CMeeting.ValidateCompleteMinutes ValidateDeleteMinutes / ValidateCompleteMinutes GetAttendeeStatus: login {1} in meeting {0}, USER_STATUS 1 (enabled) unless he declined it (MeetingUserStatus.Declined 3)
SELECT LOGIN_NAME, CASE WHEN COALESCE(STATUS, 0) = 3 THEN 3 ELSE 1 END AS USER_STATUS FROM MEETING_USERS WHERE MEETING_ID = {0} AND LOGIN_NAME = '{1}'
--#2@CMeeting.ValidateCompleteMinutes ValidateCompleteMinutes GetMinutesIsPercent100: the action of login {0} (a quoted literal) on minute {1} with its status
SELECT MINUTES_ID, ACTIONEE, STATUS FROM MEETING_MINUTES_ACTIONEE WHERE ACTIONEE = {0} AND MINUTES_ID = {1}
--#23@CMeeting.ScheduleEmail ValidateMinutesAttachment: minute {0} with its meeting, description and status (MINUTES_STATUS)
SELECT MINUTES_ID, MEETING_ID, DESCRIPTION, STATUS AS MINUTES_STATUS FROM MEETING_MINUTES WHERE MINUTES_ID = {0}
--#91@CMeeting.ScheduleEmail ValidateMinutesAttachment: the documents {2} (OBJECT_TYPE 0) and action items {1} (WBS tasks, OBJECT_TYPE 1) already attached to minute {0} (ids, comma separated; -1 for none), with their numbers (a task's name)
SELECT A.OBJECT_ID, A.OBJECT_TYPE, D.DOC_NO AS OBJECT_NO FROM MEETING_MINUTES_ATTACHMENTS A JOIN DOC_INFO D ON CAST(D.IDOC_ID AS varchar) = A.OBJECT_ID
WHERE A.MINUTES_ID = {0} AND A.OBJECT_TYPE = '0' AND D.IDOC_ID IN ({2})
UNION ALL SELECT A.OBJECT_ID, A.OBJECT_TYPE, T.TASK_NAME AS OBJECT_NO FROM MEETING_MINUTES_ATTACHMENTS A JOIN WBS_DETAILS T ON CAST(T.TASK_ID AS varchar) = A.OBJECT_ID
WHERE A.MINUTES_ID = {0} AND A.OBJECT_TYPE = '1' AND T.TASK_ID IN ({1})
--#39@CMeeting.ScheduleEmail ValidateMinutesAttachment: login {1} as a user of meeting {0}
SELECT MEETING_ID, LOGIN_NAME, USER_TYPE FROM MEETING_USERS WHERE MEETING_ID = {0} AND LOGIN_NAME = '{1}'
--#92@CMeeting.ScheduleEmail ValidateMinutesAttachment: IS_EXISTS 1 when one of the documents {1} (type {2}) or action items {3} (type {4}) given for removal from minute {0} (ids, comma separated; -1 for none) was attached by another user than {5} (CREATED_BY, the attaching user's id as CMeeting.CreateMinute/.ManageMinutesAttachment write it)
SELECT CASE WHEN EXISTS (SELECT 1 FROM MEETING_MINUTES_ATTACHMENTS WHERE MINUTES_ID = {0} AND COALESCE(CREATED_BY, '') <> '{5}'
AND ((OBJECT_TYPE = '{2}' AND OBJECT_ID = ANY (string_to_array('{1}', ','))) OR (OBJECT_TYPE = '{4}' AND OBJECT_ID = ANY (string_to_array('{3}', ','))))) THEN 1 ELSE 0 END AS IS_EXISTS
