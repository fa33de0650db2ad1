--#2002 RemoveBudgetLineItem of CCost: the time distribution rows of budget line item {0}
DELETE FROM COST_BUDGET_DISTRIBUTION_DTL WHERE BUDGET_LINEITEM_ID = {0}
--#2001 RemoveBudgetLineItem of CCost: the time distribution header of budget line item {0}
DELETE FROM COST_BUDGET_DISTRIBUTION_HDR WHERE BUDGET_LINEITEM_ID = {0}
--#2004 RemoveBudgetLineItem of CCost: budget line item {0}
DELETE FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_ID = {0}
--#72 GetProjectCostCodes of CCost: the cost codes linked with the project types of order {0}, {1} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT DISTINCT T.ORDER_ID, C.COST_CODE_ID, C.COST_CODE, C.COST_CODE_DESCRIPTION, C.COST_CODE_PARENT_ID FROM ORDER_TYPE T JOIN COST_CODE_ORDER_TYPE_LINK L ON L.ORDER_TYPE_ID = T.ORDER_TYPE_ID JOIN COST_CODE_MASTER C ON C.COST_CODE_ID = L.COST_CODE_ID) COST_CODE_LIST WHERE ORDER_ID = {0} {1} ORDER BY COST_CODE
