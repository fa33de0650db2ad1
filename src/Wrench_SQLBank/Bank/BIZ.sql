--#2 AUTO_GEN_STATUS_AND_BLOCKID_DETAILS: the generation status of a generated number ({0} number, {1} object type)
SELECT TEMPLATE_ID, IS_USED, IS_DELETED, WRENCH_GEN_NO, WRENCH_BLOCK_ID FROM AUTO_GEN_STATUS WHERE GENERATED_NO = '{0}' AND OBJECT_TYPE = {1}
--#5@CNumberGenerator BLOCK_DETAILS_N_LINKS: block {1} of numbering template {0} with its block master and number range (read as BLOCK_DETAILS)
SELECT D.TEMPLATE_ID, D.BLOCK_ID, B.BLOCK_CODE, B.BLOCK_TYPE, B.DATA_TYPE, B.LENGTH, B.DEFAULT_VALUE, D.START_NO, D.END_NO, D.NEXT_NO, D.IS_INDEPENDENT
FROM NGEN_TEMPLATE_DETAILS D JOIN NGEN_BLOCK_MASTER B ON B.BLOCK_ID = D.BLOCK_ID WHERE D.TEMPLATE_ID = {0} AND D.BLOCK_ID = {1}
--#4@CNumberGenerator BLOCK_DETAILS: the links of the blocks of numbering template {0} to the blocks they depend on (read as BLOCK_LINKS)
SELECT TEMPLATE_ID, BLOCK_ID, DEPENDENT_BLOCK_ID FROM NGEN_BLOCK_LINKS WHERE TEMPLATE_ID = {0}
--#89 submitTimeRequest: the time requests {0} with their user, status and project (0 when none)
SELECT R.REQUEST_ID, R.USER_ID, U.LOGIN_NAME, R.STATUS, COALESCE(CAST(NULLIF(R.ORDER_ID, '') AS integer), 0) AS ORDER_ID, R.REMARKS, R.START_TIME, R.END_TIME, R.DURATION
FROM TSHT_REQUEST R JOIN USER_MSTR U ON U.USER_ID = R.USER_ID WHERE R.REQUEST_ID IN ({0})
--#90 submitTimeRequest: the timesheet approvers of users {0} (login and user id): the project's (ORDER_ID) and the user's own (ORDER_ID 0)
SELECT U.USER_ID, S.ORDER_ID, S.APPROVER, A.USER_ID AS APPROVER_USER_ID FROM TSHT_APPROVAL_SETTINGS S JOIN USER_MSTR U ON U.LOGIN_NAME = S.USERS JOIN USER_MSTR A ON A.LOGIN_NAME = S.APPROVER WHERE U.USER_ID IN ({0})
UNION SELECT M.USER_ID, 0 AS ORDER_ID, A.LOGIN_NAME AS APPROVER, A.USER_ID AS APPROVER_USER_ID FROM TSHT_APROVERS_MST M JOIN USER_MSTR A ON A.USER_ID = M.APPROVER_USER_ID WHERE M.USER_ID IN ({0})
--#1010 submitTimeRequest: sets status {1} (2, submitted) on time request {0}
UPDATE TSHT_REQUEST SET STATUS = {1} WHERE REQUEST_ID = {0}
--#1001 UpdateNotificationConfiguration: the settings of notification {1} ({0} the SET list)
UPDATE NOTIFICATION_CONFIG SET {0} WHERE NOTIFICATION_ID = {1}
--#2009 UpdateNotificationConfiguration: a resource taken off notification {0} ({1} kind, {2} mode, {3} id)
DELETE FROM NOTIFICATION_RESOURCE WHERE NOTIFICATION_ID = {0} AND RESOURCE_TYPE = {1} AND RESOURCE_MODE = {2} AND RESOURCE_ID = {3}
--#2010 UpdateNotificationConfiguration: an actionee kind taken off notification {0} ({1} kind)
DELETE FROM NOTIFICATION_ACTIONEE_TYPE WHERE NOTIFICATION_ID = {0} AND ACTIONEE_TYPE = {1}
--#2013 UpdateNotificationConfiguration: a further-information kind taken off notification {0} ({1} kind)
DELETE FROM NOTIFICATION_MORE_INFO WHERE NOTIFICATION_ID = {0} AND MORE_INFO_TYPE = {1}
--#2015 RemoveNotificationConfiguration: the resources of the processed notifications of notification {0}
DELETE FROM NOTIFICATION_PROCESS_RESOURCE WHERE NOTIFICATION_PROCESS_ID IN (SELECT NOTIFICATION_PROCESS_ID FROM NOTIFICATION_PROCESS WHERE NOTIFICATION_ID = {0})
--#2011 RemoveNotificationConfiguration: the resources of notification {0}
DELETE FROM NOTIFICATION_RESOURCE WHERE NOTIFICATION_ID = {0}
--#2012 RemoveNotificationConfiguration: the actionee kinds of notification {0}
DELETE FROM NOTIFICATION_ACTIONEE_TYPE WHERE NOTIFICATION_ID = {0}
--#2014 RemoveNotificationConfiguration: the further-information kinds of notification {0}
DELETE FROM NOTIFICATION_MORE_INFO WHERE NOTIFICATION_ID = {0}
--#2002 RemoveNotificationConfiguration: the processed notifications of notification {0}
DELETE FROM NOTIFICATION_PROCESS WHERE NOTIFICATION_ID = {0}
--#2001 RemoveNotificationConfiguration: notification {0}
DELETE FROM NOTIFICATION_CONFIG WHERE NOTIFICATION_ID = {0}
--#147 the tasks an object is linked to ({0} object id, {1} its object type as WBS_OBJECTS keeps it: 0 a document)
SELECT TASK_ID FROM WBS_OBJECTS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1}
--#1@CWorkflow.ValidateRegret ValidateResume and ValidateRegret (GetRunInfo): the object of workflow run {0} (object id and object type code)
SELECT RUN_ID, OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID, STATUS FROM WF_RUN WHERE RUN_ID = {0}
--#30188 ValidateCreateRecommendation (BID_CLOSING_DATE): the status and bid opening date of tender {0} (its latest revision)
SELECT T.TENDER_STATUS, T.BID_OPENING_DATE FROM TENDER_DTL T WHERE T.TENDER_ID = {0} AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = T.TENDER_ID)
--#7@CTender.CreateRecommendation CreateRecommendation (UPDATE_TENDER_STATUS): the status of tender {1} ({0} the SET list), its latest revision
UPDATE TENDER_DTL SET {0} WHERE TENDER_ID = {1} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {1})
--#8@CTender.CreateRecommendation CreateRecommendation (UPDATE_VENDOR_STATUS): the status of vendor (origin) {2} on tender {1} ({0} the SET list)
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#356 GetDPRReportlog: the display name of a task (row prefix {0}; CONFIG_WBS.WBS_LEVEL_DISPLAY_STYLE 0, the default): its own name, as BIZ_WBS #356 for GetAdvancedTaskList on the same setting
{0}TASK_NAME
--#1@CWorkflow.ValidateCloseRoute ValidateCloseRoute: the object of workflow run {0} (object id and object type code), as #1@CWorkflow.ValidateRegret
SELECT RUN_ID, OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID, STATUS FROM WF_RUN WHERE RUN_ID = {0}
--#5@CWorkflow.ValidateCloseRoute ValidateCloseRoute: the route sub type and progress-and-closure mode of entry {2} of routing {1} of run {0}
SELECT ROUTE_SUB_TYPE, PROGRESS_AND_CLOSURE FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID = {0} AND ROUTING_ID = {1} AND ROUTING_SUB_ID = {2}
