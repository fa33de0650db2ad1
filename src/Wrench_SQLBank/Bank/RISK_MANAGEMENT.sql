--#101 Risk actions by id ({0}: one id or a list of ids)
SELECT * FROM RISK_ACTION WHERE RISK_ACTION_ID IN ({0})
--#102 Actionees of risk actions ({0}: one id or a list of ids)
SELECT * FROM RISK_ACTIONEE WHERE RISK_ACTION_ID IN ({0})
--#103 Users notified of risk actions ({0}: one id or a list of ids)
SELECT * FROM RISK_ACTION_NOTIFICATION WHERE RISK_ACTION_ID IN ({0})
--#901 Removes the actionees of the actions of a risk ({0}: risk id)
DELETE FROM RISK_ACTIONEE WHERE RISK_ACTION_ID IN (SELECT RISK_ACTION_ID FROM RISK_ACTION WHERE RISK_ID = {0})
--#902 Removes the users notified of the actions of a risk ({0}: risk id)
DELETE FROM RISK_ACTION_NOTIFICATION WHERE RISK_ACTION_ID IN (SELECT RISK_ACTION_ID FROM RISK_ACTION WHERE RISK_ID = {0})
--#903 Removes the actions of a risk ({0}: risk id)
DELETE FROM RISK_ACTION WHERE RISK_ID = {0}
--#904 Removes a risk ({0}: risk id)
DELETE FROM RISK_REGISTER_DTL WHERE RISK_ID = {0}
--#5 Risk registers, each with its order ({0}: further conditions, " AND (...)" or empty)
SELECT R.*, O.ORDER_NO FROM RISK_REGISTER R LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = R.ORDER_ID WHERE 1 = 1 {0} ORDER BY R.RISK_REGISTER_ID
--#5201@CRiskManagement.ValidateCreateRisk Risk_GetRecord (CRiskManagement.ValidateCreateRisk): register {0} with its status and the end date of its order
SELECT * FROM (SELECT R.RISK_REGISTER_ID, R.ORDER_ID, R.RISK_REGISTER_STATUS, O.END_DATE FROM RISK_REGISTER R LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = R.ORDER_ID) RISK_REGISTER_RECORD
WHERE RISK_REGISTER_ID = {0}
--#5202@CRiskManagement.ValidateCreateRisk Risk_CheckUser (CRiskManagement.ValidateCreateRisk): 1 (CNT) when owner {0} is a user and register {1} exists, else 0
SELECT COUNT(*) AS CNT FROM USER_MSTR U WHERE U.USER_ID = {0} AND EXISTS (SELECT 1 FROM RISK_REGISTER R WHERE R.RISK_REGISTER_ID = {1})
--#5203@CRiskManagement.ValidateCreateRisk Risk_CheckCategory (CRiskManagement.ValidateCreateRisk): category {0}, where it exists
SELECT RISK_CATEGORY_ID FROM RISK_CATEGORY_MASTER WHERE RISK_CATEGORY_ID = {0}
--#13@CRiskManagement.GetRiskDetails (CRiskManagement.GetRiskDetails RISK_PROPERTIES): risks {0} (an id or a list of ids) with their register, category and owner
SELECT D.*, R.RISK_REGISTER_REF_NO, R.ORDER_ID, C.RISK_CATEGORY_CODE, C.RISK_CATEGORY_DESC, U.USER_NAME AS RISK_OWNER_NAME
FROM RISK_REGISTER_DTL D LEFT JOIN RISK_REGISTER R ON R.RISK_REGISTER_ID = D.RISK_REGISTER_ID LEFT JOIN RISK_CATEGORY_MASTER C ON C.RISK_CATEGORY_ID = D.RISK_CATEGORY_ID
LEFT JOIN USER_MSTR U ON U.USER_ID = D.RISK_OWNER WHERE D.RISK_ID IN ({0}) ORDER BY D.SL_NO
--#14@CRiskManagement.GetRiskDetails (CRiskManagement.GetRiskDetails RISK_CAUSE_ANALYSIS): the cause analysis of risks {0}
SELECT * FROM RISK_CAUSE_ANALYSIS WHERE RISK_ID IN ({0}) ORDER BY RISK_CAUSE_ANALYSIS_ID
--#15@CRiskManagement.GetRiskDetails (CRiskManagement.GetRiskDetails RISK_CONSEQUENCE_ANALYSIS): the consequence analysis of risks {0}
SELECT * FROM RISK_CONSEQUENCE_ANALYSIS WHERE RISK_ID IN ({0}) ORDER BY RISK_CONSEQUENCE_ANALYSIS_ID
--#16@CRiskManagement.GetRiskDetails (CRiskManagement.GetRiskDetails RISK_OBJECT): the objects linked with risks {0}
SELECT * FROM RISK_OBJECTS WHERE RISK_ID IN ({0})
--#17@CRiskManagement.GetRiskDetails (CRiskManagement.GetRiskDetails RISK_ACTION): the actions of risks {0}
SELECT * FROM RISK_ACTION WHERE RISK_ID IN ({0}) ORDER BY RISK_ACTION_ID
--#18@CRiskManagement.GetRiskDetails (CRiskManagement.GetRiskDetails RISK_ACTIONEE_DTL): the actionees of the actions of risks {0}
SELECT A.RISK_ID, E.RISK_ACTION_ID, E.ACTIONEE, U.USER_NAME FROM RISK_ACTIONEE E JOIN RISK_ACTION A ON A.RISK_ACTION_ID = E.RISK_ACTION_ID
LEFT JOIN USER_MSTR U ON U.USER_ID = E.ACTIONEE WHERE A.RISK_ID IN ({0})
--#19@CRiskManagement.GetRiskDetails (CRiskManagement.GetRiskDetails RISK_NOTIFY_DTL): the users notified of the actions of risks {0}
SELECT A.RISK_ID, N.RISK_ACTION_ID, N.NOTIFY_USER_ID, N.NOTIFICATION_TYPE, U.USER_NAME FROM RISK_ACTION_NOTIFICATION N JOIN RISK_ACTION A ON A.RISK_ACTION_ID = N.RISK_ACTION_ID
LEFT JOIN USER_MSTR U ON U.USER_ID = N.NOTIFY_USER_ID WHERE A.RISK_ID IN ({0})
--#45@CRiskManagement.GetRiskDetails (CRiskManagement.GetRiskDetails RISK_RESPONSE_DTL): the responses of risks {0}
SELECT * FROM RISK_REGISTER_RESPONSE_DTL WHERE RISK_ID IN ({0}) ORDER BY RISK_REGISTER_RESPONSE_ID
--#2@CRiskManagement.ValidateUpdateRiskAction Selectriskactionbasedonid (CRiskManagement.ValidateUpdateRiskAction, table 0): risk action {0} with its risk's owner, creator and due date and its project's dates
SELECT * FROM (SELECT A.*, D.RISK_OWNER, D.CREATED_BY AS RISK_CREATED_BY, D.RISK_DUE_DATE, O.START_DATE, O.END_DATE FROM RISK_ACTION A
    JOIN RISK_REGISTER_DTL D ON D.RISK_ID = A.RISK_ID LEFT JOIN RISK_REGISTER R ON R.RISK_REGISTER_ID = D.RISK_REGISTER_ID
    LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = R.ORDER_ID) RISK_ACTION_RECORD WHERE RISK_ACTION_ID = {0}
