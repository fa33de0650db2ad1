--#1@CVendorManagement.20 ValidatePublishPrequalificationDetails (validation for Published): how many vendors of prequalification {0} are already published (STATUS 3, VendorManagement.Status.PUBLISHED)
SELECT COUNT(*) AS CNT FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_ID = {0} AND STATUS = 3
--#55@CVendorManagement.20 ValidatePublishPrequalificationDetails (validation for Eval files): the standard file of the template of prequalification {0} (0 when none is uploaded)
SELECT coalesce(T.FILE_ID, 0) AS FILE_ID FROM VENDOR_PREQUALIFICATION_HDR H LEFT JOIN TEMPLATE_HEADER T ON T.TEMPLATE_ID = H.TEMPLATE_ID WHERE H.PREQUALIFICATION_ID = {0}
--#2@CVendorManagement.20 PublishPrequalificationDetails: the vendors asked in prequalification {0}, with its number
SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, D.STATUS, H.PREQUALIFICATION_REF_NO FROM VENDOR_PREQUALIFICATION_DTL D JOIN VENDOR_PREQUALIFICATION_HDR H ON H.PREQUALIFICATION_ID = D.PREQUALIFICATION_ID WHERE D.PREQUALIFICATION_ID = {0} ORDER BY D.PREQUALIFICATION_DTL_ID
--#1001@CVendorManagement.20 PublishPrequalificationDetails: prequalification {1} takes the SET list {0}
UPDATE VENDOR_PREQUALIFICATION_HDR SET {0} WHERE PREQUALIFICATION_ID = {1}
--#1002@CVendorManagement.20 PublishPrequalificationDetails: the vendor of prequalification detail {1} takes the SET list {0}
UPDATE VENDOR_PREQUALIFICATION_DTL SET {0} WHERE PREQUALIFICATION_DTL_ID = {1}
