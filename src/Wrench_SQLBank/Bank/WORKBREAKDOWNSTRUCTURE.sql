--#12 the users of a WBS ({0} WBS_ID)
SELECT WBS_ID, LOGIN_NAME, WBS_PERMISSION FROM WBS_USERS WHERE WBS_ID = {0}
--#36 the last serial number of the tasks of a WBS ({0} WBS_ID)
SELECT max(SLNO) AS SLNO FROM WBS_DETAILS WHERE WBS_ID = {0}
--#1004 makes room for a task at serial number {1} of WBS {0}
UPDATE WBS_DETAILS SET SLNO = SLNO + 1 WHERE WBS_ID = {0} AND SLNO >= {1}
--#1@CTimeSheet.DeleteTimeSheet WBSName_Ascending: the task name of the WBS row prefix {0}
{0}TASK_NAME
--#2 WBSName_HM_Ascending: the task name of the WBS row prefix {0} after the name of its parent
coalesce((SELECT P.TASK_NAME || ' / ' FROM WBS_DETAILS P WHERE P.TASK_ID = {0}PARENT_ID), '') || {0}TASK_NAME
--#1 a WBS with the dates and calendar of its project ({0} WBS_ID; the callers keep what they read with FilterFields: STATUS, WBS_REF_NO, ORDER_ID, IS_LOCKED, LOCKED_BY, CALENDAR_ID, START_DATE)
SELECT * FROM (SELECT H.*, O.ORDER_NO, O.START_DATE, O.END_DATE, O.CALENDAR_ID FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
--#1@CWorkBreakdownStructure.ValidatePasteTask ValidatePasteTask: the target WBS ({0} WBS_ID; its STATUS is read)
SELECT * FROM WBS_HEADER WHERE WBS_ID = {0}
--#19 GET_WBS: a WBS header ({0} WBS_ID; ValidateLockUnlockWBS keeps IS_LOCKED, LOCKED_BY, LOCKED_ON)
SELECT * FROM WBS_HEADER WHERE WBS_ID = {0}
--#4 UpdateIsLocked: locks or unlocks a WBS ({0} SET list, {1} WBS_ID)
UPDATE WBS_HEADER SET {0} WHERE WBS_ID = {1}
--#29 UPDATE_WBS: updates a WBS ({0} SET list, {1} WBS_ID)
UPDATE WBS_HEADER SET {0} WHERE WBS_ID = {1}
--#1001 updates a WBS ({0} SET list, {1} WBS_ID)
UPDATE WBS_HEADER SET {0} WHERE WBS_ID = {1}
--#58 the texts of rules of rule sets ({0} RULE_ID list; RULE_TEXT, RULE_TEXT_INTERNAL and RULE_DESCRIPTION are read)
SELECT RULE_ID, RULE_DESCRIPTION, RULE_TEXT, RULE_TEXT_INTERNAL FROM ORDER_RULE WHERE RULE_ID IN ({0})
--#56 the attribute details of rules of rule sets ({0} RULE_ID list)
SELECT RULE_ID, ATTRIBUTE_ID, ATTRIBUTE_VALUE FROM ORDER_RULE_DTLS WHERE RULE_ID IN ({0})
--#5 a task with the rule settings of its project ({0} TASK_ID; the callers keep one column with FilterFields: UPDATE_RULE_ACTUAL_DATE_AS_FORECAST, BETA_INTERVAL)
SELECT * FROM (SELECT D.*, (SELECT O.UPDATE_RULE_ACTUAL_DATE_AS_FORECAST FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE H.WBS_ID = D.WBS_ID) AS UPDATE_RULE_ACTUAL_DATE_AS_FORECAST
FROM WBS_DETAILS D) T WHERE T.TASK_ID = {0}
--#61 the rule sets the rules of a task come from, not yet linked to it ({0} TASK_ID; RULE_SET_ID, PROGRESS_VALUE_TYPE and RULE_SET_TYPE are read)
SELECT DISTINCT S.RULE_SET_ID, S.PROGRESS_VALUE_TYPE, S.RULE_SET_TYPE FROM WBS_TASK_RULES T JOIN ORDER_RULE R ON R.RULE_ID = T.RULE_ID JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID
WHERE T.TASK_ID = {0} AND S.RULE_SET_ID NOT IN (SELECT L.RULE_SET_ID FROM WBS_TASK_RULE_SET L WHERE L.TASK_ID = {0})
--#1094 how the progress of a task is updated, from the type of its rule set ({0} STATUS_UPDATE_METHOD, {1} TASK_ID)
UPDATE WBS_DETAILS SET STATUS_UPDATE_METHOD = {0} WHERE TASK_ID = {1}
--#30207 FetchProgInfo: a task ({0} TASK_ID; PROGRESS_VALUE_TYPE and AUTO_SCHEDULE_ENABLED are kept)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#4@CWorkBreakdownStructure.BetaDistributeTask CheckForTaskBeingUsed: when the task rules of a project were last refreshed and by whom (a refresh within 30 minutes holds the project) ({0} ORDER_ID)
SELECT O.ORDER_ID, O.LAST_REFRESH_ON, O.LAST_REFRESH_BY, coalesce(U.USER_NAME, O.LAST_REFRESH_BY) AS USER_NAME FROM ORDER_MASTER O LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(O.LAST_REFRESH_BY) WHERE O.ORDER_ID = {0}
--#243 fragment of #1066: the summary task above task {0}
SELECT PARENT_ID FROM WBS_DETAILS WHERE TASK_ID = {0}
--#1066 after a task's dates changed: the summary tasks of WBS {0} named by fragment {1} take the span of their child tasks' plan and forecast dates
UPDATE WBS_DETAILS P SET PLAN_START_DATE = C.PLAN_START_DATE, PLAN_FINISH_DATE = C.PLAN_FINISH_DATE, FORECAST_START_DATE = C.FORECAST_START_DATE, FORECAST_FINISH_DATE = C.FORECAST_FINISH_DATE
FROM (SELECT PARENT_ID, min(PLAN_START_DATE) AS PLAN_START_DATE, max(PLAN_FINISH_DATE) AS PLAN_FINISH_DATE, min(FORECAST_START_DATE) AS FORECAST_START_DATE, max(FORECAST_FINISH_DATE) AS FORECAST_FINISH_DATE
FROM WBS_DETAILS WHERE WBS_ID = {0} GROUP BY PARENT_ID) C WHERE P.WBS_ID = {0} AND P.TASK_ID = C.PARENT_ID AND P.TASK_ID IN ({1})
--#7 GetWIPObjects: the objects linked to task {0} (OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID, STATUS are kept; STATUS 1, unreleased, for a linked document still in work)
SELECT * FROM (SELECT O.OBJECT_ID, O.OBJECT_TYPE, NULL::integer AS WF_TEAM_ID, CASE WHEN O.OBJECT_TYPE = 0 AND D.DOC_STATUS = 0 THEN 1 ELSE 0 END AS STATUS
FROM WBS_OBJECTS O LEFT JOIN DOC_INFO D ON D.IDOC_ID = O.OBJECT_ID AND O.OBJECT_TYPE = 0 WHERE O.TASK_ID = {0}) T
--#1034 ManageConstraints, set: the forecast start of task {1} becomes its start constraint, set by {0}
UPDATE WBS_DETAILS SET CONSTRAINT_START = coalesce(FORECAST_START_DATE, PLAN_START_DATE), CONSTRAINT_CREATED_BY = '{0}' WHERE TASK_ID = {1}
--#1035 ManageConstraints, set: the forecast finish of task {1} becomes its finish constraint, set by {0}
UPDATE WBS_DETAILS SET CONSTRAINT_FINISH = coalesce(FORECAST_FINISH_DATE, PLAN_FINISH_DATE), CONSTRAINT_CREATED_BY = '{0}' WHERE TASK_ID = {1}
--#1036 ManageConstraints, remove: the constraints of task {0}
UPDATE WBS_DETAILS SET CONSTRAINT_START = NULL, CONSTRAINT_FINISH = NULL, CONSTRAINT_CREATED_BY = NULL WHERE TASK_ID = {0}
--#1037 ManageConstraints, resolve: the forecast dates of task {1} take its constraint dates, by {0}
UPDATE WBS_DETAILS SET FORECAST_START_DATE = coalesce(CONSTRAINT_START, FORECAST_START_DATE), FORECAST_FINISH_DATE = coalesce(CONSTRAINT_FINISH, FORECAST_FINISH_DATE), LAST_EDITED_BY = '{0}' WHERE TASK_ID = {1}
--#1040 ManageConstraints, set: the forecast start of each task of WBS {1} becomes its start constraint, set by {0}
UPDATE WBS_DETAILS SET CONSTRAINT_START = coalesce(FORECAST_START_DATE, PLAN_START_DATE), CONSTRAINT_CREATED_BY = '{0}' WHERE WBS_ID = {1}
--#1041 ManageConstraints, set: the forecast finish of each task of WBS {1} becomes its finish constraint, set by {0}
UPDATE WBS_DETAILS SET CONSTRAINT_FINISH = coalesce(FORECAST_FINISH_DATE, PLAN_FINISH_DATE), CONSTRAINT_CREATED_BY = '{0}' WHERE WBS_ID = {1}
--#1042 ManageConstraints, remove: the constraints of the tasks of WBS {0}
UPDATE WBS_DETAILS SET CONSTRAINT_START = NULL, CONSTRAINT_FINISH = NULL, CONSTRAINT_CREATED_BY = NULL WHERE WBS_ID = {0}
--#1043 ManageConstraints, resolve: the forecast dates of the tasks of WBS {1} take their constraint dates, by {0}
UPDATE WBS_DETAILS SET FORECAST_START_DATE = coalesce(CONSTRAINT_START, FORECAST_START_DATE), FORECAST_FINISH_DATE = coalesce(CONSTRAINT_FINISH, FORECAST_FINISH_DATE), LAST_EDITED_BY = '{0}' WHERE WBS_ID = {1}
--#30073 GetRescheduleWBSLockDetails: the lock of WBS {0} (IS_LOCKED, LOCKED_BY, LOCKED_ON)
SELECT WBS_ID, IS_LOCKED, LOCKED_BY, LOCKED_ON FROM WBS_HEADER WHERE WBS_ID = {0}
--#3@CWorkBreakdownStructure.UpdateDistributionPropertyToChild GetWBSInfoById: task {0} (ValidatePlanDistribution keeps PLAN_START_DATE and PLAN_FINISH_DATE)
SELECT TASK_ID, WBS_ID, PLAN_START_DATE, PLAN_FINISH_DATE FROM WBS_DETAILS WHERE TASK_ID = {0}
--#30024 GetPlanDistributionByTaskID: the distribution (task rules of type 1) task {0} already has
SELECT R.WBS_TASK_RULE_ID, R.RULE_ID, R.RULE_DESCRIPTION, R.PLAN_FINISH_DATE FROM WBS_TASK_RULES R WHERE R.TASK_ID = {0} AND R.RULE_TYPE = 1
--#178 the task rules of task {0} (PlanDistribution keeps RULE_ID: a new distribution replaces them)
SELECT R.WBS_TASK_RULE_ID, R.RULE_ID, R.RULE_TYPE, R.RULE_DESCRIPTION FROM WBS_TASK_RULES R WHERE R.TASK_ID = {0}
--#4@CWorkBreakdownStructure.ValidateChangeTaskPosition ValidateChangeTaskPosition: a task ({0} TASK_ID; PARENT_ID, SLNO and WBS_ID are kept)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#83 the lowest and highest serial numbers of the tasks under one parent ({0} PARENT_ID, 0 for the top level; {1} WBS_ID; MAX_SLNO and MIN_SLNO are kept)
SELECT * FROM (SELECT max(SLNO) AS MAX_SLNO, min(SLNO) AS MIN_SLNO FROM WBS_DETAILS WHERE coalesce(PARENT_ID, 0) = {0} AND WBS_ID = {1}) S
--#4@CWorkBreakdownStructure.CreateTask the parent of a new task ({0} TASK_ID, bound; TASK_LEVEL, STATUS, IS_PROJECTED_PROGRESS and AUTO_SCHEDULE_ENABLED are kept)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}::int
--#1003@CWorkBreakdownStructure.CreateTask the parent of a new task becomes a summary task ({0} SET list, {1} TASK_ID)
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#36@CWorkBreakdownStructure.CreateTask where a new task goes: the last serial number of the block of its parent task {0} (the parent and the tasks under it), or, for a task at the top level, of WBS {0} (bound; SLNO is read)
WITH RECURSIVE B AS (SELECT TASK_ID, SLNO FROM WBS_DETAILS WHERE TASK_ID = {0}::int UNION ALL SELECT D.TASK_ID, D.SLNO FROM WBS_DETAILS D JOIN B ON D.PARENT_ID = B.TASK_ID)
SELECT CASE WHEN EXISTS (SELECT 1 FROM B) THEN (SELECT max(SLNO) FROM B) ELSE (SELECT coalesce(max(SLNO), 0) FROM WBS_DETAILS WHERE WBS_ID = {0}::int) END AS SLNO
--#18@CWorkBreakdownStructure.GetPlannedProgressAsOn UPDATE_PROJECTED_PROGRESS: the child tasks of a task take its projected-progress setting ({0} SET list, {1} TASK_ID of the parent)
UPDATE WBS_DETAILS SET {0} WHERE PARENT_ID = {1}
--#30222@CWorkBreakdownStructure.GetPlannedProgressAsOn GET_WBS_HUB: a task ({0} TASK_ID; PROGRESS_VALUE_TYPE, IS_SUMMARY, PLANNING_MODE and IS_PROJECTED_PROGRESS are kept)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#14@CWorkBreakdownStructure.GetPlannedProgressAsOn the planned progress of a task by completion on a date: the completion of its last rule planned to finish by then ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss)
SELECT coalesce(max(R.COMPLETION_PERCENTAGE), 0) AS PLANNED_PERCENT FROM WBS_TASK_RULES R JOIN WBS_DETAILS D ON D.TASK_ID = R.TASK_ID AND D.TASK_REVNO = R.TASK_REV_NO WHERE R.TASK_ID = {0} AND coalesce(R.PARENT_RULE_ID, 0) = 0 AND R.PLAN_FINISH_DATE <= to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS')
--#15@CWorkBreakdownStructure.GetPlannedProgressAsOn the forecast progress of a task by completion on a date: the completion of its last rule forecast to finish by then ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss)
SELECT coalesce(max(R.COMPLETION_PERCENTAGE), 0) AS FORECAST_PERCENT FROM WBS_TASK_RULES R JOIN WBS_DETAILS D ON D.TASK_ID = R.TASK_ID AND D.TASK_REVNO = R.TASK_REV_NO WHERE R.TASK_ID = {0} AND coalesce(R.PARENT_RULE_ID, 0) = 0 AND R.FORECAST_FINISH_DATE <= to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS')
--#16@CWorkBreakdownStructure.GetPlannedProgressAsOn the early progress of a task by completion on a date: the completion of its last rule to finish early by then ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss)
SELECT coalesce(max(R.COMPLETION_PERCENTAGE), 0) AS EARLY_PERCENT FROM WBS_TASK_RULES R JOIN WBS_DETAILS D ON D.TASK_ID = R.TASK_ID AND D.TASK_REVNO = R.TASK_REV_NO WHERE R.TASK_ID = {0} AND coalesce(R.PARENT_RULE_ID, 0) = 0 AND R.EARLY_FINISH_DATE <= to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS')
--#17@CWorkBreakdownStructure.GetPlannedProgressAsOn the late progress of a task by completion on a date: the completion of its last rule to finish late by then ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss)
SELECT coalesce(max(R.COMPLETION_PERCENTAGE), 0) AS LATE_PERCENT FROM WBS_TASK_RULES R JOIN WBS_DETAILS D ON D.TASK_ID = R.TASK_ID AND D.TASK_REVNO = R.TASK_REV_NO WHERE R.TASK_ID = {0} AND coalesce(R.PARENT_RULE_ID, 0) = 0 AND R.LATE_FINISH_DATE <= to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS')
--#8 GetWIPObjectsForTask: how many documents linked to task {0} are still in work (DOC_STATUS 0, as #7 counts them unreleased) before the task is completed
SELECT count(*) AS WIP_OBJECTS_COUNT FROM WBS_OBJECTS O JOIN DOC_INFO D ON D.IDOC_ID = O.OBJECT_ID WHERE O.TASK_ID = {0} AND O.OBJECT_TYPE = 0 AND D.DOC_STATUS = 0
--#96 ValidatePasteTask: the task to paste and the tasks below it, parents first ({0} TASK_ID; WBS_ID, GENO_KEY, TASK_ID, PARENT_ID and the task's fields are read)
WITH RECURSIVE T AS (SELECT D.* FROM WBS_DETAILS D WHERE D.TASK_ID = {0}::int UNION ALL SELECT C.* FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID) SELECT * FROM T ORDER BY SLNO
--#105 ValidatePasteTask for a systematic copy (CUT_COPY 2): the task to paste and the tasks below it, parents first ({0} TASK_ID)
WITH RECURSIVE T AS (SELECT D.* FROM WBS_DETAILS D WHERE D.TASK_ID = {0}::int UNION ALL SELECT C.* FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID) SELECT * FROM T ORDER BY SLNO
--#4@CWorkBreakdownStructure.GetMaxEarlyFinishParents GetRescheduleTaskDetails: the started, unfinished tasks of WBS {0} with their progress and reschedule state (UpdateCriticalPath works out RESUME_DATE)
SELECT TASK_ID, ACT_START_DATE, RESCHEDULE_START_DATE, RESUME_DATE, BUDGETED_DURATION, PERCENT_COMPLETED, RESCHEDULE_PERCENT_COMPLETE FROM WBS_DETAILS
WHERE WBS_ID = {0} AND ACT_START_DATE IS NOT NULL AND ACT_FINISH_DATE IS NULL AND coalesce(IS_SUMMARY, 0) = 0
--#5@CWorkBreakdownStructure.GetMaxEarlyFinishParents CreateTemporarySchdTaskTable: the staging table #WBS_DETAILS1 of WBS {0}, made by the load before it (a temporary table of the session)
CREATE TEMP TABLE IF NOT EXISTS WBS_DETAILS1 (TASK_ID integer, RESUME_DATE timestamp)
--#6@CWorkBreakdownStructure.GetMaxEarlyFinishParents UpdateWorkBreakdownStructureDetails: the tasks of WBS {0} take the resume dates staged in #WBS_DETAILS1
UPDATE WBS_DETAILS D SET RESUME_DATE = T.RESUME_DATE FROM WBS_DETAILS1 T WHERE T.TASK_ID = D.TASK_ID AND D.WBS_ID = {0}
--#3@CWorkBreakdownStructure.GetMaxEarlyFinishParents GetParentTasksInWBS: the tasks of WBS {0}, a row for each predecessor link (PRE_TASK_ID, TYPE, LAG, ELAG; IS_INACTIVE of the predecessor), a task with none once with PRE_TASK_ID empty
SELECT D.TASK_ID, D.WBS_ID, L.PRE_TASK_ID, L.TYPE, L.LAG, L.ELAG, P.IS_INACTIVE, D.IS_SUMMARY, D.BUDGETED_DURATION, D.REMAINING_DURATION, D.TASK_CALENDAR_ID, D.ACT_START_DATE, D.ACT_FINISH_DATE,
D.RESUME_DATE, D.FORECAST_START_DATE, D.FORECAST_FINISH_DATE, D.CONSTRAINT_TYPE, D.CONSTRAINT_DATE
FROM WBS_DETAILS D LEFT JOIN TASK_LINKED_WBS_DTL L ON L.TASK_ID = D.TASK_ID LEFT JOIN WBS_DETAILS P ON P.TASK_ID = L.PRE_TASK_ID WHERE D.WBS_ID = {0} ORDER BY D.SLNO, D.TASK_ID
--#30074 GetSuccessorTaksInWBS: the tasks of WBS {0}, a row for each successor link (SUCC_TASK_ID, TYPE, LAG, ELAG; IS_INACTIVE of the successor), a task with none once with SUCC_TASK_ID empty
SELECT D.TASK_ID, D.WBS_ID, L.TASK_ID AS SUCC_TASK_ID, L.TYPE, L.LAG, L.ELAG, S.IS_INACTIVE, D.IS_SUMMARY, D.BUDGETED_DURATION, D.REMAINING_DURATION, D.PERCENT_COMPLETED, D.TASK_CALENDAR_ID,
D.ACT_START_DATE, D.ACT_FINISH_DATE, D.RESUME_DATE, D.FORECAST_START_DATE, D.FORECAST_FINISH_DATE, D.EARLY_START_DATE, D.EARLY_FINISH_DATE, D.LATE_START_DATE, D.LATE_FINISH_DATE, D.CONSTRAINT_TYPE, D.CONSTRAINT_DATE
FROM WBS_DETAILS D LEFT JOIN TASK_LINKED_WBS_DTL L ON L.PRE_TASK_ID = D.TASK_ID LEFT JOIN WBS_DETAILS S ON S.TASK_ID = L.TASK_ID WHERE D.WBS_ID = {0} ORDER BY D.SLNO, D.TASK_ID
--#7@CWorkBreakdownStructure.RemoveTaskRule UpdateSummaryTaskStatus: the statuses of the children of summary task {0} (STATUS)
SELECT TASK_ID, STATUS FROM WBS_DETAILS WHERE PARENT_ID = {0}
--#30013@CWorkBreakdownStructure.RemoveTaskRule UpdateSummaryTaskStatus: the status a summary task ({1} = IS_SUMMARY 1) takes from its children ({0} SET list, {2} TASK_ID)
UPDATE WBS_DETAILS SET {0} WHERE IS_SUMMARY = {1} AND TASK_ID = {2}
--#13@CWorkBreakdownStructure.ManageResourceActualDuration DELETE_RESOURCE_ACTUAL_DURATION: removes an actual duration booked on a task by resource ({0} WBS_TASK_RESOURCE_ACTUAL_ID)
DELETE FROM WBS_TASK_RESOURCE_ACTUAL WHERE WBS_TASK_RESOURCE_ACTUAL_ID = {0}
--#23@CWorkBreakdownStructure.ManageResourceActualDuration UPDATE_RESOURCE_ACTUAL_DURATION: changes an actual duration booked on a task by resource ({0} the SET list, {1} WBS_TASK_RESOURCE_ACTUAL_ID)
UPDATE WBS_TASK_RESOURCE_ACTUAL SET {0} WHERE WBS_TASK_RESOURCE_ACTUAL_ID = {1}
--#22@CWorkBreakdownStructure.ManageResourceActualDuration GetResourceActualDurationList/Details (SELECT_WBS_TASK_RESOURCE_ACTUAL_NUMERIC): the name of a task (row prefix {0}; WBS_LEVEL_DISPLAY_STYLE Numeric, the default), as the role twins' WBS #13@CWorkBreakdownStructure.CheckResourceBookingAllowed
{0}TASK_NAME
--#19@CWorkBreakdownStructure.ManageResourceActualDuration the same (SELECT_WBS_TASK_RESOURCE_ACTUAL_ALPHABETIC, WBS_LEVEL_DISPLAY_STYLE Alphabetic): no line names the task otherwise under it (the module's #19 is GET_WBS)
#22@CWorkBreakdownStructure.ManageResourceActualDuration
--#20@CWorkBreakdownStructure.ManageResourceActualDuration GetResourceActualDurationList (it reads SELECT_WBS_TASK_RESOURCE_ACTUAL_DETAILS): the actual durations resources booked on tasks, with the task's name {1} (#22) and WBS, the resource's and the role's names ({0} a condition on them that starts with AND, or nothing; as WBS #11@CWorkBreakdownStructure.CheckResourceBookingAllowed gives the roles')
SELECT * FROM (SELECT RA.*, {1} AS TASK_NAME, WD.WBS_ID, U.USER_NAME, G.GROUP_NAME FROM WBS_TASK_RESOURCE_ACTUAL RA JOIN WBS_DETAILS WD ON WD.TASK_ID = RA.TASK_ID LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = RA.LOGIN_NAME LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = RA.GROUP_ID) T WHERE 1 = 1 {0} ORDER BY ACTUAL_DATE, WBS_TASK_RESOURCE_ACTUAL_ID
--#21@CWorkBreakdownStructure.ManageResourceActualDuration GetResourceActualDurationDetails (it reads SELECT_WBS_TASK_RESOURCE_ACTUAL_LIST): an actual duration a resource booked on a task, with the task's name {1} (#22) and WBS, the resource's and the role's names ({0} WBS_TASK_RESOURCE_ACTUAL_ID; as WBS #10@CWorkBreakdownStructure.CheckResourceBookingAllowed gives a role's)
SELECT RA.*, {1} AS TASK_NAME, WD.WBS_ID, U.USER_NAME, G.GROUP_NAME FROM WBS_TASK_RESOURCE_ACTUAL RA JOIN WBS_DETAILS WD ON WD.TASK_ID = RA.TASK_ID LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = RA.LOGIN_NAME LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = RA.GROUP_ID WHERE RA.WBS_TASK_RESOURCE_ACTUAL_ID = {0}
--#5@CWorkBreakdownStructure.NeedAutoManualTaskRule ResourceNames: the users already on the access list of task {0} (LOGIN_NAME; merged with the logins given, a login given twice is refused). The list is read as GetTaskDetails reads it (#210, by task alone: a revision keeps its users), so {1}, the revision, is not needed
SELECT LOGIN_NAME FROM WBS_TASK_USERS WHERE TASK_ID = {0}
--#6@CWorkBreakdownStructure.NeedAutoManualTaskRule Resources: the resources a task revision already has ({0} TASK_ID, {1} TASK_REVNO; TASK_ID and LOGIN_NAME are kept, a login given twice is refused)
SELECT TASK_ID, LOGIN_NAME FROM WBS_TASK_RESOURCE_DUR WHERE TASK_ID = {0} AND TASK_REVNO = {1}
--#10@CWorkBreakdownStructure.GetPlannedProgressAsOn GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS: the planned progress of a task by time on a date: the share of its planned period (PLAN_START_DATE to PLAN_FINISH_DATE) gone by then (0 before its start or with no dates, 100 from its finish on) ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss)
SELECT CASE WHEN T.PLAN_START_DATE IS NULL OR T.PLAN_FINISH_DATE IS NULL OR A.AS_ON < T.PLAN_START_DATE THEN 0 WHEN A.AS_ON >= T.PLAN_FINISH_DATE OR T.PLAN_FINISH_DATE <= T.PLAN_START_DATE THEN 100 ELSE round(100 * extract(epoch FROM A.AS_ON - T.PLAN_START_DATE) / extract(epoch FROM T.PLAN_FINISH_DATE - T.PLAN_START_DATE), 4) END AS PLANNED_PERCENT FROM WBS_DETAILS T CROSS JOIN (SELECT to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS')::timestamp AS AS_ON) A WHERE T.TASK_ID = {0}
--#11@CWorkBreakdownStructure.GetPlannedProgressAsOn GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS: the forecast progress of a task by time on a date: the share of its forecast period (FORECAST_START_DATE to FORECAST_FINISH_DATE) gone by then (0 before its start or with no dates, 100 from its finish on) ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss)
SELECT CASE WHEN T.FORECAST_START_DATE IS NULL OR T.FORECAST_FINISH_DATE IS NULL OR A.AS_ON < T.FORECAST_START_DATE THEN 0 WHEN A.AS_ON >= T.FORECAST_FINISH_DATE OR T.FORECAST_FINISH_DATE <= T.FORECAST_START_DATE THEN 100 ELSE round(100 * extract(epoch FROM A.AS_ON - T.FORECAST_START_DATE) / extract(epoch FROM T.FORECAST_FINISH_DATE - T.FORECAST_START_DATE), 4) END AS FORECAST_PERCENT FROM WBS_DETAILS T CROSS JOIN (SELECT to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS')::timestamp AS AS_ON) A WHERE T.TASK_ID = {0}
--#30220@CWorkBreakdownStructure.GetPlannedProgressAsOn GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS: the early progress of a task by time on a date: the share of its early period (EARLY_START_DATE to EARLY_FINISH_DATE) gone by then (0 before its start or with no dates, 100 from its finish on) ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss)
SELECT CASE WHEN T.EARLY_START_DATE IS NULL OR T.EARLY_FINISH_DATE IS NULL OR A.AS_ON < T.EARLY_START_DATE THEN 0 WHEN A.AS_ON >= T.EARLY_FINISH_DATE OR T.EARLY_FINISH_DATE <= T.EARLY_START_DATE THEN 100 ELSE round(100 * extract(epoch FROM A.AS_ON - T.EARLY_START_DATE) / extract(epoch FROM T.EARLY_FINISH_DATE - T.EARLY_START_DATE), 4) END AS EARLY_PERCENT FROM WBS_DETAILS T CROSS JOIN (SELECT to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS')::timestamp AS AS_ON) A WHERE T.TASK_ID = {0}
--#13@CWorkBreakdownStructure.GetPlannedProgressAsOn GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS: the late progress of a task by time on a date: the share of its late period (LATE_START_DATE to LATE_FINISH_DATE) gone by then (0 before its start or with no dates, 100 from its finish on) ({0} TASK_ID, {1} the date as yyyy/MM/dd HH:mm:ss)
SELECT CASE WHEN T.LATE_START_DATE IS NULL OR T.LATE_FINISH_DATE IS NULL OR A.AS_ON < T.LATE_START_DATE THEN 0 WHEN A.AS_ON >= T.LATE_FINISH_DATE OR T.LATE_FINISH_DATE <= T.LATE_START_DATE THEN 100 ELSE round(100 * extract(epoch FROM A.AS_ON - T.LATE_START_DATE) / extract(epoch FROM T.LATE_FINISH_DATE - T.LATE_START_DATE), 4) END AS LATE_PERCENT FROM WBS_DETAILS T CROSS JOIN (SELECT to_timestamp('{1}', 'YYYY/MM/DD HH24:MI:SS')::timestamp AS AS_ON) A WHERE T.TASK_ID = {0}
--#90@CWorkBreakdownStructure.ValidateUpdateWBS ValidateUpdateWBS: the resources of WBS {0} (WBS_USERS, the users UpdateWBS keeps for a WBS of no project); above 0 a move to another project is refused
SELECT count(*) AS CNT FROM WBS_USERS WHERE WBS_ID = {0}
--#53@CWorkBreakdownStructure.ValidateUpdateWBS ValidateUpdateWBS: how many of the resources given ({1}, their quoted login names) WBS {0} already has (CNT)
SELECT count(*) AS CNT FROM WBS_USERS WHERE WBS_ID = {0} AND LOGIN_NAME IN ({1})
--#65@CWorkBreakdownStructure.ValidateUpdateWBS ValidateUpdateWBS: the project a WBS is given ({0} ORDER_ID) with its START_DATE, END_DATE and its WBS (WBS_ID, NULL when it has none)
SELECT M.ORDER_ID, M.START_DATE, M.END_DATE, (SELECT min(H.WBS_ID) FROM WBS_HEADER H WHERE H.ORDER_ID = M.ORDER_ID) AS WBS_ID FROM ORDER_MASTER M WHERE M.ORDER_ID = {0}
--#104@CWorkBreakdownStructure.ValidateManageRuleCriteria ValidateManageRuleCriteria: the rule {1} of rule set {0} (its RULE_DESCRIPTION labels the criterion; no row when the rule is not of the set)
SELECT RULE_ID, RULE_DESCRIPTION FROM ORDER_RULE WHERE RULE_SET_ID = {0} AND RULE_ID = {1}
--#269 ValidateManageResDistributionDetails (CWorkBreakdownStructure.ManageResourceloadingBulk): the booking of a task whose hours are spread, with its task and budgeted, forecast and actual hours ({0} booking id; as WSA_WI_WBS #269)
SELECT * FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, TASK_ID, GROUP_ID::text AS RESOURCE_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_GROUP_BOOKING
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, 1, TASK_ID, LOGIN_NAME, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#271 ManageResDistributionDetails (CWorkBreakdownStructure.ManageResourceloadingBulk): the booking whose spread is replaced, with its BOOKING_MODE (0 a role, 1 a resource) ({0} booking id; as WSA_WI_WBS #271)
SELECT * FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, TASK_ID, GROUP_ID::text AS RESOURCE_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_GROUP_BOOKING
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, 1, TASK_ID, LOGIN_NAME, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#2056 ManageResDistributionDetails: clears the spread of role booking {0} before its new dates go in
DELETE FROM WBS_TASK_GROUP_BOOKING_DISTRIBUTION WHERE WBS_TASK_GROUP_BOOKING_ID = {0}
--#2057 ManageResDistributionDetails: clears the spread of resource booking {0} before its new dates go in
DELETE FROM WBS_TASK_RESOURCE_BOOKING_DISTRIBUTION WHERE WBS_TASK_RESOURCE_BOOKING_ID = {0}
--#204@CWorkBreakdownStructure.PlanDistribution ManageRuleDescription: the highest serial number of the rules of task {0} that have no parent rule, as MAX_SLNO (a milestone given no description and no parent is named "Rule" and that number plus one)
SELECT max(SL_NO) AS MAX_SLNO FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND PARENT_RULE_ID IS NULL
--#171@CWorkBreakdownStructure.CreateTaskRule CreateTaskRule: the highest serial number of the sub-rules of a parent rule on a task, as SL_NO ({0} TASK_ID, {1} PARENT_RULE_ID; a child row takes it plus one, 1 when there is none)
SELECT max(SL_NO) AS SL_NO FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND PARENT_RULE_ID = {1}
--#4@src.CWorkBreakdownStructure GetProperties_Task (CWorkBreakdownStructure.cs, keyed by its folder: the class key would answer the other pieces' #4): the row of task {0} (CWorkflow.GetProperties reads IS_DOCUMENTTASK and DOC_GENO_KEY, CWorkflow.LogOperation TASK_REVNO and TASK_NAME)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#14@CWorkBreakdownStructure.ManageResourceActualDuration ValidateResourceBookingDuration (SELECT_BOOKINGID_BUDGETEDCOST_EXCLUDE_BUDGETEDCOST_BY_SEARCH): the hours resource {0} is booked for on project {1} (ORDER_RESOURCE_BOOKING; NULL when none; {2}, the task booking being changed, is left out of #17)
SELECT SUM(BUDGETED_DURATION) AS ORDER_BUDGET FROM ORDER_RESOURCE_BOOKING WHERE LOGIN_NAME = '{0}' AND ORDER_ID = {1}
--#15@CWorkBreakdownStructure.ManageResourceActualDuration ValidateResourceBookingDuration (SELECT_BOOKINGID_BUDGETEDCOST_EXCLUDE_GROUP_BUDGETEDCOST): the hours role {0} is booked for on project {1} (ORDER_GROUP_BOOKING; NULL when none; {2} is left out of #16)
SELECT SUM(BUDGETED_DURATION) AS ORDER_BUDGET FROM ORDER_GROUP_BOOKING WHERE GROUP_ID = {0} AND ORDER_ID = {1}
--#16@CWorkBreakdownStructure.ManageResourceActualDuration ValidateResourceBookingDuration (SELECT_GROUP_WISE_WBSBUDGET_SUM): the hours role {0} is booked for on the tasks of project {1}, but task booking {2} (-1 on an add)
SELECT coalesce(SUM(B.BUDGETED_DURATION), 0) AS WBS_BUDGET FROM WBS_TASK_GROUP_BOOKING B JOIN WBS_DETAILS D ON D.TASK_ID = B.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE B.GROUP_ID = {0} AND H.ORDER_ID = {1} AND B.WBS_TASK_GROUP_BOOKING_ID <> {2}
--#17@CWorkBreakdownStructure.ManageResourceActualDuration ValidateResourceBookingDuration (SELECT_RESOURCE_WISE_WBSBUDGET_SUM): the hours resource {0} is booked for on the tasks of project {1}, but task booking {2} (-1 on an add)
SELECT coalesce(SUM(B.BUDGETED_DURATION), 0) AS WBS_BUDGET FROM WBS_TASK_RESOURCE_BOOKING B JOIN WBS_DETAILS D ON D.TASK_ID = B.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE B.LOGIN_NAME = '{0}' AND H.ORDER_ID = {1} AND B.WBS_TASK_RESOURCE_BOOKING_ID <> {2}
--#3@CWorkBreakdownStructure.GetNotification BZ_GET_EMPLOYEE_CONTACT_DETAILS (GetWBSNotificationContents): the mail events a WBS notification is kept for, read back as WBS_NOTIFICATION_EVENTS_MSTR
SELECT NOTIFICATION_EVENT_ID, OBJECT_TYPE FROM WBS_NOTIFICATION_EVENTS_MASTER ORDER BY NOTIFICATION_EVENT_ID
--#5@CWorkBreakdownStructure.GetNotification BZ_GET_NOTIFICATION_CONTENTS (GetWBSNotificationContents): the notification contents of WBS {0}, read back as WBS_NOTIFICATION_CONTENTS
SELECT WBS_ID, MAIL_EVENT, MAIL_SUBJECT, MAIL_MESSAGE FROM WBS_NOTIFICATION_CONTENTS WHERE WBS_ID = {0} ORDER BY MAIL_EVENT
--#203@CWorkBreakdownStructure.PlanDistribution ManageRuleDescription: the descriptions of the sub-rules of parent rule {0} on task {1} (RULE_DESCRIPTION; a new milestone's name is checked against them)
SELECT RULE_DESCRIPTION FROM WBS_TASK_RULES WHERE PARENT_RULE_ID = {0} AND TASK_ID = {1}
--#212@CWorkBreakdownStructure.PlanDistribution ManageRuleDescription: the highest serial number of the sub-rules of parent rule {1} on task {0}, as MAX_SLNO (a milestone given no description is named after the parent and that number plus one)
SELECT max(SL_NO) AS MAX_SLNO FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND PARENT_RULE_ID = {1}
--#60@CWorkBreakdownStructure.PlanDistribution ManageRuleDescription: the progress value type of the rule set of rule {0} (ORDER_RULE_SET_MSTR.PROGRESS_VALUE_TYPE: 1 percentage, 2 quantity, as the caller appends " - Earned Percentage" or " - Earned Quantity"); no row for a rule of no set
SELECT S.PROGRESS_VALUE_TYPE FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE R.RULE_ID = {0}
--#205@CWorkBreakdownStructure.CreateTaskRule CreateTaskRule: the date of parent rule {0} that a milestone under it with no actual finish date takes (its forecast, else its plan finish, else now, as FORCAST_PLAN_CURRENT_DATE; the caller keeps the earlier of it and now)
SELECT coalesce(R.FORECAST_FINISH_DATE, R.PLAN_FINISH_DATE, now()) AS FORCAST_PLAN_CURRENT_DATE FROM ORDER_RULE R WHERE R.RULE_ID = {0}
--#1197@CWorkBreakdownStructure.CreateTaskRule CreateTaskRule, when a rule is given an actual date: the task starts at the first actual date of its rules ({0} TASK_ID)
UPDATE WBS_DETAILS SET ACT_START_DATE = (SELECT min(R.ACT_FINISH_DATE) FROM WBS_TASK_RULES R WHERE R.TASK_ID = {0}) WHERE TASK_ID = {0}
--#1213@CWorkBreakdownStructure.CreateTaskRule and finishes at the last of them once every rule of the task has one ({0} TASK_ID)
UPDATE WBS_DETAILS SET ACT_FINISH_DATE = CASE WHEN EXISTS (SELECT 1 FROM WBS_TASK_RULES R WHERE R.TASK_ID = {0} AND R.ACT_FINISH_DATE IS NULL) THEN NULL ELSE (SELECT max(R.ACT_FINISH_DATE) FROM WBS_TASK_RULES R WHERE R.TASK_ID = {0}) END WHERE TASK_ID = {0}
--#112@CDocument.Revise Revise of a released or obsolete document: the tasks the document {0} is linked to, whose work the revision opens again (TASK_ID and STATUS are read)
SELECT W.TASK_ID, W.STATUS FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE O.OBJECT_ID = {0} AND O.OBJECT_TYPE = 0
