--#1060 UpdateLiveCommentSession: changes a live comment session ({0} set statement, {1} SESSION_ID)
UPDATE LIVE_COMMENT_SESSION SET {0} WHERE SESSION_ID = {1}
--#378 UpdateLiveCommentSession: the stored session, read before it is changed ({0} SESSION_ID)
SELECT SESSION_ID, SESSION_NAME, EXPIRY_DATE, REMINDER_DAYS, VIEWER_TYPE_ID, SESSION_STATUS FROM LIVE_COMMENT_SESSION WHERE SESSION_ID = {0}
--#375 UpdateLiveCommentSession: the participants of a session, mailed when its expiry date changes ({0} SESSION_ID)
SELECT DISTINCT USER_ID FROM LIVE_COMMENT_SESSION_RESOURCES WHERE SESSION_ID = {0}
--#376 UpdateLiveCommentSession: the files of a session with their documents ({0} SESSION_ID)
SELECT FILE_ID, RELATED_IDOC_ID FROM LIVE_COMMENT_SESSION_FILES WHERE SESSION_ID = {0} AND RELATED_IDOC_ID IS NOT NULL
