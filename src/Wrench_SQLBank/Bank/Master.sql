--#130 a calendar by its id
SELECT CALENDAR_ID, CALENDAR_NAME, HOURS_DAY, HOURS_WEEK, HOURS_MONTH, WEEK_STARTS_ON, WEEK_TYPE FROM CALENDAR_MASTER WHERE CALENDAR_ID = {0}
--#3007 copies the holidays of calendar {0} to calendar {1}
INSERT INTO HOLIDAY_CALENDER (HOLIDAY_ID, CALENDAR_ID, DATE, DESCRIPTION)
SELECT (SELECT coalesce(max(HOLIDAY_ID), 0) FROM HOLIDAY_CALENDER) + row_number() OVER (ORDER BY HOLIDAY_ID), {1}, DATE, DESCRIPTION
FROM HOLIDAY_CALENDER WHERE CALENDAR_ID = {0}
--#3008 copies the days of calendar {0}, working days and holidays, to calendar {1}
INSERT INTO CALENDAR_DETAILS (CALENDAR_ID, CALENDAR_DATE, DAY_STATUS, DURATION, DAY_START_TIME, DAY_END_TIME)
SELECT {1}, CALENDAR_DATE, DAY_STATUS, DURATION, DAY_START_TIME, DAY_END_TIME FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0}
--#3009 copies the working time of the week days of calendar {0} to calendar {1}
INSERT INTO WEEK_CALENDAR (CALENDAR_ID, WEEK_ID, WEEK_YEAR, WEEK_NAME, DAY_STATUS, SESSION1_FROM, SESSION1_TO, SESSION2_FROM, SESSION2_TO,
    SESSION3_FROM, SESSION3_TO, SESSION4_FROM, SESSION4_TO, SESSION5_FROM, SESSION5_TO)
SELECT {1}, WEEK_ID, WEEK_YEAR, WEEK_NAME, DAY_STATUS, SESSION1_FROM, SESSION1_TO, SESSION2_FROM, SESSION2_TO,
    SESSION3_FROM, SESSION3_TO, SESSION4_FROM, SESSION4_TO, SESSION5_FROM, SESSION5_TO FROM WEEK_CALENDAR WHERE CALENDAR_ID = {0}
--#1 GETCOSTCODELIST: the cost codes, {0} an optional " AND <condition>" of the caller
SELECT COST_CODE_ID, COST_CODE, COST_CODE_DESCRIPTION, COST_CODE_PARENT_ID, COST_CODE_LEVEL, SL_NO, CREATED_USER_ID, CREATED_ON, LAST_EDITED_USER_ID, LAST_EDITED_ON
FROM COST_CODE_MASTER WHERE COST_CODE_ID > 0 {0} ORDER BY COST_CODE_LEVEL, COST_CODE_PARENT_ID, SL_NO
--#80 GetMasterDetailsById: a master of the master engine
SELECT MASTER_ID, MASTER_NAME, TABLE_NAME, IS_READ_ONLY, NEXT_ID FROM MASTER_HEADER WHERE MASTER_ID = {0}
--#79 GetMasterPropertyById: the properties of master {0}, their names from column {1}
SELECT PROPERTY_ID, MASTER_ID, FIELD_NAME, {1} AS PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, REFERENCE_PROPERTY_ID,
    DEFAULT_VALUE, DEFAULT_ON_OPERATION FROM MASTER_DTL WHERE MASTER_ID = {0} ORDER BY SL_NO
--#1009 advances the key counter of master {0} ({1}, the caller's "NEXT_ID = NEXT_ID+1", is written out here)
UPDATE MASTER_HEADER SET NEXT_ID = NEXT_ID + 1 WHERE MASTER_ID = {0}
--#5 GetTypeMasterDetails: a type by its id
SELECT TYPE_ID, TYPE_CODE, TYPE_DESC, CATEGORY, TEMPLATE_ID, IS_CLIENT_DOC_NO_MANDATORY, IS_CONVERT_RPT_TO_PDF, REF_DOC_DET_IN_COVERSHEET, IS_LCS_MANDATORY,
    DIST_LIST_ID, AGING_DAYS, SEND_MAILS_IN_BCC, ALLOW_MULT_TRANS_FOR_SAME_DOC_REV, OVRRIDE_DISTRIBUTION_LIST, AUTOMATIC_LIVE_COMMENTS,
    ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK, SRV_ID, LAST_EDITED_BY, LAST_EDITED_ON FROM TYPE_MSTR WHERE TYPE_ID = {0}
