--#1@CJointMeasurementSheet.SubmitJMS ValidateSubmitJMS of CJointMeasurementSheet: the stored sheet {0} (its order, commitment, status) and the origin of its commitment
SELECT JH.JMS_ID, JH.ORDER_ID, JH.COMMITMENT_ID, JH.JMS_REF_NO, JH.JMS_STATUS, CC.ORIGIN_ID FROM JMS_HDR JH LEFT JOIN COST_COMMITMENT CC ON CC.COMMITMENT_ID = JH.COMMITMENT_ID WHERE JH.JMS_ID = {0}
--#1@CJointMeasurementSheet.GetJMSList GetJMSList of CJointMeasurementSheet (JMS_LIST): the sheets with their commitments ({0}: the conditions " AND ...", the project's among them, on JH and CC; {1}: the language's description column, unused)
SELECT JH.JMS_ID, JH.JMS_REF_NO, JH.JMS_DESCRIPTION, JH.JMS_STATUS, JH.ORDER_ID, JH.COMMITMENT_ID, CC.COMMITMENT_REF_NO, CC.ORIGIN_ID,
       (SELECT count(*) FROM JMS_DTL JD WHERE JD.JMS_ID = JH.JMS_ID) AS ITEM_COUNT, (SELECT sum(JD.SUBMITTED_QTY) FROM JMS_DTL JD WHERE JD.JMS_ID = JH.JMS_ID) AS SUBMITTED_QTY,
       JH.CREATED_BY, JH.CREATED_ON, JH.SUBMITTED_BY, JH.SUBMITTED_ON, JH.APPROVED_BY, JH.APPROVED_ON
FROM JMS_HDR JH LEFT JOIN COST_COMMITMENT CC ON CC.COMMITMENT_ID = JH.COMMITMENT_ID WHERE 1 = 1 {0} ORDER BY JH.JMS_REF_NO
--#7 ValidateSubmitJMS of CJointMeasurementSheet: one row per BOQ line of commitment {0} with its committed quantity, the quantity the other sheets measured on it, and the line of sheet {1} on it if any
SELECT CB.COMMITMENT_BOQ_ID, CB.BOQ_ITEM_ID, CB.QUANTITY AS COMMITMENT_QTY,
       coalesce((SELECT sum(OD.SUBMITTED_QTY) FROM JMS_DTL OD WHERE OD.COMMITMENT_BOQ_ID = CB.COMMITMENT_BOQ_ID AND OD.JMS_ID <> {1}), 0) AS OTH_JMS_QTY,
       JD.JMS_ITEM_ID, JD.ITEM_SLNO, JD.WORK_DESCRIPTION, JD.SUBMITTED_QTY, JD.APPROVED_QTY,
       (SELECT string_agg(R.OBJECT_ID::text, ',') FROM JMS_REFFERENCES R WHERE R.JMS_ITEM_ID = JD.JMS_ITEM_ID AND R.OBJECT_TYPE = 328) AS JMS_REF_JMS_ID
FROM COST_COMMITMENT_BOQ CB LEFT JOIN JMS_DTL JD ON JD.COMMITMENT_BOQ_ID = CB.COMMITMENT_BOQ_ID AND JD.JMS_ID = {1}
WHERE CB.COMMITMENT_ID = {0} ORDER BY CB.COMMITMENT_BOQ_ID, JD.ITEM_SLNO
--#8 SubmitJMS of CJointMeasurementSheet: the users told of sheet {0} waiting for approval: the manager of its project
SELECT U.USER_ID FROM JMS_HDR JH JOIN ORDER_MASTER OM ON OM.ORDER_ID = JH.ORDER_ID JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(OM.PROJECT_MANAGER) WHERE JH.JMS_ID = {0}
--#10 ValidateSubmitJMS of CJointMeasurementSheet: for a reversal on commitment BOQ line {0}, the quantity measured on it (BAL_QTY) and the part of it approved in the sheets the reversal names ({1}: " AND JH.JMS_ID IN(...)" or empty) (JMS_BAL_QTY)
SELECT coalesce(sum(JD.SUBMITTED_QTY), 0) AS BAL_QTY, coalesce(sum(coalesce(JD.APPROVED_QTY, JD.SUBMITTED_QTY)), 0) AS JMS_BAL_QTY
FROM JMS_DTL JD JOIN JMS_HDR JH ON JH.JMS_ID = JD.JMS_ID WHERE JD.COMMITMENT_BOQ_ID = {0} {1}
--#1001 SubmitJMS of CJointMeasurementSheet: the SET list {0} on sheet {1}
UPDATE JMS_HDR SET {0} WHERE JMS_ID = {1}
