--#1 (CDefectManagement.UpdateIssueGroup): links closure user {1} to issue group {0}
INSERT INTO ISSUE_GROUP_CLOSURE_USERS (ISSUE_GROUP_ID, USER_ID) VALUES ({0}, {1})
--#2 (CDefectManagement.UpdateIssueGroup): links notification user {1} to issue group {0}
INSERT INTO ISSUE_GROUP_NOTIFICATION_USERS (ISSUE_GROUP_ID, USER_ID) VALUES ({0}, {1})
--#3 (CDefectManagement.UpdateIssueGroup): links resolve user {1} to issue group {0}
INSERT INTO ISSUE_GROUP_RESOLVE_USERS (ISSUE_GROUP_ID, USER_ID) VALUES ({0}, {1})
--#4 (CDefectManagement.UpdateIssueGroup): the stored header of issue group {0} (ORDER_ID, GROUP_NAME)
SELECT * FROM ISSUE_GROUP_HDR WHERE ISSUE_GROUP_ID = {0}
--#5 (CDefectManagement.UpdateIssueGroup): sets {0} (a SET list) on the header of issue group {1}
UPDATE ISSUE_GROUP_HDR SET {0} WHERE ISSUE_GROUP_ID = {1}
