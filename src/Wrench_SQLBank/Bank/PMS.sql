--#1 GetRiskActionData (CRiskManagement.ValidateCloseRiskAction, CloseRiskAction): risk action {0} with its risk's owner and creator
SELECT * FROM (SELECT A.RISK_ACTION_ID, A.RISK_ID, A.RISK_ACTION_NAME, A.RISK_ACTION_MODE, A.RISK_ACTION_STATUS, D.RISK_OWNER, D.CREATED_BY AS RISK_CREATED_BY
FROM RISK_ACTION A JOIN RISK_REGISTER_DTL D ON D.RISK_ID = A.RISK_ID) RISK_ACTION_RECORD WHERE RISK_ACTION_ID = {0}
--#2 GetRiskActionActioneeData (CRiskManagement.ValidateCloseRiskAction): the actionees of risk action {0}
SELECT * FROM RISK_ACTIONEE WHERE RISK_ACTION_ID = {0}
--#3 UpdateRiskActionData (CRiskManagement.CloseRiskAction, by the risk owner or creator): sets {0} (a SET list) on every actionee of risk action {1}
UPDATE RISK_ACTIONEE SET {0} WHERE RISK_ACTION_ID = {1}
--#4 CloseRiskActionGlobally (CRiskManagement.CloseRiskAction): sets {0} (a SET list) on risk action {1}
UPDATE RISK_ACTION SET {0} WHERE RISK_ACTION_ID = {1}
--#5 UpdateActioneeRiskActionData (CRiskManagement.CloseRiskAction, by an actionee): sets {0} (a SET list) on actionee {2} of risk action {1}
UPDATE RISK_ACTIONEE SET {0} WHERE RISK_ACTION_ID = {1} AND ACTIONEE = {2}
