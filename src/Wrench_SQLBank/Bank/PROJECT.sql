--#1035 takes the next {2} ids of counter column {1} of table {0}; returns the counter after the take
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#5 the team of a project ({0} ORDER_ID)
SELECT ORDER_ID, LOGIN_NAME, EDIT_WBS, EDIT_PROJECT, TIMESHEET_LEVEL_ID FROM ORDER_RESOURCES WHERE ORDER_ID = {0}
--#1 the project record ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#30088 TM_GUEST_USER_GROUPS: the personal folders published to the user groups of the guest user, which a new user group is given too
SELECT DISTINCT P.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISH P INNER JOIN USERS_IN_GROUP G ON G.GROUP_CODE = P.OBJECT_ID AND P.OBJECT_TYPE = 1
INNER JOIN SYS_CONFIG S ON upper(G.LOGIN_NAME) = upper(S.GUEST_USER_LOGIN_NAME)
--#1@CPersonalFolder.ManageLog GetProjectFromProjectID: the descriptions of projects ({0}: 5,7,9) a personal folder is published to or withdrawn from, for its log
SELECT ORDER_ID, ORDER_DESCRIPTION FROM ORDER_MASTER WHERE ORDER_ID IN ({0})
--#4@CProjects.ManageTimeSheetBookingCode ValidateManageTimeSheetBookingCode (Select_ORDER_TIMELOG_BOOKINGCODE): the codes {1} project {0} already has, but for those being removed ({2})
SELECT BOOKING_CODE_ID, BOOKING_CODE FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = {0} AND BOOKING_CODE IN ({1}) AND BOOKING_CODE_ID NOT IN ({2})
--#5@CProjects.ManageTimeSheetBookingCode ValidateManageTimeSheetBookingCode (Select_ORDER_TIMELOG_BOOKINGCODE_Update): the booking codes of project {0}
SELECT BOOKING_CODE_ID, BOOKING_CODE FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = {0}
--#30146@CProjects.ManageTimeSheetBookingCode ValidateManageTimeSheetBookingCode (Select_ORDER_TIMELOG_BOOKINGCODE_Update, numbered 30146): as #5@CProjects.ManageTimeSheetBookingCode
#5@CProjects.ManageTimeSheetBookingCode
--#6@CProjects.ManageTimeSheetBookingCode ManageTimeSheetBookingCode (Update_ORDER_TIMELOG_BOOKINGCODE): sets {0} on booking code {2} of project {1}
UPDATE ORDER_TIMELOG_BOOKINGCODE SET {0} WHERE ORDER_ID = {1} AND BOOKING_CODE_ID = {2}
--#7@CProjects.ManageTimeSheetBookingCode ManageTimeSheetBookingCode (Update_ORDER_TIMESHEET_BOOKINGCODE): the time logs on the booking codes {0} being removed lose them
UPDATE TSHT_TIME_LOGS SET BOOKING_CODE_ID = NULL WHERE BOOKING_CODE_ID IN ({0})
--#8@CProjects.ManageTimeSheetBookingCode ManageTimeSheetBookingCode (Update_ORDER_TIMESHEET_BOOKINGCODE_ADDL_WORK_DETAILS): the activities and roles linked to the booking codes {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL WHERE BOOKING_CODE_ORIGIN_ID IN (SELECT BOOKING_CODE_ORIGIN_ID FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN WHERE BOOKING_CODE_ID IN ({0}));
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL WHERE BOOKING_CODE_ORIGIN_ID IN (SELECT BOOKING_CODE_ORIGIN_ID FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN WHERE BOOKING_CODE_ID IN ({0}))
--#9@CProjects.ManageTimeSheetBookingCode ManageTimeSheetBookingCode (Update_ORDER_TIMESHEET_BOOKINGCODE_DETAIL): removes the booking codes {1} of project {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = {0} AND BOOKING_CODE_ID IN ({1})
--#10@CProjects.ManageTimeSheetBookingCode ManageTimeSheetBookingCode (Update_ORDER_TIMESHEET_BOOKINGCODE_MAP): the disciplines linked to the booking codes {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN WHERE BOOKING_CODE_ID IN ({0})
--#12@CProjects.ManageTimeSheetBookingCode ValidateManageTimeSheetBookingCode (validchargeable): of the booking codes {0}, those time logs are booked on
SELECT B.BOOKING_CODE_ID, B.BOOKING_CODE FROM ORDER_TIMELOG_BOOKINGCODE B WHERE B.BOOKING_CODE_ID IN ({0})
    AND EXISTS (SELECT 1 FROM TSHT_TIME_LOGS T WHERE T.BOOKING_CODE_ID = B.BOOKING_CODE_ID)
