--#6 GetVendorPrequalificationDetailsByOrderId: the vendor prequalifications of a project ({0} ORDER_ID)
SELECT * FROM VENDOR_PREQUALIFICATION_HDR WHERE ORDER_ID = {0}
--#1@CVendorManagement.9 SelectVendorRegistrationDtl (CertifyVendorRegistration): the pick-list values registration {0} answered (LOV_ID, as UpdateVendorRegistration stores them), with the kind of their template property (PROPERTY_TYPE)
SELECT V.VENDOR_REGISTRATION_ID, V.PROPERTY_ID AS TEMPLATE_PROPERTY_ID, P.TEMPLATE_PROPERTY_TYPE AS PROPERTY_TYPE, V.LOV_ID, V.LOV_VALUE AS PROPERTY_VALUE FROM VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV V JOIN VENDOR_REGISTRATION R ON R.VENDOR_REGISTRATION_ID = V.VENDOR_REGISTRATION_ID JOIN VENDOR_REGISTER_INDEX I ON I.VENDOR_REGISTER_INDEX_ID = R.VENDOR_REGISTER_INDEX_ID JOIN TEMPLATE_PROPERTIES P ON P.TEMPLATE_ID = I.TEMPLATE_ID AND P.TEMPLATE_PROPERTY_ID = V.PROPERTY_ID WHERE V.VENDOR_REGISTRATION_ID = {0} AND V.LOV_ID IS NOT NULL ORDER BY V.PROPERTY_ID, V.LOV_ID
--#2@CVendorManagement.9 SelectVendorRegistrationHdr (CertifyVendorRegistration): registration {0}
SELECT R.*, I.TEMPLATE_ID FROM VENDOR_REGISTRATION R LEFT JOIN VENDOR_REGISTER_INDEX I ON I.VENDOR_REGISTER_INDEX_ID = R.VENDOR_REGISTER_INDEX_ID WHERE R.VENDOR_REGISTRATION_ID = {0}
--#3@CVendorManagement.9 UpdateVendorRegistrationHdr (CertifyVendorRegistration): registration {1} takes the SET list {0}
UPDATE VENDOR_REGISTRATION SET {0} WHERE VENDOR_REGISTRATION_ID = {1}
--#21@CVendorManagement.8 SELECT_VENDOR_REGISTRATION_LIST (GetVendorRegistrationList): the registrations with their register index, {0} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT R.VENDOR_REGISTRATION_ID, R.REG_EMAIL_ID, R.ORGANISATION_NAME, R.ADDRESS_1, R.ADDRESS_2, R.ADDRESS_3, R.CITY, R.COUNTRY, R.PHONE_1, R.PHONE_2, R.EMAIL, R.FAX, R.STATUS, R.VENDOR_REGISTER_INDEX_ID, I.REGISTER_NAME, I.TEMPLATE_ID, R.VENDOR_ID, R.REMARKS, R.SUBMITTED_ON, R.CERTIFIED_BY, R.CERTIFIED_ON, R.REJECTED_BY, R.REJECTED_ON, R.CREATED_BY, R.CREATED_ON, R.LAST_EDITED_BY, R.LAST_EDITED_ON FROM VENDOR_REGISTRATION R LEFT JOIN VENDOR_REGISTER_INDEX I ON I.VENDOR_REGISTER_INDEX_ID = R.VENDOR_REGISTER_INDEX_ID) VENDOR_REGISTRATION_LIST WHERE 1 = 1 {0} ORDER BY VENDOR_REGISTRATION_ID
--#25@CVendorManagement.12 GetPrequalificationList: the prequalifications of project {0} with their template and how many vendors each asks, {1} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT H.PREQUALIFICATION_ID, H.PREQUALIFICATION_REF_NO, H.PREQUALIFICATION_DESCR, H.ORDER_ID, H.TEMPLATE_ID, T.TEMPLATE_NAME, H.SUBMISSION_DUE_DATE, H.STATUS, (SELECT COUNT(*) FROM VENDOR_PREQUALIFICATION_DTL D WHERE D.PREQUALIFICATION_ID = H.PREQUALIFICATION_ID) AS VENDOR_COUNT, H.CREATED_BY, H.CREATED_ON, H.LAST_EDITED_BY, H.LAST_EDITED_ON FROM VENDOR_PREQUALIFICATION_HDR H LEFT JOIN TEMPLATE_HEADER T ON T.TEMPLATE_ID = H.TEMPLATE_ID WHERE H.ORDER_ID = {0}) PREQUALIFICATION_LIST WHERE 1 = 1 {1} ORDER BY PREQUALIFICATION_ID
--#23@CVendorManagement.11 GetPrequalificationDetails (PREQUALIFICATION_HEADER): prequalification {0} with its project and template, {1} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT H.PREQUALIFICATION_ID, H.PREQUALIFICATION_REF_NO, H.PREQUALIFICATION_DESCR, H.ORDER_ID, O.ORDER_NO, H.TEMPLATE_ID, T.TEMPLATE_NAME, H.SUBMISSION_DUE_DATE, H.STATUS, H.CREATED_BY, H.CREATED_ON, H.LAST_EDITED_BY, H.LAST_EDITED_ON FROM VENDOR_PREQUALIFICATION_HDR H LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID LEFT JOIN TEMPLATE_HEADER T ON T.TEMPLATE_ID = H.TEMPLATE_ID WHERE H.PREQUALIFICATION_ID = {0}) PREQUALIFICATION_HEADER WHERE 1 = 1 {1}
--#24@CVendorManagement.11 GetPrequalificationDetails (PREQUALIFICATION_DETAILS): the vendors asked in prequalification {0}, {1} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, V.ORIGIN_CODE AS VENDOR_CODE, V.ORIGIN_NAME AS VENDOR_NAME, V.EMAIL, D.STATUS, D.LAST_EDITED_BY, D.LAST_EDITED_ON FROM VENDOR_PREQUALIFICATION_DTL D LEFT JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_ID = {0}) PREQUALIFICATION_DETAILS WHERE 1 = 1 {1} ORDER BY PREQUALIFICATION_DTL_ID
--#2@CVendorManagement.25 SEL_VENDOR_PREQUAL_MAIL (GenerateVendorPrequalificationOTP): the e-mail id of the vendor asked in prequalification detail {0}, {1} a further condition (empty)
SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, V.EMAIL FROM VENDOR_PREQUALIFICATION_DTL D JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_DTL_ID = {0} {1}
--#35@CVendorManagement.3 GetTemplatePropertiesByRegistration (ValidateManageVendorRegistrationTemplate): the properties of template {0} with their kind and whether each must be answered
SELECT TEMPLATE_PROPERTY_ID AS PROPERTY_ID, TEMPLATE_PROPERTY_NAME AS PROPERTY_NAME, TEMPLATE_PROPERTY_TYPE AS PROPERTY_TYPE, coalesce(IS_MANDATORY, 0) AS IS_MANDATORY FROM TEMPLATE_PROPERTIES WHERE TEMPLATE_ID = {0} ORDER BY SL_NO, TEMPLATE_PROPERTY_ID
--#34@CVendorManagement.3 GetTemplateMasterPropertyLov (ValidateManageVendorRegistrationTemplate): the pick-list values of the properties of template {0}
SELECT TEMPLATE_PROPERTY_ID AS PROPERTY_ID, LOV_ID, LOV_VALUE FROM TEMPLATE_PROPERTY_LOV WHERE TEMPLATE_ID = {0} ORDER BY TEMPLATE_PROPERTY_ID, SL_NO, LOV_ID
--#30@CVendorManagement.3 GetQualificationMaster (ValidateManageVendorRegistrationTemplate, table SPECIALISATION_MASTER): the specialisations a registration may name (template {0} limits none)
SELECT SPECIALISATION_ID FROM SPECIALISATION_MASTER ORDER BY SPECIALISATION_ID
--#16@CVendorManagement.3 GetIndustryMaster (ValidateManageVendorRegistrationTemplate, table LOCATION_MASTER): the locations a registration may name (template {0} limits none)
SELECT LOCATION_ID FROM LOCATION_MASTER ORDER BY LOCATION_ID
--#3@CVendorManagement.27 UpdatePrequalificationRequestDetail (SubmitPrequalificationRequest): vendor detail {1} takes the SET list {0}
UPDATE VENDOR_PREQUALIFICATION_DTL SET {0} WHERE PREQUALIFICATION_DTL_ID = {1}
--#2@CVendorManagement.27 LogGetPrequalificationRequestDetail (SubmitPrequalificationRequest): vendor detail {0} with its prequalification number and vendor name
SELECT * FROM (SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, V.ORIGIN_NAME AS VENDOR_NAME, H.PREQUALIFICATION_REF_NO, D.STATUS FROM VENDOR_PREQUALIFICATION_DTL D JOIN VENDOR_PREQUALIFICATION_HDR H ON H.PREQUALIFICATION_ID = D.PREQUALIFICATION_ID LEFT JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_DTL_ID = {0}) PREQUALIFICATION_REQUEST
--#2@CVendorManagement.24 GET_VENDOR_PREQUAL_DETAIL (ValidateUpdatePrequalificationRequest, UpdatePrequalificationRequest): vendor detail {0} with its status, its prequalification's template, due date and number, and the vendor's name
SELECT * FROM (SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, V.ORIGIN_NAME AS VENDOR_NAME, D.STATUS, D.TEMPLATE_FILE_ID, H.PREQUALIFICATION_REF_NO, H.TEMPLATE_ID, H.SUBMISSION_DUE_DATE FROM VENDOR_PREQUALIFICATION_DTL D JOIN VENDOR_PREQUALIFICATION_HDR H ON H.PREQUALIFICATION_ID = D.PREQUALIFICATION_ID LEFT JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_DTL_ID = {0}) PREQUALIFICATION_REQUEST
--#9@CVendorManagement.24 SET_PREQUAL_STATUS_FILE (UpdatePrequalificationRequest): vendor detail {1} takes the SET list {0} (its status and answered template file)
UPDATE VENDOR_PREQUALIFICATION_DTL SET {0} WHERE PREQUALIFICATION_DTL_ID = {1}
--#3@CVendorManagement.11 (ManageVendorManagementTemplate): the properties of template {0} by name, to match the answers of an uploaded template file
SELECT TEMPLATE_ID, TEMPLATE_PROPERTY_ID, TEMPLATE_PROPERTY_NAME, TEMPLATE_PROPERTY_TYPE, IS_MANDATORY, MAX_SCORE FROM TEMPLATE_PROPERTIES WHERE TEMPLATE_ID = {0} ORDER BY SL_NO, TEMPLATE_PROPERTY_ID
--#1@CVendorManagement.23 GetVendorPrequalificationDetail (ValidateManagePrequalificationProperties): vendor detail {0} with the template of its prequalification
SELECT * FROM (SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, H.TEMPLATE_ID FROM VENDOR_PREQUALIFICATION_DTL D JOIN VENDOR_PREQUALIFICATION_HDR H ON H.PREQUALIFICATION_ID = D.PREQUALIFICATION_ID WHERE D.PREQUALIFICATION_DTL_ID = {0}) PREQUALIFICATION_REQUEST
--#2@CVendorManagement.23 GetVendorTemplatePropertyDetailsByTemplateID (ValidateManagePrequalificationProperties): the properties of template {0} with their kind and whether each must be answered
SELECT TEMPLATE_PROPERTY_ID AS PROPERTY_ID, TEMPLATE_PROPERTY_NAME AS PROPERTY_NAME, TEMPLATE_PROPERTY_TYPE AS PROPERTY_TYPE, coalesce(IS_MANDATORY, 0) AS IS_MANDATORY, MAX_SCORE FROM TEMPLATE_PROPERTIES WHERE TEMPLATE_ID = {0} ORDER BY SL_NO, TEMPLATE_PROPERTY_ID
--#3@CVendorManagement.23 GetVendorTemplatePropertyLOVDetailsByTemplateID (ValidateManagePrequalificationProperties): the pick-list values of the properties of template {0}
SELECT TEMPLATE_PROPERTY_ID AS PROPERTY_ID, LOV_ID, LOV_VALUE FROM TEMPLATE_PROPERTY_LOV WHERE TEMPLATE_ID = {0} ORDER BY TEMPLATE_PROPERTY_ID, SL_NO, LOV_ID
--#4@CVendorManagement.23 LOCATION_GetLocations (ValidateManagePrequalificationProperties, table LOCATION_MASTER): the locations an answer may name
SELECT LOCATION_ID FROM LOCATION_MASTER ORDER BY LOCATION_ID
--#5@CVendorManagement.23 VENDORPORTAL_GetSpecilisations (ValidateManagePrequalificationProperties, table SPECIALISATION_MASTER): the specialisations an answer may name
SELECT SPECIALISATION_ID FROM SPECIALISATION_MASTER ORDER BY SPECIALISATION_ID
--#1@CVendorManagement.24 GET_PREQUAL_READABLE_COLUMN (ManagePrequalificationProperties): the properties of template {0} that an answer may fill
SELECT TEMPLATE_PROPERTY_ID AS PROPERTY_ID, TEMPLATE_PROPERTY_NAME AS PROPERTY_NAME, TEMPLATE_PROPERTY_TYPE AS PROPERTY_TYPE FROM TEMPLATE_PROPERTIES WHERE TEMPLATE_ID = {0} ORDER BY SL_NO, TEMPLATE_PROPERTY_ID
--#7@CVendorManagement.24 PURGE_VENDOR_PREQUAL_PROPERTY (ManagePrequalificationProperties): the answers of vendor detail {0}
DELETE FROM VENDOR_PREQUALIFICATION_PROPERTY WHERE PREQUALIFICATION_DTL_ID = {0}
--#8@CVendorManagement.24 PURGE_VENDOR_PREQUAL_PROPERTY_LOV (ManagePrequalificationProperties): the pick-list answers of vendor detail {0}
DELETE FROM VENDOR_PREQUALIFICATION_PROPERTY_LOV WHERE PREQUALIFICATION_DTL_ID = {0}
--#4@CVendorManagement.17 ReadPrequalificationHeader (ValidateProcessPrequalificationRequest, RemovePrequalificationDetails): prequalification {0} with its due date, status and number
SELECT * FROM (SELECT H.PREQUALIFICATION_ID, H.PREQUALIFICATION_REF_NO, H.PREQUALIFICATION_DESCR, H.ORDER_ID, H.TEMPLATE_ID, H.SUBMISSION_DUE_DATE, H.STATUS FROM VENDOR_PREQUALIFICATION_HDR H WHERE H.PREQUALIFICATION_ID = {0}) VENDOR_PREQUALIFICATION_HDR
--#3@CVendorManagement.17 ReadPrequalificationDetailStatus (ValidateProcessPrequalificationRequest): the status and vendor name of vendor detail {1} of prequalification {0}
SELECT * FROM (SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, V.ORIGIN_NAME, D.STATUS FROM VENDOR_PREQUALIFICATION_DTL D LEFT JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_ID = {0} AND D.PREQUALIFICATION_DTL_ID = {1}) VENDOR_PREQUALIFICATION_DTL
--#5@CVendorManagement.18 SelectPrequalificationHeader (ProcessPrequalificationRequest): the vendors of prequalification {0} with their names and answered template files, {1} a further condition (empty)
SELECT * FROM (SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, V.ORIGIN_NAME AS VENDOR_NAME, D.TEMPLATE_FILE_ID, D.STATUS, H.PREQUALIFICATION_REF_NO FROM VENDOR_PREQUALIFICATION_DTL D JOIN VENDOR_PREQUALIFICATION_HDR H ON H.PREQUALIFICATION_ID = D.PREQUALIFICATION_ID LEFT JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_ID = {0} {1}) PREQUALIFICATION_HEADER ORDER BY PREQUALIFICATION_DTL_ID
--#2@CVendorManagement.18 PrequalificationPropertyScore (ProcessPrequalificationRequest): the answer of vendor detail {1} to property {2} takes the SET list {0} (its score)
UPDATE VENDOR_PREQUALIFICATION_PROPERTY SET {0} WHERE PREQUALIFICATION_DTL_ID = {1} AND PROPERTY_ID = {2}
--#6@CVendorManagement.18 TotalPropertyScore (ProcessPrequalificationRequest): the sum of the scores of the answers of vendor detail {0}
SELECT coalesce(SUM(SCORE), 0) AS CONSOLIDATED_SCORE FROM VENDOR_PREQUALIFICATION_PROPERTY WHERE PREQUALIFICATION_DTL_ID = {0}
--#1@CVendorManagement.18 PrequalificationDtlsScore (ProcessPrequalificationRequest): vendor detail {1} takes the SET list {0} (its consolidated score and status)
UPDATE VENDOR_PREQUALIFICATION_DTL SET {0} WHERE PREQUALIFICATION_DTL_ID = {1}
--#4@CVendorManagement.18 SelectPrequalDetailCountQualified (ProcessPrequalificationRequest): how many vendors of prequalification {0} are qualified (STATUS 2, PrequalificationStatus.Qualified)
SELECT COUNT(*) AS CNT FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_ID = {0} AND STATUS = 2
--#3@CVendorManagement.18 PrequalificationStatus (ProcessPrequalificationRequest): prequalification {1} takes the SET list {0} (its status, qualified or disqualified)
UPDATE VENDOR_PREQUALIFICATION_HDR SET {0} WHERE PREQUALIFICATION_ID = {1}
--#20265@CVendorManagement.22 ManagePrequalificationAttachment (DELETE_VENDOR_PREQUALIFICATION_ATTACHMENT_PREQUAL_DTLS_ID): the attachment of file {1} of vendor detail {0}
DELETE FROM VENDOR_PREQUALIFICATION_ATTACHMENT WHERE PREQUALIFICATION_DTL_ID = {0} AND FILE_ID = {1}
--#20266@CVendorManagement.22 ManagePrequalificationAttachment (UPDATE_VENDOR_PREQUALIFICATION_ATTACHMENT_PREQUALIFICATIONDETAIL): the attachment of file {2} of vendor detail {1} takes the SET list {0}
UPDATE VENDOR_PREQUALIFICATION_ATTACHMENT SET {0} WHERE PREQUALIFICATION_DTL_ID = {1} AND FILE_ID = {2}
--#45@CVendorManagement.21 ValidateManagePrequalificationAttachments: the stored attachments of vendor detail {0} with their file's size in bytes (FILE_SIZE_B)
SELECT A.PREQUALIFICATION_DTL_ID, A.FILE_ID, coalesce(F.FILE_SIZE_B, 0)::bigint AS FILE_SIZE_B FROM VENDOR_PREQUALIFICATION_ATTACHMENT A LEFT JOIN FILE_INDEX F ON F.FILE_ID = A.FILE_ID WHERE A.PREQUALIFICATION_DTL_ID = {0}
--#7@CVendorManagement.15 VALIDATE_PREQUALIFICATION_DETAIL (ValidateUpdatePrequalificationDetails): prequalification {0} with its project, number and status
SELECT H.PREQUALIFICATION_ID, H.ORDER_ID, H.PREQUALIFICATION_REF_NO, H.STATUS FROM VENDOR_PREQUALIFICATION_HDR H WHERE H.PREQUALIFICATION_ID = {0}
--#8@CVendorManagement.15 VALIDATE_PREQUALIFIED_VENDORS (ValidateUpdatePrequalificationDetails): how many of the added vendors {0} prequalification {1} already asks (COUNT)
SELECT COUNT(*) AS COUNT FROM VENDOR_PREQUALIFICATION_DTL WHERE VENDOR_ID IN ({0}) AND PREQUALIFICATION_ID = {1}
--#6@CVendorManagement.17 RemovePrequalificationAccessToVendors (RemovePrequalificationDetails): the vendors' access to prequalification {0}: the one-time passwords GenerateVendorPrequalificationOTP gave each vendor detail (OBJECT_ID the detail, AUTHENTICATION_ID the vendor's e-mail id)
DELETE FROM WRENCH_OTP WHERE OTP_ID IN (SELECT O.OTP_ID FROM WRENCH_OTP O JOIN VENDOR_PREQUALIFICATION_DTL D ON D.PREQUALIFICATION_DTL_ID = O.OBJECT_ID JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_ID = {0} AND upper(O.AUTHENTICATION_ID) = upper(V.EMAIL))
--#5@CVendorManagement.17 RemovePrequalificationAccessToStaff (RemovePrequalificationDetails): the files of prequalification {0} that its vendors hand to the staff: the attachments of its vendor details (no other row of the prequalification names staff access)
DELETE FROM VENDOR_PREQUALIFICATION_ATTACHMENT WHERE PREQUALIFICATION_DTL_ID IN (SELECT D.PREQUALIFICATION_DTL_ID FROM VENDOR_PREQUALIFICATION_DTL D WHERE D.PREQUALIFICATION_ID = {0})
--#7@CVendorManagement.17 RemovePrequalificationDetail (RemovePrequalificationDetails): the vendor details of prequalification {0}, their answers (properties and pick-list values) first: the batch runs this before #9, so the answers, named only by their detail, go with it
DELETE FROM VENDOR_PREQUALIFICATION_PROPERTY_LOV WHERE PREQUALIFICATION_DTL_ID IN (SELECT D.PREQUALIFICATION_DTL_ID FROM VENDOR_PREQUALIFICATION_DTL D WHERE D.PREQUALIFICATION_ID = {0}); DELETE FROM VENDOR_PREQUALIFICATION_PROPERTY WHERE PREQUALIFICATION_DTL_ID IN (SELECT D.PREQUALIFICATION_DTL_ID FROM VENDOR_PREQUALIFICATION_DTL D WHERE D.PREQUALIFICATION_ID = {0}); DELETE FROM VENDOR_PREQUALIFICATION_DTL WHERE PREQUALIFICATION_ID = {0}
--#9@CVendorManagement.17 RemovePrequalificationProperties (RemovePrequalificationDetails): the rows left that name prequalification {0}, its operation log (the answers went with their details in #7; the removal's own log entry is written after the batch)
DELETE FROM VENDOR_PREQUALIFICATION_OPERATION_LOG WHERE PREQUALIFICATION_ID = {0}
--#8@CVendorManagement.17 RemovePrequalificationHeader (RemovePrequalificationDetails): prequalification {0}
DELETE FROM VENDOR_PREQUALIFICATION_HDR WHERE PREQUALIFICATION_ID = {0}
--#2@CVendorManagement.17 ReadPrequalificationDetails (RemovePrequalificationDetails): the vendor details of prequalification {0}, {1} a further condition (empty)
SELECT * FROM (SELECT D.PREQUALIFICATION_DTL_ID, D.PREQUALIFICATION_ID, D.VENDOR_ID, D.STATUS FROM VENDOR_PREQUALIFICATION_DTL D WHERE D.PREQUALIFICATION_ID = {0} {1}) VENDOR_PREQUALIFICATION_DTL ORDER BY PREQUALIFICATION_DTL_ID
