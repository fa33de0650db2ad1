--#18@CWorkBreakdownStructure.ManageResourceActualDuration SELECT_TIME_BOOKING_DETAILS: the time booking settings of a project (TIME_BOOKING_LEVEL and VALIDATE_RESOURCE_BOOKING are kept) ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
