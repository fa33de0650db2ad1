--#2 ValidateManageTenderAttachments: the project (ORDER_ID), status and category of tender {0} (its latest revision)
SELECT T.TENDER_ID, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
