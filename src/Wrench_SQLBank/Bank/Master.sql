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
--#20029 USER_EMAIL_DUPLICATION_CHECK: the active users other than user {0} with the e-mail address {1}, which a one-time password by e-mail needs to be theirs alone
SELECT USER_ID FROM USER_MSTR WHERE upper(EXT_MAIL_ID) = upper('{1}') AND USERDISABLED = 0 AND isnull(IS_DELETED, 0) = 0 AND CAST(USER_ID AS varchar) <> '{0}'
--#20030 USER_PH_NO_DUPLICATION_CHECK: the active users other than user {0} with the mobile number {1} (country code and number), which a one-time password by SMS needs to be theirs alone
SELECT USER_ID FROM USER_MSTR WHERE MOBILE = '{1}' AND USERDISABLED = 0 AND isnull(IS_DELETED, 0) = 0 AND CAST(USER_ID AS varchar) <> '{0}'
--#1008 UpdateMaster: {0} the master's table, {1} the SET list of GetSetStatement, {2} the key condition
UPDATE {0} SET {1} WHERE {2}
--#2002 RemoveMaster: {0} the master's table, {1} the key condition
DELETE FROM {0} WHERE {1}
--#82 the tables and fields that use the key of master {0} (a record still used there is not removed)
SELECT USAGE_TABLE_NAME, USAGE_FIELD_NAME, USAGE_PROPERTY_NAME, USAGE_TABLE_DESC FROM MASTER_USAGE WHERE MASTER_ID = {0}
--#2124 RemoveRiskCategory: the sub-categories under risk category {0}, at every level
DELETE FROM RISK_CATEGORY_MASTER WHERE RISK_CATEGORY_ID IN (WITH RECURSIVE SUB AS (
    SELECT RISK_CATEGORY_ID FROM RISK_CATEGORY_MASTER WHERE RISK_CATEGORY_PARENT_ID = {0}
    UNION SELECT C.RISK_CATEGORY_ID FROM RISK_CATEGORY_MASTER C JOIN SUB ON C.RISK_CATEGORY_PARENT_ID = SUB.RISK_CATEGORY_ID)
    SELECT RISK_CATEGORY_ID FROM SUB)
--#2122 RemoveRiskCategory: risk category {0}
DELETE FROM RISK_CATEGORY_MASTER WHERE RISK_CATEGORY_ID = {0}
--#224 ValidateCreateRiskConsequence: risk consequence {0} (the parent of a new one)
SELECT RISK_CONSEQUENCE_ID, RISK_CONSEQUENCE_PARENT_ID, CONSEQUENCE_LEVEL_NUMBER, RISK_CONSEQUENCE_CODE, RISK_CONSEQUENCE_DESC, RISK_CONSEQUENCE_TYPE, SL_NO,
    IS_LEAF_LEVEL, FINANCIAL_VALUE, CONSEQUENCE_VALUE FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID = {0}
--#104 origin {0}, its type, code and name
SELECT ORIGIN_ID, ORIGIN, ORIGIN_STR, ORIGIN_TYPE, ORIGIN_CODE, ORIGIN_NAME, EMAIL, DEFAULT_USER_ID FROM ORIGIN WHERE ORIGIN_ID = {0}
--#103 ValidateManageOrigin: the users that name origin code {1} (origin type {0})
SELECT COUNT(*) AS COUNT FROM USER_MSTR WHERE ORIGIN_CODE = '{1}'
--#312 ValidateManageOrigin: the origins under origin {0}
SELECT COUNT(*) AS COUNT FROM ORIGIN WHERE PARENT_ORIGIN_ID = {0}
--#237 GetServerList: the servers of the installation, {0} the caller's " AND (<condition>)"
SELECT SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID, SERVER_URL, DISABLED FROM SERVER_MST WHERE 1 = 1 {0} ORDER BY SERVER_ID
--#285 ValidateCreateMeetingType: the parent meeting type {0} and its level
SELECT MEETING_TYPE_ID, MEETING_TYPE_NAME, LEVEL_NUMBER FROM MEETING_TYPE_MASTER WHERE MEETING_TYPE_ID = {0}
--#1069 CreateMeetingType: a new meeting type without an order number ({0} its id) is listed in the order it was made
UPDATE MEETING_TYPE_MASTER SET SL_NO = {0} WHERE MEETING_TYPE_ID = {0} AND SL_NO IS NULL
--#1070 CreateMeetingType: the level of the new meeting type {0}: {1}
UPDATE MEETING_TYPE_MASTER SET LEVEL_NUMBER = {1} WHERE MEETING_TYPE_ID = {0}
--#300 GetRFITypeList / GetRFITypeDetails: the RFI types, {0} the caller's " AND <condition>" (RTM the RFI type)
SELECT RTM.RFI_TYPE_ID, RTM.RFI_TYPE, RTM.DESCRIPTION, RTM.RFI_CATEGORY, RTM.AGEING_DAYS_HIGH, RTM.AGEING_DAYS_MEDIUM, RTM.AGEING_DAYS_LOW,
    RTM.CREATED_BY, RTM.CREATED_ON, RTM.LAST_EDITED_BY, RTM.LAST_EDITED_ON
