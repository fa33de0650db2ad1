--#125@CTimeSheet.ValidateTimeRequest ValidateTimeRequest: the project (ORDER_ID) of task {0}, which must be the request's
SELECT ORDER_ID FROM WBS_DETAILS WHERE TASK_ID = {0}
--#16 GetWBSDetailsOnTaskRedirect: the project (order) of a task ({0} task id)
SELECT TASK_ID, ORDER_ID FROM WBS_DETAILS WHERE TASK_ID = {0}
--#20 WBS_GetFieldsinWBSTaskRules: custom property fields that hold values on the task rules of a WBS ({0} WBS id, {1} task id condition)
SELECT DISTINCT CCM.FIELD_NAME FROM WBS_TASK_RULES WF INNER JOIN WBS_DETAILS WD ON WD.TASK_ID = WF.TASK_ID INNER JOIN CUSTOM_PROPERTY_DETAILS CPD ON CPD.OBJECT_TYPE = 611 AND CPD.OBJECT_ID = WF.WBS_TASK_RULE_ID INNER JOIN CUSTOM_CHAR_MSTR CCM ON CCM.CHAR_ID = CPD.CHAR_ID WHERE WD.WBS_ID = {0} {1} AND CCM.FIELD_NAME IS NOT NULL
--#21 WBS_GetTaskRulesList: the task rules of a WBS ({0} WBS id, {1} task id condition, {2} filter, {3} extra fields)
SELECT WF.WBS_TASK_RULE_ID, WF.TASK_ID, WF.TASK_REV_NO, WD.TASK_NAME, WF.RULE_ID, WF.RULE_TYPE, WF.RULE_DESCRIPTION, WF.PARENT_RULE_ID, WF.PLAN_START_DATE, WF.PLAN_FINISH_DATE, WF.ACT_START_DATE, WF.ACT_FINISH_DATE {3} FROM WBS_TASK_RULES WF INNER JOIN WBS_DETAILS WD ON WD.TASK_ID = WF.TASK_ID AND WD.TASK_REVNO = WF.TASK_REV_NO WHERE WD.WBS_ID = {0} {1} {2}
--#1@CWorkBreakdownStructure.RemoveWBS a WBS with the manager and progress basis of its project ({0} WBS_ID, filled or bound; ValidateRemoveWBS reads PROJECT_MANAGER, the task roll-up CALC_PROGRESS_BASED_ON, RemoveWBS keeps the header columns with FilterFields)
SELECT * FROM (SELECT H.*, O.PROJECT_MANAGER, O.CALC_PROGRESS_BASED_ON FROM WBS_HEADER H LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W WHERE W.WBS_ID = {0}::int
--#54@CWorkBreakdownStructure.RemoveWBS the time booked on the tasks of a WBS, which keeps it from being removed ({0} WBS_ID; CNT is read)
SELECT count(*) AS CNT FROM TSHT_TIME_LOGS L JOIN WBS_DETAILS D ON D.TASK_ID = L.TASK_ID WHERE D.WBS_ID = {0}
--#2040 removes a WBS: its users, its last access and its header ({0} WBS_ID; the header row was kept in WBS_HEADER_DEL before)
DELETE FROM WBS_USERS WHERE WBS_ID = {0}; DELETE FROM WBS_ACCESS WHERE WBS_ID = {0}; DELETE FROM WBS_HEADER WHERE WBS_ID = {0}
--#2005 removes the stage-gate rules of the tasks of a WBS ({0} WBS_ID)
DELETE FROM WBS_TASK_RULES WHERE TASK_ID IN (SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0})
--#2048 reverts the exchange sponsorships of a WBS that is removed ({0} WBS_ID)
DELETE FROM WBS_XSPONSORSHIPS WHERE WBS_ID = {0}
--#45 the tasks of a WBS ({0} WBS_ID; RemoveWBS keeps TASK_ID, TASK_NAME, TASK_LEVEL)
SELECT * FROM WBS_DETAILS WHERE WBS_ID = {0}
--#30234@CWorkBreakdownStructure.CalculatePercentageProgress GET_TASK_DETAIL: a task ({0} TASK_ID; FindParentRule keeps PROGRESS_VALUE_TYPE)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#30233@CWorkBreakdownStructure.CalculatePercentageProgress GET_RULE_WITH_ACT_FIN_DT: the first rule of a task still open at an actual date ({0} TASK_ID, {1} the date, bound)
SELECT RULE_ID, RULE_DESCRIPTION FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND coalesce(PARENT_RULE_ID, 0) = 0
AND (ACT_FINISH_DATE IS NULL OR ACT_FINISH_DATE >= to_timestamp({1}, 'YYYY/MM/DD HH24:MI:SS.MS')) ORDER BY SL_NO LIMIT 1
--#30232@CWorkBreakdownStructure.CalculatePercentageProgress GET_RULE_COUNT_FORKEYWORD: the sub-rules of a rule named with the keyword ({0} TASK_ID, {1} PARENT_RULE_ID, {2} keyword; CNT is read)
SELECT count(*) AS CNT FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND PARENT_RULE_ID = {1} AND RULE_DESCRIPTION LIKE '%{2}%'
--#30230@CWorkBreakdownStructure.CalculatePercentageProgress GET_PARENT_COUNT: the child tasks of a task ({0} TASK_ID, bound; CNT is read)
SELECT count(*) AS CNT FROM WBS_DETAILS WHERE PARENT_ID = {0}::int
--#30231@CWorkBreakdownStructure.CalculatePercentageProgress GET_TASK_DETAILS: a task ({0} TASK_ID, bound; the callers keep PROGRESS_VALUE_TYPE, BUDGETED_QUANTITY, CONTRIBUTION_TOWARDS, WBS_ID)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}::int
--#30229@CWorkBreakdownStructure.CalculatePercentageProgress GET_CUMULATIVE_PERFORMANCE_QTY: the quantity earned by the closed rules of a task ({0} TASK_ID, bound; EARNED_VALUE is read)
SELECT coalesce(sum(EARNED_VALUE), 0) AS EARNED_VALUE FROM WBS_TASK_RULES WHERE TASK_ID = {0}::int AND ACT_FINISH_DATE IS NOT NULL
--#9@CWorkBreakdownStructure.CalculatePercentageProgress DELETE_MANUAL_BALANCE: the balances of a task entered by hand, which a progress calculation replaces ({0} TASK_ID)
DELETE FROM WBS_TASK_BALANCE WHERE TASK_ID = {0} AND IS_MANUAL = 1
--#2@CWorkBreakdownStructure.CalculatePercentageProgress CLEAR_CLIENT_OVERRIDE: the balances of a task entered by hand once its progress is calculated ({0} TASK_ID)
DELETE FROM WBS_TASK_BALANCE WHERE TASK_ID = {0} AND IS_MANUAL = 1
--#13@CWorkBreakdownStructure.CalculatePercentageProgress GET_REMAINING_DURATION: the remaining duration of a task before it is worked out again ({0} TASK_ID, bound)
SELECT TASK_ID, REMAINING_DURATION FROM WBS_DETAILS WHERE TASK_ID = {0}::int
--#13@CWorkBreakdownStructure.ValidateUpdateTask GetWFDetailsByID: the new parent of a task being updated, whose system and part node the task must share ({0} the parent TASK_ID, bound; no row: message 49)
SELECT TASK_ID, AREACODE_ID, SYSTEM_ID, PART_GENO_KEY, WF_TEAM_ID, IS_DOCUMENTTASK FROM WBS_DETAILS WHERE TASK_ID = {0}::int
--#3@CWorkBreakdownStructure.CalculatePercentageProgress CLEAR_DURATION_BALANCE_BEFORECAL: the worked-out balances of a task ({0} TASK_ID, bound)
DELETE FROM WBS_TASK_BALANCE WHERE TASK_ID = {0}::int AND IS_MANUAL = 0
--#10@CWorkBreakdownStructure.CalculatePercentageProgress DELETE_REMAINING_DURATION: clears the remaining duration of a task ({0} TASK_ID, bound)
UPDATE WBS_DETAILS SET REMAINING_DURATION = NULL WHERE TASK_ID = {0}::int
--#11@CWorkBreakdownStructure.CalculatePercentageProgress GET_CREATED_AT_WHEREDATES: the condition that picks the task out of its WBS ({0} TASK_ID)
D.TASK_ID = {0}
--#17@CWorkBreakdownStructure.CalculatePercentageProgress POPULATE_REMAINING_DURATION: the remaining duration of tasks of a WBS, their budgeted duration less the percentage their closed rules reached ({0} WBS_ID, {1} condition)
UPDATE WBS_DETAILS D SET REMAINING_DURATION = round(coalesce(D.BUDGETED_DURATION, 0) * (100 - coalesce((SELECT max(R.COMPLETION_PERCENTAGE) FROM WBS_TASK_RULES R
WHERE R.TASK_ID = D.TASK_ID AND R.ACT_FINISH_DATE IS NOT NULL), 0)) / 100, 4) WHERE D.WBS_ID = {0} AND {1}
--#1@CWorkBreakdownStructure.CalculatePercentageProgress CLEAR_BALANCE_BEFORE_ROLLUP: the balances of a summary task before its children are rolled up ({0} TASK_ID, bound)
DELETE FROM WBS_TASK_BALANCE WHERE TASK_ID = {0}::int
--#18@CWorkBreakdownStructure.CalculatePercentageProgress RE_CALC_DURTN_PERCENT_PROG_BEFORE_ROLLUP: the remaining duration of a summary task from its children ({0} TASK_ID, bound)
UPDATE WBS_DETAILS SET REMAINING_DURATION = (SELECT sum(C.REMAINING_DURATION) FROM WBS_DETAILS C WHERE C.PARENT_ID = {0}::int) WHERE TASK_ID = {0}::int
--#267@CWorkBreakdownStructure.ManageResourceLoading ManageResourceLoading: a task with the project of its WBS ({0} TASK_ID; ORDER_ID is kept)
SELECT * FROM (SELECT D.TASK_ID, D.TASK_NAME, D.WBS_ID, D.TASK_REVNO, H.ORDER_ID FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID) T WHERE T.TASK_ID = {0}
--#271@CWorkBreakdownStructure.ManageResourceLoading ManageResourceLoading: a role (BOOKING_MODE 0) or resource (1) booking of a task ({0} booking id)
SELECT * FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, TASK_ID, GROUP_ID::text AS RESOURCE_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_GROUP_BOOKING
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, 1, TASK_ID, LOGIN_NAME, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#2054@CWorkBreakdownStructure.ManageResourceLoading ManageResourceLoading: removes a role booking of a task and its spread ({0} booking id)
DELETE FROM WBS_TASK_GROUP_BOOKING_DISTRIBUTION WHERE WBS_TASK_GROUP_BOOKING_ID = {0}; DELETE FROM WBS_TASK_GROUP_BOOKING WHERE WBS_TASK_GROUP_BOOKING_ID = {0}
--#277@CWorkBreakdownStructure.ManageResourceLoading ManageResourceLoading: the other role bookings of the task, once one is removed (none left: the task books no resources) ({0} the removed booking, {1} TASK_ID)
SELECT * FROM WBS_TASK_GROUP_BOOKING WHERE WBS_TASK_GROUP_BOOKING_ID <> {0} AND TASK_ID = {1}
--#1145@CWorkBreakdownStructure.ManageResourceLoading ManageResourceLoading: changes a role booking of a task ({0} SET list, {1} booking id)
UPDATE WBS_TASK_GROUP_BOOKING SET {0} WHERE WBS_TASK_GROUP_BOOKING_ID = {1}
--#2055@CWorkBreakdownStructure.ManageResourceLoading ManageResourceLoading: removes a resource booking of a task and its spread ({0} booking id)
DELETE FROM WBS_TASK_RESOURCE_BOOKING_DISTRIBUTION WHERE WBS_TASK_RESOURCE_BOOKING_ID = {0}; DELETE FROM WBS_TASK_RESOURCE_BOOKING WHERE WBS_TASK_RESOURCE_BOOKING_ID = {0}
--#278@CWorkBreakdownStructure.ManageResourceLoading ManageResourceLoading: the other resource bookings of the task, once one is removed ({0} the removed booking, {1} TASK_ID)
SELECT * FROM WBS_TASK_RESOURCE_BOOKING WHERE WBS_TASK_RESOURCE_BOOKING_ID <> {0} AND TASK_ID = {1}
--#1146@CWorkBreakdownStructure.ManageResourceLoading ManageResourceLoading: changes a resource booking of a task ({0} SET list, {1} booking id)
UPDATE WBS_TASK_RESOURCE_BOOKING SET {0} WHERE WBS_TASK_RESOURCE_BOOKING_ID = {1}
--#15 a task with the codes and names of the levels above it ({0} TASK_ID; ManageTaskLevel keeps PARENT_ID, TASK_NAME, WBS_CODE of the task, and LEVEL_CODE_n, LEVEL_DESC_n of its parent)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#1003 sets the level codes and names of a task ({0} SET list, {1} TASK_ID)
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#1@CWorkBreakdownStructure.ValidateUpdateTask GetTaskDetails: a task before ManageTask/UpdateTask changes it ({0} TASK_ID, bound; FilterFields keeps the columns checked; TASK_STATUS is its STATUS, DOC_GENO/PART_GENO the names of its document and part nodes, WF_TEAM_NAME its workflow team; ORDER_ID, START_DATE, END_DATE are those of the project of its WBS, which the checks compare the task's dates with)
SELECT * FROM (SELECT (jsonb_populate_record(D, jsonb_build_object('order_id', H.ORDER_ID, 'start_date', O.START_DATE, 'end_date', O.END_DATE))).*, D.STATUS AS TASK_STATUS, (SELECT G.LEVEL_DESCRIPTION FROM GENEALOGY G WHERE G.GENO_KEY = D.DOC_GENO_KEY) AS DOC_GENO, (SELECT G.LEVEL_DESCRIPTION FROM GENEALOGY G WHERE G.GENO_KEY = D.PART_GENO_KEY) AS PART_GENO, D.ORGIN_NAME_CODE AS ORIGIN_NAME, (SELECT F.WF_TEAM_NAME FROM WF_TEAM_MST F WHERE F.WF_TEAM_ID = D.WF_TEAM_ID) AS WF_TEAM_NAME FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) T WHERE T.TASK_ID = {0}::int
--#7@CWorkBreakdownStructure.CheckResourceBookingAllowed GetOrderInfoByWbsTaskId: the project of a task's WBS and whether it is confidential ({0} TASK_ID, bound; FilterFields keeps IS_CONFIDENTIAL, ORDER_ID)
SELECT * FROM (SELECT D.TASK_ID, O.ORDER_ID, O.IS_CONFIDENTIAL FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) T WHERE T.TASK_ID = {0}::int
--#243@CWorkBreakdownStructure_UpdateTask fragment of #1066: the summary task above task {0}, as WORKBREAKDOWNSTRUCTURE #243
SELECT PARENT_ID FROM WBS_DETAILS WHERE TASK_ID = {0}
--#1066@CWorkBreakdownStructure_UpdateTask after a task's dates changed: the summary tasks of WBS {0} named by fragment {1} take the span of their child tasks' plan and forecast dates, as WORKBREAKDOWNSTRUCTURE #1066
UPDATE WBS_DETAILS P SET PLAN_START_DATE = C.PLAN_START_DATE, PLAN_FINISH_DATE = C.PLAN_FINISH_DATE, FORECAST_START_DATE = C.FORECAST_START_DATE, FORECAST_FINISH_DATE = C.FORECAST_FINISH_DATE
FROM (SELECT PARENT_ID, min(PLAN_START_DATE) AS PLAN_START_DATE, max(PLAN_FINISH_DATE) AS PLAN_FINISH_DATE, min(FORECAST_START_DATE) AS FORECAST_START_DATE, max(FORECAST_FINISH_DATE) AS FORECAST_FINISH_DATE
FROM WBS_DETAILS WHERE WBS_ID = {0} GROUP BY PARENT_ID) C WHERE P.WBS_ID = {0} AND P.TASK_ID = C.PARENT_ID AND P.TASK_ID IN ({1})
--#395 GetSmartScheduledTaskList: the tasks of WBS {0} with their schedule (plan, forecast, early and late dates, float, constraints, auto-schedule mode, predecessor task ids); {1} is the caller's filter condition (" AND (...)" or empty)
SELECT * FROM (SELECT D.WBS_ID, D.TASK_ID, D.TASK_NAME, D.SLNO, D.PARENT_ID, D.TASK_LEVEL, D.IS_SUMMARY, D.STATUS, D.BUDGETED_DURATION, D.REMAINING_DURATION, D.PERCENT_COMPLETED,
    D.PLAN_START_DATE, D.PLAN_FINISH_DATE, D.FORECAST_START_DATE, D.FORECAST_FINISH_DATE, D.ACT_START_DATE, D.ACT_FINISH_DATE,
    D.EARLY_START_DATE, D.EARLY_FINISH_DATE, D.LATE_START_DATE, D.LATE_FINISH_DATE, D.TOTAL_FLOAT, D.CONSTRAINT_TYPE, D.CONSTRAINT_DATE,
    D.CONSTRAINT_START, D.CONSTRAINT_FINISH, D.AUTO_SCHEDULE_ENABLED, D.CALENDAR_ID,
    (SELECT string_agg(L.PRE_TASK_ID::varchar, ',' ORDER BY L.PRE_TASK_ID) FROM TASK_LINKED_WBS_DTL L WHERE L.TASK_ID = D.TASK_ID) AS PREDECESSOR_TASKS
FROM WBS_DETAILS D) T
WHERE T.WBS_ID = {0} {1}
ORDER BY T.SLNO
--#4@CWorkBreakdownStructure a task with the status of its WBS ({0} TASK_ID, filled or bound; the callers keep what they read with FilterFields: TASK_ID, STATUS, TASK_NAME, WBS_ID, IS_SUMMARY, WBS_STATUS, PERCENT_COMPLETED, TASK_LEVEL, TASK_REVNO, IS_DOCUMENTTASK, DOC_GENO_KEY, the dates)
SELECT * FROM (SELECT D.*, H.STATUS AS WBS_STATUS FROM WBS_DETAILS D LEFT JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID) T WHERE T.TASK_ID = {0}::int
--#5@CWorkBreakdownStructure.ValidateTaskScheduleAndStartWorkflow ValidateTaskScheduleAndStartWorkflow: a task with its project (ORDER_ID, the project's END_DATE and MIN_RULE_DATE_AS_SCH_START), its WBS, status (TASK_STATUS), name (OBJECT_NUMBER), plan dates and IS_SUMMARY ({0} TASK_ID)
SELECT * FROM (SELECT D.TASK_ID, H.ORDER_ID, M.END_DATE, D.WBS_ID, D.STATUS AS TASK_STATUS, D.TASK_NAME AS OBJECT_NUMBER, M.MIN_RULE_DATE_AS_SCH_START,
D.PLAN_START_DATE, D.PLAN_FINISH_DATE, D.IS_SUMMARY FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID LEFT JOIN ORDER_MASTER M ON M.ORDER_ID = H.ORDER_ID) T WHERE T.TASK_ID = {0}::int
--#78 ValidateReviseTask: the task to revise with its children, in its WBS ({0} TASK_ID, {1} WBS_ID; TASK_ID, TASK_NAME, WBS_ID are read; the tasks below it are found level by level through #72)
SELECT TASK_ID, TASK_NAME, WBS_ID, STATUS FROM WBS_DETAILS WHERE TASK_ID = {0}::int AND WBS_ID = {1}::int
--#94 ValidateReviseTask when the whole WBS is revised: the top tasks of the WBS ({0} TASK_ID, {1} WBS_ID; TASK_ID, TASK_NAME, WBS_ID are read)
SELECT TASK_ID, TASK_NAME, WBS_ID, STATUS FROM WBS_DETAILS WHERE WBS_ID = {1}::int AND COALESCE(PARENT_ID, 0) = 0 ORDER BY SLNO
--#72 ValidateReviseTask: the tasks one level below a task ({0} TASK_ID; TASK_ID is read)
SELECT TASK_ID FROM WBS_DETAILS WHERE PARENT_ID = {0}::int ORDER BY SLNO
--#51 ValidateReviseTask: the objects linked to a task ({0} TASK_ID; OBJECT_TYPE, OBJECT_ID are kept)
SELECT OBJECT_TYPE, OBJECT_ID, LINK_TYPE FROM WBS_OBJECTS WHERE TASK_ID = {0}::int
--#68 ValidateReviseTask: transmittals not yet released that carry a document linked to a task ({0} TASK_ID; a row blocks the revision)
SELECT DISTINCT T.TRANS_ID FROM TRANSMITTAL_MST T JOIN TRANSMITTAL_DETAILS D ON D.TRANS_ID = T.TRANS_ID
JOIN WBS_OBJECTS O ON O.OBJECT_ID = D.IDOC_ID AND O.OBJECT_TYPE = 0 WHERE O.TASK_ID = {0}::int AND T.RELEASED_ON IS NULL AND T.IS_DELETED = 0
--#69 ValidateReviseTask: the files of the documents linked to a task that are checked out ({0} TASK_ID; CNT is read)
SELECT COUNT(*) AS CNT FROM WBS_OBJECTS O JOIN DOC_INFO D ON D.IDOC_ID = O.OBJECT_ID JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID
WHERE O.TASK_ID = {0}::int AND O.OBJECT_TYPE = 0 AND F.IS_CHECKEDOUT = 1
--#1200 UpdateEarlyDates: the tasks of WBS {0} take the early dates staged in #WBS_DETAILS2 (a row for each link of a task, all with the same dates)
UPDATE WBS_DETAILS D SET EARLY_START_DATE = T.EARLY_START_DATE, EARLY_FINISH_DATE = T.EARLY_FINISH_DATE
FROM (SELECT DISTINCT ON (TASK_ID) TASK_ID, EARLY_START_DATE, EARLY_FINISH_DATE FROM WBS_DETAILS2) T WHERE T.TASK_ID = D.TASK_ID AND D.WBS_ID = {0}
--#36@CWorkBreakdownStructure.UpdateLateDates the deepest task level of WBS {0} (TASK_LEVEL is read)
SELECT max(TASK_LEVEL) AS TASK_LEVEL FROM WBS_DETAILS WHERE WBS_ID = {0}
--#1201 UpdateEarlyDates: the summary tasks at level {1} of WBS {2} take the span of the early dates of the tasks under them ({0} 1, the early dates)
UPDATE WBS_DETAILS P SET EARLY_START_DATE = C.EARLY_START_DATE, EARLY_FINISH_DATE = C.EARLY_FINISH_DATE
FROM (SELECT PARENT_ID, min(EARLY_START_DATE) AS EARLY_START_DATE, max(EARLY_FINISH_DATE) AS EARLY_FINISH_DATE FROM WBS_DETAILS WHERE WBS_ID = {2} GROUP BY PARENT_ID) C
WHERE P.WBS_ID = {2} AND P.TASK_ID = C.PARENT_ID AND P.TASK_LEVEL = {1} AND {0} = 1
--#399 GetAllWBSLevels: the summary tasks of WBS {0} with their forecast dates and calendar (UpdateCriticalPath adds BUDGETED_DURATION and PROCESS_CODE)
SELECT TASK_ID, WBS_ID, TASK_LEVEL, FORECAST_START_DATE, FORECAST_FINISH_DATE, TASK_CALENDAR_ID FROM WBS_DETAILS WHERE WBS_ID = {0} AND IS_SUMMARY = 1
--#1202 UpdateSummaryDuration: the summary tasks of WBS {0} take the durations staged in #WBS_DETAILS3 (the rows stamped with PROCESS_CODE)
UPDATE WBS_DETAILS D SET BUDGETED_DURATION = T.BUDGETED_DURATION FROM WBS_DETAILS3 T WHERE T.TASK_ID = D.TASK_ID AND D.WBS_ID = {0} AND coalesce(T.PROCESS_CODE, '') <> ''
--#1203 UpdateLateDates: the tasks of WBS {0} take the late dates staged in #WBS_DETAILS4 (a row for each link of a task, all with the same dates)
UPDATE WBS_DETAILS D SET LATE_START_DATE = T.LATE_START_DATE, LATE_FINISH_DATE = T.LATE_FINISH_DATE
FROM (SELECT DISTINCT ON (TASK_ID) TASK_ID, LATE_START_DATE, LATE_FINISH_DATE FROM WBS_DETAILS4) T WHERE T.TASK_ID = D.TASK_ID AND D.WBS_ID = {0}
--#1204 UpdateLateDates: the summary tasks of WBS {0} lose their late dates before the tasks under them roll up into them
UPDATE WBS_DETAILS SET LATE_START_DATE = NULL, LATE_FINISH_DATE = NULL WHERE WBS_ID = {0} AND IS_SUMMARY = 1 AND TASK_ID NOT IN (SELECT TASK_ID FROM WBS_DETAILS4)
--#1205 UpdateLateDates: the summary tasks at level {1} of WBS {2} take the span of the late dates of the tasks under them ({0} 1, the late dates)
UPDATE WBS_DETAILS P SET LATE_START_DATE = C.LATE_START_DATE, LATE_FINISH_DATE = C.LATE_FINISH_DATE
FROM (SELECT PARENT_ID, min(LATE_START_DATE) AS LATE_START_DATE, max(LATE_FINISH_DATE) AS LATE_FINISH_DATE FROM WBS_DETAILS WHERE WBS_ID = {2} GROUP BY PARENT_ID) C
WHERE P.WBS_ID = {2} AND P.TASK_ID = C.PARENT_ID AND P.TASK_LEVEL = {1} AND {0} = 1
--#1218 UpdateLateDates: the tasks of WBS {0} with no late dates have no total float
UPDATE WBS_DETAILS SET TOTAL_FLOAT = NULL WHERE WBS_ID = {0} AND LATE_START_DATE IS NULL AND LATE_FINISH_DATE IS NULL
--#1206 UpdateLateDates: the late dates of WBS {0} are saved; the staging table #WBS_DETAILS4 goes
DROP TABLE IF EXISTS pg_temp.WBS_DETAILS4
--#400 GetAllWBSTasks: the tasks of WBS {0} with their early, late and actual dates (UpdateLateDates adds PRIORITY, TOTAL_FLOAT and PROCESS_CODE)
SELECT TASK_ID, WBS_ID, EARLY_START_DATE, EARLY_FINISH_DATE, LATE_START_DATE, LATE_FINISH_DATE, ACT_FINISH_DATE, TASK_CALENDAR_ID FROM WBS_DETAILS WHERE WBS_ID = {0} ORDER BY SLNO
--#1207 UpdateTotalFloat: the tasks of WBS {0} take the total float and priority staged in #WBS_DETAILS5 (the rows stamped with PROCESS_CODE)
UPDATE WBS_DETAILS D SET TOTAL_FLOAT = T.TOTAL_FLOAT, PRIORITY = T.PRIORITY FROM WBS_DETAILS5 T WHERE T.TASK_ID = D.TASK_ID AND D.WBS_ID = {0} AND coalesce(T.PROCESS_CODE, '') <> ''
--#1133 ManageTaskLevel (move, or a renamed task): sets the level code and name of task {1} at its own level ({0} SET list) on the task and on the tasks under it, which carry it
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID IN (WITH RECURSIVE T AS (SELECT TASK_ID FROM WBS_DETAILS WHERE TASK_ID = {1} UNION ALL SELECT D.TASK_ID FROM WBS_DETAILS D JOIN T ON D.PARENT_ID = T.TASK_ID) SELECT TASK_ID FROM T)
--#66 UpdateTask: the documents linked to task {0} (WBS_OBJECTS of object type 0, a document; the caller keeps OBJECT_ID with FilterFields)
SELECT * FROM (SELECT O.TASK_ID, O.TASK_REV_NO, O.OBJECT_ID, O.OBJECT_TYPE, O.LINK_TYPE FROM WBS_OBJECTS O WHERE O.TASK_ID = {0}::int AND O.OBJECT_TYPE = 0) O
--#1156@CWorkBreakdownStructure.CalculatePercentageProgress the progress of a task whose progress is entered by its user (PROGRESS_VALUE_TYPE 3): the completion percentage its rules with an actual finish reached ({0} WBS_ID, {1} condition)
UPDATE WBS_DETAILS D SET PERCENT_COMPLETED = coalesce((SELECT max(R.COMPLETION_PERCENTAGE) FROM WBS_TASK_RULES R
WHERE R.TASK_ID = D.TASK_ID AND R.TASK_REV_NO = coalesce(D.TASK_REVNO, 0) AND R.ACT_FINISH_DATE IS NOT NULL), 0) WHERE D.WBS_ID = {0} AND {1}
--#1159@CWorkBreakdownStructure.CalculatePercentageProgress the actual quantity of that task from its progress and budgeted quantity ({0} TASK_ID, bound)
UPDATE WBS_DETAILS SET ACTUAL_QUANTITY = round(coalesce(BUDGETED_QUANTITY, 0) * coalesce(PERCENT_COMPLETED, 0) / 100, 4) WHERE TASK_ID = {0}::int
--#1157@CWorkBreakdownStructure.CalculatePercentageProgress the planned and earned quantities of the rules of that task: each rule's share of the budgeted quantity, earned once the rule has an actual finish ({0} TASK_ID, bound)
UPDATE WBS_TASK_RULES R SET PLANNED_VALUE = round(coalesce(D.BUDGETED_QUANTITY, 0) * coalesce(R.COMPLETION_PERCENTAGE, 0) / 100, 4),
       EARNED_VALUE = CASE WHEN R.ACT_FINISH_DATE IS NULL THEN 0 ELSE round(coalesce(D.BUDGETED_QUANTITY, 0) * coalesce(R.COMPLETION_PERCENTAGE, 0) / 100, 4) END
