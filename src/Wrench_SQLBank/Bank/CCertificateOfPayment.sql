--#3 GetCOPInfo (CCertificateOfPayment.ValidateManageCOP): the stored header of certificate {0}
SELECT COP_ID, ORDER_ID, COMMITMENT_ID, COP_STATUS, CERTIFICATION_AMOUNT FROM COP_HDR WHERE COP_ID = {0}
--#4 GetCOPItems (CCertificateOfPayment.ValidateManageCOP): the stored items of certificate {0} ({1}: further conditions)
SELECT COP_ITEM_ID, COMMITMENT_BOQ_ID, JMS_ITEM_ID, OPENING_QUANTITY, QUANTITY, ITEM_SLNO FROM COP_ITEMS WHERE COP_ID = {0} {1}
--#8 GetJOCInvoicesCompletetyPaid (CCertificateOfPayment.ValidateManageCOP, submit/cancel): the invoices of the commitment of certificate {0} that its stored objects certify and that the certificates' certifying amounts together take beyond the invoice amount (INVOICE_REF_NO; message 38)
SELECT I.INVOICE_ID, I.INVOICE_REF_NO, I.INVOICE_AMOUNT, SUM(A.CERTIFYING_AMOUNT) AS INV_CERTIFYING_AMOUNT
FROM COP_HDR H JOIN COP_OBJECTS O ON O.COP_ID = H.COP_ID JOIN COST_COMMITMENT_INVOICE_REGISTER I ON I.INVOICE_ID = O.OBJECT_ID AND I.COMMITMENT_ID = H.COMMITMENT_ID
JOIN COP_OBJECTS A ON A.OBJECT_ID = O.OBJECT_ID AND A.OBJECT_TYPE = O.OBJECT_TYPE
WHERE H.COP_ID = {0} GROUP BY I.INVOICE_ID, I.INVOICE_REF_NO, I.INVOICE_AMOUNT HAVING SUM(A.CERTIFYING_AMOUNT) > I.INVOICE_AMOUNT