--#4 GetTypeMaprDetails: the mail templates of a type by operation
SELECT TYPE_ID, OPERATION_ID, MAIL_TMPL_ID FROM TYPE_MAIL_TEMP_DTLS WHERE TYPE_ID = {0} ORDER BY OPERATION_ID
--#20004 USER_NAME_AVAIL_QRY: the user holding a login name, active or not
SELECT USER_ID, LOGIN_NAME, USERDISABLED, IS_DELETED FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper('{0}')
--#20020 GET_LOGIN_ORIGIN_DET: an origin and its type
SELECT ORIGIN_ID, ORIGIN, ORIGIN_NAME FROM ORIGIN WHERE ORIGIN_ID = {0}
--#20048 GET_USER_NAME_WITH_ID: the users of a user name ({0}, quotes doubled), other than user {1} when given
SELECT USER_ID, USER_NAME, USERDISABLED FROM USER_MSTR WHERE upper(USER_NAME) = upper('{0}') AND isnull(IS_DELETED, 0) = 0 AND ('{1}' = '' OR CAST(USER_ID AS varchar) <> '{1}')
--#1045 UpdateUserGroupMaster: sets ({0} the SET list) user group {1}
UPDATE USER_GROUP_MSTR SET {0} WHERE GROUP_CODE = {1}
--#1062 UpdateUserGroupMaster: one group at a time takes self-registered users; the others ({0} the group that does) stop
UPDATE USER_GROUP_MSTR SET ENABLE_SELF_REGISTRATION = 0 WHERE GROUP_CODE <> {0}
--#107 ValidateUpdateUser: the sign-in settings of the system a user's contact details are checked against
SELECT ALLOW_LOGIN_WITH_EMAIL, ALLOW_LOGIN_WITH_MOBILE_NO, USER_NAME_DUPLICATION FROM SYS_CONFIG
--#114 the user of an id ({0}) with its origin and sign-in settings
SELECT U.USER_ID, U.LOGIN_NAME, U.USER_NAME, U.PASSWORD, U.EXT_MAIL_ID, U.EXT_MAIL_ID AS MAIL_ID, U.CREATED_BY, isnull(U.ORIGIN_ID, 0) AS ORIGIN_ID,
       isnull(O.ORIGIN, 0) AS ORIGIN, U.USERDISABLED AS IS_USER_DISABLED, U.AUTHENTICATION_MODE, O.MULTI_FACTOR_AUTH_OTP_SOURCE,
       O.CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE, U.COUNTRY_CODE AS MOBILE_COUNTRY_CODE, U.MOBILE_NO
