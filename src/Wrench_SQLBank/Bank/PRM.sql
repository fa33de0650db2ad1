--#3005@CProjects.52 ManageGroupWiseTransTypeForProject: gives transmittal type {2} of project {0} to user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = {1} WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{2}'
--#2071@CProjects.52 ManageGroupWiseTransTypeForProject: takes transmittal type {2} of project {0} from user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = NULL WHERE ORDER_ID = {0} AND GROUP_CODE = {1} AND TRANS_TYPE_CODE = '{2}'
--#212@CProjects.52 GetGroupWiseTransmittalTypeForProject / GetGroupWiseSubmittalTypeForProject, for a user in no group: the types of category {1} (0 transmittal, 1 submittal) project {0} gives to no particular user group ({2} the login); IS_EXISTS 1 where a type is given to a group (ManageLog)
SELECT T.*, M.CATEGORY, CASE WHEN T.GROUP_CODE IS NULL THEN 0 ELSE 1 END AS IS_EXISTS FROM ORDER_TRANSMITTAL_TYPES T JOIN TRANSMITTAL_TYPE_MSTR M ON M.TRANS_CODE = T.TRANS_TYPE_CODE WHERE T.ORDER_ID = {0} AND coalesce(M.CATEGORY, 0) = {1} AND T.GROUP_CODE IS NULL ORDER BY T.TRANS_TYPE_CODE
--#72@CProjects.52 GetGroupWiseTransmittalTypeForProject / GetGroupWiseSubmittalTypeForProject: all the types of category {1} (0 transmittal, 1 submittal) of project {0}; IS_EXISTS 1 where a type is given to a group (ManageLog)
SELECT T.*, M.CATEGORY, CASE WHEN T.GROUP_CODE IS NULL THEN 0 ELSE 1 END AS IS_EXISTS FROM ORDER_TRANSMITTAL_TYPES T JOIN TRANSMITTAL_TYPE_MSTR M ON M.TRANS_CODE = T.TRANS_TYPE_CODE WHERE T.ORDER_ID = {0} AND coalesce(M.CATEGORY, 0) = {1} ORDER BY T.TRANS_TYPE_CODE