--#1@CRiskManagement.ValidateUpdateRiskAction GetInvolvedActioneesbasedonactionid (CRiskManagement.ValidateUpdateRiskAction, table 1): the actionees of risk action {0}
SELECT * FROM RISK_ACTIONEE WHERE RISK_ACTION_ID = {0}
--#1@CRiskManagement.UpdateRiskAction UPDATE_RISK_ACTION (CRiskManagement.UpdateRiskAction): sets {0} (a SET list) on risk action {1}
UPDATE RISK_ACTION SET {0} WHERE RISK_ACTION_ID = {1}
--#13@CRiskManagement.RemoveRiskAction GET_RISK_ACTION_DETAIL_FOR_VALIDATION (CRiskManagement.RemoveRiskAction, ValidateRemoveRiskAction): risk action {0} with its risk's owner and creator (the status of an action never closed reads 0)
SELECT * FROM (SELECT A.RISK_ACTION_ID, A.RISK_ID, A.RISK_ACTION_NAME, isnull(A.RISK_ACTION_STATUS, 0) AS RISK_ACTION_STATUS, D.RISK_OWNER, D.CREATED_BY AS RISK_CREATED_BY
FROM RISK_ACTION A LEFT JOIN RISK_REGISTER_DTL D ON D.RISK_ID = A.RISK_ID) RISK_ACTION_DETAIL WHERE RISK_ACTION_ID = {0}
--#6@CRiskManagement.RemoveRiskAction DELETE_RISK_ACTION_OWNER (CRiskManagement.RemoveRiskAction): removes the actionees of risk action {0}
DELETE FROM RISK_ACTIONEE WHERE RISK_ACTION_ID = {0}
--#7@CRiskManagement.RemoveRiskAction DELETE_RISK_ACTION_STATUS (CRiskManagement.RemoveRiskAction): removes the users notified of risk action {0}
DELETE FROM RISK_ACTION_NOTIFICATION WHERE RISK_ACTION_ID = {0}
--#30004 DELETE_RISK_ACTION (CRiskManagement.RemoveRiskAction): removes risk action {0}
DELETE FROM RISK_ACTION WHERE RISK_ACTION_ID = {0}
--#1@CRiskManagement.CompleteRiskRegister GetRiskByRiskRegisterID (CRiskManagement.CompleteRiskRegister): the risks of register {0} with their status
SELECT RISK_ID, RISK_STATUS FROM RISK_REGISTER_DTL WHERE RISK_REGISTER_ID = {0} ORDER BY SL_NO
--#2@CRiskManagement.CompleteRiskRegister GetRiskRegisterByID (CRiskManagement.ValidateCompleteRiskRegister, ValidateReopenRiskRegister): register {0} with its status (a register never completed reads 1, the open status ReopenRiskRegister writes)
SELECT * FROM (SELECT RISK_REGISTER_ID, isnull(RISK_REGISTER_STATUS, '1') AS RISK_REGISTER_STATUS FROM RISK_REGISTER) RISK_REGISTER_RECORD WHERE RISK_REGISTER_ID = {0}
--#3@CRiskManagement.CompleteRiskRegister UpdateRiskRegisters (CRiskManagement.CompleteRiskRegister): sets {0} (a SET list) on register {1}
UPDATE RISK_REGISTER SET {0} WHERE RISK_REGISTER_ID = {1}
--#1001 (CRiskManagement.ReopenRiskRegister): sets {0} (a SET list) on register {1}
UPDATE RISK_REGISTER SET {0} WHERE RISK_REGISTER_ID = {1}
--#3@CRiskManagement.CloseRisk (CRiskManagement.CloseRisk): risk {0} with its number
SELECT * FROM (SELECT D.RISK_ID, D.RISK_NUMBER, D.RISK_NAME, D.RISK_STATUS FROM RISK_REGISTER_DTL D) RISK_RECORD WHERE RISK_ID = {0}
--#1004 (CRiskManagement.CloseRisk, ReopenRisk): sets {0} (a SET list) on risk {1}
UPDATE RISK_REGISTER_DTL SET {0} WHERE RISK_ID = {1}
--#3@CRiskManagement.ManageRiskRegisterResponseDetails (CRiskManagement.ValidateReopenRisk, ReopenRisk): risk {0} with its number, status and owner and the status of its register
SELECT * FROM (SELECT D.RISK_ID, D.RISK_NUMBER, D.RISK_STATUS, D.RISK_OWNER, R.RISK_REGISTER_STATUS FROM RISK_REGISTER_DTL D
    LEFT JOIN RISK_REGISTER R ON R.RISK_REGISTER_ID = D.RISK_REGISTER_ID) RISK_RECORD WHERE RISK_ID = {0}