FROM RFI_TYPE_MASTER RTM WHERE 1 = 1 {0} ORDER BY RTM.RFI_TYPE
--#301 GetRFITypeDetails: the user groups of the RFI types, {0} the caller's " AND <condition>" (RTM the RFI type)
SELECT RTM.RFI_TYPE_ID, UG.USER_GROUP_CODE, G.GROUP_NAME FROM RFI_TYPE_MASTER RTM JOIN RFI_TYPE_USER_GROUPS UG ON UG.RFI_TYPE_ID = RTM.RFI_TYPE_ID
    LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = UG.USER_GROUP_CODE WHERE 1 = 1 {0}
--#2145 RemoveRFIType: the user groups of RFI type {0}
DELETE FROM RFI_TYPE_USER_GROUPS WHERE RFI_TYPE_ID = {0}
--#1015 UpdateActivityMaster: {0} the SET list of activity {1}
UPDATE TSHT_ACTIVITY_MASTER SET {0} WHERE ACTIVITY_ID = {1}
--#1016 UpdateActivityMaster: {0} the SET list of sub-activity {2} of activity {1}
UPDATE TSHT_ACTIVITY_DETAILS SET {0} WHERE ACTIVITY_ID = {1} AND SUB_ACTIVITY_ID = {2}
--#2016 UpdateActivityMaster: discipline {1} (quotes doubled) no longer of activity {0}
DELETE FROM TSHT_ACTIVITY_DISCIPLINE WHERE ACTIVITY_ID = {0} AND DISCPLINE_CODE = '{1}'
--#2017 UpdateActivityMaster: project type {1} no longer of activity {0}
DELETE FROM TSHT_ACTIVITY_ORDER_TYPE WHERE ACTIVITY_ID = {0} AND ORDER_TYPE_ID = {1}
--#2018 UpdateActivityMaster: stage {2} of workflow team {1} no longer of activity {0}
DELETE FROM TSHT_ACTIVITY_WORKFLOW WHERE ACTIVITY_ID = {0} AND WF_TEAM_ID = {1} AND STAGE_ID = {2}
--#2019 RemoveActivityMaster: activity {0}
DELETE FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID = {0}
--#2020 RemoveActivityMaster: the sub-activities of activity {0}
DELETE FROM TSHT_ACTIVITY_DETAILS WHERE ACTIVITY_ID = {0}
--#2021 RemoveActivityMaster: the disciplines of activity {0}
DELETE FROM TSHT_ACTIVITY_DISCIPLINE WHERE ACTIVITY_ID = {0}
--#2022 RemoveActivityMaster: the project types of activity {0}
DELETE FROM TSHT_ACTIVITY_ORDER_TYPE WHERE ACTIVITY_ID = {0}
--#2023 RemoveActivityMaster: the workflow stages of activity {0}
DELETE FROM TSHT_ACTIVITY_WORKFLOW WHERE ACTIVITY_ID = {0}
--#211 GetActivityMasterList: the activities, {0} the caller's " AND (<condition>)"
SELECT ACTIVITY_ID, ACTIVITY_CODE, ACTIVITY_DESCRIPTION, IS_ACTIVE FROM TSHT_ACTIVITY_MASTER WHERE coalesce(IS_DELETED, 0) = 0 {0} ORDER BY ACTIVITY_CODE
--#2@CMaster.UpdateCostCode GETDETAILEDCOSTCODE: cost code {0} with the code of its parent
SELECT C.COST_CODE_ID, C.COST_CODE, C.COST_CODE_DESCRIPTION, C.COST_CODE_PARENT_ID, P.COST_CODE AS COST_CODE_PARENT, C.COST_CODE_LEVEL, C.SL_NO,
    C.CREATED_USER_ID, C.CREATED_ON, C.LAST_EDITED_USER_ID, C.LAST_EDITED_ON
