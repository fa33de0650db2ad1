--#4 mGetMailBoxDetails (CMail.PushNotification): the mail {0}, one row per internal recipient (MAIL_TO, a login name), with its SUBJECT
SELECT B.MAIL_ID, B.SUBJECT, R.MAIL_TO FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.MAIL_ID = {0} ORDER BY R.SL_NO
--#5 mGetMailPushData (CMail.PushNotification): the body and the object and operation of mail {0}
SELECT MAIL_ID, MESSAGE, OBJECT_ID, OBJECT_TYPE, OPERATION_ID FROM MAIL_BOX WHERE MAIL_ID = {0}
--#7 UpdatePushStatus (CMail.PushNotification): mail {0}'s push notification is sent
UPDATE MAIL_BOX SET PUSH_NOTIFICATION_STATUS = 1 WHERE MAIL_ID = {0}
