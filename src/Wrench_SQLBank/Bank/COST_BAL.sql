--#2002 RemoveBudgetLineItem of CCost: the time distribution rows of budget line item {0}
DELETE FROM COST_BUDGET_DISTRIBUTION_DTL WHERE BUDGET_LINEITEM_ID = {0}
--#2001 RemoveBudgetLineItem of CCost: the time distribution header of budget line item {0}
DELETE FROM COST_BUDGET_DISTRIBUTION_HDR WHERE BUDGET_LINEITEM_ID = {0}
--#2004 RemoveBudgetLineItem of CCost: budget line item {0}
DELETE FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_ID = {0}
