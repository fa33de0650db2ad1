--#185 the custom-property details of rules of rule sets ({0} RULE_ID list)
SELECT CUSTOM_RULE_ID, RULE_ID, OBJECT_TYPE, CLASS_ID, CHAR_ID, CONSIDER_ALL_LOV, VALUE FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID IN ({0})
--#186 the list values of the custom-property details of rules of rule sets ({0} RULE_ID list)
SELECT C.RULE_ID, L.CUSTOM_RULE_ID, L.LOV_ID FROM ORDER_RULE_CUSTOM_LOV_DTLS L JOIN ORDER_RULE_CUSTOM_DTLS C ON C.CUSTOM_RULE_ID = L.CUSTOM_RULE_ID WHERE C.RULE_ID IN ({0})
--#1@CSecurity.CheckTaskObjectSecurity GetTaskWBSOrderInfo: the WBS and project of a task ({0} TASK_ID; ORDER_ID and WBS_ID are kept)
SELECT * FROM (SELECT D.TASK_ID, D.WBS_ID, H.ORDER_ID FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID) T WHERE T.TASK_ID = {0}
--#1@CCustomProperties the genealogy node of task {0} (GENO_KEY, kept as MODULE_ID)
SELECT GENO_KEY FROM WBS_DETAILS WHERE TASK_ID = {0}
--#1@CWorkBreakdownStructure.InheritRulesetToTask ValidateTaskLinkingConstraints (WBS_TASK_LINK_CONSTRAINTS_SELECT): the predecessor links of task {0} (PRE_TASK_ID, TYPE: SS/FS checked on a start, FF/SF on a completion)
SELECT PRE_TASK_ID, TYPE FROM TASK_LINKED_WBS_DTL WHERE TASK_ID = {0}
--#4 a task ({0} TASK_ID, filled or bound; the callers keep what they read with FilterFields: SLNO, PARENT_ID, TASK_LEVEL, STATUS, IS_SUMMARY, IS_DOCUMENTTASK, TASK_NAME, GENO_KEY, TASK_REVNO, ORDER_ID)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}::int
--#89 the last serial number of the block of a task: the task and all the tasks under it ({0} TASK_ID; MAX_SLNO is read)
WITH RECURSIVE B AS (SELECT TASK_ID, SLNO FROM WBS_DETAILS WHERE TASK_ID = {0} UNION ALL SELECT D.TASK_ID, D.SLNO FROM WBS_DETAILS D JOIN B ON D.PARENT_ID = B.TASK_ID) SELECT max(SLNO) AS MAX_SLNO FROM B
--#99 the last serial number of the block of task {0} before serial number {1} (a task moved up after it; MAX_SLNO is read)
WITH RECURSIVE B AS (SELECT TASK_ID, SLNO FROM WBS_DETAILS WHERE TASK_ID = {0} UNION ALL SELECT D.TASK_ID, D.SLNO FROM WBS_DETAILS D JOIN B ON D.PARENT_ID = B.TASK_ID) SELECT max(SLNO) AS MAX_SLNO FROM B WHERE SLNO < {1}
--#36 the last serial number of the tasks of a WBS ({0} WBS_ID; SLNO is read)
SELECT coalesce(max(SLNO), 0) AS SLNO FROM WBS_DETAILS WHERE WBS_ID = {0}
--#1060 sets aside a block of serial numbers of WBS {0}, from {1} to {2}, by negating them
UPDATE WBS_DETAILS SET SLNO = -SLNO WHERE WBS_ID = {0} AND SLNO BETWEEN {1} AND {2}
--#1058 shifts the serial numbers of WBS {1} from {2} to {3} by {0}
UPDATE WBS_DETAILS SET SLNO = SLNO + {0} WHERE WBS_ID = {1} AND SLNO BETWEEN {2} AND {3}
--#1059 puts a negated block of WBS {2} (from {3} to {4}) back, moved up by {0} - {1}
UPDATE WBS_DETAILS SET SLNO = -SLNO - ({0} - {1}) WHERE WBS_ID = {2} AND SLNO BETWEEN {3} AND {4}
--#1063 numbers the block of task {0} (the task and the tasks under it, in their order) on from serial number {1}
WITH RECURSIVE B AS (SELECT TASK_ID, SLNO FROM WBS_DETAILS WHERE TASK_ID = {0} UNION ALL SELECT D.TASK_ID, D.SLNO FROM WBS_DETAILS D JOIN B ON D.PARENT_ID = B.TASK_ID)
UPDATE WBS_DETAILS W SET SLNO = N.NEW_SLNO FROM (SELECT TASK_ID, {1} + row_number() OVER (ORDER BY SLNO) AS NEW_SLNO FROM B) N WHERE W.TASK_ID = N.TASK_ID
--#96 PasteTask: the task to paste and the tasks below it, the task first and each parent before its children ({0} TASK_ID, bound)
WITH RECURSIVE T AS (SELECT D.* FROM WBS_DETAILS D WHERE D.TASK_ID = {0}::int UNION ALL SELECT C.* FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID) SELECT * FROM T ORDER BY SLNO
--#105 PasteTask for a systematic copy (CUT_COPY 2): the task to paste and the tasks below it, parents first, with GENO_KEY, DOC_GENO_KEY, IS_DOCUMENTTASK, IS_SUMMARY ({0} TASK_ID, bound)
WITH RECURSIVE T AS (SELECT D.* FROM WBS_DETAILS D WHERE D.TASK_ID = {0}::int UNION ALL SELECT C.* FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID) SELECT * FROM T ORDER BY SLNO
--#1003@CWorkBreakdownStructure sets the columns of a task ({0} SET list, {1} TASK_ID)
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#1022 PasteTask, after a task is moved away from its summary task {1}: resets the old parent's summary field ({0} the SET list of its rolled-up progress, status and dates): it stays a summary task only while a task is under it
UPDATE WBS_DETAILS SET {0}, IS_SUMMARY = CASE WHEN EXISTS (SELECT 1 FROM WBS_DETAILS C WHERE C.PARENT_ID = {1}) THEN IS_SUMMARY ELSE 0 END WHERE TASK_ID = {1}
--#387 PasteTask: the external links of task {0} (EXT_LINK_ID, EXT_LINK_TYPE, REF_OBJECT_ID, REF_OBJECT_TYPE are read)
SELECT * FROM WBS_TASK_EXTERNAL_LINKS WHERE TASK_ID = {0}::int
--#5@CTransmittal.ManageTransmitalQueue ManageTransmitalQueue (TaskDetailForBackUserModification): task {0} with its workflow team, whether it is a document task and its document node, narrowed by the caller to the fields it reads
SELECT TASK_ID, TASK_NAME, WF_TEAM_ID, IS_DOCUMENTTASK, DOC_GENO_KEY FROM WBS_DETAILS WHERE TASK_ID = {0}
--#3@CTransmittal.ManageTransmitalQueue ManageTransmitalQueue (GetTaskOuputStage): routing {0} as the stage the task's queue entry is headed for: its first sub entry and the number of users it went to
SELECT RH.ROUTING_ID AS NEXT_ROUTING_ID, MIN(RH.ROUTING_SUB_ID) AS NEXT_ROUTING_SUB_ID, COUNT(*) AS NEXT_STAGE_USER_COUNT
FROM WF_RUN_ROUTING_HISTORY RH WHERE RH.ROUTING_ID = {0} GROUP BY RH.ROUTING_ID
--#2@CTransmittal.ManageTransmitalQueue ManageTransmitalQueue (GetParallelTaskOuputStage): routing {0} of a parallel stage, one row per sub entry (one queue entry each), with the number of users it went to
SELECT RH.ROUTING_ID AS NEXT_ROUTING_ID, RH.ROUTING_SUB_ID AS NEXT_ROUTING_SUB_ID, COUNT(*) OVER () AS NEXT_STAGE_USER_COUNT
FROM WF_RUN_ROUTING_HISTORY RH WHERE RH.ROUTING_ID = {0} ORDER BY RH.ROUTING_SUB_ID
--#1@CTransmittal.ManageTransmitalQueue ManageTransmitalQueue (CheckRoutingIdForCondition): routing {0} when its stage is a conditional stage of its run's workflow team (none otherwise)
SELECT SS.ROUTING_ID FROM WF_RUN_STAGE_STATUS SS JOIN WF_RUN WR ON WR.RUN_ID = SS.RUN_ID
JOIN WF_TEAM_STAGE_DET TS ON TS.WF_TEAM_ID = WR.WF_TEAM_ID AND TS.STAGE_ID = SS.STAGE_ID WHERE SS.ROUTING_ID = {0} AND TS.IS_COND = 1
--#5@CWorkBreakdownStructure.ValidateAttachRelatedItem TASK_GET_TASK_DETAILS_BY_ID: a task ({0} TASK_ID; the callers keep what they read with FilterFields: TASK_NAME, WBS_ID, STATUS, IS_SUMMARY, TASK_REVNO, WF_TEAM_ID, IS_DOCUMENTTASK, DOC_GENO_KEY, DOC_NO, ..., GENO_KEY)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}::int
--#7@CWorkBreakdownStructure.ValidateAttachRelatedItem TASK_SELECT_DEPENDENCIES_BY_TASK_ID: the items linked to a task ({0} TASK_ID; OBJECT_ID, OBJECT_TYPE and LINK_TYPE are kept)
SELECT * FROM WBS_OBJECTS WHERE TASK_ID = {0}::int
--#6@CWorkBreakdownStructure.ValidateAttachRelatedItem TASK_GET_WBS_DETAILS_BY_ID: a WBS ({0} WBS_ID; STATUS is kept)
SELECT * FROM WBS_HEADER WHERE WBS_ID = {0}::int
--#6@CWorkBreakdownStructure.ProcessRuleDateCriteria GetTaskRuleDateCriteria (GetTaskRuleDateCriteriaDetails): the date criteria of the rules of task {0} with its rule set and calendar, as RULE_CRITERIA_DTL (the rule set's own criteria are BIZLOGIC #44@CProjects.ManageRuleCriteria)
SELECT D.TASK_ID, C.RULE_SET_ID, D.RULE_ID, R.RULE_DESCRIPTION, D.SL_NO, D.REF_TYPE, D.REF_ID, D.REF_CRITERIA_DATE_TYPE, D.CRITERIA_OPERATOR, D.DURATION, D.CONSTRAINT_OPERATOR,
D.CONSTRAINT_REF_TYPE, D.CONSTRAINT_REF_ID, D.CONSTRAINT_REF_DATE_TYPE, C.CALENDAR_ID, C.IS_PLANNED_AS_FORECAST
FROM WBS_RULE_DATE_CRITERIA_DTL D LEFT JOIN ORDER_RULE R ON R.RULE_ID = D.RULE_ID LEFT JOIN WBS_RULE_DATE_CRITERIA C ON C.TASK_ID = D.TASK_ID
WHERE D.TASK_ID = {0} ORDER BY D.SL_NO, D.RULE_ID
--#2@CWorkBreakdownStructure.BetaDistributeResDetails BetaDistributeResDetails (Task_BETA_RESOURCE_FORECAST_DETAILS): a role (BOOKING_MODE 0) or resource (1) booking of a task with its hours and spread settings ({0} booking id; as WSA_WI_WBS #271)
SELECT * FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, TASK_ID, GROUP_ID::text AS RESOURCE_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_GROUP_BOOKING
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, 1, TASK_ID, LOGIN_NAME, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#1@CWorkBreakdownStructure.BetaDistributeResDetails BetaDistributeResDetails (TASK_BETA_RESOURCE): the hours of a booking of a task already spread over dates ({0} booking id; as BLL #209 for a project's booking)
SELECT * FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, GROUP_DISTRIBUTION_ID AS DISTRIBUTION_ID, SL_NO, DISTRIBUTION_DATE, BUDGETED_DURATION, FORECAST_DURATION FROM WBS_TASK_GROUP_BOOKING_DISTRIBUTION
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, RESOURCE_DISTRIBUTION_ID, SL_NO, DISTRIBUTION_DATE, BUDGETED_DURATION, FORECAST_DURATION FROM WBS_TASK_RESOURCE_BOOKING_DISTRIBUTION) D WHERE D.BOOKING_ID = {0} ORDER BY D.SL_NO
--#146 the details of task {0} its workflow resources are read from (CWorkflow.GetWFResources: ORDER_ID its project's, SYSTEM_ID, AREACODE_ID, DOC_GENO_KEY, TASK_REVNO)
SELECT D.TASK_ID, H.ORDER_ID, D.SYSTEM_ID, D.AREACODE_ID, D.DOC_GENO_KEY, D.TASK_REVNO FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE D.TASK_ID = {0}
--#1@CDefectManagement.ValidateCreateSnag VALIDATE_SNAG_PARENT_TASK (ValidateCreateSnag): how many of the tasks {1} (an id, or ids comma separated) are tasks of the WBSs of order {0} (CNT); {2} the caller's mode, 1 for the snag's parent task, 0 for its tasks, which both count so
SELECT COUNT(*) AS CNT FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE H.ORDER_ID = {0} AND D.TASK_ID IN ({1})
--#2@CDefectManagement.ValidateCreateSnag VALIDATE_SNAG_TASK (ValidateCreateSnag): how many of the tasks {1} (ids, comma separated) are tasks under the parent task {0} (CNT)
SELECT COUNT(*) AS CNT FROM WBS_DETAILS WHERE PARENT_ID = {0} AND TASK_ID IN ({1})
--#1@CWorkBreakdownStructure.AttachRelatedItem AttachRelatedItem UpdateTaskTemplateForAllProcesses: no table holds a task's templates of processes ({0} TASK_ID): changes nothing
SELECT {0}::integer AS TASK_ID WHERE false
--#5@CWorkBreakdownStructure.AttachRelatedItem AttachRelatedItem UpdateTaskTemplateForAllWFActivities: no table holds a task's templates of workflow activities ({0} TASK_ID): changes nothing
#1@CWorkBreakdownStructure.AttachRelatedItem
--#6@CWorkBreakdownStructure.AttachRelatedItem AttachRelatedItem UpdateTaskTemplateForAllWFItems: no table holds a task's templates of workflow items ({0} TASK_ID): changes nothing
#1@CWorkBreakdownStructure.AttachRelatedItem
--#7@CWorkBreakdownStructure.AttachRelatedItem AttachRelatedItem UpdateTaskTemplateItemDetails (a related item has a workflow run): no table holds a task's template item details ({0} TASK_ID, bound): changes nothing
#1@CWorkBreakdownStructure.AttachRelatedItem
--#2@CWorkBreakdownStructure.AttachRelatedItem AttachRelatedItem InsertIntoTaskTemplateItemDetails (no related item has a workflow run): no table holds a task's template item details ({0} TASK_ID, bound): adds nothing
#1@CWorkBreakdownStructure.AttachRelatedItem
--#8@CWorkBreakdownStructure.AttachRelatedItem AttachRelatedItem UpdateWorkStatus: the links of tasks to document {0} (WBS_OBJECTS, object type 0) take the document's completion, as the link just made does and as CWorkflow.UpdateObjectPercentage writes it when the document's run moves
UPDATE WBS_OBJECTS SET PERCENTAGE_PROGRESS = isnull(D.PERCENTAGE_COMPLETED_DOC, 0) FROM DOC_INFO D WHERE D.IDOC_ID = {0} AND WBS_OBJECTS.OBJECT_ID = D.IDOC_ID AND WBS_OBJECTS.OBJECT_TYPE = 0
--#3@CWorkBreakdownStructure.AttachRelatedItem AttachRelatedItem UpdateTask: sets the columns of a task ({0} SET list of DOC_CREATED_ON and STATUS_UPDATE_METHOD, {1} TASK_ID), as #1003@CWorkBreakdownStructure
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
