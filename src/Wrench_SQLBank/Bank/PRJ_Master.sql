--#1 the project (order) row ({0} ORDER_ID); ReopenProject keeps ORDER_ID, ORDER_NO, INT_REV_NO, REV_SERIES_ID
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#1001 changes a project (order) row ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#2029 drops a discipline a user holds on a project ({0} ORDER_ID, {1} login name, {2} discipline code)
DELETE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID = {0} AND LOGIN_NAME = '{1}' AND DISCIPLINE_CODE = '{2}'
