--#1 DeleteOrderPrequalificationTemplate (ManageOrderPrequalificationTemplate): unlinks template {1} from project {0}
DELETE FROM ORDER_PREQUALIFICATION_TEMPLATE WHERE ORDER_ID = {0} AND TEMPLATE_ID = {1}
