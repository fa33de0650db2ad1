--#1 CheckIfTheOrderIsParentOrder (CBillOfQuantity.ValidateManageBOQ): the project {0} of a BOQ with its enquiry flag, dates, status and general decimal precision (no row: the project does not exist)
SELECT OM.ORDER_ID, OM.PROJECT_ENQUIRY, OM.START_DATE, OM.END_DATE, OM.ORDER_STATUS, OM.DECIMAL_PRECISION_GENERAL FROM ORDER_MASTER OM WHERE OM.ORDER_ID = {0}
