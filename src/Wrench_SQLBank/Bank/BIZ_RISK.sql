--#4 GET_RISK (CRiskManagement.ValidateUpdateRisk, table 0): risk {0} with the status of its register and the end date of its order
SELECT * FROM (SELECT D.*, R.RISK_REGISTER_STATUS, O.END_DATE FROM RISK_REGISTER_DTL D LEFT JOIN RISK_REGISTER R ON R.RISK_REGISTER_ID = D.RISK_REGISTER_ID
    LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = R.ORDER_ID) RISK_RECORD WHERE RISK_ID = {0}
--#5 GET_RISK_ACTIONS (CRiskManagement.ValidateUpdateRisk, table 1): the actions of risk {0}
SELECT * FROM RISK_ACTION WHERE RISK_ID = {0}
--#7 GET_RISKOWNER (CRiskManagement.ValidateUpdateRisk): 1 (CNT) when owner {0} is a user and register {1} exists, else 0
SELECT COUNT(*) AS CNT FROM USER_MSTR U WHERE U.USER_ID = {0} AND EXISTS (SELECT 1 FROM RISK_REGISTER R WHERE R.RISK_REGISTER_ID = {1})
--#6 GET_RISKCATEGORY (CRiskManagement.ValidateUpdateRisk): category {0}, where it exists
SELECT RISK_CATEGORY_ID FROM RISK_CATEGORY_MASTER WHERE RISK_CATEGORY_ID = {0}
