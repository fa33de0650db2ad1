--#1 sFillOrder: the project (order) row ({0} order id)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
