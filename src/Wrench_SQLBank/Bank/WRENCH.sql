--#2066@CProjects.ManageTimesheetActivity ManageTimesheetActivity: removes activity {0} from the time-log activities of project {1}
DELETE FROM ORDER_TIMELOG_ACTIVITY WHERE ACTIVITY_ID = {0} AND ORDER_ID = {1}
--#1 SEC_USER: the drive (Windows) access an internal user holds on an object ({0} object id, {1} object type, {2} login name, {3} permission type 2 internal)
SELECT OBJECT_ID, OBJECT_TYPE, USER_NAME, PERMISSION_TYPE FROM WINDOWS_ACCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND USER_NAME = '{2}' AND PERMISSION_TYPE = {3}
--#2 DEL_PERMISSIONS: drops the drive (Windows) access of an internal user on an object (parameters as #1)
DELETE FROM WINDOWS_ACCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND USER_NAME = '{2}' AND PERMISSION_TYPE = {3}
--#3 SEC_EXTERNAL: the drive (Windows) access an external contact holds on an object ({0} object id, {1} object type, {2} e-mail address id, {3} permission type 1 external)
SELECT OBJECT_ID, OBJECT_TYPE, USER_NAME, PERMISSION_TYPE FROM WINDOWS_ACCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND USER_NAME = '{2}' AND PERMISSION_TYPE = {3}
--#4 DEL_EXTERNAL: drops the drive (Windows) access of an external contact on an object (parameters as #3)
DELETE FROM WINDOWS_ACCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND USER_NAME = '{2}' AND PERMISSION_TYPE = {3}
--#1@CProjects.ValidateManageResourceLoading GetResourceBookingDetailsByRawIDFilter: a booking of a project, of a role (BOOKING_MODE 0) or a resource (1) ({0} booking id)
SELECT * FROM (SELECT ORDER_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, ORDER_ID, GROUP_ID::text AS RESOURCE_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE,
FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION FROM ORDER_GROUP_BOOKING
UNION ALL SELECT ORDER_RESOURCE_BOOKING_ID, 1, ORDER_ID, LOGIN_NAME, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID,
DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION FROM ORDER_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#2@CProjects.ValidateManageResourceLoading GetOrderByIDFilter: a project ({0} ORDER_ID; TIME_BOOKING_MODE, START_DATE, END_DATE, TIME_BOOKING_LEVEL are kept)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#3@CProjects.ValidateManageResourceLoading GetResourceBookingCountForFiveParamBtwnDateFilter: another booking of the project for the resource, activity and discipline overlapping the dates ({0} ORDER_ID, {1} resource, {2} ACTIVITY_ID, {3} DISCIPLINE_CODE, {4} start, {5} finish, {6} booking id left out)
SELECT * FROM (SELECT ORDER_GROUP_BOOKING_ID AS BOOKING_ID, ORDER_ID, GROUP_ID::text AS RESOURCE_ID, coalesce(ACTIVITY_ID, 0) AS ACTIVITY_ID, coalesce(DISCIPLINE_CODE, '') AS DISCIPLINE_CODE,
PLAN_START_DATE, PLAN_FINISH_DATE FROM ORDER_GROUP_BOOKING UNION ALL SELECT ORDER_RESOURCE_BOOKING_ID, ORDER_ID, LOGIN_NAME, coalesce(ACTIVITY_ID, 0), coalesce(DISCIPLINE_CODE, ''),
PLAN_START_DATE, PLAN_FINISH_DATE FROM ORDER_RESOURCE_BOOKING) B
WHERE B.ORDER_ID = {0} AND B.RESOURCE_ID = '{1}' AND B.ACTIVITY_ID = {2} AND B.DISCIPLINE_CODE = '{3}' AND B.BOOKING_ID <> {6}
AND B.PLAN_START_DATE <= to_timestamp('{5}', 'YYYY/MM/DD HH24:MI:SS.MS') AND B.PLAN_FINISH_DATE >= to_timestamp('{4}', 'YYYY/MM/DD HH24:MI:SS.MS')
--#4@CProjects.ValidateManageResourceLoading GetResourceBookingCountForFourParamExFilter: another booking of the project for the resource, activity and discipline with no dates ({0} ORDER_ID, {1} resource, {2} ACTIVITY_ID, {3} DISCIPLINE_CODE, {4} booking id left out)
SELECT * FROM (SELECT ORDER_GROUP_BOOKING_ID AS BOOKING_ID, ORDER_ID, GROUP_ID::text AS RESOURCE_ID, coalesce(ACTIVITY_ID, 0) AS ACTIVITY_ID, coalesce(DISCIPLINE_CODE, '') AS DISCIPLINE_CODE
FROM ORDER_GROUP_BOOKING UNION ALL SELECT ORDER_RESOURCE_BOOKING_ID, ORDER_ID, LOGIN_NAME, coalesce(ACTIVITY_ID, 0), coalesce(DISCIPLINE_CODE, '') FROM ORDER_RESOURCE_BOOKING) B
WHERE B.ORDER_ID = {0} AND B.RESOURCE_ID = '{1}' AND B.ACTIVITY_ID = {2} AND B.DISCIPLINE_CODE = '{3}' AND B.BOOKING_ID <> {4}
--#1007@CDocument.CheckOrCopyFile ManageVault: a file moves to its path in the vault ({0} set statement, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#187@CDocument.CheckOrCopyFile ManageVault: the copies of a file kept on servers ({0} FILE_ID)
SELECT * FROM (SELECT R.SERVER_ID, R.VAULT_PATH FROM FILE_REPLICA R WHERE R.FILE_ID = {0}) R
--#1010@CDocument.CheckOrCopyFile ManageVault: the copy of a file on a server after it was moved ({0} set statement, {1} FILE_ID, {2} SERVER_ID)
UPDATE FILE_REPLICA SET {0} WHERE FILE_ID = {1} AND SERVER_ID = {2}
--#1@CProjects.ManageFilePath ALTER_FILE_PATH_DETAILS: changes a file path of a project ({0} the SET list, {1} ORDER_FILE_PATH_ID)
UPDATE ORDER_FILE_PATH SET {0} WHERE ORDER_FILE_PATH_ID = {1}
--#3@CProjects.ManageFilePath DELETE_FILE_PATH: removes file path {0} of a project
DELETE FROM ORDER_FILE_PATH WHERE ORDER_FILE_PATH_ID = {0}
--#12@CProjects.ManageFilePath GET_FILEPATH: the file paths of projects ({0} the caller's " AND ( ... ) " filter, or nothing)
SELECT * FROM ORDER_FILE_PATH WHERE 1 = 1 {0} ORDER BY ORDER_FILE_PATH_ID
--#2@CProjects.ManageFilePath ALTER_GENEALOGY_DETAILS: changes a genealogy node of a project ({0} the SET list, {1} ORDER_GENO_ID)
UPDATE ORDER_GENEALOGY SET {0} WHERE ORDER_GENO_ID = {1}
--#4@CProjects.ManageFilePath DELETE_GENEALOGY: removes genealogy node {0} of a project
DELETE FROM ORDER_GENEALOGY WHERE ORDER_GENO_ID = {0}
--#11@CProjects.ManageFilePath GET_COUNT_FOR_OTHER_ORDERS_WITH_SAME_FILEPATH: how many other file path rows already hold the path a file path is changed to, as COUNT ({0} ORDER_ID, {1} the path with its quotes doubled, {2} the ORDER_FILE_PATH_ID changed)
SELECT count(*) AS "COUNT" FROM ORDER_FILE_PATH WHERE FILE_PATH = '{1}' AND ORDER_FILE_PATH_ID <> {2}
--#4@CWorkBreakdownStructure.LogOperation UpdateWbs: sets the columns of a WBS header ({0} the SET list, {1} WBS_ID)
UPDATE WBS_HEADER SET {0} WHERE WBS_ID = {1}
--#1@CWorkBreakdownStructure.LogOperation DeleteWbsNotificationContent (UpdateWbs): takes the notification content of mail event {1} off WBS {0}
DELETE FROM WBS_NOTIFICATION_CONTENTS WHERE WBS_ID = {0} AND MAIL_EVENT = {1}
--#5@CWorkBreakdownStructure.LogOperation UpdateWbsNotificationContent (UpdateWbs): sets the subject and message ({0} the SET list) of the notification content of mail event {2} of WBS {1}
UPDATE WBS_NOTIFICATION_CONTENTS SET {0} WHERE WBS_ID = {1} AND MAIL_EVENT = {2}
