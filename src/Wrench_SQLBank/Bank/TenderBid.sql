--#1 ValidateUpdateBid (Qry_Get_BidEditSettings): whether a submitted bid may still be edited
SELECT CAN_EDIT_IN_SUBMITTED_STATUS FROM SYS_CONFIG
--#3 ValidateUpdateBid, ValidateSubmitBid (Qry_Get_ValidateBid): bid {0} with the status of its tender (latest revision) and of its vendor; IS_BID_SUBMISSION_DATE_OVER 1 once the submission date has passed
SELECT B.BID_ID, B.BID_INT_REV_NO, V.TENDER_ID, V.ORIGIN_ID, T.TENDER_STATUS, V.VENDOR_STATUS, CASE WHEN T.BID_SUBMISSION_DATE < now() THEN 1 ELSE 0 END AS IS_BID_SUBMISSION_DATE_OVER FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID JOIN TENDER_DTL T ON T.TENDER_ID = V.TENDER_ID AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = V.TENDER_ID) WHERE B.BID_ID = {0} ORDER BY B.BID_INT_REV_NO DESC LIMIT 1
--#4 UpdateBid (Qry_Update_BidHeader): the header of bid {1} at its latest revision takes the SET list {0}
UPDATE TENDER_BID_HDR SET {0} WHERE BID_ID = {1} AND BID_INT_REV_NO = (SELECT max(R.BID_INT_REV_NO) FROM TENDER_BID_HDR R WHERE R.BID_ID = {1})
--#2 ValidateSubmitBid (Qry_Get_BidRateMismatch): the lines of bid {0} with the description of their BOQ item and the rate bid (none: the bid is empty)
SELECT D.BOQ_ITEM_ID, I.BOQ_ITEM_DESCRIPTION, D.RATE FROM TENDER_BID_DTL D LEFT JOIN BOQ_ITEM_DTL I ON I.BOQ_ITEM_ID = D.BOQ_ITEM_ID WHERE D.BID_ID = {0} ORDER BY D.BOQ_ITEM_ID
