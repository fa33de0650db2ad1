--#1 ValidateManageJMS of CJointMeasurementSheet: the stored sheet {0} (its order, commitment, status) and the origin of its commitment
SELECT JH.JMS_ID, JH.ORDER_ID, JH.COMMITMENT_ID, JH.JMS_REF_NO, JH.JMS_STATUS, CC.ORIGIN_ID FROM JMS_HDR JH LEFT JOIN COST_COMMITMENT CC ON CC.COMMITMENT_ID = JH.COMMITMENT_ID WHERE JH.JMS_ID = {0}
--#7 ValidateManageJMS of CJointMeasurementSheet: one row per BOQ line of commitment {0} with its committed quantity, the quantity the other sheets measured on it, and the line of sheet {1} on it if any (-1: a new sheet)
SELECT CB.COMMITMENT_BOQ_ID, CB.BOQ_ITEM_ID, CB.QUANTITY AS COMMITMENT_QTY,
       coalesce((SELECT sum(OD.SUBMITTED_QTY) FROM JMS_DTL OD WHERE OD.COMMITMENT_BOQ_ID = CB.COMMITMENT_BOQ_ID AND OD.JMS_ID <> {1}), 0) AS OTH_JMS_QTY,
       JD.JMS_ITEM_ID, JD.ITEM_SLNO, JD.WORK_DESCRIPTION, JD.SUBMITTED_QTY, JD.APPROVED_QTY,
       (SELECT string_agg(R.OBJECT_ID::text, ',') FROM JMS_REFFERENCES R WHERE R.JMS_ITEM_ID = JD.JMS_ITEM_ID AND R.OBJECT_TYPE = 328) AS JMS_REF_JMS_ID
FROM COST_COMMITMENT_BOQ CB LEFT JOIN JMS_DTL JD ON JD.COMMITMENT_BOQ_ID = CB.COMMITMENT_BOQ_ID AND JD.JMS_ID = {1}
WHERE CB.COMMITMENT_ID = {0} ORDER BY CB.COMMITMENT_BOQ_ID, JD.ITEM_SLNO
--#10 ValidateManageJMS of CJointMeasurementSheet: for a reversal on commitment BOQ line {0}, the quantity measured on it (BAL_QTY) and the part of it still approved in the sheets the reversal names ({1}: " AND JH.JMS_ID IN(...)" or empty) (JMS_BAL_QTY)
SELECT coalesce(sum(JD.SUBMITTED_QTY), 0) AS BAL_QTY, coalesce(sum(coalesce(JD.APPROVED_QTY, JD.SUBMITTED_QTY)), 0) AS JMS_BAL_QTY
FROM JMS_DTL JD JOIN JMS_HDR JH ON JH.JMS_ID = JD.JMS_ID WHERE JD.COMMITMENT_BOQ_ID = {0} {1}
