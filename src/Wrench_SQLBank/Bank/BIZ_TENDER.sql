--#114 AutoCloseBid: tender {0} when its settings close the bid after the first unchallenged session
SELECT T.TENDER_ID FROM TENDER_DTL T JOIN TENDER_SETTINGS S ON S.TENDER_ID = T.TENDER_ID WHERE T.TENDER_ID = {0} AND S.AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION = 1
--#115 AutoCloseBid: the bidding session of tender {0} running now (NEW_SESSION_ID), counted in sessions of SESSION_TIME minutes from the bid start
SELECT T.TENDER_ID, CASE WHEN T.BID_START_DATE <= now() AND T.SESSION_TIME > 0 THEN floor(extract(epoch FROM now() - T.BID_START_DATE) / (T.SESSION_TIME * 60))::integer + 1 END AS NEW_SESSION_ID FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#1001 AutoCloseBid: the header of tender {1} at its latest revision takes the SET list {0}
UPDATE TENDER_DTL SET {0} WHERE TENDER_ID = {1} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {1})
--#1 CloseReverseBid, ProcessVendorNotification (SELECT_TENDER_BID_DETAILS_FOR_TENDER_ID): the bids of tender {0} with the user who made each
SELECT * FROM (SELECT B.BID_ID, B.CREATED_BY AS USER_ID, V.TENDER_ID, V.ORIGIN_ID FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID) TENDER_BIDS WHERE TENDER_ID = {0} ORDER BY BID_ID
