--#1 GET_GENERAL_CLAIMS (CDefectManagement.GetSnagGroupList): the snag group headers of order {0}, narrowed by the filter {1} (" AND ( ... )" or empty)
SELECT * FROM (SELECT G.SNAG_GROUP_ID, G.ORDER_ID, G.GROUP_NAME, G.ORD_AREA_ID, G.ORIGIN_ID, O.ORIGIN_NAME, G.APPROVER, G.SPECIALISATION_ID, G.VENDOR_ID,
    G.OPERATION_ID, G.IS_PPA_ENABLED, G.CREATED_BY, G.CREATED_ON, G.LAST_EDITED_BY, G.LAST_EDITED_ON
    FROM SNAG_GROUP_HDR G LEFT JOIN ORIGIN O ON O.ORIGIN_ID = G.ORIGIN_ID) GROUP_HEADER
WHERE ORDER_ID = {0} {1} ORDER BY GROUP_NAME
--#1005 (CDefectManagement.UpdateIssue): sets {0} (a SET list) on the header of issue {1}
UPDATE ISSUE_HDR SET {0} WHERE ISSUE_ID = {1}
--#2035 (CDefectManagement.UpdateIssue): unlinks resolve user {1} from issue {0}
DELETE FROM ISSUE_RESOLVE_USERS WHERE ISSUE_ID = {0} AND USER_ID = {1}
--#2036 (CDefectManagement.UpdateIssue): unlinks notification user {1} from issue {0}
DELETE FROM ISSUE_NOTIFICATION_USERS WHERE ISSUE_ID = {0} AND USER_ID = {1}
--#2037 (CDefectManagement.UpdateIssue): unlinks closure user {1} from issue {0}
DELETE FROM ISSUE_CLOSURE_USERS WHERE ISSUE_ID = {0} AND USER_ID = {1}
--#20 (CDefectManagement.UpdateIssue, mail): the status and notification status of issue {0}
SELECT ISSUE_STATUS, NOTIFICATION_STATUS FROM ISSUE_HDR WHERE ISSUE_ID = {0}
--#2 GetIssueNotifyDetails (CDefectManagement.NotifyIssue): the issues {0} (a comma list of ISSUE_ID) with their status, approver and notification status; ids that match no issue drop out
SELECT ISSUE_ID, ORDER_ID, ISSUE_REF_NO, ISSUE_DESCRIPTION, ISSUE_STATUS, APPROVER, NOTIFICATION_STATUS FROM ISSUE_HDR WHERE ISSUE_ID IN ({0}) ORDER BY ISSUE_ID
--#3 GetNotifyIssueMailUsers (CDefectManagement.NotifyIssue, read as USER_ID): the notification users of issue {0}; {1} a further condition or empty
SELECT USER_ID FROM ISSUE_NOTIFICATION_USERS WHERE ISSUE_ID = {0} {1}
--#7 UpdateSetIssueNotifyStatus (CDefectManagement.NotifyIssue): sets {0} (NOTIFICATION_STATUS, NOTIFICATION_SENT_ON) on the issues {1} (a comma list of ISSUE_ID)
UPDATE ISSUE_HDR SET {0} WHERE ISSUE_ID IN ({1})
