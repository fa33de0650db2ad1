--#16 GetWBSDetailsOnTaskRedirect: the project (order) of a task ({0} task id)
SELECT TASK_ID, ORDER_ID FROM WBS_DETAILS WHERE TASK_ID = {0}
--#20 WBS_GetFieldsinWBSTaskRules: custom property fields that hold values on the task rules of a WBS ({0} WBS id, {1} task id condition)
SELECT DISTINCT CCM.FIELD_NAME FROM WBS_TASK_RULES WF INNER JOIN WBS_DETAILS WD ON WD.TASK_ID = WF.TASK_ID INNER JOIN CUSTOM_PROPERTY_DETAILS CPD ON CPD.OBJECT_TYPE = 611 AND CPD.OBJECT_ID = WF.WBS_TASK_RULE_ID INNER JOIN CUSTOM_CHAR_MSTR CCM ON CCM.CHAR_ID = CPD.CHAR_ID WHERE WD.WBS_ID = {0} {1} AND CCM.FIELD_NAME IS NOT NULL
--#21 WBS_GetTaskRulesList: the task rules of a WBS ({0} WBS id, {1} task id condition, {2} filter, {3} extra fields)
SELECT WF.WBS_TASK_RULE_ID, WF.TASK_ID, WF.TASK_REV_NO, WD.TASK_NAME, WF.RULE_ID, WF.RULE_TYPE, WF.RULE_DESCRIPTION, WF.PLAN_START_DATE, WF.PLAN_FINISH_DATE, WF.ACT_START_DATE, WF.ACT_FINISH_DATE {3} FROM WBS_TASK_RULES WF INNER JOIN WBS_DETAILS WD ON WD.TASK_ID = WF.TASK_ID AND WD.TASK_REVNO = WF.TASK_REV_NO WHERE WD.WBS_ID = {0} {1} {2}
--#1@CWorkBreakdownStructure.41 a WBS with the manager of its project ({0} WBS_ID; ValidateRemoveWBS reads PROJECT_MANAGER, RemoveWBS keeps the header columns with FilterFields)
SELECT * FROM (SELECT H.*, (SELECT O.PROJECT_MANAGER FROM ORDER_MASTER O WHERE O.ORDER_ID = H.ORDER_ID) AS PROJECT_MANAGER FROM WBS_HEADER H) W WHERE W.WBS_ID = {0}
--#54@CWorkBreakdownStructure.41 the time booked on the tasks of a WBS, which keeps it from being removed ({0} WBS_ID; CNT is read)
SELECT count(*) AS CNT FROM TSHT_TIME_LOGS L JOIN WBS_DETAILS D ON D.TASK_ID = L.TASK_ID WHERE D.WBS_ID = {0}
--#2040 removes a WBS: its users, its last access and its header ({0} WBS_ID; the header row was kept in WBS_HEADER_DEL before)
DELETE FROM WBS_USERS WHERE WBS_ID = {0}; DELETE FROM WBS_ACCESS WHERE WBS_ID = {0}; DELETE FROM WBS_HEADER WHERE WBS_ID = {0}
--#2005 removes the stage-gate rules of the tasks of a WBS ({0} WBS_ID)
DELETE FROM WBS_TASK_RULES WHERE TASK_ID IN (SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0})
--#2048 reverts the exchange sponsorships of a WBS that is removed ({0} WBS_ID)
DELETE FROM WBS_XSPONSORSHIPS WHERE WBS_ID = {0}
--#45 the tasks of a WBS ({0} WBS_ID; RemoveWBS keeps TASK_ID, TASK_NAME, TASK_LEVEL)
SELECT * FROM WBS_DETAILS WHERE WBS_ID = {0}
