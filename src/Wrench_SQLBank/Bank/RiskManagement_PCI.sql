--#2 RISK_ACTION_ACTIVE_NOTIFIES (CRiskManagement.ValidateManageRiskNotify): the users notified of risk action {0}, with their notification types
SELECT NOTIFY_USER_ID, NOTIFICATION_TYPE FROM RISK_ACTION_NOTIFICATION WHERE RISK_ACTION_ID = {0}
--#1 DELETE_RISK_NOTIFY (CRiskManagement.ManageRiskNotify): user {1} is no longer notified of risk action {0} by notification type {2}
DELETE FROM RISK_ACTION_NOTIFICATION WHERE RISK_ACTION_ID = {0} AND NOTIFY_USER_ID = {1} AND NOTIFICATION_TYPE = {2}
