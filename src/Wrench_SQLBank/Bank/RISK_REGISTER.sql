--#1 UPDATE_RISK_REGISTER (CRiskManagement.UpdateRisk): sets {0} (a SET list) on risk {1} of its register
UPDATE RISK_REGISTER_DTL SET {0} WHERE RISK_ID = {1}
