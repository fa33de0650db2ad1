--#1 a project ({0} ORDER_ID): its record, as the callers read its number, description, rates and settings
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
