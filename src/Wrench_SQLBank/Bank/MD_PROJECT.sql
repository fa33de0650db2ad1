--#2 GET_PROJECT (CTimeSheet.ValidateTimeSheet ValidateCreateTimeSheet): project {0} with its dates (a time log's day must lie within them) and its time booking mode and level
SELECT ORDER_ID, ORDER_NO, START_DATE, END_DATE, TIME_BOOKING_MODE, TIME_BOOKING_LEVEL FROM ORDER_MASTER WHERE ORDER_ID = {0}