FROM COST_CODE_MASTER C LEFT JOIN COST_CODE_MASTER P ON P.COST_CODE_ID = C.COST_CODE_PARENT_ID WHERE C.COST_CODE_ID = {0}
--#3@CMaster.UpdateCostCode UPDATECOSTCODE: {0} the SET list of cost code {1}
UPDATE COST_CODE_MASTER SET {0} WHERE COST_CODE_ID = {1}
--#30224@CMaster.UpdateCostCode VALIDATECOSTCODE: how many other cost codes (not {1}) have the code {0} (quotes doubled)
SELECT COUNT(*) AS COST_CODE_EXISTS FROM COST_CODE_MASTER WHERE COST_CODE = '{0}' AND COST_CODE_ID <> {1}
--#178 ValidateManageCostCodeOrderTypeLink: the project types of {0} (a comma list) that do not exist, as item
SELECT V.ORDER_TYPE_ID AS item FROM unnest(string_to_array('{0}', ',')::integer[]) AS V(ORDER_TYPE_ID)
WHERE NOT EXISTS (SELECT 1 FROM ORDER_TYPE_MSTR O WHERE O.ORDER_TYPE_ID = V.ORDER_TYPE_ID)
--#179 ValidateManageCostCodeOrderTypeLink: the project types of {0} (a comma list) that cost code {1} is linked with already, as item
SELECT ORDER_TYPE_ID AS item FROM COST_CODE_ORDER_TYPE_LINK WHERE COST_CODE_ID = {1} AND ORDER_TYPE_ID IN ({0})
--#177 GetCostCodeOrderTypeLink: the project types of the cost codes, {0} the caller's " AND CCM.COST_CODE_ID = <id>"
SELECT CCM.COST_CODE_ID, CCM.COST_CODE, CCM.COST_CODE_DESCRIPTION, L.ORDER_TYPE_ID, O.ORDER_TYPE_DESC, L.INHERITED_FROM_COST_CODE_ID
FROM COST_CODE_MASTER CCM JOIN COST_CODE_ORDER_TYPE_LINK L ON L.COST_CODE_ID = CCM.COST_CODE_ID LEFT JOIN ORDER_TYPE_MSTR O ON O.ORDER_TYPE_ID = L.ORDER_TYPE_ID
WHERE 1 = 1 {0} ORDER BY CCM.COST_CODE, L.ORDER_TYPE_ID
--#180 GetCostCodeOrderTypeLinkList: the cost codes linked with the project types {0} (a comma list, NULL for none)
SELECT L.ORDER_TYPE_ID, O.ORDER_TYPE_DESC, CCM.COST_CODE_ID, CCM.COST_CODE, CCM.COST_CODE_DESCRIPTION, CCM.COST_CODE_PARENT_ID, CCM.COST_CODE_LEVEL, L.INHERITED_FROM_COST_CODE_ID
FROM COST_CODE_ORDER_TYPE_LINK L JOIN COST_CODE_MASTER CCM ON CCM.COST_CODE_ID = L.COST_CODE_ID LEFT JOIN ORDER_TYPE_MSTR O ON O.ORDER_TYPE_ID = L.ORDER_TYPE_ID
WHERE L.ORDER_TYPE_ID IN ({0}) ORDER BY L.ORDER_TYPE_ID, CCM.COST_CODE_LEVEL, CCM.COST_CODE
--#163@CMaster.GetNumberingTemplateFieldsToMap GetRevisonSeriesList: the revisions of series {0} whose internal number is {1} {2}
SELECT REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO, EXTERNAL_REV_NO_MINOR FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = {0} AND INTERNAL_REV_NO {1} {2} ORDER BY INTERNAL_REV_NO
--#6@CMaster.GetTypeMasterList GetTypeMasterList: the types, {0} the caller's " WHERE ( <filter> )" or nothing
SELECT TYPE_ID, TYPE_CODE, TYPE_DESC, CATEGORY, TEMPLATE_ID, IS_CLIENT_DOC_NO_MANDATORY, IS_CONVERT_RPT_TO_PDF, REF_DOC_DET_IN_COVERSHEET, IS_LCS_MANDATORY,
    DIST_LIST_ID, AGING_DAYS, SEND_MAILS_IN_BCC, ALLOW_MULT_TRANS_FOR_SAME_DOC_REV, OVRRIDE_DISTRIBUTION_LIST, AUTOMATIC_LIVE_COMMENTS,
    ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK, SRV_ID, LAST_EDITED_BY, LAST_EDITED_ON FROM TYPE_MSTR {0}
