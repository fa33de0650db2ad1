--#5 ValidateReviseTender, RePublishTender (GetTenderStatus): the latest revision of tender {0}: its reference, revision, status and project
SELECT T.TENDER_ID, T.TENDER_REF_NO, T.INT_REV_NO, T.TENDER_STATUS, T.ORDER_ID FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#8 RePublishTender (SetOriginStatusAndTimeStampIntoVendorResponsibility): set {0} (the vendor's status and submission time) on vendor {2} of tender {1}
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#10 RePublishTender (UpdateTenderDetails): set {0} on tender {1} at its latest revision
UPDATE TENDER_DTL SET {0} WHERE TENDER_ID = {1} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {1})
--#7 RePublishTender (ResetQuoteTotal, "update quote number to 0"): the bidding session number recorded on tender {0} (SESSION_ID, which UpdateSessionStatus counts up and bids carry) starts again at 0 for the tender put out again
UPDATE TENDER_DTL SET SESSION_ID = 0 WHERE TENDER_ID = {0} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {0})
--#3 RePublishTender (GetBidHeader): the bids (latest revision) of the vendors of origins {1} (comma separated) on tender {0}, each revised for the tender put out again
SELECT B.BID_ID, B.TENDER_INT_REV_NO, V.ORIGIN_ID FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID WHERE V.TENDER_ID = {0} AND V.ORIGIN_ID IN ({1}) AND B.BID_INT_REV_NO = (SELECT max(H.BID_INT_REV_NO) FROM TENDER_BID_HDR H WHERE H.BID_ID = B.BID_ID) ORDER BY B.BID_ID
