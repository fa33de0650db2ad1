--#1 ValidateManageResourceLoading: the project of a task (TIME_BOOKING_MODE, START_DATE, END_DATE and TIME_BOOKING_LEVEL are kept) ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