--#3@CMaster.GetTypeMasterList GetTypeCategory: the category and code of type {0}
SELECT TYPE_ID, TYPE_CODE, CATEGORY FROM TYPE_MSTR WHERE TYPE_ID = {0}
--#8@CMaster.GetTypeMasterList ValidateTypeInConfigurationMaster: the projects whose transmittal types use type code {0}
SELECT ORDER_ID FROM ORDER_TRANSMITTAL_TYPES WHERE TRANS_TYPE_CODE = '{0}'
--#19@CMaster.GetTemplateMasterList GetTemplateMasterList: the templates whose category is {0} {1} and id {2} {3} ("=" or ">" and a value), {4} the caller's " AND ( <filter> )"
SELECT T.TEMPLATE_ID, T.TEMPLATE_NAME, T.TEMPLATE_CATEGORY_ID, T.TEMPLATE_FILE_TYPE, T.TEMPLATE_OBJECT_TYPE AS OBJECT_TYPE, T.FILE_NAMING_LOGIC,
    T.INSERT_TEMPLATE, T.FILE_ID, T.USE_DESKTOP_CONNECTOR, T.MAP_DESKTOP_CONNECTOR, T.REMARKS, T.CREATED_BY, T.CREATED_ON, T.LAST_EDITED_BY, T.LAST_EDITED_ON
FROM TEMPLATE_HEADER T WHERE T.TEMPLATE_CATEGORY_ID {0} {1} AND T.TEMPLATE_ID {2} {3} {4}
--#18@CMaster.GetTemplateMasterList GetTemplateDetails: the properties template {0} maps with their settings, named in column {1}
SELECT D.TEMPLATE_ID, D.TEMPLATE_DETAILS_ID, D.SL_NO, D.CONTAINER, D.LOCATION, D.SECTION, D.PROPERTY_ID, D.PROPERTY_TYPE, D.RELATED_PROPERTY_ID,
    D.MAPPING_MODE, CASE WHEN D.PROPERTY_TYPE = 1 THEN P.FIELD_NAME ELSE C.FIELD_NAME END AS FIELD_NAME,
    CASE WHEN D.PROPERTY_TYPE = 1 THEN P.{1} ELSE C.CHAR_NAME END AS DISPLAY_FIELD_NAME,
    M.WF_ID, M.WF_TEAM_ID, M.STAGE_ID, M.GROUP_CODE, M.UPDATE_IN_FIRST_REV_ONLY, M.IS_HIDDEN, M.IS_MANDATORY, M.CLASS_ID, M.INCLUDE_TIME
FROM TEMPLATE_DETAILS D LEFT JOIN PROPERTY_MASTER P ON P.PROPERTY_ID = D.PROPERTY_ID LEFT JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = D.PROPERTY_ID
LEFT JOIN TEMPLATE_DETAIL_MORE_INFO M ON M.TEMPLATE_DETAILS_ID = D.TEMPLATE_DETAILS_ID
WHERE D.TEMPLATE_ID = {0} ORDER BY D.SECTION, D.SL_NO, D.TEMPLATE_DETAILS_ID
--#20@CMaster.GetTemplateMasterList GetTemplatePropertiesList: the properties of template {0} itself
SELECT TEMPLATE_ID, TEMPLATE_PROPERTY_ID, TEMPLATE_PROPERTY_NAME, TEMPLATE_PROPERTY_DESC, TEMPLATE_PROPERTY_TYPE, DATA_TYPE, IS_MANDATORY, GROUP_NAME,
    MAX_SCORE, SL_NO, DEFECT_CATEGORY_ID FROM TEMPLATE_PROPERTIES WHERE TEMPLATE_ID = {0} ORDER BY SL_NO, TEMPLATE_PROPERTY_ID
