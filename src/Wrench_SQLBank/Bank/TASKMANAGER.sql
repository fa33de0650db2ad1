--#14@CWorkBreakdownStructure.ValidateCreateTaskRule TaskRuleGetProgessType: a task with the project of its WBS ({0} TASK_ID)
SELECT D.TASK_ID, D.IS_SUMMARY, D.PARENT_ID, D.PLANNING_MODE, D.EDIT_ACTUAL, D.GENO_KEY, D.BUDGETED_QUANTITY, D.PROGRESS_VALUE_TYPE, H.ORDER_ID
FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE D.TASK_ID = {0}
--#1@CWorkBreakdownStructure.ValidateCreateTaskRule GetAllTaskRules: the rules of a task ({0} TASK_ID; RULE_ID, RULE_DESCRIPTION, RULE_TYPE, PARENT_RULE_ID are kept)
SELECT * FROM WBS_TASK_RULES WHERE TASK_ID = {0}
--#15@CWorkBreakdownStructure.ValidateCreateTaskRule ValidateCheckDuplicateTaskRuleId: rules given more than once ({0} RULE_ID list; a CNT above 1 is refused)
SELECT RULE_ID, count(*) AS CNT FROM ORDER_RULE WHERE RULE_ID IN ({0}) GROUP BY RULE_ID
--#9@CWorkBreakdownStructure.ValidateCreateTaskRule GetTaskDates: the dates of the project of a task ({0} TASK_ID; START_DATE and END_DATE are kept)
SELECT * FROM (SELECT D.TASK_ID, O.START_DATE, O.END_DATE FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) T WHERE T.TASK_ID = {0}
--#12@CWorkBreakdownStructure.ValidateCreateTaskRule TaskRuleGetLastRuleCompletionPercentage: the percentage of the last closed rule of a task ({0} TASK_ID)
SELECT COMPLETION_PERCENTAGE FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND ACT_FINISH_DATE IS NOT NULL ORDER BY SL_NO DESC, COMPLETION_PERCENTAGE DESC LIMIT 1
--#13@CWorkBreakdownStructure.ValidateCreateTaskRule TaskRuleGetMaxLastRuleCompletionPercentage: the percentage of the first open rule of a task ({0} TASK_ID)
SELECT COMPLETION_PERCENTAGE FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND ACT_FINISH_DATE IS NULL ORDER BY SL_NO, COMPLETION_PERCENTAGE LIMIT 1
--#3@src.CWorkBreakdownStructure IsTaskDocsCheckedOut (CWorkBreakdownStructure.cs, keyed by its folder: the class key would answer GetMaxPreviousActualValue's #3 in CWorkBreakdownStructure.ValidateCreateTaskRule): the documents associated with task {0} (its linked documents, WBS_OBJECTS, OBJECT_TYPE 0; {1} is Task.AssosciationType.TASK, the kind asked for, which no column holds), each with who has its file checked out (COUT_BY, empty when it is not; FILE_INDEX as DOCMGMT #40 reads it)
SELECT O.OBJECT_ID AS IDOC_ID, CASE WHEN F.IS_CHECKEDOUT = 1 THEN F.COUT_BY END AS COUT_BY FROM WBS_OBJECTS O JOIN DOC_INFO D ON D.IDOC_ID = O.OBJECT_ID LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE O.TASK_ID = {0} AND O.OBJECT_TYPE = 0
--#3@CWorkBreakdownStructure.ValidateCreateTaskRule GetMaxPreviousActualValue: the highest actual value stored on the rules of task {0} finished before {1} (yyyy/MM/dd HH:mm:ss.fff), as MAX_ACTUAL_VALUE (a reading given before it may not be lower)
SELECT max(ACTUAL_VALUE) AS MAX_ACTUAL_VALUE FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND ACT_FINISH_DATE < '{1}'::timestamp
--#4@CWorkBreakdownStructure.ValidateCreateTaskRule GetNextPreviousActualValue: the next stored reading of task {0} after {1}: the previous actual value given on its first rule finished after that date that has one, as NEXT_PREVIOUS_ACTUAL_VALUE
SELECT PREVIOUS_ACTUAL_VALUE AS NEXT_PREVIOUS_ACTUAL_VALUE FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND ACT_FINISH_DATE > '{1}'::timestamp AND PREVIOUS_ACTUAL_VALUE IS NOT NULL ORDER BY ACT_FINISH_DATE LIMIT 1
--#5@CWorkBreakdownStructure.ValidateCreateTaskRule GetNextPreviousTaskRuleEarnedValue: the earned values of the rules of task {0} finished after {1} and before the next reading {2} (#4's rule), as SUM_EARNED_VALUE
SELECT coalesce(sum(EARNED_VALUE), 0) AS SUM_EARNED_VALUE FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND ACT_FINISH_DATE > '{1}'::timestamp
    AND ACT_FINISH_DATE < (SELECT min(N.ACT_FINISH_DATE) FROM WBS_TASK_RULES N WHERE N.TASK_ID = {0} AND N.ACT_FINISH_DATE > '{1}'::timestamp AND N.PREVIOUS_ACTUAL_VALUE = {2})
--#1@CChecklist.ManageManualChecklistAssignment ManageManualChecklistAssignment EntityTasksToTrigger: the users of a task, to whom a checklist assigned to the task is passed on ({0} TASK_ID, {1} the user object type; TASK_ID and the user's id as OBJECT_ID are read)
SELECT T.TASK_ID, U.USER_ID AS OBJECT_ID FROM WBS_TASK_USERS T JOIN USER_MSTR U ON U.LOGIN_NAME = T.LOGIN_NAME WHERE T.TASK_ID = {0} AND {1} > 0
