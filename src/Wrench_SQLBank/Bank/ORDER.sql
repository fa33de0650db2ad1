--#1 a project ({0} ORDER_ID): its record, as the callers read its number, description, rates and settings
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#276 DraftTender: the tender internal distribution list of project {0}, which a new tender of it takes over
SELECT L.ORDER_ID, L.USER_ID FROM ORDER_TENDER_INT_DISTRIBUTION_LIST L WHERE L.ORDER_ID = {0}
