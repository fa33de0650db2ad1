--#5 ValidateReviseTender, RePublishTender (GetTenderStatus): the latest revision of tender {0}: its reference, revision, status and project
SELECT T.TENDER_ID, T.TENDER_REF_NO, T.INT_REV_NO, T.TENDER_STATUS, T.ORDER_ID FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#8 RePublishTender (SetOriginStatusAndTimeStampIntoVendorResponsibility): set {0} (the vendor's status and submission time) on vendor {2} of tender {1}
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#10 RePublishTender (UpdateTenderDetails): set {0} on tender {1} at its latest revision
UPDATE TENDER_DTL SET {0} WHERE TENDER_ID = {1} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {1})
