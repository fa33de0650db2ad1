--#1 ValidateUpdateNotificationConfiguration (GetActioneeDetails): the actionee kinds of notification {0}
SELECT NOTIFICATION_ID, ACTIONEE_TYPE FROM NOTIFICATION_ACTIONEE_TYPE WHERE NOTIFICATION_ID = {0}
--#2 ValidateUpdateNotificationConfiguration (GetConfigDetails): notification {0}
SELECT * FROM NOTIFICATION_CONFIG WHERE NOTIFICATION_ID = {0}
--#3 ValidateUpdateNotificationConfiguration (GetMoreInfoDetails): the further-information kinds of notification {0}
SELECT NOTIFICATION_ID, MORE_INFO_TYPE FROM NOTIFICATION_MORE_INFO WHERE NOTIFICATION_ID = {0}
--#4 ValidateUpdateNotificationConfiguration (GetResourceDetails): the resources of notification {0}
SELECT NOTIFICATION_ID, RESOURCE_TYPE, RESOURCE_MODE, RESOURCE_ID FROM NOTIFICATION_RESOURCE WHERE NOTIFICATION_ID = {0}
