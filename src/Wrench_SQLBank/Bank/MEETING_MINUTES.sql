--#11@CMeeting.UpdateMinute UpdateMinute UPDATE_MINUTES: minute {1} takes the SET list {0} (title, description, due date, remarks, priority, agenda item, completion type)
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
--#10@CMeeting.UpdateMinute UpdateMinute DELETE_MINUTES_NONINVITEE: removes the non-invitee {1} from minute {0}
DELETE FROM MEETING_MINUTES_NON_INVITEE WHERE MINUTES_ID = {0} AND upper(LOGIN_NAME) = upper('{1}')
--#12@CMeeting.UpdateMinute UpdateMinute UPDATE_MINUTES_ESCALATION: escalation {1} takes the SET list {0} (user, duration)
UPDATE MEETING_MINUTES_ESCALATION SET {0} WHERE MINUTES_ESCALATION_ID = {1}
--#9@CMeeting.UpdateMinute UpdateMinute DELETE_MINUTES_ESCALATION: removes the escalation {0}
DELETE FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ESCALATION_ID = {0}