FROM WBS_DETAILS D WHERE D.TASK_ID = R.TASK_ID AND R.TASK_REV_NO = coalesce(D.TASK_REVNO, 0) AND R.TASK_ID = {0}::int
--#1158@CWorkBreakdownStructure.CalculatePercentageProgress the balance of that task today: its budgeted quantity less its actual quantity, worked out (IS_MANUAL 0) ({0} WBS_ID, {1} condition)
INSERT INTO WBS_TASK_BALANCE (TASK_ID, AS_ON_DATE, BALANCE, IS_MANUAL)
SELECT D.TASK_ID, getdate(), coalesce(D.BUDGETED_QUANTITY, 0) - coalesce(D.ACTUAL_QUANTITY, 0), 0 FROM WBS_DETAILS D WHERE D.WBS_ID = {0} AND {1}
--#2062@CWorkBreakdownStructure.ManageRoleActualDuration removes an actual duration booked on a task by role ({0} WBS_TASK_GROUP_ACTUAL_ID)
DELETE FROM WBS_TASK_GROUP_ACTUAL WHERE WBS_TASK_GROUP_ACTUAL_ID = {0}
--#1154@CWorkBreakdownStructure.ManageRoleActualDuration changes an actual duration booked on a task by role ({0} the SET list, {1} WBS_TASK_GROUP_ACTUAL_ID)
UPDATE WBS_TASK_GROUP_ACTUAL SET {0} WHERE WBS_TASK_GROUP_ACTUAL_ID = {1}
--#1@CWorkBreakdownStructure.ValidateManageResourceActualDuration WBS_TASK_PARENT_PROJECTS: the project of a task ({0} TASK_ID; ORDER_ID is kept)
SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = (SELECT WBS_ID FROM WBS_DETAILS WHERE TASK_ID = {0})
--#2@CWorkBreakdownStructure.ValidateManageResourceActualDuration WBS_TASK_RESOURCE_LIST_FOR_EXPORT: the actual durations booked on a task by resource ({0} TASK_ID; rows picked by WBS_TASK_RESOURCE_ACTUAL_ID, ACTIVITY_ID, DISCIPLINE_CODE, GROUP_ID, BOOKING_CODE_ID read)
SELECT * FROM WBS_TASK_RESOURCE_ACTUAL WHERE TASK_ID = {0}
--#28@CWorkBreakdownStructure.GetChildTaskList GetTaskCorrespondenceDetails (CORRESPONDENCE_DETAILS of GetTaskDetails): the correspondence attached to task {0}
SELECT * FROM TASK_CORRESPONDENCE WHERE TASK_ID = {0} ORDER BY CORR_ID
--#2024@CWorkBreakdownStructure.ValidateTaskScheduleAndStartWorkflow RemoveTaskLinking, CLEAR_ALL_PREDECESSORS: removes every predecessor of task {0} (TASK_LINKED_WBS_DTL, where TaskLinking adds them)
DELETE FROM TASK_LINKED_WBS_DTL WHERE TASK_ID = {0}
--#2019@CWorkBreakdownStructure.ValidateTaskScheduleAndStartWorkflow RemoveTaskLinking: removes predecessor {1} (PRE_TASK_ID) of task {0}
DELETE FROM TASK_LINKED_WBS_DTL WHERE TASK_ID = {0} AND PRE_TASK_ID = {1}
--#2016@CWorkBreakdownStructure.ValidateReviseTask RemoveTaskResource: removes login {1} from the access list of task {0} (WBS_TASK_USERS, TASK_ACCESS_RESOURCE of GetTaskResourceDetails)
DELETE FROM WBS_TASK_USERS WHERE TASK_ID = {0} AND LOGIN_NAME = {1}
--#2017@CWorkBreakdownStructure.ValidateReviseTask RemoveTaskResource: removes login {1} from the resources of task {0} at its revision (WBS_TASK_RESOURCE_DUR, a row per role of the user, as AddTaskResource writes them; TASK_RESOURCE of GetTaskResourceDetails)
DELETE FROM WBS_TASK_RESOURCE_DUR WHERE TASK_ID = {0}::int AND LOGIN_NAME = {1} AND TASK_REVNO = (SELECT coalesce(TASK_REVNO, 0) FROM WBS_DETAILS WHERE TASK_ID = {0}::int)
--#1117 AddTaskResource, RemoveTaskResource, once a task's resources changed: its budgeted duration is the sum of their durations at its revision (the man-hours UpdateTask prices with the project's MAN_HOUR_RATE) and its outstanding duration that less its actual duration, not below 0, as UpdateTask keeps it ({0} TASK_ID, bound)
UPDATE WBS_DETAILS D SET (BUDGETED_DURATION, OUTSTANDING_DURATION) = (SELECT R.DURATION, greatest(R.DURATION - coalesce(D.ACTUAL_DURATION, 0), 0)
FROM (SELECT coalesce(sum(U.DURATION), 0) AS DURATION FROM WBS_TASK_RESOURCE_DUR U WHERE U.TASK_ID = D.TASK_ID AND U.TASK_REVNO = coalesce(D.TASK_REVNO, 0)) R) WHERE D.TASK_ID = {0}::int
--#1125 AddTaskResource, RemoveTaskResource, then: its budgeted cost is the sum of its resources' durations times the man-hour rate of its project, as PasteTask works it out for a copied task's resources (none found: 0) ({0} TASK_ID, bound)
UPDATE WBS_DETAILS D SET BUDGETED_COST = (SELECT coalesce(sum(U.DURATION), 0) FROM WBS_TASK_RESOURCE_DUR U WHERE U.TASK_ID = D.TASK_ID AND U.TASK_REVNO = coalesce(D.TASK_REVNO, 0))
* coalesce((SELECT O.MAN_HOUR_RATE FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE H.WBS_ID = D.WBS_ID), 0) WHERE D.TASK_ID = {0}::int
--#26@CWorkBreakdownStructure.CheckResourceBookingAllowed CheckResourceBookingAllowed (AddNewTask): the project of a task's WBS ({0} TASK_ID, bound; FilterFields keeps TIME_BOOKING_LEVEL: 0 the project level, 1 the task level, 2 both, as CTimeSheet.ValidateBasedOnBooking reads it; the method labels 0 ResourceBookedLevels.TaskLevel, a level its caller never refuses)
SELECT * FROM (SELECT D.TASK_ID, O.ORDER_ID, O.TIME_BOOKING_LEVEL FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) T WHERE T.TASK_ID = {0}::int
--#4@CWorkBreakdownStructure.CheckResourceBookingAllowed CheckResourceBookingAllowed (GetCInfigureTask): the type of a task, as WSA_WI_WBS #368 ({0} TASK_ID; CONFIGURE_TYPE and TASK_NAME are read)
SELECT TASK_ID, TASK_NAME, CONFIGURE_TYPE FROM WBS_DETAILS WHERE TASK_ID = {0}
--#2@CWorkBreakdownStructure.ValidateUpdateTask GetChildTasksByAnId: the number of child tasks of a task whose completion is changed by hand; a task with children is refused (WBS 246) ({0} TASK_ID, bound; CNT is read)
SELECT count(*) AS CNT FROM WBS_DETAILS WHERE PARENT_ID = {0}::int
--#9@CWorkBreakdownStructure.ValidateUpdateTask IsWBSCodeAvailable: the number of other tasks of the work breakdown structure that have the WBS code given to a summary task ({0} WBS_ID, {1} TASK_ID, {2} WBS_CODE, bound; CNT is read; a code in use is refused, WBS 335)
SELECT count(*) AS CNT FROM WBS_DETAILS WHERE WBS_ID = {0}::int AND TASK_ID <> {1}::int AND WBS_CODE = {2}
--#4@CWorkBreakdownStructure_UpdateTask the durations a task has, which UpdateTask takes for the one of the pair not given when it works out the outstanding duration ({0} TASK_ID, bound; ACTUAL_DURATION, BUDGETED_DURATION are kept)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}::int
--#135@CWorkBreakdownStructure_UpdateTask the man-hour rate of the project of a task, from which UpdateTask works out a budgeted cost not given ({0} TASK_ID, bound; MAN_HOUR_RATE is read)
SELECT O.MAN_HOUR_RATE FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE D.TASK_ID = {0}::int
--#5@CWorkBreakdownStructure.ManageTaskEventLog ValidateManageTaskEventLog: the project of a task and the project's start, before which no event is logged ({0} TASK_ID; ORDER_ID, START_DATE are kept)
SELECT * FROM (SELECT D.TASK_ID, H.ORDER_ID, M.START_DATE FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID LEFT JOIN ORDER_MASTER M ON M.ORDER_ID = H.ORDER_ID) T WHERE T.TASK_ID = {0}::int
--#1188 ManageTaskEventLog: marks an entry of a task's event log removed ({0} the SET list, STATUS EntityLifecycle.DELETED; {1} EVENT_LOG_ID)
UPDATE WBS_TASK_EVENT_LOG SET {0} WHERE EVENT_LOG_ID = {1}
--#280@CWorkBreakdownStructure.ManageRoleActualDuration GetResourceLoadingList: the tasks asked for ({0} TASK_ID list; an inner query of #281's condition)
SELECT TASK_ID FROM WBS_DETAILS WHERE TASK_ID IN ({0})
--#281@CWorkBreakdownStructure.ManageRoleActualDuration GetResourceLoadingList: the role (BOOKING_MODE 0) and resource (1) bookings of the tasks of a WBS, each as BIZLOGIC #30164@CWorkBreakdownStructure.GetResourceLoadingDetails gives one, with its task ({0} WBS_ID, {1} the caller's condition on WD, the task)
SELECT B.*, WD.TASK_NAME, WD.WBS_ID FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, TASK_ID, GROUP_ID::text AS RESOURCE_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_GROUP_BOOKING
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, 1, TASK_ID, LOGIN_NAME, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_RESOURCE_BOOKING) B JOIN WBS_DETAILS WD ON WD.TASK_ID = B.TASK_ID WHERE WD.WBS_ID = {0} {1} ORDER BY B.TASK_ID, B.BOOKING_MODE, B.BOOKING_ID
--#10@CWorkBreakdownStructure.ValidateUpdateTask IfChildsWeightageAvailable: the number of child tasks with a weightage under a summary task asked to ignore its child tasks' weightage (IGNORE_CHILD_SUMMARY_WEIGHTAGE 1); one or more is refused (WBS 339) ({0} TASK_ID, bound; CNT is read)
SELECT count(*) AS CNT FROM WBS_DETAILS WHERE PARENT_ID = {0}::int AND coalesce(WEIGHTAGE, 0) <> 0
--#47@CWorkBreakdownStructure.ValidateTaskScheduleAndStartWorkflow ValidateTaskScheduleAndStartWorkflow: task {0} and the tasks below it, parents first, with their last run (RUN_ID, a task's run kept under TSK) and whether their task node asks a document number before a schedule (DOC_NO_REQ_SCHE of DP_LEVEL_TASK, as CWorkBreakdownStructure.ValidateUpdateTask reads it)
WITH RECURSIVE T AS (SELECT D.* FROM WBS_DETAILS D WHERE D.TASK_ID = {0}::int UNION ALL SELECT C.* FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID)
SELECT T.TASK_ID, T.TASK_NAME, T.IS_SUMMARY, T.IS_DOCUMENTTASK, T.DOC_NO, T.PLAN_START_DATE, T.PLAN_FINISH_DATE, coalesce(L.DOC_NO_REQ_SCHE, 0) AS DOC_NO_REQ_SCHE,
(SELECT max(R.RUN_ID) FROM WF_RUN R WHERE R.OBJECT_ID = T.TASK_ID AND R.OBJECT_TYPE = 'TSK') AS RUN_ID FROM T LEFT JOIN DP_LEVEL_TASK L ON L.GENO_KEY = T.GENO_KEY ORDER BY T.SLNO
--#10@CWorkBreakdownStructure.TaskScheduleAndStartWorkflow TaskScheduleAndStartWorkflow (INSERT_TASK_SELECT_TASK_DETAILS): task {0} and the tasks below it, parents first, to be scheduled, with their team, WBS, project, system, area, plan dates, STATUS and revision (as TASK_REV_NO)
WITH RECURSIVE T AS (SELECT D.* FROM WBS_DETAILS D WHERE D.TASK_ID = {0}::int UNION ALL SELECT C.* FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID)
SELECT T.TASK_ID, T.TASK_NAME, T.IS_SUMMARY, T.WF_TEAM_ID, T.WBS_ID, H.ORDER_ID, T.SYSTEM_ID, T.AREACODE_ID, T.PLAN_START_DATE, T.PLAN_FINISH_DATE, T.STATUS, T.TASK_REVNO AS TASK_REV_NO
FROM T JOIN WBS_HEADER H ON H.WBS_ID = T.WBS_ID ORDER BY T.SLNO
--#1@CWorkBreakdownStructure.TaskScheduleAndStartWorkflow ScheduleTask (SELECT_TASK_DETAILS_ON_ID): task {0} with the project of its WBS (ORDER_ID; PARENT_ID, WBS_ID and PROGRESS_VALUE_TYPE are kept too)
SELECT * FROM (SELECT D.TASK_ID, D.PARENT_ID, D.WBS_ID, D.PROGRESS_VALUE_TYPE, H.ORDER_ID FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE D.TASK_ID = {0}) T
--#5@CWorkBreakdownStructure.CheckResourceBookingAllowed AutoCorrectSchedules (GetConfigWbsByWbsId): the schedule settings of the project of WBS {0} (MIN_RULE_DATE_AS_SCH_START is kept)
SELECT * FROM (SELECT H.WBS_ID, O.ORDER_ID, O.MIN_RULE_DATE_AS_SCH_START FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE H.WBS_ID = {0}) T
--#6@CWorkBreakdownStructure.IsResourceBookingAvailable OverrideRuleCriteria (GET_WBS_DETAILS_BY_TASK_ID): the rules of task {0} with their internal rule text and the values a fixed rule given an actual date overrides (the columns of CEnumerator.ObjectColumns)
SELECT TASK_ID, RULE_ID, RULE_TYPE, RULE_TEXT_INTERNAL, USER_REV_NO_VALUE, APP_STAT_CODE, INTR_STAT_CODE, LCS_CODE, WF_TEAM_ID, COMPLETION_PERCENTAGE, DOCUMENT_ATTACHED, ASSOCIATION_TYPE, LINK_TYPE, DOC_GENO_KEY
FROM WBS_TASK_RULES WHERE TASK_ID = {0}
--#5@CWorkBreakdownStructure.IsResourceBookingAvailable OverrideRuleCriteria (GET_UPDATE_TO_RULES_SQL): rule {2} of task {1} takes the SET list {0} (its overridden values and RULE_OVERRIDEN, OVERRIDDEN_BY, OVERRIDDEN_ON)
UPDATE WBS_TASK_RULES SET {0} WHERE TASK_ID = {1} AND RULE_ID = {2}
--#3@CWorkBreakdownStructure.CheckResourceBookingAllowed CheckResourceBookingAllowed (GetAssignResource), on a project that books at task level: the role and resource bookings of the tasks below task {0} (bound; CNT is read: a task whose sub-tasks take bookings is at work-package level)
SELECT count(*) AS CNT FROM WBS_DETAILS D JOIN (SELECT TASK_ID FROM WBS_TASK_GROUP_BOOKING UNION ALL SELECT TASK_ID FROM WBS_TASK_RESOURCE_BOOKING) B ON B.TASK_ID = D.TASK_ID WHERE D.PARENT_ID = {0}::int
--#9@CWorkBreakdownStructure.CheckResourceBookingAllowed CheckResourceBookingAllowed (GetResourceAssignRestrict): whether the project of task {0} restricts its bookings to resources (TIME_BOOKING_MODE 1, By_Resource; 0 books roles) (bound; CNT is read: 1 is the resource level)
SELECT count(*) AS CNT FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE D.TASK_ID = {0}::int AND O.TIME_BOOKING_MODE = 1
--#13@CWorkBreakdownStructure.CheckResourceBookingAllowed GetRoleActualDurationList/Details (GetTaskNameSelectionForUnionByFlag): the name of a task (row prefix {0}; WBS_LEVEL_DISPLAY_STYLE english, the default)
{0}TASK_NAME
--#11@CWorkBreakdownStructure.CheckResourceBookingAllowed GetRoleActualDurationList: the actual durations roles booked on tasks, with the task's name {1} (#13) and WBS ({0} a condition on them that starts with AND, or nothing; as BL_PROJECTS #227 gives a project's)
SELECT * FROM (SELECT GA.*, {1} AS TASK_NAME, WD.WBS_ID, G.GROUP_NAME FROM WBS_TASK_GROUP_ACTUAL GA JOIN WBS_DETAILS WD ON WD.TASK_ID = GA.TASK_ID LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = GA.GROUP_ID) T WHERE 1 = 1 {0} ORDER BY ACTUAL_DATE, WBS_TASK_GROUP_ACTUAL_ID
--#10@CWorkBreakdownStructure.CheckResourceBookingAllowed GetRoleActualDurationDetails: an actual duration a role booked on a task, with the task's name {1} (#13) and WBS ({0} WBS_TASK_GROUP_ACTUAL_ID; as BL_PROJECTS #228 gives a project's)
SELECT GA.*, {1} AS TASK_NAME, WD.WBS_ID, G.GROUP_NAME FROM WBS_TASK_GROUP_ACTUAL GA JOIN WBS_DETAILS WD ON WD.TASK_ID = GA.TASK_ID LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = GA.GROUP_ID WHERE GA.WBS_TASK_GROUP_ACTUAL_ID = {0}
--#1@CDocument_AddAssoDocument GetUnProcessedTaskIDByTaskDocId: the tasks that follow document {0} (WBS_OBJECTS, object type 0) and are not yet processed, neither completed (4) nor closed (3) nor cancelled (2), whose WBS information is rebuilt
SELECT DISTINCT O.TASK_ID FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0} AND isnull(W.STATUS, 0) NOT IN (2, 3, 4)
--#356 the display name of a task (row prefix {0}; CONFIG_WBS.WBS_LEVEL_DISPLAY_STYLE as shipped, 0): its own name, as BIZ_WBS #356
{0}TASK_NAME
--#23 GetRelatedItemDetails (GetTaskDetails RelatedItems, RELATED_ITEM_DETAILS): the items related to task {0} (WBS_OBJECTS, as AttachRelatedItem writes them), each with its number as ManageLog names it (OBJ_NO: a document's DOC_NO, a task's display name {1} on WD, a part's PART_NO, a bill of materials' parent part, a minute item's ITEM_HEADER); {2}, the language's DESCRIPTION field, is unused: no table keeps the object types' descriptions
SELECT O.TASK_ID, O.TASK_REV_NO, O.LINK_TYPE, O.OBJECT_ID, O.OBJECT_TYPE, O.WEIGHTAGE, O.PERCENTAGE_PROGRESS, O.WORK_PERCENT, O.LAST_EDITED_BY, O.LAST_EDITED_ON,
    CASE O.OBJECT_TYPE WHEN 0 THEN D.DOC_NO WHEN 605 THEN {1} WHEN 449 THEN P.PART_NO WHEN 56 THEN (SELECT BP.PART_NO FROM BOM_HDR B JOIN PART_MASTER BP ON BP.PART_ID = B.PARENT_PART_ID WHERE B.BOM_ID = O.OBJECT_ID)
    WHEN 377 THEN M.ITEM_HEADER END AS OBJ_NO
FROM WBS_OBJECTS O LEFT JOIN DOC_INFO D ON O.OBJECT_TYPE = 0 AND D.IDOC_ID = O.OBJECT_ID LEFT JOIN WBS_DETAILS WD ON O.OBJECT_TYPE = 605 AND WD.TASK_ID = O.OBJECT_ID
    LEFT JOIN PART_MASTER P ON O.OBJECT_TYPE = 449 AND P.PART_ID = O.OBJECT_ID LEFT JOIN MOM_DETAILS M ON O.OBJECT_TYPE = 377 AND M.ITEM_ID = O.OBJECT_ID
WHERE O.TASK_ID = {0} ORDER BY O.LAST_EDITED_ON, O.OBJECT_ID
