--#1004 CloseMinute: the set statement {0} on minute {1}
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
--#9 CloseMinute: the actionees of minute {0} with their status
SELECT MINUTES_ID, ACTIONEE, STATUS FROM MEETING_MINUTES_ACTIONEE WHERE MINUTES_ID = {0}
--#1012 CloseMinute: the set statement {0} on the actionee {2} of minute {1}
UPDATE MEETING_MINUTES_ACTIONEE SET {0} WHERE MINUTES_ID = {1} AND ACTIONEE = '{2}'
--#49 CloseMinute: the minutes of the meeting of minute {0} not closed yet (Minute.Statuses.CLOSED 2)
SELECT COUNT(*) AS CNT FROM MEETING_MINUTES WHERE MEETING_ID = (SELECT MEETING_ID FROM MEETING_MINUTES WHERE MINUTES_ID = {0}) AND COALESCE(STATUS, 0) <> 2
--#23 minute {0} with its description and status (ValidateCancelMinutes reads the whole row) and its meeting; Close/CancelMinute keep only STATUS,CLOSE_ON_ALL_ITEM_CLOSE (FilterFields), where STATUS is then the meeting's, as the minute's own is MINUTE_STATUS in the FROM
SELECT M.MINUTES_ID, M.MEETING_ID, M.DESCRIPTION, M.MINUTE_STATUS AS STATUS, H.CLOSE_ON_ALL_ITEM_CLOSE
FROM (SELECT MINUTES_ID, MEETING_ID, DESCRIPTION, STATUS AS MINUTE_STATUS FROM MEETING_MINUTES) M JOIN MEETING_HEADER H ON H.MEETING_ID = M.MEETING_ID WHERE M.MINUTES_ID = {0}
--#26 ValidateCancelMinutes: the login {1} (a quoted literal) when he is a user of the meeting of minute {0}
SELECT U.LOGIN_NAME, U.USER_TYPE FROM MEETING_USERS U JOIN MEETING_MINUTES M ON M.MEETING_ID = U.MEETING_ID WHERE M.MINUTES_ID = {0} AND U.LOGIN_NAME = {1}
--#1005 CancelMinute: the set statement {0} on the actionees of minute {1} still open (status 0)
UPDATE MEETING_MINUTES_ACTIONEE SET {0} WHERE MINUTES_ID = {1} AND COALESCE(STATUS, 0) = 0
--#10 CancelMinute: the minutes of the meeting of minute {0} neither closed nor cancelled (Minute.Statuses.CLOSED 2, CANCELLED 6)
SELECT COUNT(*) AS CNT FROM MEETING_MINUTES WHERE MEETING_ID = (SELECT MEETING_ID FROM MEETING_MINUTES WHERE MINUTES_ID = {0}) AND COALESCE(STATUS, 0) NOT IN (2, 6)
