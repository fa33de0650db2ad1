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
--#4@CVendorManagement.26 GET_PRE_QUALIFICATION_BY_PREQUALIFICATION_DTL_ID (ValidateSubmitPrequalificationRequest, GetVendorPrequalificationDetails): the prequalification of vendor detail {0}, its template, due date and the vendor's uploaded answers (TEMPLATE_FILE_ID), {1} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, V.ORIGIN_NAME AS VENDOR_NAME, D.STATUS, D.TEMPLATE_FILE_ID, D.SUBMITTED_ON, H.PREQUALIFICATION_REF_NO, H.PREQUALIFICATION_DESCR, H.ORDER_ID, H.TEMPLATE_ID, H.SUBMISSION_DUE_DATE, H.STATUS AS PREQUALIFICATION_STATUS FROM VENDOR_PREQUALIFICATION_DTL D JOIN VENDOR_PREQUALIFICATION_HDR H ON H.PREQUALIFICATION_ID = D.PREQUALIFICATION_ID LEFT JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_DTL_ID = {0}) PREQUALIFICATION_DETAILS WHERE 1 = 1 {1}
--#8@CVendorManagement.26 GET_TEMPLATE_COUNT_FOR_PREQUALIFICATION (ValidateSubmitPrequalificationRequest): whether the answers of vendor detail {0} are already submitted (STATUS 4, PrequalificationStatus.Submited)
SELECT COUNT(*) AS CNT FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_DTL_ID = {0} AND STATUS = 4
