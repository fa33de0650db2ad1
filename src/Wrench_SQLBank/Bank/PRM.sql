--#3005@CProjects.52 ManageGroupWiseTransTypeForProject: gives transmittal type {2} of project {0} to user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = {1} WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{2}'
--#2071@CProjects.52 ManageGroupWiseTransTypeForProject: takes transmittal type {2} of project {0} from user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = NULL WHERE ORDER_ID = {0} AND GROUP_CODE = {1} AND TRANS_TYPE_CODE = '{2}'
