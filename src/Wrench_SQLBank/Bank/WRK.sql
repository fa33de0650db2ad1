--#1 DELETE (CWorkBreakdownStructure ManageRuleCriteria): the date criteria header of task {0}, before its criteria are written again
DELETE FROM WBS_RULE_DATE_CRITERIA WHERE TASK_ID = {0}
--#2 DELETE_DTL (CWorkBreakdownStructure ManageRuleCriteria): the date criteria rows of task {0}, before its criteria are written again
DELETE FROM WBS_RULE_DATE_CRITERIA_DTL WHERE TASK_ID = {0}
