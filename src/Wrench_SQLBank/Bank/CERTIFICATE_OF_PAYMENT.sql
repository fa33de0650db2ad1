--#1 CERTCOP_GET_NEXT_IDENTIFIER (CCertificateOfPayment.GetNextId): advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#3 GetCOPDetails (COP_DETAILS): the header of certificate {0} with its commitment ({1}: the language's description column)
SELECT H.COP_ID, H.ORDER_ID, H.COMMITMENT_ID, C.COMMITMENT_REF_NO, H.COP_REF_NO, H.COP_STATUS, H.CURRENCY_ID, H.CLAIMED_AMOUNT, H.CERTIFICATION_AMOUNT, H.CERTIFIED_ON, H.REJECT_REMARKS, H.CREATED_BY, H.CREATED_ON, H.LAST_EDITED_BY, H.LAST_EDITED_ON
FROM COP_HDR H LEFT JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = H.COMMITMENT_ID WHERE H.COP_ID = {0}
--#4 GetCOPDetails (COP_ATTACHMENTS): the attachments of certificate {0} ({1}: further conditions " AND (...)")
SELECT COP_ID, OBJECT_ID, OBJECT_TYPE, OBJECT_REV_NO, FILE_NAME, FILE_URL, ATTACHMENT_DESCRIPTION, ATTACHED_BY, ATTACHED_ON FROM COP_ATTACHMENTS WHERE COP_ID = {0} {1} ORDER BY OBJECT_ID
--#5 GetCOPDetails (COP_ITEMS): the items of certificate {0} ({1}: further conditions " AND (...)")
SELECT COP_ITEM_ID, COP_ID, COMMITMENT_BOQ_ID, JMS_ITEM_ID, ITEM_SLNO, OPENING_QUANTITY, QUANTITY, APPROVED_QTY, RATE, AMOUNT, LAST_EDITED_BY, LAST_EDITED_ON FROM COP_ITEMS WHERE COP_ID = {0} {1} ORDER BY ITEM_SLNO, COP_ITEM_ID
--#6 GetCOPDetails (COP_OTHER_PAYMENT_ITEMS): the other payments of certificate {0} ({1}: further conditions " AND (...)")
SELECT COP_OTHER_PAYMENT_ITEM_ID, COP_ID, PAYMENT_HEAD_ID, PERCENTAGE, AMOUNT, LAST_EDITED_BY, LAST_EDITED_ON FROM COP_OTHER_PAYMENT_ITEMS WHERE COP_ID = {0} {1} ORDER BY COP_OTHER_PAYMENT_ITEM_ID
--#7 GetCOPDetails (COP_BANK_INSTRUMENT_DETAILS): the bank instruments of certificate {0} ({1}: further conditions " AND (...)"; {2}: the language's description column)
SELECT COP_BANK_INSTRUMENT_DTL_ID, COP_ID, BANK_INSTRUMENT_TYPE, BANK_INSTRUMENT_DESC, BANK_INSTRUMENT_DATE, LAST_EDITED_BY, LAST_EDITED_ON FROM COP_BANK_INSTRUMENT_DTL WHERE COP_ID = {0} {1} ORDER BY COP_BANK_INSTRUMENT_DTL_ID
--#8 GetCOPDetails (COP_OBJECTS): the objects certified by certificate {0} ({1}: further conditions " AND (...)")
SELECT COP_ID, OBJECT_ID, OBJECT_TYPE, CERTIFYING_AMOUNT, CREATED_BY, CREATED_ON FROM COP_OBJECTS WHERE COP_ID = {0} {1} ORDER BY OBJECT_TYPE, OBJECT_ID
--#1@CCertificateOfPayment.GetCOPOperationLog GetCOPOperationLog (COPQueries.GetOperationLog): the operation log of certificate {0} with the names of its users ({1}: further conditions " AND (...)"; the caller orders it by LOG_TIME)
SELECT * FROM (SELECT L.OPERATION_LOG_ID, L.COP_ID, L.OPERATION_TYPE, L.INT_REV_NO, L.OBJECT_ID, L.OBJECT_TYPE, L.LOG_DESCRIPTION, L.USER_ID, U.LOGIN_NAME, U.USER_NAME, L.LOG_TIME, L.IP_ADDRESS
FROM COP_OPERATION_LOG L LEFT JOIN USER_MSTR U ON U.USER_ID = L.USER_ID WHERE L.COP_ID = {0}) LOG WHERE 1 = 1 {1}
--#1@CCertificateOfPayment.ApproveCOP COPUpdate (ApproveCOP, RejectCOP): certificate {1} takes the SET list {0} (its status, who approved or rejected it, when, and the remarks)
UPDATE COP_HDR SET {0} WHERE COP_ID = {1}
--#2@CCertificateOfPayment.ApproveCOP GetCOPDetails (ValidateRejectCOP, ValidateCertifyCOP): the stored header of certificate {0} (its status and certification amount)
SELECT COP_ID, ORDER_ID, COMMITMENT_ID, COP_REF_NO, COP_STATUS, CURRENCY_ID, CLAIMED_AMOUNT, CERTIFICATION_AMOUNT FROM COP_HDR WHERE COP_ID = {0}
