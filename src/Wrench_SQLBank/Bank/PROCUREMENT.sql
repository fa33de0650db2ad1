--#15 InviteTender: the header of tender {0} at its latest revision (reference, revision, status)
SELECT T.TENDER_ID, T.INT_REV_NO, T.TENDER_REF_NO, T.TENDER_STATUS, T.ORDER_ID, T.CATEGORY FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#1007 InviteTender (ChangeVendorStatus): the vendor row of origin {2} on tender {1} takes the SET list {0}
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#1001 InviteTender: the header of tender {1} at its latest revision takes the SET list {0}
UPDATE TENDER_DTL SET {0} WHERE TENDER_ID = {1} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {1})
