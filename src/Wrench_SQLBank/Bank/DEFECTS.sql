--#46 (CDefectManagement.ValidateUpdateIssue): the stored status, creator, approver and order of issue {0}
SELECT ISSUE_STATUS, CREATED_BY, APPROVER, ORDER_ID FROM ISSUE_HDR WHERE ISSUE_ID = {0}