--#21@CMaster.GetTemplateMasterList GetTemplatePropertyLOVList: the value lists of the properties of template {0}
SELECT TEMPLATE_ID, TEMPLATE_PROPERTY_ID, LOV_ID, LOV_VALUE, SL_NO FROM TEMPLATE_PROPERTY_LOV WHERE TEMPLATE_ID = {0} ORDER BY TEMPLATE_PROPERTY_ID, SL_NO
--#150 ValidateManageTemplateMaster: the system properties a template can map, named in column {0}
SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID AS OBJECT, FIELD_NAME, {0} AS DISPLAY_FIELD_NAME FROM PROPERTY_MASTER WHERE PROPERTY_TYPE = 1
--#151 ValidateManageTemplateMaster: the custom properties a template can map, by class
SELECT CHAR_ID, CLASS_ID FROM CUSTOM_CLASS_CHAR_MSTR
--#272 ValidateManageTemplateMaster: the genealogy nodes and projects business-process template {0} is linked to
SELECT 10 AS OBJECT_TYPE, GENO_KEY AS OBJECT_ID FROM DOC_GENO_TEMPLATES WHERE TEMPLATE_ID = {0}
UNION ALL SELECT 5, ORDER_ID FROM ORDER_DOC_TEMPLATES WHERE TEMPLATE_ID = {0}
--#1021 UpdateCalendarMaster: sets {0} (a SET list) on calendar {1}
UPDATE CALENDAR_MASTER SET {0} WHERE CALENDAR_ID = {1}
--#3010 UpdateCalendarMaster: the working time of week day {1} of year {2} of calendar {0}: {3} (a SET list) on the stored day, else {4} (its INSERT)
UPDATE WEEK_CALENDAR SET {3} WHERE CALENDAR_ID = {0} AND WEEK_ID = {1} AND WEEK_YEAR = {2};
{4} ON CONFLICT DO NOTHING
--#3001 UpdateCalendarMaster: the days from {0} to {1} that calendar {3} does not hold yet ({2}, the first day of its week, is not needed here)
INSERT INTO CALENDAR_DETAILS (CALENDAR_ID, CALENDAR_DATE, DAY_STATUS)
SELECT {3}, G::date, 1 FROM generate_series('{0}'::timestamp, '{1}'::timestamp, interval '1 day') AS G
WHERE NOT EXISTS (SELECT 1 FROM CALENDAR_DETAILS D WHERE D.CALENDAR_ID = {3} AND D.CALENDAR_DATE = G::date)
--#1058 UpdateCalendarMaster: the days from {0} to {1} of calendar {3} take the working time of their week day (WEEK_ID 1 Sunday .. 7 Saturday); holidays stay off
UPDATE CALENDAR_DETAILS D SET DAY_STATUS = CASE WHEN EXISTS (SELECT 1 FROM HOLIDAY_CALENDER H WHERE H.CALENDAR_ID = D.CALENDAR_ID AND H.DATE::date = D.CALENDAR_DATE) THEN 0 ELSE W.DAY_STATUS END,
    DURATION = CASE WHEN W.DAY_STATUS = 0 THEN 0 ELSE round(coalesce(extract(epoch FROM W.SESSION1_TO - W.SESSION1_FROM), 0) / 3600 + coalesce(extract(epoch FROM W.SESSION2_TO - W.SESSION2_FROM), 0) / 3600
        + coalesce(extract(epoch FROM W.SESSION3_TO - W.SESSION3_FROM), 0) / 3600 + coalesce(extract(epoch FROM W.SESSION4_TO - W.SESSION4_FROM), 0) / 3600
        + coalesce(extract(epoch FROM W.SESSION5_TO - W.SESSION5_FROM), 0) / 3600, 2) END,
    DAY_START_TIME = D.CALENDAR_DATE + W.SESSION1_FROM::time, DAY_END_TIME = D.CALENDAR_DATE + coalesce(W.SESSION5_TO, W.SESSION4_TO, W.SESSION3_TO, W.SESSION2_TO, W.SESSION1_TO)::time
