--#1@CCertificateOfPayment.4 ValidateUpdateCOP (CertificateOfPayment.SQL.GetCOPDetails): the stored header of certificate {0}
SELECT COP_ID, ORDER_ID, COMMITMENT_ID, COP_REF_NO, COP_STATUS, CURRENCY_ID, CLAIMED_AMOUNT, CERTIFICATION_AMOUNT FROM COP_HDR WHERE COP_ID = {0}
--#30001 UpdateCOPHeader (UpdateCOP): sets {0} (a SET list) on certificate {1}
UPDATE COP_HDR SET {0} WHERE COP_ID = {1}
--#1@CCertificateOfPayment.7 ValidateRemoveCOP, ValidateSubmitCOP: the stored header of certificate {0} (its status and certification amount)
SELECT COP_ID, ORDER_ID, COMMITMENT_ID, COP_REF_NO, COP_STATUS, CURRENCY_ID, CLAIMED_AMOUNT, CERTIFICATION_AMOUNT FROM COP_HDR WHERE COP_ID = {0}
--#1001 SubmitCOP: certificate {1} takes the SET list {0} (its status, who submitted it and when, the rejection fields blanked)
UPDATE COP_HDR SET {0} WHERE COP_ID = {1}
