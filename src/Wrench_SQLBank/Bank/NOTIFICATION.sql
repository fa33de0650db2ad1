--#1 ValidateUpdateNotificationConfiguration (GetActioneeDetails): the actionee kinds of notification {0}
SELECT NOTIFICATION_ID, ACTIONEE_TYPE FROM NOTIFICATION_ACTIONEE_TYPE WHERE NOTIFICATION_ID = {0}
--#2 ValidateUpdateNotificationConfiguration (GetConfigDetails): notification {0}
SELECT * FROM NOTIFICATION_CONFIG WHERE NOTIFICATION_ID = {0}
--#3 ValidateUpdateNotificationConfiguration (GetMoreInfoDetails): the further-information kinds of notification {0}
SELECT NOTIFICATION_ID, MORE_INFO_TYPE FROM NOTIFICATION_MORE_INFO WHERE NOTIFICATION_ID = {0}
--#4 ValidateUpdateNotificationConfiguration (GetResourceDetails): the resources of notification {0}
SELECT NOTIFICATION_ID, RESOURCE_TYPE, RESOURCE_MODE, RESOURCE_ID FROM NOTIFICATION_RESOURCE WHERE NOTIFICATION_ID = {0}
--#1@CMail.GetMailList GetMailList (eGetMailList_Grid): the mails sent to login {2} on objects of type {0}, with the filter clause {1} on the columns of the list
SELECT * FROM (SELECT MB.MAIL_ID, MB.MAIL_FROM, MR.MAIL_TO, MB.SUBJECT, MB.DATE_SENT, MB.PRIORITY, MB.HAS_ATTACHMENT, MB.OBJECT_ID,
       MB.OBJECT_TYPE, MB.OPERATION_ID, MR.MAIL_MODE, MR.FOLDER_ID, MR.MAIL_STATUS
FROM MAIL_BOX MB JOIN MAIL_RECIPIENTS MR ON MR.MAIL_ID = MB.MAIL_ID) MAILS
WHERE OBJECT_TYPE = {0} AND upper(MAIL_TO) = upper('{2}') {1} ORDER BY DATE_SENT DESC, MAIL_ID DESC
--#2@CMail.GetMailList GetMailList (eGetMailList_GridScopeValid): the mails sent to login {3} on object {1} of type {0}, with the filter clause {2} on the columns of the list
SELECT * FROM (SELECT MB.MAIL_ID, MB.MAIL_FROM, MR.MAIL_TO, MB.SUBJECT, MB.DATE_SENT, MB.PRIORITY, MB.HAS_ATTACHMENT, MB.OBJECT_ID,
       MB.OBJECT_TYPE, MB.OPERATION_ID, MR.MAIL_MODE, MR.FOLDER_ID, MR.MAIL_STATUS
FROM MAIL_BOX MB JOIN MAIL_RECIPIENTS MR ON MR.MAIL_ID = MB.MAIL_ID) MAILS
WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND upper(MAIL_TO) = upper('{3}') {2} ORDER BY DATE_SENT DESC, MAIL_ID DESC
