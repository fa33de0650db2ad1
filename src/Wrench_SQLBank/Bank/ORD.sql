--#1 a project's header ({0} order id); callers keep the fields they need with FilterFields
SELECT OM.* FROM ORDER_MASTER OM WHERE OM.ORDER_ID = {0}
