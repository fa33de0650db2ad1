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
--#5 a task with the rule settings of its project ({0} TASK_ID; the caller keeps UPDATE_RULE_ACTUAL_DATE_AS_FORECAST with FilterFields)
SELECT * FROM (SELECT D.*, (SELECT O.UPDATE_RULE_ACTUAL_DATE_AS_FORECAST FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE H.WBS_ID = D.WBS_ID) AS UPDATE_RULE_ACTUAL_DATE_AS_FORECAST
FROM WBS_DETAILS D) T WHERE T.TASK_ID = {0}
--#155 a rule of a task as stored ({0} TASK_ID, {1} RULE_ID; ACT_FINISH_DATE is read)
SELECT * FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND RULE_ID = {1}
--#1129 the value of an attribute a rule's criteria carried, kept when its actual date is overridden ({0} TASK_ID, {1} RULE_ID, {2} RuleTransferType, {3} the value)
INSERT INTO WBS_TASK_RULES_DTL (TASK_ID, TASK_REV_NO, RULE_ID, ATTRIBUTE_ID, ATTRIBUTE_VALUE) SELECT TASK_ID, TASK_REVNO, {1}, {2}, '{3}' FROM WBS_DETAILS WHERE TASK_ID = {0}
--#1131 the same for an attribute whose value is the rule's own column ({0} TASK_ID, {1} RULE_ID, {2} RuleTransferType: 1 ASSOCIATION_TYPE, 6 LINK_TYPE, 7 DOCUMENT_ATTACHED)
INSERT INTO WBS_TASK_RULES_DTL (TASK_ID, TASK_REV_NO, RULE_ID, ATTRIBUTE_ID, ATTRIBUTE_VALUE)
SELECT R.TASK_ID, R.TASK_REV_NO, R.RULE_ID, {2}, CAST(CASE {2} WHEN 1 THEN R.ASSOCIATION_TYPE WHEN 6 THEN R.LINK_TYPE WHEN 7 THEN R.DOCUMENT_ATTACHED END AS varchar) FROM WBS_TASK_RULES R WHERE R.TASK_ID = {0} AND R.RULE_ID = {1}
--#1197 a task whose rules got actual dates starts at the first of them ({0} TASK_ID)
UPDATE WBS_DETAILS SET ACT_START_DATE = (SELECT min(ACT_FINISH_DATE) FROM WBS_TASK_RULES WHERE TASK_ID = {0}) WHERE TASK_ID = {0}
--#1213 and finishes at the last of them once every rule has one ({0} TASK_ID)
UPDATE WBS_DETAILS SET ACT_FINISH_DATE = CASE WHEN EXISTS (SELECT 1 FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND ACT_FINISH_DATE IS NULL) THEN NULL ELSE (SELECT max(ACT_FINISH_DATE) FROM WBS_TASK_RULES WHERE TASK_ID = {0}) END WHERE TASK_ID = {0}
--#366 whether the task-level settings of a task's genealogy node check custom properties only when a rule closes ({0} TASK_ID)
SELECT T.TASK_ID, coalesce(L.VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE, 0) AS VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE FROM WBS_DETAILS T LEFT JOIN DP_LEVEL_TASK L ON L.GENO_KEY = T.GENO_KEY WHERE T.TASK_ID = {0}
