--#2 CloseSnag (CDefectManagement.NotifySnag): the snags {0} (a comma list of SNAG_ID) with their status, approver and notification status; ids that match no snag drop out
SELECT SNAG_ID, ORDER_ID, SNAG_REF_NO, SNAG_DESCRIPTION, SNAG_STATUS, APPROVER, NOTIFICATION_STATUS FROM SNAG_HDR WHERE SNAG_ID IN ({0}) ORDER BY SNAG_ID
--#3 Detail (CDefectManagement.NotifySnag, read as USER_ID): the notification users of snag {0}; {1} a further condition or empty
SELECT USER_ID FROM SNAG_NOTIFICATION_USERS WHERE SNAG_ID = {0} {1}
--#1 ChangeNotificationStatus (CDefectManagement.NotifySnag): sets {0} (NOTIFICATION_STATUS, NOTIFICATION_SENT_ON) on the snags {1} (a comma list of SNAG_ID)
UPDATE SNAG_HDR SET {0} WHERE SNAG_ID IN ({1})
