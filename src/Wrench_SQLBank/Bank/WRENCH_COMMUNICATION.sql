--#2017 ManagePushNotificationRegister: the registrations of device token {0}
DELETE FROM PUSH_NOTIFICATION_REGISTER WHERE REGISTRATION_TOKEN = '{0}'
