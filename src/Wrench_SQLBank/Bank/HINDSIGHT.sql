--#1004 CloseMinute: the set statement {0} on minute {1}
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
--#9 CloseMinute: the actionees of minute {0} with their status
SELECT MINUTES_ID, ACTIONEE, STATUS FROM MEETING_MINUTES_ACTIONEE WHERE MINUTES_ID = {0}
--#1012 CloseMinute: the set statement {0} on the actionee {2} of minute {1}
UPDATE MEETING_MINUTES_ACTIONEE SET {0} WHERE MINUTES_ID = {1} AND ACTIONEE = '{2}'
--#49 CloseMinute: the minutes of the meeting of minute {0} not closed yet (Minute.Statuses.CLOSED 2)
SELECT COUNT(*) AS CNT FROM MEETING_MINUTES WHERE MEETING_ID = (SELECT MEETING_ID FROM MEETING_MINUTES WHERE MINUTES_ID = {0}) AND COALESCE(STATUS, 0) <> 2
--#23 CloseMinute: the meeting of minute {0} with its status and whether it closes when all its items close
SELECT MEETING_ID, STATUS, CLOSE_ON_ALL_ITEM_CLOSE FROM MEETING_HEADER WHERE MEETING_ID = (SELECT MEETING_ID FROM MEETING_MINUTES WHERE MINUTES_ID = {0})
