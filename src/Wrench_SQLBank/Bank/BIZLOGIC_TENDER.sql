--#2 ValidateManageTenderAttachments: the project (ORDER_ID), status and category of tender {0} (its latest revision)
SELECT T.TENDER_ID, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#3 UpdateTender, ValidateManageTenderAttachments: the tender (TENDER_ID), its project (ORDER_ID), status and category (its latest revision) of tender attachment {0}
SELECT T.TENDER_ID, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY FROM TENDER_ATTACHMENTS A JOIN TENDER_DTL T ON T.TENDER_ID = A.TENDER_ID WHERE A.TENDER_ATTACHMENT_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#1 GET_TENDER_BY_TENDER_ID (UpdateTender): tender {0} at its latest revision with its reference number
SELECT T.TENDER_ID, T.INT_REV_NO, T.TENDER_REF_NO FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
