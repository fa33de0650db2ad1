--#20 (CDefectManagement.ProcessIssue): the header of issue {0} (its reference, status and approver)
SELECT * FROM ISSUE_HDR WHERE ISSUE_ID = {0}
--#110 (CDefectManagement.ProcessIssue, closing): the closure users of issue {0} other than user {1} that have not closed it yet (COUNT); while any remain the issue stays open
SELECT COUNT(*) AS "COUNT" FROM ISSUE_CLOSURE_USERS WHERE ISSUE_ID = {0} AND USER_ID <> {1} AND IS_CLOSED = 0
--#1005 (CDefectManagement.ProcessIssue): sets {0} (a SET list) on the header of issue {1}
UPDATE ISSUE_HDR SET {0} WHERE ISSUE_ID = {1}
--#1009 (CDefectManagement.ProcessIssue, closing): sets {0} (IS_CLOSED, CLOSED_ON) on closure user {2} of issue {1}
UPDATE ISSUE_CLOSURE_USERS SET {0} WHERE ISSUE_ID = {1} AND USER_ID = {2}
--#1010 (CDefectManagement.ProcessIssue, reopening): sets {0} (IS_CLOSED, CLOSED_ON) on every closure user of issue {1}
UPDATE ISSUE_CLOSURE_USERS SET {0} WHERE ISSUE_ID = {1}
--#1018 (CDefectManagement.ProcessIssue): sets {0} (the status change it belongs to) on image file {2} of issue {1}
UPDATE ISSUE_IMAGES SET {0} WHERE ISSUE_ID = {1} AND FILE_ID = {2}
--#1021 (CDefectManagement.ProcessIssue): sets {0} (IS_ACTIVE) on status change {1}
UPDATE ISSUE_PROCESS_LOG SET {0} WHERE ISSUE_PROCESS_ID = {1}
--#1024 (CDefectManagement.ProcessIssue, reopening): sets {0} (IS_ACTIVE) on the status changes of issue {1}
UPDATE ISSUE_PROCESS_LOG SET {0} WHERE ISSUE_ID = {1}
--#25 (CDefectManagement.ProcessIssue, mail TO): the resolve users of issue {0} ({1} a further condition or empty)
SELECT USER_ID FROM ISSUE_RESOLVE_USERS WHERE ISSUE_ID = {0} {1}
--#26 (CDefectManagement.ProcessIssue, mail OWNER): the user who raised issue {0} ({1} a further condition or empty); the caller's FilterFields keeps USER_ID of the outer select
SELECT * FROM (SELECT CREATED_BY AS USER_ID FROM ISSUE_HDR WHERE ISSUE_ID = {0} {1}) OWNER
--#24 (CDefectManagement.ProcessIssue, mail to the responsible users when the issue reaches completion): the resolve users of issue {0} ({1} a further condition or empty)
SELECT USER_ID FROM ISSUE_RESOLVE_USERS WHERE ISSUE_ID = {0} {1}
