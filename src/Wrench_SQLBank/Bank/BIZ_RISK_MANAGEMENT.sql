--#3 VALIDATE_CHECKUPDATE (CRiskManagement.ValidateCloseRisk, table 0): risk {0} with its status (a risk never closed reads 1, the open status CloseRisk checks for)
SELECT * FROM (SELECT RISK_ID, isnull(RISK_STATUS, 1) AS RISK_STATUS FROM RISK_REGISTER_DTL) RISK_RECORD WHERE RISK_ID = {0}
--#2 VALIDATE_ACCEPTANCE_RESPONSE (CRiskManagement.ValidateCloseRisk, table 1): the actions of risk {0} still awaiting their response (not closed); any row refuses the close
SELECT RISK_ACTION_ID, RISK_ACTION_NAME FROM RISK_ACTION WHERE RISK_ID = {0} AND isnull(RISK_ACTION_STATUS, 0) <> 2
