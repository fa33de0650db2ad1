--#1 sFillOrder: the project (order) row ({0} order id)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#5 sUpdateProjectGroupWiseTransmittalTypeForSingleOrder: gives transmittal type {2} of project {0} to user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = {1} WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{2}'
--#3 sRemoveProjectGroupWiseTransmittalTypeForSingleOrder: takes transmittal type {2} of project {0} from user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = NULL WHERE ORDER_ID = {0} AND GROUP_CODE = {1} AND TRANS_TYPE_CODE = '{2}'
