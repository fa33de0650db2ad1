--#1@CCertificateOfPayment.CreateCOP ValidateUpdateCOP (CertificateOfPayment.SQL.GetCOPDetails): the stored header of certificate {0}
SELECT COP_ID, ORDER_ID, COMMITMENT_ID, COP_REF_NO, COP_STATUS, CURRENCY_ID, CLAIMED_AMOUNT, CERTIFICATION_AMOUNT FROM COP_HDR WHERE COP_ID = {0}
--#30001 UpdateCOPHeader (UpdateCOP): sets {0} (a SET list) on certificate {1}
UPDATE COP_HDR SET {0} WHERE COP_ID = {1}
--#1@CCertificateOfPayment.SubmitCOP ValidateRemoveCOP, ValidateSubmitCOP: the stored header of certificate {0} (its status and certification amount)
SELECT COP_ID, ORDER_ID, COMMITMENT_ID, COP_REF_NO, COP_STATUS, CURRENCY_ID, CLAIMED_AMOUNT, CERTIFICATION_AMOUNT FROM COP_HDR WHERE COP_ID = {0}
--#1001 SubmitCOP: certificate {1} takes the SET list {0} (its status, who submitted it and when, the rejection fields blanked)
UPDATE COP_HDR SET {0} WHERE COP_ID = {1}
--#2006 RemoveCOP: the bank instruments of certificate {0} (run first, the header last)
DELETE FROM COP_BANK_INSTRUMENT_DTL WHERE COP_ID = {0}
--#2005 RemoveCOP: the other payment items of certificate {0}
DELETE FROM COP_OTHER_PAYMENT_ITEMS WHERE COP_ID = {0}
--#2004 RemoveCOP: the attachments of certificate {0}
DELETE FROM COP_ATTACHMENTS WHERE COP_ID = {0}
--#2003 RemoveCOP: the objects (invoices and their certifying amounts) of certificate {0}
DELETE FROM COP_OBJECTS WHERE COP_ID = {0}
--#2002 RemoveCOP: the items of certificate {0}
DELETE FROM COP_ITEMS WHERE COP_ID = {0}
--#2001 RemoveCOP: the header of certificate {0} (its operation log stays; the removal is logged there)
DELETE FROM COP_HDR WHERE COP_ID = {0}
