--#1 ENTRYMGR_GET_COP_LIST (CCertificateOfPayment.GetCOPList): the certificates of payment of project {0} with their commitments, for a user of origin {1} ({2}: further conditions " AND (...)"; {3}: the language's description column; {4}: further columns ",A,B")
SELECT L.* {4} FROM (SELECT H.COP_ID, H.ORDER_ID, H.COMMITMENT_ID, C.COMMITMENT_REF_NO, H.COP_REF_NO, H.COP_STATUS, H.CURRENCY_ID, H.CLAIMED_AMOUNT, H.CERTIFICATION_AMOUNT, H.CERTIFIED_ON,
H.CREATED_BY, H.CREATED_ON, H.LAST_EDITED_BY, H.LAST_EDITED_ON FROM COP_HDR H LEFT JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = H.COMMITMENT_ID WHERE H.ORDER_ID = {0}) L
WHERE 1 = 1 {2} ORDER BY L.COP_ID
