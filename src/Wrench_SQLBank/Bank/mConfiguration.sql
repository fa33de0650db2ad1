--#2 mConfiguration_GetUserDeviceDetails (CMail.PushNotification): the push registrations (CNotifications.ManagePushNotificationRegister) of the users whose login names {0} lists, quoted and comma-separated
SELECT P.USER_ID, P.REGISTRATION_TOKEN FROM PUSH_NOTIFICATION_REGISTER P JOIN USER_MSTR U ON U.USER_ID = P.USER_ID WHERE U.LOGIN_NAME IN ({0})