FROM WEEK_CALENDAR W
WHERE D.CALENDAR_ID = {3} AND D.CALENDAR_DATE BETWEEN '{0}'::date AND '{1}'::date AND W.CALENDAR_ID = D.CALENDAR_ID
  AND W.WEEK_ID = extract(dow FROM D.CALENDAR_DATE) + 1 AND W.WEEK_YEAR = (SELECT max(X.WEEK_YEAR) FROM WEEK_CALENDAR X WHERE X.CALENDAR_ID = W.CALENDAR_ID AND X.WEEK_YEAR <= extract(year FROM D.CALENDAR_DATE))
--#3002 UpdateCalendarMaster: holiday {0} of calendar {1} on {2}, described {3}
INSERT INTO HOLIDAY_CALENDER (HOLIDAY_ID, CALENDAR_ID, DATE, DESCRIPTION) VALUES ({0}, {1}, '{2}', '{3}')
--#1060 UpdateCalendarMaster: sets {0} on day {2} of calendar {1}
UPDATE CALENDAR_DETAILS SET {0} WHERE CALENDAR_ID = {1} AND CALENDAR_DATE = '{2}'::date
--#1059 UpdateCalendarMaster: sets {0} on holiday {1} (now on {2}; {3}, the first day of the week, is not needed here)
UPDATE HOLIDAY_CALENDER SET {0} WHERE HOLIDAY_ID = {1}
--#2129 UpdateCalendarMaster: removes holiday {1} of calendar {0}
DELETE FROM HOLIDAY_CALENDER WHERE CALENDAR_ID = {0} AND HOLIDAY_ID = {1}
--#192 ValidateUpdateDistributionList: the distribution lists, {0} the caller's " AND <condition>"
SELECT DL_ID, DL_CODE, DL_DESC, OBJECT_TYPE, OBJECT_ID, DL_TYPE, DL_CATEGORY FROM DISTRIBUTION_LIST WHERE 1 = 1 {0}
--#266@CMaster.ValidateUpdateDistributionList ValidateUpdateDistributionList: the lists other than {3} named {0} (escaped by the caller) of owner type {1} and list type {2}
SELECT DL_ID FROM DISTRIBUTION_LIST WHERE DL_DESC = '{0}' AND OBJECT_TYPE = {1} AND DL_TYPE = {2} AND DL_ID <> {3}
--#1045 UpdateUserGroupMaster: sets ({0} the SET list) user group {1}
UPDATE USER_GROUP_MSTR SET {0} WHERE GROUP_CODE = {1}
--#1062 UpdateUserGroupMaster: one group at a time takes self-registered users; the others ({0} the group that does) stop
UPDATE USER_GROUP_MSTR SET ENABLE_SELF_REGISTRATION = 0 WHERE GROUP_CODE <> {0}
--#107 ValidateUpdateUser: the sign-in settings of the system a user's contact details are checked against
SELECT ALLOW_LOGIN_WITH_EMAIL, ALLOW_LOGIN_WITH_MOBILE_NO, USER_NAME_DUPLICATION FROM SYS_CONFIG
--#114 the user of an id ({0}) with its origin and sign-in settings (none when the request gives no id, {0} empty)
SELECT U.USER_ID, U.LOGIN_NAME, U.USER_NAME, U.PASSWORD, U.EXT_MAIL_ID, U.EXT_MAIL_ID AS MAIL_ID, U.CREATED_BY, isnull(U.ORIGIN_ID, 0) AS ORIGIN_ID,
       isnull(O.ORIGIN, 0) AS ORIGIN, U.USERDISABLED AS IS_USER_DISABLED, U.AUTHENTICATION_MODE, O.MULTI_FACTOR_AUTH_OTP_SOURCE,
       O.CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE, U.COUNTRY_CODE AS MOBILE_COUNTRY_CODE, U.MOBILE_NO
