--#24@CNotifications.5 ValidateRemoveNotificationConfiguration: notification {0}
SELECT * FROM NOTIFICATION_CONFIG WHERE NOTIFICATION_ID = {0}