FROM USER_MSTR U LEFT JOIN ORIGIN O ON O.ORIGIN_ID = U.ORIGIN_ID WHERE U.USER_ID = {0}
--#104 the origin of an id ({0}) with its kind and code
SELECT ORIGIN_ID, ORIGIN, ORIGIN_CODE, ORIGIN_NAME FROM ORIGIN WHERE ORIGIN_ID = {0}
--#30078 TaskMaster_Del_PreviousPasswords: of the passwords a user ({0} login name) had, only as many as the system remembers stay
DELETE FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}')
AND SL_NO <= (SELECT MAX(R.SL_NO) FROM USER_RECENT_PASSWORD R WHERE upper(R.LOGIN_NAME) = upper('{0}')) - (SELECT DIFF_PREV_PASS_COUNT FROM SYS_CONFIG LIMIT 1) + 1
--#2@CMaster.15 TaskMaster_Get_Least_AssigningDate: the password a user ({0} login name) was given first goes
DELETE FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}')
AND SL_NO = (SELECT MIN(R.SL_NO) FROM USER_RECENT_PASSWORD R WHERE upper(R.LOGIN_NAME) = upper('{0}'))
--#3@CMaster.15 TaskMaster_Get_Old_User_Information: the number of the last password a user ({0} login name) was given (0: none)
SELECT isnull(MAX(SL_NO), 0) AS SL_NO FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}')
--#30079 TaskMaster_Get_PasswordChanging_Configuration: how many earlier passwords a new one must differ from
SELECT DIFF_PREV_PASS_COUNT FROM SYS_CONFIG
--#30080 TaskMaster_Sel_Users: the user of an id ({0})
SELECT USER_ID, LOGIN_NAME, USER_NAME, EXT_MAIL_ID FROM USER_MSTR WHERE USER_ID = {0}
--#6@CMaster.15 Task_Update_For_Password_Change: sets ({0} the SET list) the password of user {1}
UPDATE USER_MSTR SET {0} WHERE USER_ID = {1}
--#113 ValidateDisableUser: the user ({0} login name) is the administrator, who cannot be disabled
SELECT LOGIN_NAME FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper('{0}') AND upper(LOGIN_NAME) = 'ADMIN'
--#278@CMaster.99 ValidateDisableUser: the user groups whose default user is user {0}
SELECT GROUP_CODE, GROUP_DESC FROM USER_GROUP_MSTR WHERE DEFAULT_USER_ID = {0}
--#278 CanRemoveUserPermanently: the work user {0} is assigned to (workflow teams, time requests)
SELECT 1 AS ASSIGNED FROM WF_TEAM_MEMBERS WHERE USER_ID = {0} UNION ALL SELECT 1 FROM WF_TEAM_RES_DET WHERE USER_ID = {0} UNION ALL SELECT 1 FROM TSHT_REQUEST WHERE USER_ID = {0}
--#271 CanRemoveUserPermanently: the records that name a user ({0} login name, {1} user id): sessions, projects, plans, time logs, workflow runs, meetings, documents
SELECT 1 AS USED FROM LOGIN_DETAILS WHERE upper(LOGIN_NAME) = upper('{0}') UNION ALL SELECT 1 FROM ORDER_RESOURCES WHERE upper(LOGIN_NAME) = upper('{0}')
UNION ALL SELECT 1 FROM WBS_USERS WHERE upper(LOGIN_NAME) = upper('{0}') UNION ALL SELECT 1 FROM TSHT_TIME_LOGS WHERE upper(LOGIN_NAME) = upper('{0}')
UNION ALL SELECT 1 FROM WF_RUN_STAGES WHERE upper(LOGIN_NAME) = upper('{0}') UNION ALL SELECT 1 FROM MEETING_USERS WHERE upper(LOGIN_NAME) = upper('{0}')
UNION ALL SELECT 1 FROM DOC_OPERATION_LOG WHERE upper(LOGIN_NAME) = upper('{0}') UNION ALL SELECT 1 FROM REPORT_OPERATION_LOG WHERE USER_ID = {1}
--#1014 sets ({0} the SET list) user {1}
UPDATE USER_MSTR SET {0} WHERE USER_ID = {1}
--#1067 DisableUser: the operation log of a user whose personal data is cleared keeps only the given text ({0} the SET list, {1} user id, {2} master id of users)
UPDATE MASTER_OPERATION_LOG SET {0} WHERE OBJECT_ID = {1} AND MASTER_ID = {2}
--#2006 RemoveUser: the group memberships of user {0}
DELETE FROM USERS_IN_GROUP WHERE USER_ID = {0}
--#2007 RemoveUser: the Windows accounts of user {0}
DELETE FROM USER_AUTHENTICATION_DETAILS WHERE USER_ID = {0}
--#2008 RemoveUser: the plants of a user ({0} login name)
DELETE FROM USER_PLANTS WHERE upper(LOGIN_NAME) = upper('{0}')
--#2009 RemoveUser: the object rights of a user ({0} login name)
DELETE FROM OBJECT_USER_SECURITY WHERE upper(LOGIN_NAME) = upper('{0}')
--#2010 RemoveUser: the object-type rights of a user ({0} login name)
DELETE FROM ORG_USER_SECURITY WHERE upper(LOGIN_NAME) = upper('{0}')
--#2011 RemoveUser: a user ({0} login name) in the distribution lists
DELETE FROM DISTRIBUTION_LIST_USERS WHERE upper(LOGIN_NAME) = upper('{0}')
--#2012 RemoveUser: the mail settings of a user ({0} login name)
DELETE FROM USER_MAIL_SETTINGS WHERE upper(LOGIN_NAME) = upper('{0}')
--#2013 RemoveUser: the groups a user ({0} login name) administers
DELETE FROM GROUP_ADMIN_USERS WHERE upper(LOGIN_NAME) = upper('{0}')
--#2014 RemoveUser: the earlier passwords of a user ({0} login name)
DELETE FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}')
--#2138 RemoveUser: a user ({0} login name) in the escalations of workflow teams
DELETE FROM WF_TEAM_ESCAL_USER WHERE upper(LOGIN_NAME) = upper('{0}')
--#2144 RemoveUser: a user ({0} login name) in the copied resources of workflow teams
DELETE FROM WF_TEAM_CC_RES_DET WHERE upper(LOGIN_NAME) = upper('{0}')
--#2141 RemoveUser: the settings, recent items, external mail account and costs of user {0}
WITH S AS (DELETE FROM USER_SETTINGS WHERE USER_ID = {0}), R AS (DELETE FROM USER_RECENT_LIST WHERE USER_ID = {0}), E AS (DELETE FROM EXT_USER_ACCOUNTS WHERE USER_ID = {0})
DELETE FROM USER_COST_DETAILS WHERE USER_ID = {0}
--#2015 RemoveUser: user {0}
DELETE FROM USER_MSTR WHERE USER_ID = {0}
--#2095 RemoveUserGroupMaster: the personal folders published to user group {0}
DELETE FROM PERSONAL_FOLDER_PUBLISH WHERE OBJECT_TYPE = 1 AND OBJECT_ID = {0}
--#2096 RemoveUserGroupMaster: the privileges of user group {0}
DELETE FROM USER_GROUP_PRIVILEGE WHERE GROUP_CODE = {0}
--#2097 RemoveUserGroupMaster: the rows of user group {0} in USER_GROUP
DELETE FROM USER_GROUP WHERE GROUP_CODE = {0}
--#2098 RemoveUserGroupMaster: the object rights of user group {0}
DELETE FROM OBJECT_GROUP_SECURITY WHERE GROUP_ID = {0}
--#2099 RemoveUserGroupMaster: the object-type rights of user group {0}
DELETE FROM ORG_GROUP_SECURITY WHERE GROUP_ID = {0}
--#2100 RemoveUserGroupMaster: user group {0} in the project teams
DELETE FROM ORDER_RES_GROUP WHERE USER_GROUP_ID = {0}
--#2101 RemoveUserGroupMaster: the group-wise transmittal types of user group {0}
DELETE FROM ORDER_TRANSMITTAL_TYPES WHERE GROUP_CODE = {0}
--#2102 RemoveUserGroupMaster: user group {0} in the distribution lists
DELETE FROM DISTRIBUTION_LIST_GROUP WHERE GROUP_CODE = {0}
--#2103 RemoveUserGroupMaster: the directory groups that sign users in to user group {0}
DELETE FROM AD_GROUP_AUTHENTICATION WHERE GROUP_CODE = {0}
--#2104 RemoveUserGroupMaster: the activity roles of user group {0}
DELETE FROM ACTIVITY_USER_RANDR WHERE GROUP_CODE = {0}
--#2105 RemoveUserGroupMaster: user group {0} in the custom mails of workflow teams
DELETE FROM WF_TEAM_CUS_MAIL_GROUP_DET WHERE GROUP_CODE = {0}
--#2106 RemoveUserGroupMaster: user group {0} in the escalations of workflow teams
DELETE FROM WF_TEAM_ESCAL_GROUP WHERE GROUP_CODE = {0}
--#2107 RemoveUserGroupMaster: user group {0} in the members of workflow teams
DELETE FROM WF_TEAM_MEMBERS WHERE GROUP_CODE = {0}
--#2108 RemoveUserGroupMaster: user group {0} in the resources of workflow teams
DELETE FROM WF_TEAM_RES_DET WHERE GROUP_CODE = {0}
--#2109 RemoveUserGroupMaster: user group {0} in the copied resources of workflow stages
DELETE FROM WF_TEAM_STAGE_CC_RES_GROUP WHERE GROUP_CODE = {0}
--#2110 RemoveUserGroupMaster: user group {0} in the resources of workflow stages
DELETE FROM WF_TEAM_STAGE_RES_GROUP WHERE GROUP_CODE = {0}
--#2111 RemoveUserGroupMaster: time logs keep their hours but lose user group {0}
UPDATE TSHT_TIME_LOGS SET GROUP_CODE = NULL WHERE GROUP_CODE = {0}
--#2112 RemoveUserGroupMaster: the administrators of user group {0}
DELETE FROM GROUP_ADMIN_USERS WHERE GROUP_CODE = {0}
--#2@CUtility.25 ValidateManagePersonalSettings: the user of a login name ({0}) with the passwords it has
SELECT USER_ID, LOGIN_NAME, USER_NAME, PASSWORD, STAMP_PASSWORD FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper('{0}')
--#2113 RemoveUserGroupMaster: the views published to user group {0}
DELETE FROM VIEW_PUBLISH WHERE GROUP_CODE = {0}
--#2115 RemoveUserGroupMaster: the menus of user group {0} on folders
DELETE FROM MENU_SETTINGS WHERE GROUP_ID = {0}
--#2116 RemoveUserGroupMaster: the screens linked to user group {0} (object type 52)
DELETE FROM UI_OBJECT_LINKS WHERE OBJECT_TYPE = 52 AND OBJECT_ID = {0}
--#2117 RemoveUserGroupMaster: the properties kept from user group {0}
DELETE FROM PROPERTY_USER_GROUP_RESTRICTED_LIST WHERE GROUP_CODE = {0}
--#2118 RemoveUserGroupMaster: the users who have user group {0} besides their primary group
DELETE FROM USERS_IN_GROUP WHERE GROUP_CODE = {0} AND IS_PRIMARY = 0
--#2119 RemoveUserGroupMaster: the users of user group {0}
DELETE FROM USERS_IN_GROUP WHERE GROUP_CODE = {0}
--#2120 RemoveUserGroupMaster: user group {0}
DELETE FROM USER_GROUP_MSTR WHERE GROUP_CODE = {0}
