--#141 InheritRulesetToTask: the rule sets of the project of task {0} that link tasks by a criteria (ORDER_ID, TASK_LINK_CRITERIA, RULE_SET_ID are kept)
SELECT * FROM (SELECT R.ORDER_ID, R.TASK_LINK_CRITERIA, R.RULE_SET_ID FROM ORDER_RULE_SET_MSTR R JOIN WBS_HEADER H ON H.ORDER_ID = R.ORDER_ID JOIN WBS_DETAILS D ON D.WBS_ID = H.WBS_ID
WHERE D.TASK_ID = {0} AND coalesce(R.TASK_LINK_CRITERIA, '') <> '') T
--#100 InheritRulesetToTask: the rule sets task {0} already has (RULE_SET_ID is kept)
SELECT RULE_SET_ID FROM WBS_TASK_RULE_SET WHERE TASK_ID = {0}
--#1003 a task's update (CWorkBreakdownStructure.CalculateCustomerWeightage: UpdateWBSActualPercentage and the weightage reset; {0} SET list, {1} TASK_ID)
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#184 UpdateWBSActualPercentage: the tasks of WBS {0} (not summary tasks) that have finished (an actual finish date) short of 100 percent (TASK_ID)
SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0 AND ACT_FINISH_DATE IS NOT NULL AND coalesce(PERCENT_COMPLETED, 0) < 100 ORDER BY TASK_ID
--#183 UpdateWBSActualPercentage: the tasks of WBS {0} (not summary tasks) with task rules of their revision: the percentage their achieved rules (an actual finish) give (RULE_PERCENTAGE, 0 while none is achieved) against their own (TASK_PERCENTAGE), with their progress type, status and closing date
SELECT D.TASK_ID, coalesce((SELECT max(R.COMPLETION_PERCENTAGE) FROM WBS_TASK_RULES R WHERE R.TASK_ID = D.TASK_ID AND R.TASK_REV_NO = coalesce(D.TASK_REVNO, 0) AND R.ACT_FINISH_DATE IS NOT NULL), 0) AS RULE_PERCENTAGE,
       coalesce(D.PERCENT_COMPLETED, 0) AS TASK_PERCENTAGE, coalesce(D.PROGRESS_VALUE_TYPE, 0) AS PROGRESS_VALUE_TYPE, D.STATUS, D.CLOSED_ON
FROM WBS_DETAILS D
WHERE D.WBS_ID = {0} AND coalesce(D.IS_SUMMARY, 0) = 0 AND EXISTS (SELECT 1 FROM WBS_TASK_RULES R WHERE R.TASK_ID = D.TASK_ID AND R.TASK_REV_NO = coalesce(D.TASK_REVNO, 0))
ORDER BY D.TASK_ID
--#344 UpdateWBSActualPercentage: the closed tasks of WBS {0} (status 4, not summary tasks) short of 100 percent (TASK_ID)
SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0 AND STATUS = 4 AND coalesce(PERCENT_COMPLETED, 0) < 100 ORDER BY TASK_ID
--#345 UpdateWBSActualPercentage: the tasks of WBS {0} (not summary tasks) under way (some progress, not yet at 100 percent), queued for their task process (TASK_ID)
SELECT TASK_ID FROM WBS_DETAILS WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0 AND coalesce(PERCENT_COMPLETED, 0) > 0 AND coalesce(PERCENT_COMPLETED, 0) < 100 ORDER BY TASK_ID
