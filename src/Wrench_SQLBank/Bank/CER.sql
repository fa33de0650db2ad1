--#1 SendMail of CCertificateOfPayment: certificate {0} with who submitted and who approved it (the recipients of its approve and certify mails)
SELECT C.COP_ID, C.ORDER_ID, C.COMMITMENT_ID, C.COP_REF_NO, C.COP_STATUS, C.SUBMITTED_BY, C.APPROVED_BY FROM COP_HDR C WHERE C.COP_ID = {0}
