--#1 ValidateApproveJMS and ApproveJMS of CJointMeasurementSheet: the stored sheet {0} (its order, commitment, status, submitter, reference) and the origin of its commitment
SELECT JH.JMS_ID, JH.ORDER_ID, JH.COMMITMENT_ID, JH.JMS_REF_NO, JH.JMS_STATUS, JH.SUBMITTED_BY, CC.ORIGIN_ID FROM JMS_HDR JH LEFT JOIN COST_COMMITMENT CC ON CC.COMMITMENT_ID = JH.COMMITMENT_ID WHERE JH.JMS_ID = {0}
--#7 ValidateApproveJMS of CJointMeasurementSheet: one row per BOQ line of commitment {0} with the line of sheet {1} on it if any (JMS_ITEM_ID, ITEM_SLNO, APPROVED_QTY)
SELECT CB.COMMITMENT_BOQ_ID, CB.BOQ_ITEM_ID, CB.QUANTITY AS COMMITMENT_QTY, JD.JMS_ITEM_ID, JD.ITEM_SLNO, JD.WORK_DESCRIPTION, JD.SUBMITTED_QTY, JD.APPROVED_QTY
FROM COST_COMMITMENT_BOQ CB LEFT JOIN JMS_DTL JD ON JD.COMMITMENT_BOQ_ID = CB.COMMITMENT_BOQ_ID AND JD.JMS_ID = {1}
WHERE CB.COMMITMENT_ID = {0} ORDER BY CB.COMMITMENT_BOQ_ID, JD.ITEM_SLNO
--#1001 ApproveJMS of CJointMeasurementSheet: the SET list {0} (status, approver, date) on sheet {1}
UPDATE JMS_HDR SET {0} WHERE JMS_ID = {1}
--#9 ApproveJMS of CJointMeasurementSheet: the items of sheet {0}, each with its approved amount (approved quantity at its commitment line's rate) and that line's budget line item, for its payment term
SELECT JD.JMS_ITEM_ID, JD.ITEM_SLNO, JD.COMMITMENT_BOQ_ID, JD.APPROVED_QTY, JD.APPROVED_QTY * CB.RATE AS APPROVED_AMOUNT, CB.BUDGET_LINEITEM_ID
FROM JMS_DTL JD LEFT JOIN COST_COMMITMENT_BOQ CB ON CB.COMMITMENT_BOQ_ID = JD.COMMITMENT_BOQ_ID WHERE JD.JMS_ID = {0} ORDER BY JD.ITEM_SLNO
