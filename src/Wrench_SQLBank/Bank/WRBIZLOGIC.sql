--#50 REMOVE_APP_STATUS_CODE: takes approval status code {1} from project {0}
DELETE FROM ORDER_APP_STATUS_CODES WHERE ORDER_ID = {0} AND APP_STAT_CODE = '{1}'
--#57 UPDATE_APP_STATUS_CODE: changes approval status code {1} of project {2} ({0} the SET list)
UPDATE ORDER_APP_STATUS_CODES SET {0} WHERE APP_STAT_CODE = '{1}' AND ORDER_ID = {2}
--#59 UPDATE_PREV_APPSTATUSCODEALG: a code of project {0} set as first anticipated takes the mark from the one that had it
UPDATE ORDER_APP_STATUS_CODES SET FIRST_ANTICIPATED = 0 WHERE ORDER_ID = {0}
--#60 UPDATE_PROJECT_CUSTOMER: project {0} gets the customer {1} (ManageApprovalStatusCode, when the customer given differs and no codes are added)
UPDATE ORDER_MASTER SET CUSTOMER = '{1}' WHERE ORDER_ID = {0}
