--#11@CMeeting.17 UpdateMinute UPDATE_MINUTES: minute {1} takes the SET list {0} (title, description, due date, remarks, priority, agenda item, completion type)
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
