--#105 EnterBidRoom: the invitation of origin {1} on tender {0} (INVITATION_ACCEPTED_ON empty until accepted); {2} the user entering the room
SELECT V.TENDER_VENDOR_ID, V.TENDER_ID, V.ORIGIN_ID, V.VENDOR_STATUS, V.INVITATION_ACCEPTED_ON FROM TENDER_VENDORS V WHERE V.TENDER_ID = {0} AND V.ORIGIN_ID = {1}
--#101 EnterBidRoom: whether the bidding session of tender {0} (its latest revision) is live now (IS_LIVE 1) or not (0)
SELECT T.TENDER_ID, CASE WHEN T.BID_START_DATE <= now() AND (T.BID_END_DATE IS NULL OR T.BID_END_DATE >= now()) THEN 1 ELSE 0 END AS IS_LIVE FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#1024 EnterBidRoom: the participant row of user {2} in the bid room of tender {1} takes the SET list {0}
UPDATE TENDER_BID_PARTICIPANTS SET {0} WHERE TENDER_ID = {1} AND USER_ID = {2}
--#86 EnterBidRoom (BID_HEADER_DETAILS): the bid headers of origin {4} on tender {0}, {1} the caller's filter ({2} the language's description field, {3} the user)
SELECT * FROM (SELECT V.TENDER_ID, V.TENDER_VENDOR_ID, V.ORIGIN_ID, O.ORIGIN_NAME, V.VENDOR_STATUS, B.BID_ID, B.BID_INT_REV_NO, B.TENDER_INT_REV_NO, B.SESSION_ID, B.CREATED_BY, B.CREATED_ON, B.LAST_EDITED_BY, B.LAST_EDITED_ON FROM TENDER_BID_HDR B JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID LEFT JOIN ORIGIN O ON O.ORIGIN_ID = V.ORIGIN_ID) BID_HEADER WHERE TENDER_ID = {0} AND ORIGIN_ID = {4} {1} ORDER BY BID_ID, BID_INT_REV_NO
--#5301 ValidatePublishTender (TenderDetails): the latest revision of tender {0}: its status, dates, project, category and auction limits
SELECT T.TENDER_ID, T.INT_REV_NO, T.TENDER_STATUS, T.BID_SUBMISSION_DATE, T.BID_START_DATE, T.BID_END_DATE, T.ORDER_ID, T.CATEGORY, T.SESSION_TIME, T.MAX_BID_DECREMENT, T.MIN_BID_DECREMENT FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#5302 ValidatePublishTender (TenderLineItemCnt): the number of BOQ line items on tender {0}, as COUNT
SELECT count(*) AS "COUNT" FROM TENDER_BOQ WHERE TENDER_ID = {0}
--#5303 ValidatePublishTender (TenderVendorCnt): the number of vendors on tender {0}, as COUNT
SELECT count(*) AS "COUNT" FROM TENDER_VENDORS WHERE TENDER_ID = {0}
--#5304 ValidatePublishTender (ValidateInvitees): vendor (origin) {0} on tender {1}: its status, its default user and that user's mail, its code and name
SELECT V.VENDOR_STATUS, O.DEFAULT_USER_ID, U.EXT_MAIL_ID, O.ORIGIN_CODE, O.ORIGIN_NAME FROM TENDER_VENDORS V JOIN ORIGIN O ON O.ORIGIN_ID = V.ORIGIN_ID LEFT JOIN USER_MSTR U ON U.USER_ID = O.DEFAULT_USER_ID WHERE V.ORIGIN_ID = {0} AND V.TENDER_ID = {1}
--#5305 ValidatePublishTender (ConfirmationInvitationMandatory): the settings of tender {0}: whether an invitation must be confirmed
SELECT S.BID_INVITATION_MANDATORY FROM TENDER_SETTINGS S WHERE S.TENDER_ID = {0}
--#87 EnterBidRoom (BID_ITEM_DETAILS): the bid lines of origin {3} on tender {0} (each BOQ item's rate, tax and amount in its bid), {1} the caller's filter ({2} the user)
SELECT * FROM (SELECT V.TENDER_ID, V.TENDER_VENDOR_ID, V.ORIGIN_ID, B.BID_ID, D.TENDER_BID_DTL_ID, D.BOQ_ITEM_ID, D.RATE, D.TAX_PERCENTAGE, D.TAX_AMOUNT, D.AMOUNT, D.MAKE, D.MODEL, D.SUBMITTED_ON FROM TENDER_BID_DTL D JOIN TENDER_BID_HDR B ON B.BID_ID = D.BID_ID AND B.BID_INT_REV_NO = (SELECT max(R.BID_INT_REV_NO) FROM TENDER_BID_HDR R WHERE R.BID_ID = D.BID_ID) JOIN TENDER_VENDORS V ON V.TENDER_VENDOR_ID = B.TENDER_VENDOR_ID) BID_ITEM WHERE TENDER_ID = {0} AND ORIGIN_ID = {3} {1} ORDER BY BID_ID, BOQ_ITEM_ID
