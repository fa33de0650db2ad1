--#9 ValidateRePublishTender (SqlCheckAdminUser): how many vendors of tender {0} have an admin user, the default user the vendor check below reads as its admin user (none: MsgDefaultUserCheck)
SELECT COUNT(*) AS "COUNT" FROM TENDER_VENDORS V JOIN ORIGIN O ON O.ORIGIN_ID = V.ORIGIN_ID WHERE V.TENDER_ID = {0} AND O.DEFAULT_USER_ID > 0
--#10 ValidateRePublishTender (SqlSelGetPublishTender): the status, bid submission date and project of tender {0} at its latest revision
SELECT T.TENDER_STATUS, T.BID_SUBMISSION_DATE, T.ORDER_ID FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#11 ValidateRePublishTender (SqlSelGetVendorDet): vendor (origin) {0} on tender {1}: its status there, its default user with that user's external mail address, its code and name
SELECT V.VENDOR_STATUS, O.DEFAULT_USER_ID, U.EXT_MAIL_ID, O.ORIGIN_CODE, O.ORIGIN_NAME FROM ORIGIN O LEFT JOIN TENDER_VENDORS V ON V.ORIGIN_ID = O.ORIGIN_ID AND V.TENDER_ID = {1} LEFT JOIN USER_MSTR U ON U.USER_ID = O.DEFAULT_USER_ID WHERE O.ORIGIN_ID = {0}
