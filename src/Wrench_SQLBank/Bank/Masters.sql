--#3009 ManageMasterSecurity: the master-level rights row of a login on a master item (an object type for the object-type checks), when it has none ({0} master item, {1} login, {2} granted by, {3} on, {4} IS_MODIFIED: the item)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 9, {0}, '{1}', '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND upper(LOGIN_NAME) = upper('{1}'))
--#1009 ManageMasterSecurity: sets the rights {0} (a SET list) of login {1} on master item {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {2} AND upper(LOGIN_NAME) = upper('{1}')
--#3010 ManageMasterSecurity: the master-level rights row of a group on a master item, when it has none ({0} master item, {1} group id, {2} granted by, {3} on, {4} IS_MODIFIED)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, GROUP_ID, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 9, {0}, {1}, '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND GROUP_ID = {1})
--#1010 ManageMasterSecurity: sets the rights {0} of group {1} on master item {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {2} AND GROUP_ID = {1}
--#1@CMaster.44 ManageTimeSheetApprovers (GetTimeSheetApproversNames): the users {0} (a comma list of user ids)
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#2@CMaster.44 ValidateManageTimeSheetApprovers (GetTimeSheetExistingUsers): the users of {0} who are timesheet approvers themselves
SELECT DISTINCT U.USER_ID, U.USER_NAME FROM USER_MSTR U JOIN TSHT_APROVERS_MST M ON M.APPROVER_USER_ID = U.USER_ID WHERE U.USER_ID IN ({0})
--#3@CMaster.44 GetTimeSheetApprovers (TimesheetApprovers): the approvers whose user id is {0} {1}, with their users, that match {2}
SELECT * FROM (SELECT M.APPROVER_USER_ID, A.LOGIN_NAME AS APPROVER_LOGIN_NAME, A.USER_NAME AS APPROVER_NAME, M.USER_ID, U.LOGIN_NAME, U.USER_NAME
    FROM TSHT_APROVERS_MST M JOIN USER_MSTR A ON A.USER_ID = M.APPROVER_USER_ID JOIN USER_MSTR U ON U.USER_ID = M.USER_ID) TA
WHERE TA.APPROVER_USER_ID {0} {1} {2} ORDER BY TA.APPROVER_NAME, TA.USER_NAME
--#4@CMaster.44 ValidateManageTimeSheetApprovers (ValidateUserApprovers): the users of {0} who have an approver other than {1}
SELECT U.USER_ID, U.USER_NAME FROM USER_MSTR U JOIN TSHT_APROVERS_MST M ON M.USER_ID = U.USER_ID WHERE U.USER_ID IN ({0}) AND M.APPROVER_USER_ID <> {1}
--#5@CMaster.44 ManageTimeSheetApprovers (DeleteTimesheetApprover): takes user {1} from approver {0}
DELETE FROM TSHT_APROVERS_MST WHERE APPROVER_USER_ID = {0} AND USER_ID = {1}
--#162 GetTimeSheetApproverUserList: the users of the approvers whose user id is {0} {1}, that match {2}
SELECT * FROM (SELECT M.APPROVER_USER_ID, A.LOGIN_NAME AS APPROVER_LOGIN_NAME, A.USER_NAME AS APPROVER_NAME, M.USER_ID, U.LOGIN_NAME, U.USER_NAME
    FROM TSHT_APROVERS_MST M JOIN USER_MSTR A ON A.USER_ID = M.APPROVER_USER_ID JOIN USER_MSTR U ON U.USER_ID = M.USER_ID) TA
WHERE TA.APPROVER_USER_ID {0} {1} {2} ORDER BY TA.APPROVER_NAME, TA.USER_NAME
