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
--#1 GetCOCTotalQtyForCommitmentItem (CCertificateOfPayment.ValidateManageCOP): line {1} of commitment {0} with its committed quantity, whether its BOQ item is rate-only (no quantity stored, as ManageBOQ keeps such items), the quantity certified certificates (COP_STATUS 6; the check takes no certificate id, so a draft's own lines are not counted) already certify on it, and, for measurement sheet item {2} (-1: none), its approved quantity and what certified certificates certify on it
SELECT CB.QUANTITY AS COMMITMENT_QTY, CASE WHEN BI.QTY IS NULL THEN 1 ELSE 0 END AS IS_RATE_ONLY_ITEM,
(SELECT COALESCE(SUM(I.QUANTITY), 0) FROM COP_ITEMS I JOIN COP_HDR H ON H.COP_ID = I.COP_ID WHERE I.COMMITMENT_BOQ_ID = CB.COMMITMENT_BOQ_ID AND H.COP_STATUS = 6) AS COP_QTY,
(SELECT J.APPROVED_QTY FROM JMS_DTL J WHERE J.JMS_ITEM_ID = {2}) AS JMS_ITEM_QTY,
(SELECT COALESCE(SUM(I.QUANTITY), 0) FROM COP_ITEMS I JOIN COP_HDR H ON H.COP_ID = I.COP_ID WHERE I.JMS_ITEM_ID = {2} AND H.COP_STATUS = 6) AS JMS_COP_ITEM_QTY
FROM COST_COMMITMENT_BOQ CB LEFT JOIN BOQ_ITEM_DTL BI ON BI.BOQ_ITEM_ID = CB.BOQ_ITEM_ID WHERE CB.COMMITMENT_ID = {0} AND CB.COMMITMENT_BOQ_ID = {1}
--#2 GetCOCTotalQtyForJOItem (CCertificateOfPayment.ValidateManageCOP): the quantity certified certificates (COP_STATUS 6) already certify on commitment line {0} (on measurement sheet item {1} when it is not -1), as COP_QTY; {2} further conditions on the certificate H (the certified date's, GetWorkCompletedDateFormat), empty without one
SELECT COALESCE(SUM(I.QUANTITY), 0) AS COP_QTY FROM COP_ITEMS I JOIN COP_HDR H ON H.COP_ID = I.COP_ID WHERE I.COMMITMENT_BOQ_ID = {0} AND ({1} = -1 OR I.JMS_ITEM_ID = {1}) AND H.COP_STATUS = 6 {2}
--#9 GetWorkCompletedDateFormat (CCertificateOfPayment.ValidateManageCOP): the condition that #2 adds on the certificates H for the certified date {0} (yyyy/MMM/dd): what they certified by that date
AND H.CERTIFIED_ON <= '{0}'