--#2@CRiskManagement.ReopenRiskAction GET_RISK_DETAIL_BY_RISK_ACTION_ID (CRiskManagement.ValidateReopenRiskAction): risk action {0} with the status, owner and creator of its risk
SELECT * FROM (SELECT A.RISK_ACTION_ID, A.RISK_ID, A.RISK_ACTION_STATUS, D.RISK_STATUS, D.RISK_OWNER, D.CREATED_BY AS RISK_CREATED_BY FROM RISK_ACTION A
    JOIN RISK_REGISTER_DTL D ON D.RISK_ID = A.RISK_ID) RISK_ACTION_RECORD WHERE RISK_ACTION_ID = {0}
--#1@CRiskManagement.ReopenRiskAction GET_RISK_ACTION_DETAIL_BY_ACTION_ID (CRiskManagement.ReopenRiskAction): risk action {0}
SELECT * FROM RISK_ACTION WHERE RISK_ACTION_ID = {0}
--#3@CRiskManagement.ReopenRiskAction UPDATE_OPEN_RISK_ACTION (CRiskManagement.ReopenRiskAction): sets {0} (a SET list) on risk action {1}
UPDATE RISK_ACTION SET {0} WHERE RISK_ACTION_ID = {1}
--#4@CRiskManagement.ReopenRiskAction UPDATE_OPEN_RISK_ACTION_DETAIL (CRiskManagement.ReopenRiskAction): sets {0} (a SET list) on the actionees of risk action {1}
UPDATE RISK_ACTIONEE SET {0} WHERE RISK_ACTION_ID = {1}
--#22@CRiskManagement.CloseRisk (CRiskManagement.ValidateManageRiskActionee, table 0): the users {0} (a list of ids) that can be actionees, where risk {1} exists
SELECT U.USER_ID AS ACTIONEE FROM USER_MSTR U WHERE U.USER_ID IN ({0}) AND EXISTS (SELECT 1 FROM RISK_REGISTER_DTL D WHERE D.RISK_ID = {1})
--#29@CRiskManagement.CloseRisk (CRiskManagement.ValidateManageRiskActionee, table 1): which of the users {0} are already actionees of risk action {1}
SELECT ACTIONEE FROM RISK_ACTIONEE WHERE ACTIONEE IN ({0}) AND RISK_ACTION_ID = {1}
--#2012 (CRiskManagement.ManageRiskActionee): removes actionee {1} from risk action {0}
DELETE FROM RISK_ACTIONEE WHERE RISK_ACTION_ID = {0} AND ACTIONEE = {1}
--#1@CRiskManagement.ValidateManageRiskConsequenseAnalysis GET_RISK_CONSEQUENCES_BY_IDS (CRiskManagement.ValidateManageRiskConsequenseAnalysis): the consequences {0} (a list of ids) that exist, one row each
SELECT RISK_CONSEQUENCE_ID, RISK_CONSEQUENCE_CODE FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID IN ({0})
--#2@CRiskManagement.ValidateManageRiskConsequenseAnalysis GET_ID_AND_TIMESTAMP_FOR_CONSEQUENSE_ANALYSIS (CRiskManagement.ValidateManageRiskConsequenseAnalysis): the consequence analysis rows stored for risk {0}
SELECT RISK_CONSEQUENCE_ANALYSIS_ID, RISK_ID, RISK_CONSEQUENCE_ID FROM RISK_CONSEQUENCE_ANALYSIS WHERE RISK_ID = {0}
--#2017 (CRiskManagement.ManageRiskRegisterResponseDetails): removes risk response {0}
DELETE FROM RISK_REGISTER_RESPONSE_DTL WHERE RISK_REGISTER_RESPONSE_ID = {0}
--#1015 (CRiskManagement.ManageRiskRegisterResponseDetails): sets {0} (a SET list) on risk response {1}
UPDATE RISK_REGISTER_RESPONSE_DTL SET {0} WHERE RISK_REGISTER_RESPONSE_ID = {1}
--#6@CRiskManagement.ValidateManageRiskCauseAnalysis (CRiskManagement.ValidateManageRiskCauseAnalysis): the risk causes {0} (a list of ids) that exist, one row each
SELECT RISK_CAUSE_ID, RISK_CAUSE_CODE FROM RISK_CAUSE_MASTER WHERE RISK_CAUSE_ID IN ({0})
--#7@CRiskManagement.ValidateManageRiskCauseAnalysis (CRiskManagement.ValidateManageRiskCauseAnalysis): the cause analysis rows stored for risk {0}
SELECT RISK_CAUSE_ANALYSIS_ID, RISK_ID, RISK_CAUSE_ID FROM RISK_CAUSE_ANALYSIS WHERE RISK_ID = {0}
