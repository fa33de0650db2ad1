--#5 ValidateReviseTender, RePublishTender (GetTenderStatus): the latest revision of tender {0}: its reference, revision, status and project
SELECT T.TENDER_ID, T.TENDER_REF_NO, T.INT_REV_NO, T.TENDER_STATUS, T.ORDER_ID FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
