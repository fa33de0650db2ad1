--#1 RemoveIssueGroup (CDefectManagement.RemoveIssueGroup): removes the header of issue group {0} ({1} is this server), last of its removal
DELETE FROM ISSUE_GROUP_HDR WHERE ISSUE_GROUP_ID = {0}
--#2 RemoveIssueGroupIssues (CDefectManagement.RemoveIssueGroup): first of the removal of issue group {0} ({1} is this server): the group's own user rows the
--   other removals leave (its closure users; an issue names no group, so no issue goes with it)
DELETE FROM ISSUE_GROUP_CLOSURE_USERS WHERE ISSUE_GROUP_ID = {0}
--#3 RemoveIssueGroupNotificationUsers (CDefectManagement.RemoveIssueGroup): the notification users of issue group {0} ({1} is this server)
DELETE FROM ISSUE_GROUP_NOTIFICATION_USERS WHERE ISSUE_GROUP_ID = {0}
--#4 RemoveIssueGroupResolve (CDefectManagement.RemoveIssueGroup): the resolve users of issue group {0} ({1} is this server)
DELETE FROM ISSUE_GROUP_RESOLVE_USERS WHERE ISSUE_GROUP_ID = {0}
--#5 ZIssueGroupClosureUsers (CDefectManagement.GetIssueGroupDetails): the closure users of issue group {0}, filter {1}
SELECT * FROM (SELECT C.ISSUE_GROUP_ID, C.USER_ID, U.LOGIN_NAME, U.USER_NAME FROM ISSUE_GROUP_CLOSURE_USERS C LEFT JOIN USER_MSTR U ON U.USER_ID = C.USER_ID) CLOSURE_USERS
WHERE ISSUE_GROUP_ID = {0} {1}
--#6 ZIssueGroupDetails (CDefectManagement.GetIssueGroupDetails, RemoveIssueGroup): the header of issue group {0}, filter {1}
SELECT * FROM (SELECT G.ISSUE_GROUP_ID, G.ORDER_ID, G.GROUP_NAME, G.ORD_AREA_ID, G.ORIGIN_ID, O.ORIGIN_NAME, G.APPROVER, G.SPECIALISATION_ID, G.VENDOR_ID,
    G.OPERATION_ID, G.CREATED_BY, G.CREATED_ON, G.LAST_EDITED_BY, G.LAST_EDITED_ON
    FROM ISSUE_GROUP_HDR G LEFT JOIN ORIGIN O ON O.ORIGIN_ID = G.ORIGIN_ID) GROUP_HEADER
WHERE ISSUE_GROUP_ID = {0} {1}
--#7 ZIssueGroupNotificationUsers (CDefectManagement.GetIssueGroupDetails): the notification users of issue group {0}, filter {1}
SELECT * FROM (SELECT N.ISSUE_GROUP_ID, N.USER_ID, U.LOGIN_NAME, U.USER_NAME FROM ISSUE_GROUP_NOTIFICATION_USERS N LEFT JOIN USER_MSTR U ON U.USER_ID = N.USER_ID) NOTIFICATION_USERS
WHERE ISSUE_GROUP_ID = {0} {1}
--#8 ZIssueGroupResolveUsers (CDefectManagement.GetIssueGroupDetails): the resolve users of issue group {0}, filter {1}
SELECT * FROM (SELECT R.ISSUE_GROUP_ID, R.USER_ID, U.LOGIN_NAME, U.USER_NAME FROM ISSUE_GROUP_RESOLVE_USERS R LEFT JOIN USER_MSTR U ON U.USER_ID = R.USER_ID) RESOLVE_USERS
WHERE ISSUE_GROUP_ID = {0} {1}
