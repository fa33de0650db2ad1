--#1 ValidateApproveJMS and ApproveJMS of CJointMeasurementSheet: the stored sheet {0} (its order, commitment, status, submitter, reference) and the origin of its commitment
SELECT JH.JMS_ID, JH.ORDER_ID, JH.COMMITMENT_ID, JH.JMS_REF_NO, JH.JMS_STATUS, JH.SUBMITTED_BY, CC.ORIGIN_ID FROM JMS_HDR JH LEFT JOIN COST_COMMITMENT CC ON CC.COMMITMENT_ID = JH.COMMITMENT_ID WHERE JH.JMS_ID = {0}
