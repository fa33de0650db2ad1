--#2041 removes a project type item of a project ({0} ORDER_ID, {1} ORD_ITEM_ID)
DELETE FROM ORDER_TYPE WHERE ORDER_ID = {0} AND ORD_ITEM_ID = {1}
--#1012 changes a project type item of a project ({0} the SET list, {1} ORD_ITEM_ID, {2} ORDER_ID)
UPDATE ORDER_TYPE SET {0} WHERE ORD_ITEM_ID = {1} AND ORDER_ID = {2}
