--#123 ValidateSubmittalProperties: the transmittal types of category {1} (1: submittal types) set up for project {0}
SELECT TRANS_TYPE_CODE, NUM_TEMPLATE_ID FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0} AND coalesce(TRANS_CATEGORY, 0) = {1}
