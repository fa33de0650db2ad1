--#15 ValidateCreateCommitment of CCost: tender {0} (bound) with its status, for a work order made on it
SELECT TENDER_ID, ORDER_ID, TENDER_STATUS FROM TENDER_DTL WHERE TENDER_ID = {0}::int
