--#9 ValidateUpdateBudgetLineItem of CCost (SQL.GET_BUDGETLINEITEM_ORDERID): the order of budget line item {0}
SELECT ORDER_ID FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_ID = {0}
--#2 ValidateUpdateBudgetLineItem of CCost (SQL.CHECK_BUDGETLINEITEM_NO): how many other line items {2} of order {1} carry number {0}
SELECT COUNT(*) AS LINEITEM_NO_EXISTS FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_NO = '{0}' AND ORDER_ID = {1} AND BUDGET_LINEITEM_ID <> {2}
