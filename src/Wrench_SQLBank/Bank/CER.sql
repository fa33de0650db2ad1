--#1 SendMail of CCertificateOfPayment: certificate {0} with who submitted and who approved it (the recipients of its approve and certify mails)
SELECT C.COP_ID, C.ORDER_ID, C.COMMITMENT_ID, C.COP_REF_NO, C.COP_STATUS, C.SUBMITTED_BY, C.APPROVED_BY FROM COP_HDR C WHERE C.COP_ID = {0}
--#17 CertifyCOP: certificate {0} to certify, one row a budget line its items (through their commitment BOQ items) are booked to, with the items' amount on it (ITEM_AMOUNT); a certificate with no such items gives one row with no budget line
SELECT H.COP_ID, H.ORDER_ID, H.COMMITMENT_ID, H.COP_REF_NO, H.COP_STATUS, H.CERTIFIED_ON, H.CERTIFICATION_AMOUNT, B.BUDGET_LINEITEM_ID, B.ITEM_AMOUNT
FROM COP_HDR H LEFT JOIN (SELECT I.COP_ID, CB.BUDGET_LINEITEM_ID, SUM(I.AMOUNT) AS ITEM_AMOUNT FROM COP_ITEMS I JOIN COST_COMMITMENT_BOQ CB ON CB.COMMITMENT_BOQ_ID = I.COMMITMENT_BOQ_ID
WHERE CB.BUDGET_LINEITEM_ID IS NOT NULL GROUP BY I.COP_ID, CB.BUDGET_LINEITEM_ID) B ON B.COP_ID = H.COP_ID WHERE H.COP_ID = {0} ORDER BY B.BUDGET_LINEITEM_ID
--#2 CertifyCOP (COPOperations.Certification): certificate {1} takes the SET list {0} (certified, by whom and when, the rejection fields blanked)
UPDATE COP_HDR SET {0} WHERE COP_ID = {1}