FROM USER_MSTR U LEFT JOIN ORIGIN O ON O.ORIGIN_ID = U.ORIGIN_ID WHERE U.USER_ID = NULLIF('{0}', '')::integer
--#30078 TaskMaster_Del_PreviousPasswords: of the passwords a user ({0} login name) had, only as many as the system remembers stay
DELETE FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}')
AND SL_NO <= (SELECT MAX(R.SL_NO) FROM USER_RECENT_PASSWORD R WHERE upper(R.LOGIN_NAME) = upper('{0}')) - (SELECT DIFF_PREV_PASS_COUNT FROM SYS_CONFIG LIMIT 1) + 1
--#2@CMaster.ResetPassword TaskMaster_Get_Least_AssigningDate: the password a user ({0} login name) was given first goes
DELETE FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}')
AND SL_NO = (SELECT MIN(R.SL_NO) FROM USER_RECENT_PASSWORD R WHERE upper(R.LOGIN_NAME) = upper('{0}'))
--#3@CMaster.ResetPassword TaskMaster_Get_Old_User_Information: the number of the last password a user ({0} login name) was given (0: none)
SELECT isnull(MAX(SL_NO), 0) AS SL_NO FROM USER_RECENT_PASSWORD WHERE upper(LOGIN_NAME) = upper('{0}')
--#30079 TaskMaster_Get_PasswordChanging_Configuration: how many earlier passwords a new one must differ from
SELECT DIFF_PREV_PASS_COUNT FROM SYS_CONFIG
--#30080 TaskMaster_Sel_Users: the user of an id ({0})
SELECT USER_ID, LOGIN_NAME, USER_NAME, EXT_MAIL_ID FROM USER_MSTR WHERE USER_ID = {0}
--#6@CMaster.ResetPassword Task_Update_For_Password_Change: sets ({0} the SET list) the password of user {1}
UPDATE USER_MSTR SET {0} WHERE USER_ID = {1}
--#113 ValidateDisableUser: the user ({0} login name) is the administrator, who cannot be disabled
SELECT LOGIN_NAME FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper('{0}') AND upper(LOGIN_NAME) = 'ADMIN'
--#278@CMaster.DisableUser ValidateDisableUser: the user groups whose default user is user {0}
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
--#2@CUtility.ValidateManagePersonalSettings ValidateManagePersonalSettings: the user of a login name ({0}) with the passwords it has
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
--#30077 SelectGenericDocs (CertifyVendorRegistration): the sign-in (AUTHENTICATION_ID, PASSWORD) the vendor of object {0} of type {1} set with its one-time code
SELECT GUEST_USER_ID, AUTHENTICATION_ID, PASSWORD FROM GUEST_USER_AUTHENTICATION WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1}
--#110 ValidateUpdateUser: the group ({1} its code) that user {0} already belongs to, with its name (GROUP_DESC); no row when the user is not in it
SELECT M.GROUP_CODE, M.GROUP_DESC FROM USERS_IN_GROUP U JOIN USER_GROUP_MSTR M ON M.GROUP_CODE = U.GROUP_CODE WHERE U.USER_ID = {0} AND U.GROUP_CODE = {1}
--#254 ValidateManageOrigin: of the specialisations {0} (ids, comma separated) linked to an origin, those no longer in the specialisation master (a row refuses the links)
SELECT S.SPECIALISATION_ID FROM unnest(ARRAY[{0}]::integer[]) AS S(SPECIALISATION_ID) WHERE NOT EXISTS (SELECT 1 FROM SPECIALISATION_MASTER M WHERE M.SPECIALISATION_ID = S.SPECIALISATION_ID)
--#255 ValidateManageOrigin: of the locations {0} (ids, comma separated) linked to an origin, those no longer in the location master (a row refuses the links)
SELECT L.LOCATION_ID FROM unnest(ARRAY[{0}]::integer[]) AS L(LOCATION_ID) WHERE NOT EXISTS (SELECT 1 FROM LOCATION_MASTER M WHERE M.LOCATION_ID = L.LOCATION_ID)
--#92 ValidateManageOrigin (update): another origin of type {1} than origin {2} that has the code {0} (a row refuses the code)
SELECT ORIGIN_ID FROM ORIGIN WHERE ORIGIN = {1} AND ORIGIN_CODE = '{0}' AND ORIGIN_ID <> {2}
--#7@CMaster.UpdateCustomCharMaster UpdateCustomCharMaster (GetCustomCharInfo): characteristic {0} as stored (its field and types, compared with the request)
SELECT CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE, LOV_TYPE, FIELD_SIZE, DECIMAL_SIZE, IS_MANDATORY, DEFAULT_VALUE, QUERY FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = {0}
--#8@CMaster.UpdateCustomCharMaster UpdateCustomCharMaster: characteristic {1} takes the SET list {0}
UPDATE CUSTOM_CHAR_MSTR SET {0} WHERE CHAR_ID = {1}
