--#1001 UpdateRiskRegister: sets {0} (a SET list: reference number, remarks, who and when) on risk register {1}
UPDATE RISK_REGISTER SET {0} WHERE RISK_REGISTER_ID = {1}
--#2 RemoveRiskRegister: the risks of risk register {0}, each removed with it (RISK_ID)
SELECT RISK_ID FROM RISK_REGISTER_DTL WHERE RISK_REGISTER_ID = {0}
