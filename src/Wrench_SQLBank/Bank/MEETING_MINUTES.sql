--#11@CMeeting.UpdateMinute UpdateMinute UPDATE_MINUTES: minute {1} takes the SET list {0} (title, description, due date, remarks, priority, agenda item, completion type)
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
--#10@CMeeting.UpdateMinute UpdateMinute DELETE_MINUTES_NONINVITEE: removes the non-invitee {1} from minute {0}
DELETE FROM MEETING_MINUTES_NON_INVITEE WHERE MINUTES_ID = {0} AND upper(LOGIN_NAME) = upper('{1}')
--#12@CMeeting.UpdateMinute UpdateMinute UPDATE_MINUTES_ESCALATION: escalation {1} takes the SET list {0} (user, duration)
UPDATE MEETING_MINUTES_ESCALATION SET {0} WHERE MINUTES_ESCALATION_ID = {1}
--#9@CMeeting.UpdateMinute UpdateMinute DELETE_MINUTES_ESCALATION: removes the escalation {0}
DELETE FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ESCALATION_ID = {0}
--#2@CMeeting.UpdateMinute RemoveMinute DELETE_ALL_MINUTES_ASSIGNMENTS: removes the actions taken on minute {0} (its status history, kept per actionee)
DELETE FROM MEETING_MINUTES_STATUS_HISTORY WHERE MINUTES_ID = {0}
--#5@CMeeting.UpdateMinute RemoveMinute DELETE_ALL_MINUTES_ESCALATIONS: removes the escalations of minute {0}
DELETE FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ID = {0}
--#1@CMeeting.UpdateMinute RemoveMinute DELETE_ALL_MINUTES_ACTIONEE: removes the actionees of minute {0}
DELETE FROM MEETING_MINUTES_ACTIONEE WHERE MINUTES_ID = {0}
--#6@CMeeting.UpdateMinute RemoveMinute DELETE_ALL_MINUTES_NONINVITEES: removes the non-invitees of minute {0}
DELETE FROM MEETING_MINUTES_NON_INVITEE WHERE MINUTES_ID = {0}
--#3@CMeeting.UpdateMinute RemoveMinute DELETE_ALL_MINUTES_COMMENTS: removes the comments on minute {0}
DELETE FROM MEETING_MINUTES_COMMENTS WHERE MINUTES_ID = {0}
--#13@CMeeting.UpdateMinute RemoveMinute DELETE_MINUTES: removes minute {0} itself, once the rows that name it are gone
DELETE FROM MEETING_MINUTES WHERE MINUTES_ID = {0}
