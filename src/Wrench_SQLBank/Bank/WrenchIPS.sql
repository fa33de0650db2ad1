--#252 the rule sets (rule masters) a task takes its rules from ({0} TASK_ID; UpdateTaskRule only asks whether there are rows)
SELECT TASK_ID, TASK_REV_NO, RULE_SET_ID FROM WBS_TASK_RULE_SET WHERE TASK_ID = {0}
--#250 the column #49 adds for a task with rule sets: the rule set of each rule
(SELECT O.RULE_SET_ID FROM ORDER_RULE O WHERE O.RULE_ID = R.RULE_ID) AS RULE_SET_ID
--#251 the column #49 adds for a task without rule sets
NULL::integer AS RULE_SET_ID
--#302 the workflow columns #49 adds (team, stage and its mode)
R.WF_TEAM_ID, R.STAGE_NAME, R.WF_STAGE_MODE
--#49 the rules of a task of a rule type (RULES_INFO: {0} TASK_ID, {1} RULE_TYPE, {2} #250/#251, {3} #302, {4} a further condition or nothing)
SELECT R.WBS_TASK_RULE_ID, R.TASK_ID, R.TASK_REV_NO, R.RULE_ID, R.RULE_TYPE, R.RULE_DESCRIPTION, R.RULE_TEXT, R.RULE_TEXT_INTERNAL, R.SL_NO,
       R.COMPLETION_PERCENTAGE, R.PLANNED_VALUE, R.PLAN_FINISH_DATE, R.FORECAST_FINISH_DATE, R.ACT_FINISH_DATE, R.USER_REV_NO_VALUE, R.APP_STAT_CODE,
       R.INTR_STAT_CODE, R.LCS_CODE, R.DOCUMENT_ATTACHED, R.ASSOCIATION_TYPE, R.LINK_TYPE, R.DOC_GENO_KEY, {2}, {3}
FROM WBS_TASK_RULES R WHERE R.TASK_ID = {0} AND R.RULE_TYPE = {1} {4} ORDER BY R.SL_NO
--#220 the custom criteria of the rules of a task at its revision (RULES_CUSTOM_INFO: {0} TASK_ID, {1} TASK_REVNO)
SELECT TASK_ID, TASK_REV_NO, RULE_ID, CUSTOM_RULE_ID, OBJECT_TYPE, CLASS_ID, CHAR_ID, CONSIDER_ALL_LOV, VALUE FROM WBS_TASK_RULE_CUSTOM_DTLS WHERE TASK_ID = {0} AND TASK_REV_NO = {1}
--#1023 a rule of a task takes new values ({0} SET list, {1} TASK_ID, {2} RULE_ID)
UPDATE WBS_TASK_RULES SET {0} WHERE TASK_ID = {1} AND RULE_ID = {2}
--#2003 a rule's criteria changed: its attribute rows go ({0} TASK_ID, {1} RULE_ID)
DELETE FROM WBS_TASK_RULES_DTL WHERE TASK_ID = {0} AND RULE_ID = {1}
--#3011 and their copies of the task's revision ({0} RULE_ID, {1} TASK_ID, {2} TASK_REVNO)
DELETE FROM WBS_TASK_RULES_DTL_REV WHERE RULE_ID = {0} AND TASK_ID = {1} AND TASK_REV_NO = {2}
--#2043 a rule's criteria changed: the list values of its custom criteria go ({0} TASK_ID, {1} RULE_ID)
DELETE FROM WBS_TASK_RULE_CUSTOM_LOV_DTLS WHERE TASK_ID = {0} AND RULE_ID = {1}
--#3017 and their copies of the task's revision ({0} RULE_ID, {1} TASK_ID, {2} TASK_REVNO)
DELETE FROM WBS_TASK_RULE_CUSTOM_LOV_DTLS_REV WHERE RULE_ID = {0} AND TASK_ID = {1} AND TASK_REV_NO = {2}
--#2042 a rule's criteria changed: its custom criteria go ({0} TASK_ID, {1} RULE_ID)
DELETE FROM WBS_TASK_RULE_CUSTOM_DTLS WHERE TASK_ID = {0} AND RULE_ID = {1}
--#3016 and their copies of the task's revision ({0} RULE_ID, {1} TASK_ID, {2} TASK_REVNO)
DELETE FROM WBS_TASK_RULE_CUSTOM_DTLS_REV WHERE RULE_ID = {0} AND TASK_ID = {1} AND TASK_REV_NO = {2}