--#2 STR_ORDER_SQL_1001: changes a project (order) row ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#30031 STR_ORDER_SQL_001: the project record ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#231 BOOKING_SUMMARY: the roles and resources booked on a project, their booked, forecast and actual hours beside the hours booked on its tasks ({0} ORDER_ID)
SELECT B.BOOKING_MODE, B.RESOURCE_ID, sum(B.BUDGETED_DURATION) AS BUDGETED_DURATION, sum(B.FORECAST_DURATION) AS FORECAST_DURATION, sum(B.ACTUAL_DURATION) AS ACTUAL_DURATION,
coalesce((SELECT sum(T.BUDGETED_DURATION) FROM (SELECT G.TASK_ID, G.GROUP_ID::text AS RESOURCE_ID, G.BUDGETED_DURATION FROM WBS_TASK_GROUP_BOOKING G UNION ALL
  SELECT R.TASK_ID, R.LOGIN_NAME, R.BUDGETED_DURATION FROM WBS_TASK_RESOURCE_BOOKING R) T JOIN WBS_DETAILS D ON D.TASK_ID = T.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID
  WHERE H.ORDER_ID = {0} AND T.RESOURCE_ID = B.RESOURCE_ID), 0) AS TASK_BUDGETED_DURATION
FROM (SELECT 0 AS BOOKING_MODE, ORDER_ID, GROUP_ID::text AS RESOURCE_ID, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION FROM ORDER_GROUP_BOOKING
UNION ALL SELECT 1, ORDER_ID, LOGIN_NAME, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION FROM ORDER_RESOURCE_BOOKING) B
WHERE B.ORDER_ID = {0} GROUP BY B.BOOKING_MODE, B.RESOURCE_ID ORDER BY B.RESOURCE_ID
--#232 TASK_LIST: the tasks of a project a role or resource is booked on, with its hours there ({0} ORDER_ID, {1} the role (group) or resource)
SELECT D.TASK_ID, D.TASK_NAME, T.RESOURCE_ID, T.BUDGETED_DURATION, T.FORECAST_DURATION, T.ACTUAL_DURATION, T.PLAN_START_DATE, T.PLAN_FINISH_DATE
FROM (SELECT G.TASK_ID, G.GROUP_ID::text AS RESOURCE_ID, G.BUDGETED_DURATION, G.FORECAST_DURATION, G.ACTUAL_DURATION, G.PLAN_START_DATE, G.PLAN_FINISH_DATE FROM WBS_TASK_GROUP_BOOKING G
UNION ALL SELECT R.TASK_ID, R.LOGIN_NAME, R.BUDGETED_DURATION, R.FORECAST_DURATION, R.ACTUAL_DURATION, R.PLAN_START_DATE, R.PLAN_FINISH_DATE FROM WBS_TASK_RESOURCE_BOOKING R) T
JOIN WBS_DETAILS D ON D.TASK_ID = T.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE H.ORDER_ID = {0} AND T.RESOURCE_ID = '{1}' ORDER BY D.SLNO
--#30145@CTimeSheet.ValidateBasedOnBooking GetProjectInfo: a project ({0} ORDER_ID; TIME_BOOKING_LEVEL, VALIDATE_RESOURCE_BOOKING, BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS are kept)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#30154@CTimeSheet.ValidateBasedOnBooking DM660_IsEntityPINValidationReqd: the settings of a project ({0} ORDER_ID; BLOCK_TIMESHEET_WITHOUT_RES_BOOKING is kept)
SELECT * FROM ORDER_SETTINGS WHERE ORDER_ID = {0}
--#2112@CProjects.ManageResourceloadingBulk removes an actual duration a role booked on a project ({0} ORDER_GROUP_ACTUAL_ID)
DELETE FROM ORDER_GROUP_ACTUAL WHERE ORDER_GROUP_ACTUAL_ID = {0}
--#1037@CProjects.ManageResourceloadingBulk changes an actual duration a role booked on a project ({0} SET list, {1} ORDER_GROUP_ACTUAL_ID)
UPDATE ORDER_GROUP_ACTUAL SET {0} WHERE ORDER_GROUP_ACTUAL_ID = {1}
--#207 GetResourceLoadingList: the role (BOOKING_MODE 0) and resource (1) bookings of a project, each as #208 gives one ({0} ORDER_ID)
SELECT * FROM (SELECT ORDER_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, GROUP_ID::text AS RESOURCE_ID, ORDER_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM ORDER_GROUP_BOOKING
UNION ALL SELECT ORDER_RESOURCE_BOOKING_ID, 1, LOGIN_NAME, ORDER_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM ORDER_RESOURCE_BOOKING) B WHERE B.ORDER_ID = {0} ORDER BY B.BOOKING_MODE, B.BOOKING_ID
--#208 RES_LOADING_HDR of GetResourceLoadingDetails (and the booking BetaDistributeResDetails checks): a role (BOOKING_MODE 0) or resource (1) booking of a project with its hours and spread settings ({0} booking id)
SELECT * FROM (SELECT ORDER_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, GROUP_ID::text AS RESOURCE_ID, ORDER_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM ORDER_GROUP_BOOKING
UNION ALL SELECT ORDER_RESOURCE_BOOKING_ID, 1, LOGIN_NAME, ORDER_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM ORDER_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#209 DISTRIBUTION_DTL of GetResourceLoadingDetails: the hours of a booking of a project spread over dates ({0} booking id)
SELECT * FROM (SELECT ORDER_GROUP_BOOKING_ID AS BOOKING_ID, GROUP_DISTRIBUTION_ID AS DISTRIBUTION_ID, SL_NO, DISTRIBUTION_DATE, BUDGETED_DURATION, FORECAST_DURATION FROM ORDER_GROUP_BOOKING_DISTRIBUTION
UNION ALL SELECT ORDER_RESOURCE_BOOKING_ID, RESOURCE_DISTRIBUTION_ID, SL_NO, DISTRIBUTION_DATE, BUDGETED_DURATION, FORECAST_DURATION FROM ORDER_RESOURCE_BOOKING_DISTRIBUTION) D WHERE D.BOOKING_ID = {0} ORDER BY D.SL_NO
--#3@CWorkBreakdownStructure.GetSchemaRemoveWBS TASK_DETAILS: task {0} (the callers keep WBS_ID and TASK_REVNO)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#21@CProjects.ReleaseProject ValidateManageServerConfiguration: how many of the servers {0} (a comma list of SERVER_IDs) project {1} already replicates to, as COUNT
SELECT COUNT(*) AS "COUNT" FROM ORDER_REPLICA_SERVER_CONFIG WHERE SERVER_ID IN ({0}) AND ORDER_ID = {1}
--#2@CProjects.ManageApprovalRequirementCode VALIDATE_ORDER_APR_REQ_CODE: how many of the approval requirement codes given ({0}, quoted) project {1} has, as COUNT
SELECT count(DISTINCT APR_REQ_CODE) AS "COUNT" FROM ORDER_APR_REQ_CODES WHERE APR_REQ_CODE IN ({0}) AND ORDER_ID = {1}
--#30147@CProjects.ManageApprovalRequirementCode MANAGE_ORDER_APR_REQ_CODE_DELETE: takes approval requirement code {1} from project {0}
DELETE FROM ORDER_APR_REQ_CODES WHERE ORDER_ID = {0} AND APR_REQ_CODE = '{1}'
--#9@CProjects.ManageLifecycle ORDERLCS_UPD: changes lifecycle status {1} of project {2} ({0} the SET list; {1} has its quotes doubled)
UPDATE ORDER_LCS SET {0} WHERE STATUS_CODE = '{1}' AND ORDER_ID = {2}
--#27@CProjects.ValidateAddOrderLifecycleDistributionOption ValidateAddOrderLifecycleDistributionOption: how many of the lifecycle status codes given ({0}, quoted) project {1} has
SELECT count(DISTINCT STATUS_CODE) AS "COUNT" FROM ORDER_LCS WHERE STATUS_CODE IN ({0}) AND ORDER_ID = {1}
--#223@CProjects.ValidateAddOrderLifecycleDistributionOption ValidateAddOrderLifecycleDistributionOption: the external contacts the statuses of project {0} are distributed to
SELECT * FROM ORDER_LCS_USER_DISTRIBUTION_EXT WHERE ORDER_ID = {0}
--#2@CProjects.RemoveOrderLifecycleDistributionOption GET_VALID_STATUS_BY_LIFECYCLE: how many of the lifecycle status codes given ({0}, quoted) project {1} has
SELECT count(DISTINCT STATUS_CODE) AS "COUNT" FROM ORDER_LCS WHERE STATUS_CODE IN ({0}) AND ORDER_ID = {1}
--#30149@CProjects.RemoveOrderLifecycleDistributionOption REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_USERS: takes user {2} off distribution list {3} of lifecycle status {1} of project {0}
DELETE FROM ORDER_LCS_USER_DISTRIBUTION WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}' AND LOGIN_NAME = '{2}' AND DIST_LIST_ID = {3}
--#4@CProjects.RemoveOrderLifecycleDistributionOption REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_GROUPS: takes user group {2} off distribution list {3} of lifecycle status {1} of project {0}
DELETE FROM ORDER_LCS_USER_GROUP_DISTRIBUTION WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}' AND GROUP_CODE = {2} AND DIST_LIST_ID = {3}
--#6@CProjects.RemoveOrderLifecycleDistributionOption REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_USERS_EXTERNAL: takes external contact {3} off distribution list {2} of lifecycle status {1} of project {0}
DELETE FROM ORDER_LCS_USER_DISTRIBUTION_EXT WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}' AND DIST_LIST_ID = {2} AND EMAIL_ADDRESS_ID = {3}
--#7@CProjects.RemoveOrderLifecycleDistributionOption REMOVE_ORDER_MASTER_EMAIL_LIST: takes the external contacts off distribution list {2} of lifecycle status {1} of project {0}
DELETE FROM ORDER_LCS_USER_DISTRIBUTION_EXT WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}' AND DIST_LIST_ID = {2}
--#3@CProjects.RemoveOrderLifecycleDistributionOption REMOVE_ORDER_LIFECYCLE_DISTRIBUTION: takes the users and user groups off distribution list {2} of lifecycle status {1} of project {0}
WITH G AS (DELETE FROM ORDER_LCS_USER_GROUP_DISTRIBUTION WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}' AND DIST_LIST_ID = {2})
DELETE FROM ORDER_LCS_USER_DISTRIBUTION WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}' AND DIST_LIST_ID = {2}
--#9@CTransmittal.GetAgeingDays GetAgeingDays: the transmittal types of project {0} with their ageing days
SELECT TRANS_TYPE_CODE, AGING_DAYS FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0}
--#95@CTransmittal.GetAgeingDays GetAgeingDays: the ageing days of lifecycle state {0} in project {1}
SELECT AGING_DAYS FROM ORDER_LCS WHERE STATUS_CODE = '{0}' AND ORDER_ID = {1}
--#8@CProjects.ManageLifecycle ORDERLCS_DEL: takes lifecycle status {1} from project {0} ({1} has its quotes doubled)
DELETE FROM ORDER_LCS WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}'
--#4@CProjects.ManageLifecycle ORDERLCSCHKLIST_DEL: the check lists of lifecycle status {1} of project {0}
DELETE FROM ORDER_LCS_CHKLIST WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}'
--#30151@CProjects.ManageLifecycle ORDERLCSCHKLISTFAILED_CAUSE_DEL: the failure causes of the check lists of lifecycle status {1} of project {0}
DELETE FROM ORDER_LCS_CHKLIST_FAILED_CAUSE WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}'
--#6@CProjects.ManageLifecycle ORDERLCSCHKLIST_MVMNT_DEL: the check-list movements of lifecycle status {1} of project {0}
DELETE FROM ORDER_LCS_CHKLIST_MVMNT WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}'
--#7@CProjects.ManageLifecycle ORDERLCSCNTRLLIST_DEL: the control lists of lifecycle status {1} of project {0}
DELETE FROM ORDER_LCS_CNTRL_LIST WHERE ORDER_ID = {0} AND STATUS_CODE = '{1}'
--#2@CWorkBreakdownStructure.GetSchemaRemoveWBS TASK_AND_CHILD_TASKS of ValidateRemoveTask: task {0} (first) and the tasks under it, at any depth (the caller reads TASK_ID, WBS_ID, TASK_NAME)
WITH RECURSIVE T AS (SELECT D.*, 0 AS DEPTH FROM WBS_DETAILS D WHERE D.TASK_ID = {0} UNION ALL SELECT C.*, T.DEPTH + 1 FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID AND C.WBS_ID = T.WBS_ID) SELECT * FROM T ORDER BY DEPTH
--#30148@CWorkBreakdownStructure.GetSchemaRemoveWBS LOAD_WORK_BREAKDOWN of ValidateRemoveTask: WBS {0} (the caller keeps STATUS, IS_LOCKED, LOCKED_BY)
SELECT * FROM WBS_HEADER WHERE WBS_ID = {0}
--#30144@CCost.ValidateManageBudgetLineItemDistribution ValidateManageBudgetLineItemDistribution of CCost (ORDER_GET_STARTENDDATE): the start and end dates of project {0}, which a budget line item's distribution must lie within
SELECT ORDER_ID, START_DATE, END_DATE FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#30075 Release (GET_REV_SERIES_ID_PRJ_LCS): lifecycle status {0} as project {1} keeps it (ORDER_LCS), with its revision series and whether it restricts overriding revisions on a transmittal, narrowed by the caller to the fields it reads
SELECT * FROM ORDER_LCS WHERE STATUS_CODE = '{0}' AND ORDER_ID = {1}
--#292 ValidateDocumentProperties, a web correspondence's internal To recipients ({0} their login names, quoted, comma separated): the users among them who are disabled (USERDISABLED 1), whose names it refuses (Document 416), as it refuses a disabled user to reply or to have received the reply (USER_MSTR, USERDISABLED 0)
SELECT USER_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ({0}) AND USERDISABLED = 1
--#66 ValidateDocumentProperties, the internal To recipients a web correspondence names more than once ({0} their login names, quoted, comma separated): the names of those that are users, which it refuses (Document 417; none a user, Document 165)
SELECT USER_NAME AS USER_NAMES FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#8@CDocument.ValidateDocumentProperties ValidateDocumentProperties: whether a web correspondence's internal To recipient ({0} its login name, quoted) is a user, as COUNT (none refused, Document 165)
SELECT COUNT(*) AS COUNT FROM USER_MSTR WHERE LOGIN_NAME = {0}
