--#27 (UpdatePrequalificationDetails): prequalification {0} with its project, number and status
SELECT H.PREQUALIFICATION_ID, H.ORDER_ID, H.PREQUALIFICATION_REF_NO, H.STATUS FROM VENDOR_PREQUALIFICATION_HDR H WHERE H.PREQUALIFICATION_ID = {0}
--#1001 (UpdatePrequalificationDetails): prequalification {1} takes the SET list {0}
UPDATE VENDOR_PREQUALIFICATION_HDR SET {0} WHERE PREQUALIFICATION_ID = {1}
--#2017 (UpdatePrequalificationDetails, a vendor detail changed: four statements given only detail {0}, which stays): the vendor's access to it, the one-time passwords GenerateVendorPrequalificationOTP gave it (OBJECT_ID the detail, AUTHENTICATION_ID the vendor's e-mail id), as the removal's #6@CVendorManagement.RemovePrequalificationDetails takes them
DELETE FROM WRENCH_OTP WHERE OTP_ID IN (SELECT O.OTP_ID FROM WRENCH_OTP O JOIN VENDOR_PREQUALIFICATION_DTL D ON D.PREQUALIFICATION_DTL_ID = O.OBJECT_ID JOIN ORIGIN V ON V.ORIGIN_ID = D.VENDOR_ID WHERE D.PREQUALIFICATION_DTL_ID = {0} AND upper(O.AUTHENTICATION_ID) = upper(V.EMAIL))
--#2014 (UpdatePrequalificationDetails, a vendor detail changed): the attachments of the answers of vendor detail {0}
DELETE FROM VENDOR_PREQUALIFICATION_ATTACHMENT WHERE PREQUALIFICATION_DTL_ID = {0}
--#2013 (UpdatePrequalificationDetails, a vendor detail changed): the pick-list answers of vendor detail {0}
DELETE FROM VENDOR_PREQUALIFICATION_PROPERTY_LOV WHERE PREQUALIFICATION_DTL_ID = {0}
--#2008 (UpdatePrequalificationDetails, a vendor detail changed): the answers of vendor detail {0}, to be given again
DELETE FROM VENDOR_PREQUALIFICATION_PROPERTY WHERE PREQUALIFICATION_DTL_ID = {0}
