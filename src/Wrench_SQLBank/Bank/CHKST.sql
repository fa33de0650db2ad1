--#3 GetChecklistStatus: the object and status of a triggered checklist ({0} checklist trigger id)
SELECT H.CHECKLIST_TRIGGER_ID, H.OBJECT_ID, H.OBJECT_TYPE, H.CHECKLIST_STATUS FROM CHECKLIST_TRIGGER_HDR H WHERE H.CHECKLIST_TRIGGER_ID = {0}
--#1 ChecklistAttendenceCount: the users of a triggered checklist who have not yet attended to it ({0} checklist trigger id)
SELECT COUNT(*) AS CNT FROM CHECKLIST_TRIGGER_USERS U WHERE U.CHECKLIST_TRIGGER_ID = {0} AND U.USER_TRIGGER_STATUS = 0
--#7 UpdateChecklistStatus: sets a triggered checklist's closing fields ({0} SET list, {1} checklist trigger id)
UPDATE CHECKLIST_TRIGGER_HDR SET {0} WHERE CHECKLIST_TRIGGER_ID = {1}
--#2 ClearChecklistReminderStatus: stops the reminders of a triggered checklist ({0} checklist trigger id)
UPDATE CHECKLIST_TRIGGER_REMINDER SET REMINDER_STATUS = 0 WHERE CHECKLIST_TRIGGER_ID = {0}
