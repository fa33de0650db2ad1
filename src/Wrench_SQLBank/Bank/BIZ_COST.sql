--#9 ValidateUpdateBudgetLineItem of CCost (SQL.GET_BUDGETLINEITEM_ORDERID): the order of budget line item {0}
SELECT ORDER_ID FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_ID = {0}
--#2 ValidateUpdateBudgetLineItem of CCost (SQL.CHECK_BUDGETLINEITEM_NO): how many other line items {2} of order {1} carry number {0}
SELECT COUNT(*) AS LINEITEM_NO_EXISTS FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_NO = '{0}' AND ORDER_ID = {1} AND BUDGET_LINEITEM_ID <> {2}
--#35@CCost.UpdateChangeOrderItem ValidateUpdateChangeOrderItem of CCost: the items change order {0} has
SELECT CHANGE_ORDER_DTL_ID, CHANGE_ORDER_ID, OBJECT_ID, QUANTITY, RATE, AMOUNT, CHANGE_ORDER_DTL_REMARKS, REFERED_CHANGE_REQUEST_DTL_ID FROM COST_CHANGE_ORDER_DTL WHERE CHANGE_ORDER_ID = {0}
--#34@CCost.UpdateChangeOrderItem ValidateUpdateChangeOrderItem of CCost: change order {0} with its type and project
SELECT CHANGE_ORDER_ID, CHANGE_ORDER_TYPE, ORDER_ID FROM COST_CHANGE_ORDER_HDR WHERE CHANGE_ORDER_ID = {0}
--#1009@CCost.UpdateChangeOrderItem UpdateChangeOrderItem of CCost: the SET statement {0} on item {2} of change order {1}
UPDATE COST_CHANGE_ORDER_DTL SET {0} WHERE CHANGE_ORDER_ID = {1} AND CHANGE_ORDER_DTL_ID = {2}
--#2013@CCost.UpdateChangeOrderItem RemoveChangeOrderItem of CCost: removes item {1} of change order {0}
DELETE FROM COST_CHANGE_ORDER_DTL WHERE CHANGE_ORDER_ID = {0} AND CHANGE_ORDER_DTL_ID = {1}
