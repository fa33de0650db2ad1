--#3 GetCOPInfo (CCertificateOfPayment.ValidateManageCOP): the stored header of certificate {0}
SELECT COP_ID, ORDER_ID, COMMITMENT_ID, COP_STATUS, CERTIFICATION_AMOUNT FROM COP_HDR WHERE COP_ID = {0}
--#4 GetCOPItems (CCertificateOfPayment.ValidateManageCOP): the stored items of certificate {0} ({1}: further conditions)
SELECT COP_ITEM_ID, COMMITMENT_BOQ_ID, JMS_ITEM_ID, OPENING_QUANTITY, QUANTITY, ITEM_SLNO FROM COP_ITEMS WHERE COP_ID = {0} {1}
--#8 GetJOCInvoicesCompletetyPaid (CCertificateOfPayment.ValidateManageCOP, submit/cancel): the invoices of the commitment of certificate {0} that its stored objects certify and that the certificates' certifying amounts together take beyond the invoice amount (INVOICE_REF_NO; message 38)
SELECT I.INVOICE_ID, I.INVOICE_REF_NO, I.INVOICE_AMOUNT, SUM(A.CERTIFYING_AMOUNT) AS INV_CERTIFYING_AMOUNT
FROM COP_HDR H JOIN COP_OBJECTS O ON O.COP_ID = H.COP_ID JOIN COST_COMMITMENT_INVOICE_REGISTER I ON I.INVOICE_ID = O.OBJECT_ID AND I.COMMITMENT_ID = H.COMMITMENT_ID
JOIN COP_OBJECTS A ON A.OBJECT_ID = O.OBJECT_ID AND A.OBJECT_TYPE = O.OBJECT_TYPE
WHERE H.COP_ID = {0} GROUP BY I.INVOICE_ID, I.INVOICE_REF_NO, I.INVOICE_AMOUNT HAVING SUM(A.CERTIFYING_AMOUNT) > I.INVOICE_AMOUNT
--#6 GetJOCInvoiceAmount (CCertificateOfPayment.ValidateManageCOP): the amount of invoice {0} of commitment {1}, a JOC object the certificate certifies
SELECT INVOICE_ID, INVOICE_REF_NO, INVOICE_AMOUNT FROM COST_COMMITMENT_INVOICE_REGISTER WHERE INVOICE_ID = {0} AND COMMITMENT_ID = {1}
--#7 GetJOCInvoiceCOAmount (CCertificateOfPayment.ValidateManageCOP): invoice {0} with the amount the certificates' objects already certify on it (INV_CERTIFYING_AMOUNT; message 38 names INVOICE_REF_NO)
SELECT I.INVOICE_ID, I.INVOICE_REF_NO, I.INVOICE_AMOUNT, SUM(O.CERTIFYING_AMOUNT) AS INV_CERTIFYING_AMOUNT
FROM COST_COMMITMENT_INVOICE_REGISTER I LEFT JOIN COP_OBJECTS O ON O.OBJECT_ID = I.INVOICE_ID WHERE I.INVOICE_ID = {0} GROUP BY I.INVOICE_ID, I.INVOICE_REF_NO, I.INVOICE_AMOUNT
