--#5211 GET_RISK_REGISTER_DETAILS_FOR_RISK (CRiskManagement.ValidateMoveRisk, MoveRisk): risk {0} with its number, register and position
SELECT * FROM (SELECT RISK_ID, RISK_NUMBER, RISK_REGISTER_ID, SL_NO FROM RISK_REGISTER_DTL) RISK_RECORD WHERE RISK_ID = {0}
--#5212 MOVE_RISK_BY_DTL_ID (CRiskManagement.MoveRisk): in register {0} moves the risk at position {1} to position {2}, the risks between shifting by one
UPDATE RISK_REGISTER_DTL SET SL_NO = CASE WHEN SL_NO = {1} THEN {2} WHEN {1} < {2} THEN SL_NO - 1 ELSE SL_NO + 1 END
WHERE RISK_REGISTER_ID = {0} AND SL_NO BETWEEN least({1}, {2}) AND greatest({1}, {2})
