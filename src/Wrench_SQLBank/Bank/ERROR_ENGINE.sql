--#17 ValidateManageTimesheetUsers: how many of the logins {0} are members of project {1}
SELECT COUNT(*) AS COUNT FROM ORDER_RESOURCES WHERE ORDER_ID = {1} AND LOGIN_NAME IN ({0})
--#20 ValidateManageTimesheetUsers: how many of the approver and user pairs {0} project {1} has
SELECT COUNT(*) AS COUNT FROM TSHT_APPROVAL_SETTINGS WHERE ORDER_ID = {1} AND ({0})
--#1042 ManageTimesheetUsers: sets {0} on the pair of approver {2} and user {3} of project {1}
UPDATE TSHT_APPROVAL_SETTINGS SET {0} WHERE ORDER_ID = {1} AND APPROVER = '{2}' AND USERS = '{3}'
--#2030 ManageTimesheetUsers: removes the pair of approver {1} and user {2} from project {0}
DELETE FROM TSHT_APPROVAL_SETTINGS WHERE ORDER_ID = {0} AND APPROVER = '{1}' AND USERS = '{2}'
