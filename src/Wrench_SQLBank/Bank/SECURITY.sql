--#70 the working day that ends a duration: the {5}th working day of calendar {1} counted from {0} ({3}: forward, ASC; backward, DESC)
SELECT CALENDAR_DATE FROM (SELECT CALENDAR_DATE, row_number() OVER (ORDER BY CALENDAR_DATE {4}) AS DAY_NO FROM CALENDAR_DETAILS
WHERE CALENDAR_ID = {1} AND DAY_STATUS = 1 AND CALENDAR_DATE {3} date '{0}') D WHERE DAY_NO >= {5} ORDER BY DAY_NO LIMIT 1
--#20511 ValidateGroups: how many of the listed groups exist ({0} group ids, comma separated)
SELECT COUNT(*) FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#20512 ValidateUsers: how many of the listed logins exist ({0} quoted login names, comma separated)
SELECT COUNT(*) FROM USER_MSTR WHERE LOGIN_NAME IN ({0}) AND isnull(IS_DELETED, 0) = 0
--#71 CalculateStartDateandDuration: the working hours calendar {1} has left on day {2} from {0} on (0 when the day is not worked)
SELECT CALENDAR_DATE, CASE WHEN DAY_STATUS = 0 OR DAY_END_TIME IS NULL THEN 0
    ELSE greatest(round(extract(epoch FROM DAY_END_TIME - greatest('{0}'::timestamp, coalesce(DAY_START_TIME, '{0}'::timestamp))) / 3600, 2), 0) END AS DURATION
FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {1} AND CALENDAR_DATE = '{2}'::date
--#329@CMaster.ValidateUpdateUser ValidateUpdateUser: how the system signs in users of the system's own origin (the four columns Utilities #9101 reads for ValidateCreateUser)
SELECT isnull(AUTHENTICATION_METHOD, 0) AS AUTHENTICATION_METHOD, isnull(AUTHENTICATION_MODE, 0) AS AUTHENTICATION_MODE, isnull(MULTI_FACTOR_AUTH_OTP_SOURCE, 0) AS MULTI_FACTOR_AUTH_OTP_SOURCE,
       isnull(CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE, 0) AS CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE FROM SYS_CONFIG
--#381@CMaster.ValidateUpdateUser ValidateUpdateUser: how an origin ({0}) signs in its users
SELECT isnull(AUTHENTICATION_METHOD, 0) AS AUTHENTICATION_METHOD, isnull(AUTHENTICATION_MODE, 0) AS AUTHENTICATION_MODE,
       isnull(MULTI_FACTOR_AUTH_OTP_SOURCE, 0) AS MULTI_FACTOR_AUTH_OTP_SOURCE, isnull(CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE, 0) AS CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE
FROM ORIGIN WHERE ORIGIN_ID = {0}
--#1008 CreateGuestPassword (CUtility.CreateGuestPassword): the guest {1} takes the SET list {0} (a new password)
UPDATE GUEST_USER_AUTHENTICATION SET {0} WHERE GUEST_USER_ID = {1}
--#45@CWorkBreakdownStructure.ValidateUpdateTaskRule SECURITYMGR_VALIDATE_EVENT_DATA: the rules of a task ({0} TASK_ID; ValidateUpdateTaskRule keeps RULE_ID, RULE_DESCRIPTION, the finish dates, RULE_TYPE, CUST_PLANNED_VALUE, COMPLETION_PERCENTAGE)
SELECT * FROM WBS_TASK_RULES WHERE TASK_ID = {0}
--#1@CWorkBreakdownStructure.ValidateUpdateTaskRule GET_CUSTOM_PROPERTY_BY_TASK: the WBS and genealogy node of a task and whether the task-level settings of its genealogy node check custom properties only when a rule closes ({0} TASK_ID)
SELECT T.TASK_ID, T.WBS_ID, T.GENO_KEY, coalesce(L.VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE, 0) AS VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE FROM WBS_DETAILS T LEFT JOIN DP_LEVEL_TASK L ON L.GENO_KEY = T.GENO_KEY WHERE T.TASK_ID = {0}
--#2@CWorkBreakdownStructure.ValidateUpdateTaskRule GET_LATEST_WBS_TASK_VERSION_DETAILS: the completion of the current revision of a task ({0} TASK_ID; COMPLETION_PERCENTAGE is read)
SELECT TASK_ID, TASK_REVNO, PERCENT_COMPLETED AS COMPLETION_PERCENTAGE FROM WBS_DETAILS WHERE TASK_ID = {0}
--#41@CWorkBreakdownStructure.ValidateUpdateTaskRule SECURITYMGR_RULEEXISTS: a task with the dates of its project ({0} TASK_ID; START_DATE, END_DATE, PARENT_ID, IS_SUMMARY, ORDER_ID, EDIT_ACTUAL, GENO_KEY are kept)
SELECT * FROM (SELECT D.TASK_ID, D.PARENT_ID, D.IS_SUMMARY, D.EDIT_ACTUAL, H.ORDER_ID, D.GENO_KEY, O.START_DATE, O.END_DATE FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) T WHERE T.TASK_ID = {0}
--#32 WFProcess (CWorkflow.WFProcess): the origin of the signed-in user {0}, named in the comments of workflow reassignments
SELECT U.USER_ID, O.ORIGIN_NAME FROM USER_MSTR U JOIN ORIGIN O ON O.ORIGIN_ID = U.ORIGIN_ID WHERE U.USER_ID = {0}
