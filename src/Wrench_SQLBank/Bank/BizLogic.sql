--#3 GetLoginDetailsQry: the open session of a login id
SELECT LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, LOGIN_TIME, LAST_ACCESS_TIME
FROM LOGIN_DETAILS
WHERE LOGIN_ID = {0} AND LOGOUT_TIME IS NULL
--#6@CAccessControl GetUpdateLoginDetailLogoutQry: closes a session
UPDATE LOGIN_DETAILS SET LOGOUT_TIME = getdate(), LOGIN_STATUS = 0 WHERE LOGIN_ID = {0}
--#7 GetUserCodeFromLoginName: the user of a login name
SELECT USER_ID, USER_NAME, LANGUAGE FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0}) AND isnull(IS_DELETED, 0) = 0
--#10@CAccessControl ReleaseUsedLicenceQry: frees the licence seat of a session
DELETE FROM USED_LICENSE WHERE LOGIN_ID = {0}
--#1@CWorkBreakdownStructure.ValidateCreateTask a WBS with the dates, status and progress mode of its project ({0} WBS_ID; STATUS is the project's, which ManageTask checks for a blocked order)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, O.START_DATE, O.END_DATE, O.IS_PACKAGE_BASED_PROGRESS, O.STATUS, H.IS_LOCKED, H.LOCKED_BY
               FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
--#9111 MEETING_GET_NEXT_ID (CMeeting.GetNextId): advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#8409 IS_WF_ID_EXISTS: the workflow design {0} and its status
SELECT WF_ID, WF_NAME, STATUS FROM WF_MST WHERE WF_ID = {0}
--#8415 IS_WF_STAGE_EXISTS_FOR_WF_ID: the stages of workflow design {0}
SELECT WF_ID, STAGE_ID, STAGE_NAME FROM WF_STAGE_DET WHERE WF_ID = {0}
--#8408 IS_WF_STAGE_LINK_EXISTS_FOR_WF_ID: the links between the stages of workflow design {0}
SELECT WF_ID, LINK_ID, SOURCE_STAGE_ID, DESTINATION_STAGE_ID FROM WF_LINK_DET WHERE WF_ID = {0}
--#8405 IS_USERS_EXISTS: of the user ids {0} (a comma list), those no user has
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM NOT IN (SELECT USER_ID FROM USER_MSTR WHERE isnull(IS_DELETED, 0) = 0)
--#8404 IS_INVALID_USERS_EXISTS: of the user ids {0} (a comma list), those of a disabled user
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM IN (SELECT USER_ID FROM USER_MSTR WHERE isnull(USERDISABLED, 0) <> 0)
--#8402 IS_GROUP_CODES_EXISTS: of the group codes {0} (a comma list), those no user group has
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM NOT IN (SELECT GROUP_CODE FROM USER_GROUP_MSTR)
--#8401 IS_CALENDAR_IDS_EXISTS: of the calendar ids {0} (a comma list), those no calendar has
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM NOT IN (SELECT CALENDAR_ID FROM CALENDAR_MASTER)
--#8416 IS_INVALID_ORIGIN_EXISTS: of the origin ids {0} (a comma list), those no origin has
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM NOT IN (SELECT ORIGIN_ID FROM ORIGIN)
--#2 SQLGETMAILID: advances a mail counter ({0} table, {1} column) by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#9112 SQLGETMAILFOLDERINFO: the folder a recipient ({0}) files the mails of a sender ({1}) into
SELECT FOLDER_ID FROM MAIL_FOLDER_RULES WHERE upper(LOGIN_NAME) = upper('{0}') AND upper(FROM_LOGIN_NAME) = upper('{1}')
--#12 HasRelatedPrivilege: the rights a user holds on one object ({0} login, {1} object id; {2} the object kind is not compared: ManageObjectSecurity stores a document under its own type 0)
SELECT S.* FROM OBJECT_USER_SECURITY S WHERE upper(S.LOGIN_NAME) = upper({0}) AND S.OBJECT_ID = {1}
--#16 WithRelPrivilege: the rights a user holds on one object through the groups he is in ({0} login, {1} object id, {2} object kind as in #12, {3} further AND conditions)
SELECT S.* FROM OBJECT_GROUP_SECURITY S INNER JOIN USERS_IN_GROUP G ON G.GROUP_CODE = S.GROUP_ID
WHERE upper(G.LOGIN_NAME) = upper('{0}') AND S.OBJECT_ID = {1} {3}
--#168 the date formats a date block can take
SELECT F.DATE_FORMAT FROM (VALUES (1, 'MM/YY'), (2, 'MMM/YY'), (3, 'MM/YYYY'), (4, 'MMM/YYYY'), (5, 'DD/MM/YY'), (6, 'DD/MM/YYYY'), (7, 'DD/MMM/YYYY')) AS F (SL_NO, DATE_FORMAT) ORDER BY F.SL_NO
--#169 the blocks of the id list {0} (all blocks when it is empty)
SELECT BLOCK_ID, BLOCK_CODE, BLOCK_DESC, BLOCK_TYPE, LENGTH, DATA_TYPE, DEFAULT_VALUE, QUERY, DATE_FORMAT, LAST_EDITED_BY, LAST_EDITED_ON
FROM NGEN_BLOCK_MASTER WHERE '{0}' = '' OR BLOCK_ID::text = ANY (string_to_array(replace('{0}', ' ', ''), ',')) ORDER BY BLOCK_ID
--#170 the number templates that use the blocks of the id list {0} (all blocks when it is empty)
SELECT D.BLOCK_ID, T.TEMPLATE_ID, T.TEMPLATE_CODE, T.TEMPLATE_DESC, D.POSITION
FROM NGEN_TEMPLATE_DETAILS D JOIN NGEN_TEMPLATE_MASTER T ON T.TEMPLATE_ID = D.TEMPLATE_ID
WHERE '{0}' = '' OR D.BLOCK_ID::text = ANY (string_to_array(replace('{0}', ' ', ''), ',')) ORDER BY D.BLOCK_ID, T.TEMPLATE_ID
--#20 HasOrgPrivilege: the rights a user holds on an object type, no object id ({0} login, {1} object type): the master-level rights ManageMasterSecurity grants on the object type as master item
SELECT S.* FROM SECURITY_RIGHTS S WHERE S.SECURITY_LEVEL = 9 AND S.RELATED_ID = {1}::int AND upper(S.LOGIN_NAME) = upper({0}::text)
--#15 WithOrgPrivilege: the same rights held by the user or through the groups he is in ({0} login, {1} object type)
SELECT S.* FROM SECURITY_RIGHTS S WHERE S.SECURITY_LEVEL = 9 AND S.RELATED_ID = {1}::int
AND (upper(S.LOGIN_NAME) = upper({0}::text) OR S.GROUP_ID IN (SELECT G.GROUP_CODE FROM USERS_IN_GROUP G WHERE upper(G.LOGIN_NAME) = upper({0}::text)))
--#51 RemoveGenoAgeingDays: drops the ageing days of genealogy node {0} in project {1}
DELETE FROM ORDER_GENO_AGEING_DAYS WHERE GENO_KEY = {0} AND ORDER_ID = {1}
--#221@CMaster a risk category and its level, {0} its id
SELECT RISK_CATEGORY_ID, RISK_CATEGORY_CODE, CATEGORY_LEVEL_NUMBER FROM RISK_CATEGORY_MASTER WHERE RISK_CATEGORY_ID = {0}
--#1048@CMaster a new risk category without an order number ({0} its id) is listed in the order it was made
UPDATE RISK_CATEGORY_MASTER SET SL_NO = {0} WHERE RISK_CATEGORY_ID = {0} AND SL_NO IS NULL
--#1049@CMaster the level of the new risk category {0}: {1}
UPDATE RISK_CATEGORY_MASTER SET CATEGORY_LEVEL_NUMBER = {1} WHERE RISK_CATEGORY_ID = {0}
--#273 ValidateGenerateOTP: how many codes were handed out in the last hour for an authentication type ({0}), id ({1}) and object type ({2})
SELECT COUNT(*) AS CNT FROM WRENCH_OTP_DTL D INNER JOIN WRENCH_OTP O ON O.OTP_ID = D.OTP_ID
WHERE O.AUTHENTICATION_TYPE = {0} AND O.AUTHENTICATION_ID = {1} AND O.OBJECT_TYPE = {2} AND D.CREATED_ON > getdate() - interval '1 hour'
--#3@CPart.ValidateUpdatePart ValidateUpdatePart: the part ({0}) at its latest internal revision
SELECT * FROM PART_MASTER WHERE PART_ID = {0} ORDER BY INT_REV_NO DESC LIMIT 1
--#35@CPart.GetPartRevisionHistory GetPartRevisionHistory PART_RevDetails: the revisions of a part ({0}) from revision {1} on, the kept ones and the current one
SELECT PART_ID, INT_REV_NO, REV_NO_INDEX, PART_NO, PART_DESC, PART_STATUS, REV_COMMENTS, REVISED_BY, REVISED_ON, APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON
FROM (SELECT PART_ID, INT_REV_NO, REV_NO_INDEX, PART_NO, PART_DESC, PART_STATUS, REV_COMMENTS, REVISED_BY, REVISED_ON, APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON
      FROM PART_MASTER_REV WHERE PART_ID = {0}
      UNION ALL
      SELECT PART_ID, INT_REV_NO, REV_NO_INDEX, PART_NO, PART_DESC, PART_STATUS, NULL, NULL, NULL, APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON
      FROM PART_MASTER WHERE PART_ID = {0}) R
WHERE INT_REV_NO >= {1} ORDER BY INT_REV_NO
--#36@CPart.GetPartRevisionHistory GetPartRevisionHistory PART_RevDocDetails: the documents attached to a part ({0}) ({1}: the revision the history starts at)
SELECT PD.PART_ID, PD.IDOC_ID, PD.INT_REV_NO_DOC, PD.LINK_TYPE, D.DOC_NO, D.DOC_DESCRIPTION, PD.LAST_EDITED_BY, PD.LAST_EDITED_ON
FROM PART_DOCUMENTS PD LEFT JOIN DOC_INFO D ON D.IDOC_ID = PD.IDOC_ID WHERE PD.PART_ID = {0} ORDER BY PD.IDOC_ID
--#8@CGenealogy.ValidateSaveGenealogySettings ValidateSaveGenealogySettings: the settings row of a genealogy level ({1}) in the settings table of its object ({0})
SELECT * FROM {0} WHERE GENO_KEY = {1}
--#5@CTimeSheet.LogOperation LogOperation: the timesheet approvers of login {0}: the project's ({1}) and the user's own (ORDER_ID empty)
SELECT APPROVER, ORDER_ID FROM (SELECT APPROVER, ORDER_ID FROM TSHT_APPROVAL_SETTINGS WHERE USERS = '{0}' AND ORDER_ID = {1}
    UNION SELECT A.LOGIN_NAME AS APPROVER, NULL::integer AS ORDER_ID FROM TSHT_APROVERS_MST M JOIN USER_MSTR U ON U.USER_ID = M.USER_ID
    JOIN USER_MSTR A ON A.USER_ID = M.APPROVER_USER_ID WHERE U.LOGIN_NAME = '{0}') AP
--#24@CTimeSheet.LogOperation LogOperation: the latest operation of time log {0} that reached login {1}
SELECT OPERATION_ID, PRE_OPERATION_ID FROM TSHT_TIME_LOG_OPERATIONS WHERE TL_ID = {0} AND SENT_TO = '{1}' ORDER BY OPERATION_ID DESC, ID DESC LIMIT 1
--#25@CTimeSheet.LogOperation LogOperation: operation {1} of time log {0}, whose receiver a send-back returns to
SELECT SENT_TO, PRE_OPERATION_ID FROM TSHT_TIME_LOG_OPERATIONS WHERE TL_ID = {0} AND OPERATION_ID = {1} ORDER BY ID DESC LIMIT 1
--#26@CTimeSheet.LogOperation LogOperation: the latest operation of time log {0}
SELECT MAX(OPERATION_ID) AS OPERATION_ID FROM TSHT_TIME_LOG_OPERATIONS WHERE TL_ID = {0}
--#38@CTimeSheet.LogOperation IsScheduleReassignAvailable: the user login {0} has delegated to at {1} (delegation in status {2}; project {3}, object {4} of type {5})
SELECT U.LOGIN_NAME AS SCHEDULED_USER, R.DELEGATION_ID, D.USER_ID AS SCHEDULED_USER_ID
FROM DELEGATION_REQUEST R JOIN USER_MSTR F ON F.USER_ID = R.FROM_USER JOIN DELEGATION_RESOURCE_DTL D ON D.DELEGATION_ID = R.DELEGATION_ID
    JOIN USER_MSTR U ON U.USER_ID = D.USER_ID
WHERE F.LOGIN_NAME = '{0}' AND CAST('{1}' AS timestamp) BETWEEN R.FROM_DATE AND R.TO_DATE AND R.STATUS = {2}
ORDER BY R.DELEGATION_ID DESC LIMIT 1
--#9202@CProjects.GetSchemaManageTimesheetActivity ValidateManageTimesheetActivity (GET_COUNT_EXISTED_ACTIVITIES): how many of the activities {0} project {1} already has
SELECT COUNT(*) AS COUNT FROM ORDER_TIMELOG_ACTIVITY WHERE ORDER_ID = {1} AND ACTIVITY_ID IN ({0})
--#15@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_LINK_VALIDATION_LOGS_BY_ORDER_NO): how many of the booking codes {0} exist
SELECT COUNT(*) AS CNT FROM ORDER_TIMELOG_BOOKINGCODE WHERE BOOKING_CODE_ID IN ({0})
--#5@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_LINK_VALIDATION_LOGS_BY_LINK_ORDER_NO): how many of the origins (disciplines) {0} exist
SELECT COUNT(*) AS CNT FROM ORIGIN WHERE ORIGIN_ID IN ({0})
--#2@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_LINK_VALIDATION_COM_CHECK_DATA_RESULT): the stored links of booking codes {0} to origins {1}, but for those being removed ({2}), as "code-origin"
SELECT CAST(BOOKING_CODE_ID AS varchar) || '-' || CAST(ORIGIN_ID AS varchar) AS COM, BOOKING_CODE_ORIGIN_ID FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN
WHERE BOOKING_CODE_ID IN ({0}) AND ORIGIN_ID IN ({1}) AND BOOKING_CODE_ORIGIN_ID NOT IN ({2})
--#16@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_PROJECT_ROLE_BY_ID): how many of the groups (roles) {0} exist
SELECT COUNT(*) AS CNT FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#30172@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_LINK_VALIDATION_COM_CHECK_DATA_RESULT, numbered 30172): as #2@CProjects.ValidateManageTimeSheetBookingCodeLink
#2@CProjects.ValidateManageTimeSheetBookingCodeLink
--#30173@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_LINK_VALIDATION_LOGS_BY_ORDER_NO, numbered 30173): as #15@CProjects.ValidateManageTimeSheetBookingCodeLink
#15@CProjects.ValidateManageTimeSheetBookingCodeLink
--#30174@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_PROJECT_ROLE_BY_ID, numbered 30174): as #16@CProjects.ValidateManageTimeSheetBookingCodeLink
#16@CProjects.ValidateManageTimeSheetBookingCodeLink
--#4@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_LINK_VALIDATION_LOGS_BY_LINK_BK_ID): the roles linked through the code-origin links {0}
SELECT BOOKING_CODE_ORIGIN_ID, GROUP_CODE FROM ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL WHERE BOOKING_CODE_ORIGIN_ID IN ({0})
--#17@CProjects.ValidateManageTimeSheetBookingCodeLink ValidateManageTimeSheetBookingCodeLink (GET_LINK_VALIDATION_LOGS_BY_LINK_BK_ACT_ID): the activities linked through the code-origin links {0}
SELECT BOOKING_CODE_ORIGIN_ID, ACTIVITY_ID FROM ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL WHERE BOOKING_CODE_ORIGIN_ID IN ({0})
--#27@CTimeSheet.ValidateTimeRequest ValidateTimeRequest: whether activity {1} is a timesheet activity of project {0}, as COUNT (none: not yet associated to the project)
SELECT COUNT(*) AS COUNT FROM ORDER_TIMELOG_ACTIVITY WHERE ORDER_ID = {0} AND ACTIVITY_ID = {1}
--#89@CTimeSheet.ValidateTimeRequest ValidateTimeRequest: time request {0}, its status and user
SELECT REQUEST_ID, STATUS, USER_ID FROM TSHT_REQUEST WHERE REQUEST_ID = {0}
--#90@CTimeSheet.ValidateTimeRequest ValidateTimeRequest: the projects user {0} is a resource of
SELECT R.ORDER_ID FROM ORDER_RESOURCES R JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE U.USER_ID = {0}
--#1009@CTimeSheet.UpdateTimeRequest UpdateTimeRequest: sets {0} on time request {1}
UPDATE TSHT_REQUEST SET {0} WHERE REQUEST_ID = {1}
--#9301 HasLevelPrivilege: the rights a user holds at a security level on its related record ({0} login, {1} object type, {2} related id, {3} level): a module's (level 10) as one row of the fields every module he holds names (each module names its own fields); a genealogy node's (level 5) from the node, then its parents, nearest first; a master item's (9) from the item; a workflow's (32, {2} a run of it) from the stages of the run's team whose resource he is; an order specialisation's (17, CheckSpecialisationObjectSecurity) from his resource row on it, the CAN_*_BOQ rights ManageOrderSpecialisation gives
WITH RECURSIVE NODES (GENO_KEY, DEPTH) AS (SELECT {2}::int, 0 UNION ALL SELECT G.PARENT_GENO_KEY, N.DEPTH + 1 FROM GENEALOGY G JOIN NODES N ON G.GENO_KEY = N.GENO_KEY WHERE {3}::int = 5 AND G.PARENT_GENO_KEY IS NOT NULL AND N.DEPTH < 100)
    , RIGHTS AS (SELECT S.*, N.DEPTH AS NODE_DEPTH FROM SECURITY_RIGHTS S LEFT JOIN NODES N ON N.GENO_KEY = S.RELATED_ID
WHERE S.SECURITY_LEVEL = {3}::int
AND ((S.SECURITY_LEVEL = 10 OR (S.SECURITY_LEVEL <> 32 AND N.GENO_KEY IS NOT NULL)) AND upper(S.LOGIN_NAME) = upper({0}::text)
     OR S.SECURITY_LEVEL = 32 AND EXISTS (SELECT 1 FROM WF_RUN_STAGES R JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID JOIN WF_TEAM_RES_DET D ON D.WF_TEAM_ID = T.WF_TEAM_ID
             WHERE R.RUN_ID = {2}::int AND D.STAGE_ID = S.STAGE_ID AND upper(D.LOGIN_NAME) = upper({0}::text)
             AND (S.WF_TEAM_ID = T.WF_TEAM_ID OR S.WF_TEAM_ID IS NULL AND S.RELATED_ID = T.WF_ID))))
(SELECT (jsonb_populate_record(NULL::SECURITY_RIGHTS, to_jsonb(RIGHTS))).* FROM RIGHTS WHERE {3}::int <> 10 ORDER BY NODE_DEPTH)
UNION ALL
(SELECT (jsonb_populate_record(NULL::SECURITY_RIGHTS, jsonb_object_agg(E.key, E.value))).* FROM RIGHTS, jsonb_each(to_jsonb(RIGHTS)) E
 WHERE {3}::int = 10 AND E.value <> 'null'::jsonb HAVING count(*) > 0)
UNION ALL
(SELECT (jsonb_populate_record(NULL::SECURITY_RIGHTS, to_jsonb(R))).* FROM ORDER_SPECIALISATION_RESOURCES R JOIN USER_MSTR U ON U.USER_ID = R.USER_ID
 WHERE {3}::int = 17 AND R.ORDER_SPECIALISATION_ID = {2}::int AND upper(U.LOGIN_NAME) = upper({0}::text))
--#9302 WithLevelPrivilege: the same rights held by the user or through the groups he is in (at level 10 a first row of the fields the module rows name, then the rows)
WITH RECURSIVE NODES (GENO_KEY, DEPTH) AS (SELECT {2}::int, 0 UNION ALL SELECT G.PARENT_GENO_KEY, N.DEPTH + 1 FROM GENEALOGY G JOIN NODES N ON G.GENO_KEY = N.GENO_KEY WHERE {3}::int = 5 AND G.PARENT_GENO_KEY IS NOT NULL AND N.DEPTH < 100)
    , RIGHTS AS (SELECT S.*, N.DEPTH AS NODE_DEPTH FROM SECURITY_RIGHTS S LEFT JOIN NODES N ON N.GENO_KEY = S.RELATED_ID
WHERE S.SECURITY_LEVEL = {3}::int
AND ((S.SECURITY_LEVEL = 10 OR (S.SECURITY_LEVEL <> 32 AND N.GENO_KEY IS NOT NULL))
     AND (upper(S.LOGIN_NAME) = upper({0}::text) OR S.GROUP_ID IN (SELECT G.GROUP_CODE FROM USERS_IN_GROUP G WHERE upper(G.LOGIN_NAME) = upper({0}::text)))
     OR S.SECURITY_LEVEL = 32 AND EXISTS (SELECT 1 FROM WF_RUN_STAGES R JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID JOIN WF_TEAM_RES_DET D ON D.WF_TEAM_ID = T.WF_TEAM_ID
             WHERE R.RUN_ID = {2}::int AND D.STAGE_ID = S.STAGE_ID AND upper(D.LOGIN_NAME) = upper({0}::text)
             AND (S.WF_TEAM_ID = T.WF_TEAM_ID OR S.WF_TEAM_ID IS NULL AND S.RELATED_ID = T.WF_ID))))
(SELECT (jsonb_populate_record(NULL::SECURITY_RIGHTS, jsonb_object_agg(E.key, E.value))).* FROM RIGHTS, jsonb_each(to_jsonb(RIGHTS)) E
 WHERE {3}::int = 10 AND E.value <> 'null'::jsonb HAVING count(*) > 0)
UNION ALL
(SELECT (jsonb_populate_record(NULL::SECURITY_RIGHTS, to_jsonb(RIGHTS))).* FROM RIGHTS ORDER BY NODE_DEPTH)
UNION ALL
(SELECT (jsonb_populate_record(NULL::SECURITY_RIGHTS, to_jsonb(R))).* FROM ORDER_SPECIALISATION_RESOURCES R JOIN USER_MSTR U ON U.USER_ID = R.USER_ID
 WHERE {3}::int = 17 AND R.ORDER_SPECIALISATION_ID = {2}::int AND upper(U.LOGIN_NAME) = upper({0}::text))
--#1@CWorkBreakdownStructure a WBS with its own status and lock and the dates, calendar and progress settings of its project ({0} WBS_ID; CWorkBreakdownStructure.AttachRelatedFile reads STATUS, .132 CALENDAR_ID and START_DATE)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, H.STATUS, H.WBS_REVNO, H.IS_LOCKED, H.LOCKED_BY, O.START_DATE, O.END_DATE, O.CALENDAR_ID,
                      O.IS_PACKAGE_BASED_PROGRESS, O.CALC_PROGRESS_BASED_ON
               FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
--#1@CProjects the project (order) row ({0} ORDER_ID; CProjects.CompleteProject/.ManageDocTemplates/.ValidateManageResource keep the columns they read with FilterFields)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#1@CDocument a document with the number of its project and the document settings of its genealogy node ({0} IDOC_ID; CDocument.Revise/.GetDocumentTemplates/.InheritPropertiesFromLinkedTaskORDocuments/UndoCheckOut keep the columns they read with FilterFields)
SELECT * FROM (SELECT D.*, O.ORDER_NO, L.DEF_GENO_KEY_COMMENT, L.ADD_AS_RELEASED
               FROM DOC_INFO D LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = D.ORDER_ID LEFT JOIN DP_LEVEL_DOC L ON L.GENO_KEY = D.GENO_KEY) DOC
WHERE DOC.IDOC_ID = {0}
--#1@CRequestForInformation an RFI with its project, status and coordinator ({0} RFI_ID)
SELECT RFI_ID, ORDER_ID, RFI_STATUS, RFI_COORDINATOR FROM RFI_HDR WHERE RFI_ID = {0}
--#1@CWorkflow the object and workflow team of a workflow run ({0} RUN_ID)
SELECT RUN_ID, OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID FROM WF_RUN WHERE RUN_ID = {0}
--#1@CCustomProperties the definition of a custom property field for an object type at a genealogy node or user group ({0} field name, {1} object type, {2} genealogy key or group id; {3} the object, a document of which has too the classes linked to its organisation, as BASE #2)
SELECT * FROM (SELECT C.CHAR_ID, C.CHAR_NAME, C.FIELD_NAME, C.DATA_TYPE, C.FIELD_SIZE, C.DECIMAL_SIZE, CC.IS_MANDATORY, C.LOV_TYPE, C.DEFAULT_VALUE, C.TABLE_ID,
                      CC.CLASS_ID, CC.IS_OBSOLETE, CC.MULTIPLE_LOV, L.OBJ_TYPE_ID, L.OBJ_TYPE, L.IS_MODIFIED
               FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = CC.CHAR_ID) P
WHERE upper(P.FIELD_NAME) = upper({0}) AND (P.OBJ_TYPE = {1} AND P.OBJ_TYPE_ID = {2} OR {1} = 0 AND P.OBJ_TYPE = 578 AND P.OBJ_TYPE_ID::text = (SELECT D.DOC_ORIGIN_TYPE FROM DOC_INFO D WHERE D.IDOC_ID = {3}))
--#3@CGenealogy.ValidateSaveGenealogySettings a genealogy level ({0} GENO_KEY; the file-link check reads OBJECT)
SELECT * FROM GENEALOGY WHERE GENO_KEY = {0}
--#15@CProjects.CompleteProject the status of the WBS of a project that is to be completed ({0} ORDER_ID; 2 marks the WBS for completion)
SELECT WBS_ID, STATUS AS WBS_STATUS FROM WBS_HEADER WHERE ORDER_ID = {0}
--#17@CProjects the users of a list of login names that are resources of a project ({0}: the quoted login names, comma separated; {1}: ORDER_ID)
SELECT COUNT(*) AS "COUNT" FROM ORDER_RESOURCES WHERE LOGIN_NAME IN ({0}) AND ORDER_ID = {1}
--#65@CProjects the resources of a project that stay when a list of login names is removed ({0}: the quoted login names, comma separated; {1}: ORDER_ID)
SELECT COUNT(*) AS "COUNT" FROM ORDER_RESOURCES WHERE LOGIN_NAME NOT IN ({0}) AND ORDER_ID = {1}
--#268@CProjects the time logged on a project by users that are to be removed from it ({0}: ORDER_ID; {1}: the quoted login names, comma separated); a row keeps them on the project
SELECT TL_ID, LOGIN_NAME FROM TSHT_TIME_LOGS WHERE ORDER_ID = {0} AND LOGIN_NAME IN ({1})
--#16@CCustomProperties.CheckMandatoryCustomProperties CheckMandatoryCustomProperties: the fields of the mandatory custom properties of an object type at a genealogy node, as one list ({0} object type, {1} genealogy key)
SELECT string_agg(C.FIELD_NAME, ',' ORDER BY C.CHAR_ID) AS CHAR_LIST
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = CC.CHAR_ID
WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1} AND CC.IS_MANDATORY = 1 AND CC.IS_OBSOLETE = 0
--#20@CCustomProperties.ValidateSaveCustomProperties the list values an object revision already holds for a custom property ({0} object id, {1} revision, {2} object type, {3} CHAR_ID)
SELECT OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, CHAR_ID, LOV_ID, CHAR_VALUE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES
WHERE OBJECT_ID = {0} AND OBJECT_REV_NO = {1} AND OBJECT_TYPE = {2} AND CHAR_ID = {3}
--#166 GetBlockMasterList: the number blocks whose id is {0} {1} (">" and -1: all)
SELECT BLOCK_ID, BLOCK_CODE, BLOCK_DESC, BLOCK_TYPE, LENGTH, DATA_TYPE, DEFAULT_VALUE, QUERY, DATE_FORMAT, DISPLAY_ORDER, LAST_EDITED_BY, LAST_EDITED_ON
FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID {0} {1} ORDER BY BLOCK_CODE
--#134@CMaster.GetBlockMasterDetails ValidateRemoveBlockMaster: number block {0}
SELECT BLOCK_ID, BLOCK_CODE FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}
--#135@CMaster.GetBlockMasterDetails ValidateRemoveBlockMaster: the numbering templates that use number block {0}
SELECT TEMPLATE_ID, BLOCK_ID FROM NGEN_TEMPLATE_DETAILS WHERE BLOCK_ID = {0}
--#2035 RemoveBlockMaster: number block {0} with its list of values
WITH LOV AS (DELETE FROM BLOCK_PREDEFINED_LOV WHERE BLOCK_ID = {0}) DELETE FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}
--#1036@CMaster.UpdateWFDesignMaster sets {0} (a SET list) on workflow design {1}
UPDATE WF_MST SET {0} WHERE WF_ID = {1}
--#1037@CMaster.UpdateWFDesignMaster sets {0} on stage {2} of workflow design {1}
UPDATE WF_STAGE_DET SET {0} WHERE WF_ID = {1} AND STAGE_ID = {2}
--#2057@CMaster.UpdateWFDesignMaster removes stage {1} of workflow design {0}
DELETE FROM WF_STAGE_DET WHERE WF_ID = {0} AND STAGE_ID = {1}
--#1038@CMaster.UpdateWFDesignMaster sets {0} on link {2} of workflow design {1}
UPDATE WF_LINK_DET SET {0} WHERE WF_ID = {1} AND LINK_ID = {2}
--#2058@CMaster.UpdateWFDesignMaster removes link {1} of workflow design {0}
DELETE FROM WF_LINK_DET WHERE WF_ID = {0} AND LINK_ID = {1}
--#30082 CHECK_WF_TEAM_EXISTS_BY_ID: team {0} with its status ({1}, the session's server when given, is not needed: teams are not kept per server)
SELECT WF_TEAM_ID, WF_ID, WF_TEAM_NAME, STATUS FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}
--#18@CMaster.RemoveWFteamMaster UPDATE_FLD_WF_TEAM_MST_BY_ID: sets {0} (a SET list) on team {1}
UPDATE WF_TEAM_MST SET {0} WHERE WF_TEAM_ID = {1}
--#172@CMaster.ObsoleteWFTeamMaster FillWFDesignDetails: workflow design {0}
SELECT WF_ID, WF_NAME, STATUS, FILE_ID, ZOOM_PIXEL FROM WF_MST WHERE WF_ID = {0}
--#173@CMaster.ObsoleteWFTeamMaster FillWFDesignDetails: the stages of workflow design {0}, every number given (0 for none)
SELECT STAGE_ID, STAGE_NAME, isnull(STAGE_TYPE, 0) AS STAGE_TYPE, isnull(IS_COND, 0) AS IS_COND, isnull(RECEIPT_STAGE, 0) AS IS_RECEIPT_STAGE,
    isnull(APPROVAL_OF_STAGE, 0) AS APPROVAL_OF_STAGE, isnull(APPROVAL_OF_PARALLEL_STAGES, 0) AS APPROVAL_OF_PARALLEL_STAGES, ACCEPTED AS ACCEPTED_TEXT,
    REJECTED AS REJECTED_TEXT, MOREINFO AS MOREINFO_TEXT, isnull(TIME_ALLOT, 0) AS LEAD_TIME_ALLOT, coalesce(PERCENT_COMP, 0) AS PERCENT_COMP,
    isnull(DEF_MAIL_INTIMATE, 0) AS DEF_MAIL_INTIMATE, isnull(TRANSMITTAL_NEEDED, 0) AS TRANSMITTAL_NEEDED, isnull(SINGLE_STAGE_CLOSE, 0) AS ALLOW_SINGLE_RES_ONLY,
    isnull(AUTO_ROUTE, 0) AS AUTO_ROUTE, isnull(ALERT_DAYS_BEFORE_PLAN_FINISH, 0) AS ALERT_DAYS_BEFORE_PLAN_FINISH,
    isnull(ALERT_DAYS_AFTER_PLAN_FINISH, 0) AS ALERT_DAYS_AFTER_PLAN_FINISH, isnull(RECURRING_ALERT_REQD_AFTER_PLAN_FINISH, 0) AS RECURRING_ALERT_REQD_AFTER_PLAN_FINISH
FROM WF_STAGE_DET WHERE WF_ID = {0} ORDER BY STAGE_ID
--#174@CMaster.ObsoleteWFTeamMaster FillWFDesignDetails: the links of workflow design {0}
SELECT LINK_ID, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, isnull(LINK_TYPE, 0) AS LINK_TYPE, LINK_TEXT, coalesce(DROP_PCNT, 0) AS DROP_PERCENTAGE
FROM WF_LINK_DET WHERE WF_ID = {0} ORDER BY LINK_ID
--#13@CMaster.RemoveWFteamMaster REMOVE_WF_TEAM_EMAIL_RECEPIENTS_BY_WF_TEAM_ID: the users the stages of team {0} mail
DELETE FROM WF_TEAM_CUS_MAIL_RES_DET WHERE WF_TEAM_ID = {0}
--#14@CMaster.RemoveWFteamMaster REMOVE_WF_TEAM_EMAIL_RECEPIENTS_MAIN_BY_WF_TEAM_ID: the user groups the stages of team {0} mail
DELETE FROM WF_TEAM_CUS_MAIL_GROUP_DET WHERE WF_TEAM_ID = {0}
--#30087@CMaster.RemoveWFteamMaster REMOVE_WF_TEAM_MEMBERS_WORK_ASSIGNEES_BY_WF_TEAM_ID: the users and groups who act, are copied or are escalated to at the stages of team {0}
DELETE FROM WF_TEAM_RES_DET WHERE WF_TEAM_ID = {0};
DELETE FROM WF_TEAM_CC_RES_DET WHERE WF_TEAM_ID = {0};
DELETE FROM WF_TEAM_STAGE_RES_GROUP WHERE WF_TEAM_ID = {0};
DELETE FROM WF_TEAM_STAGE_CC_RES_GROUP WHERE WF_TEAM_ID = {0};
DELETE FROM WF_TEAM_ESCAL_USER WHERE WF_TEAM_ID = {0};
DELETE FROM WF_TEAM_ESCAL_GROUP WHERE WF_TEAM_ID = {0}
--#30086@CMaster.RemoveWFteamMaster REMOVE_WF_TEAM_MEMBERS_PANEL_ACTIONS_BY_WF_TEAM_ID: the action buttons of team {0}
DELETE FROM WF_ACTION_BTNS WHERE WF_TEAM_ID = {0}
--#30084@CMaster.RemoveWFteamMaster REMOVE_WBS_CONFIGURATIONS_BY_WF_TEAM_ID
DELETE FROM WBS_CONFIGURATIONS WHERE WF_TEAM_ID = {0}
--#17@CMaster.RemoveWFteamMaster REMOVE_WORKFLOW_VIEW_USERS_BY_WF_TEAM_ID
DELETE FROM WORKFLOW_VIEW_USERS WHERE WF_TEAM_ID = {0}
--#9@CMaster.RemoveWFteamMaster REMOVE_WF_PANELS_BY_WF_TEAM_ID
DELETE FROM WF_PANELS WHERE WF_TEAM_ID = {0}
--#28@CMaster.RemoveWFteamMaster REMOVE_WF_ACTION_BTNS_BY_WF_TEAM_ID
DELETE FROM WF_ACTION_BTNS WHERE WF_TEAM_ID = {0}
--#29@CMaster.RemoveWFteamMaster REMOVE_WF_FIELD_DETAILS_AND_USERS_BY_WF_TEAM_ID
DELETE FROM WF_FIELD_USERS WHERE WF_TEAM_ID = {0};
DELETE FROM WF_FIELD_DETAILS WHERE WF_TEAM_ID = {0}
--#11@CMaster.RemoveWFteamMaster REMOVE_WF_SETTINGS_BY_WF_TEAM_ID
DELETE FROM WF_SETTINGS WHERE WF_TEAM_ID = {0}
--#8@CMaster.RemoveWFteamMaster REMOVE_WF_OPTIONS_BY_WF_TEAM_ID
DELETE FROM WF_OPTIONS WHERE WF_TEAM_ID = {0}
--#30@CMaster.RemoveWFteamMaster REMOVE_WF_SCHEDULER_BY_WF_TEAM_ID
DELETE FROM WF_SCHEDULER WHERE WF_TEAM_ID = {0}
--#30083@CMaster.RemoveWFteamMaster REMOVE_PPS_LEVEL_BY_WF_TEAM_ID
DELETE FROM PPS_LEVEL WHERE WF_TEAM_ID = {0}
--#4@CMaster.RemoveWFteamMaster REMOVE_WBS_CONSOLIDATED_ATTRIBUTES_BY_WF_TEAM_ID
DELETE FROM WBS_CONSOLIDATED_ATTRIBUTES WHERE WF_TEAM_ID = {0}
--#5@CMaster.RemoveWFteamMaster REMOVE_WBS_USER_VISIBILITY_BY_WF_TEAM_ID
DELETE FROM WBS_USER_VISIBILITY WHERE WF_TEAM_ID = {0}
--#30085@CMaster.RemoveWFteamMaster REMOVE_WF_TEAM_BY_WF_TEAM_ID: team {0} with its stages, links, origins and modules
DELETE FROM WF_TEAM_STAGE_ORIGIN_DTLS WHERE WF_TEAM_ID = {0};
DELETE FROM WF_MODULE_MANGER WHERE WF_TEAM_ID = {0};
DELETE FROM WF_TEAM_LINK_DET WHERE WF_TEAM_ID = {0};
DELETE FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = {0};
DELETE FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}
--#181@CMaster.ObsoleteWFTeamMaster team {0} with its status (1 released, 2 obsolete)
SELECT WF_TEAM_ID, WF_ID, WF_TEAM_NAME, STATUS FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}
--#1041@CMaster.ObsoleteWFTeamMaster sets {0} (a SET list) on team {1}
UPDATE WF_TEAM_MST SET {0} WHERE WF_TEAM_ID = {1}
--#269@CDocument the document and type of a file ({0} FILE_ID; IDOC_ID is empty for a file of no document)
SELECT D.IDOC_ID, F.DOC_TYPE FROM FILE_INDEX F LEFT JOIN DOC_INFO D ON D.FILE_ID = F.FILE_ID WHERE F.FILE_ID = {0}
--#1007@CDocument updates a file ({0} set statement, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#1001@CDocument updates a document ({0} set statement, {1} IDOC_ID)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
--#3001@CDocument.Revise Revise: the revision the document leaves is kept as an old revision (DOC_INFO_REV, which GetDocumentRevisions lists), with the revise comment and date ({0} IDOC_ID, {1} comment, quotes doubled, {2} date)
INSERT INTO DOC_INFO_REV (IDOC_ID, FILE_ID, DOC_TYPE, GENO_KEY, CREATED_BY, DOC_NO, DOC_STATUS, ORDER_ID, DOC_DESCRIPTION, SHEET_NO, NO_OF_SHEETS, SHEET_SIZE, TEMPLATE_ID, REV_SERIES_ID, REV_NO_INDEX, REV_NO_VALUE, INT_REV_NO, VERSION_NO, USER_REV_SERIES_ID, USER_REV_NO_INDEX, USER_REV_NO_VALUE, USER_REV_NO_STATUS, USER_REV_CREATED_ON, USER_REV_REMARKS, OVERRIDEN_BY, INT_USER_REV_NO, LCS_CODE, LCS_CODE_EDITED_ON, AUTOCAD_SPACE, FILE_COMPOSITION, END_OF_LIFE, DOC_WF_TEAM_ID, FETCH_MODE, FETCH_OPTION, CLIENT_DOC_NO, VENDOR_DOC_NO, INT_APPR_STATUS_CODE, APR_REQ_CODE, EXT_AGENCY_TRN_NO, EXT_AGENCY_TRN_RCPT_DATE, IS_DEPENDENT, DOC_ORIGIN, DOC_ORIGIN_TYPE, AREACODE_ID, SYSTEM_ID, ASSOCIATION_STATUS, IS_PUBLISHED, IS_CONFIDENTIAL, IS_DUMMY_DOC_NO, SRV_ID, CREATED_ON, LAST_EDITED_BY, LAST_EDITED_ON, FILE_ID_ON_CHECK_IN, APP_STAT_CODE, REV_REQ, CLIENT_REF, RECIVE_BACK_ON, EXPECTED_RCPT_DATE, PERCENTAGE_COMPLETED_DOC, TRANS_ID, NEXT_LCS_CODE, NEXT_LCS_REV_SER_ID, NEXT_USER_REV_NO_VALUE, NEXT_USER_REV_NO_INDEX, NEXT_REV_OVERRIDDEN, SHOW_IN_MYDOC, USER_REV_COMMENTS, REV_REQ_INTERNAL, FILE_LAST_MODIFIED_ON, EXPECTED_RECEIVE_BACK_DATE, IS_EMPTY_FILE, OBSOLETE_COMMENTS, OBSOLETE_BY, OBSOLETE_ON, REVOKE_COMMENTS, REVOKED_BY, REVOKED_ON, STATUS_ON_OBSOLETE, RELEASED_BY, RELEASED_ON, REVISED_ON, REVISION_REMARKS)
SELECT IDOC_ID, FILE_ID, DOC_TYPE, GENO_KEY, CREATED_BY, DOC_NO, DOC_STATUS, ORDER_ID, DOC_DESCRIPTION, SHEET_NO, NO_OF_SHEETS, SHEET_SIZE, TEMPLATE_ID, REV_SERIES_ID, REV_NO_INDEX, REV_NO_VALUE, INT_REV_NO, VERSION_NO, USER_REV_SERIES_ID, USER_REV_NO_INDEX, USER_REV_NO_VALUE, USER_REV_NO_STATUS, USER_REV_CREATED_ON, USER_REV_REMARKS, OVERRIDEN_BY, INT_USER_REV_NO, LCS_CODE, LCS_CODE_EDITED_ON, AUTOCAD_SPACE, FILE_COMPOSITION, END_OF_LIFE, DOC_WF_TEAM_ID, FETCH_MODE, FETCH_OPTION, CLIENT_DOC_NO, VENDOR_DOC_NO, INT_APPR_STATUS_CODE, APR_REQ_CODE, EXT_AGENCY_TRN_NO, EXT_AGENCY_TRN_RCPT_DATE, IS_DEPENDENT, DOC_ORIGIN, DOC_ORIGIN_TYPE, AREACODE_ID, SYSTEM_ID, ASSOCIATION_STATUS, IS_PUBLISHED, IS_CONFIDENTIAL, IS_DUMMY_DOC_NO, SRV_ID, CREATED_ON, LAST_EDITED_BY, LAST_EDITED_ON, FILE_ID_ON_CHECK_IN, APP_STAT_CODE, REV_REQ, CLIENT_REF, RECIVE_BACK_ON, EXPECTED_RCPT_DATE, PERCENTAGE_COMPLETED_DOC, TRANS_ID, NEXT_LCS_CODE, NEXT_LCS_REV_SER_ID, NEXT_USER_REV_NO_VALUE, NEXT_USER_REV_NO_INDEX, NEXT_REV_OVERRIDDEN, SHOW_IN_MYDOC, USER_REV_COMMENTS, REV_REQ_INTERNAL, FILE_LAST_MODIFIED_ON, EXPECTED_RECEIVE_BACK_DATE, IS_EMPTY_FILE, OBSOLETE_COMMENTS, OBSOLETE_BY, OBSOLETE_ON, REVOKE_COMMENTS, REVOKED_BY, REVOKED_ON, STATUS_ON_OBSOLETE, RELEASED_BY, RELEASED_ON, '{2}', '{1}' FROM DOC_INFO WHERE IDOC_ID = {0}
--#1034@CDocument.Revise Revise: the document moves on to its next internal revision, made now and without the remark of the last ({0} IDOC_ID)
UPDATE DOC_INFO SET INT_REV_NO = INT_REV_NO + 1, REVISED_ON = getdate(), REVISION_REMARKS = NULL WHERE IDOC_ID = {0}
--#421@CDocument.Revise Revise: the history instance the revise leaves, the document's current revision: its internal status (no table keeps one: none), the id of its life-cycle status and its user revision ({0} IDOC_ID)
SELECT D.IDOC_ID, NULL::integer AS INTR_STAT_ID, L.STATUS_ID, D.USER_REV_NO_VALUE FROM DOC_INFO D LEFT JOIN LIFECYCLE_STATUS_MASTER L ON L.STATUS_CODE = D.LCS_CODE WHERE D.IDOC_ID = {0}
--#3002@CDocument.Revise Revise: the document's new revision is recorded as its latest one (DOC_LATEST_INFO, one row a revision, as the delete of a document or of a revision marks it) ({0} IDOC_ID)
INSERT INTO DOC_LATEST_INFO (IDOC_ID, INT_REV_NO) SELECT IDOC_ID, INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#1005@CDocument.Revise Revise: the new revision is not published yet (the revise then asks for its publication) ({0} IDOC_ID)
UPDATE DOC_INFO SET IS_PUBLISHED = 0 WHERE IDOC_ID = {0}
--#405@CDocument.Revise Revise: the documents that refer to the revised one (DOC_REF_DOC, as LinkDocument writes it), to bring their link up to its new revision ({0} IDOC_ID)
SELECT DISTINCT IDOC_ID AS PARENT_IDOC_ID FROM DOC_REF_DOC WHERE REF_IDOC_ID = {0}
--#282@CDocument the files registered against documents, with their names ({0} further conditions, each beginning with AND, or nothing)
SELECT * FROM (SELECT R.REGISTER_FILE_DTL_ID, R.ORDER_ID, R.FILE_PATH, R.IDOC_ID, R.FILE_ID, F.ORIGINAL_F_NAME FROM REGISTER_FILE_DETAILS R LEFT JOIN FILE_INDEX F ON F.FILE_ID = R.FILE_ID) R WHERE 1 = 1 {0}
--#1025@CDocument updates a batch of files ({0} set statement, {1} BATCH_ID)
UPDATE FILE_BATCH SET {0} WHERE BATCH_ID = {1}
--#2046@CDocument drops the files of a batch ({0} BATCH_ID)
DELETE FROM FILE_BATCH_DTL WHERE BATCH_ID = {0}
--#2047@CDocument drops a batch of files ({0} BATCH_ID)
DELETE FROM FILE_BATCH WHERE BATCH_ID = {0}
--#397@CDocument the object a file belongs to, with its revision and version: the document whose current file it is, else the object it is attached to ({0} IDOC_ID, {1} FILE_ID)
SELECT IDOC_ID AS LINK_OBJECT_ID, INT_REV_NO AS LINK_OBJECT_INT_REV_NO, VERSION_NO AS LINK_OBJECT_VER_NO FROM DOC_INFO WHERE IDOC_ID = {0} AND FILE_ID = {1}
UNION ALL SELECT LINK_OBJECT_ID, LINK_OBJECT_INT_REV_NO, LINK_OBJECT_VER_NO FROM DOC_INFO_ASSO WHERE FILE_ID = {1} AND NOT EXISTS (SELECT 1 FROM DOC_INFO WHERE IDOC_ID = {0} AND FILE_ID = {1})
--#1@CUtility.UpdatePropertyGroup GET_DUPLICATE_GROUP_DETAILS: another property group of the same object type as group {0} with the name {1}
SELECT O.PROPERTY_GROUP_ID FROM PROPERTY_GROUP_MASTER G JOIN PROPERTY_GROUP_MASTER O ON O.OBJECT_TYPE = G.OBJECT_TYPE AND O.PROPERTY_GROUP_ID <> G.PROPERTY_GROUP_ID
WHERE G.PROPERTY_GROUP_ID = {0} AND upper(O.PROPERTY_GROUP_NAME) = upper('{1}')
--#2@CUtility.UpdatePropertyGroup GET_GROUP_DETAILS: property group {0} with PROPERTY_GROUP_ID set when a property of a custom view is in it, and its type
SELECT (SELECT MAX(D.PROPERTY_GROUP_ID) FROM CUSTOM_UI_VIEW_DTL D WHERE D.PROPERTY_GROUP_ID = G.PROPERTY_GROUP_ID) AS PROPERTY_GROUP_ID, G.GROUP_TYPE
FROM PROPERTY_GROUP_MASTER G WHERE G.PROPERTY_GROUP_ID = {0}
--#3@CUtility.UpdatePropertyGroup GET_PROPERTY_MNGMT_GROUP: the property groups of object type {0}
SELECT PROPERTY_GROUP_ID, PROPERTY_GROUP_NAME, OBJECT_TYPE, GROUP_TYPE FROM PROPERTY_GROUP_MASTER WHERE OBJECT_TYPE = {0} ORDER BY PROPERTY_GROUP_NAME
--#4@CUtility.UpdatePropertyGroup REMOVE_PROPERTY_GROUP: property group {0}
DELETE FROM PROPERTY_GROUP_MASTER WHERE PROPERTY_GROUP_ID = {0}
--#5@CUtility.UpdatePropertyGroup UPDATE_PROPERTY_GROUP: sets ({0} the SET list) property group {1}
UPDATE PROPERTY_GROUP_MASTER SET {0} WHERE PROPERTY_GROUP_ID = {1}
--#129@CUtility.CreateCustomUIView the properties of object type {0}, mandatory or not
SELECT PROPERTY_ID, MANDATORY FROM PROPERTY_MASTER WHERE OBJECT_TYPE_ID = {0}
--#130@CUtility.CreateCustomUIView the property groups of object type {0}
SELECT PROPERTY_GROUP_ID FROM PROPERTY_GROUP_MASTER WHERE OBJECT_TYPE = {0}
--#2042 RemovePropertySet: the properties of property set {0}
DELETE FROM CUSTOM_UI_VIEW_PROPERTY_SET_DTL WHERE PROPERTY_SET_ID = {0}
--#2016 RemovePropertySet: property set {0}
DELETE FROM CUSTOM_UI_VIEW_PROPERTY_SET WHERE PROPERTY_SET_ID = {0}
--#2091@CProjects.ManageRule the list values of the custom-property details of rules that are removed ({0} RULE_ID list)
DELETE FROM ORDER_RULE_CUSTOM_LOV_DTLS WHERE CUSTOM_RULE_ID IN (SELECT CUSTOM_RULE_ID FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID IN ({0}))
--#2090@CProjects.ManageRule the custom-property details of rules that are removed ({0} RULE_ID list)
DELETE FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID IN ({0})
--#2049@CProjects.ManageRule the attribute details, user groups and date criteria of a rule that is removed ({0} RULE_ID)
DELETE FROM ORDER_RULE_DTLS WHERE RULE_ID = {0}; DELETE FROM ORDER_RULE_ACCESS_USER_GROUP WHERE RULE_ID = {0}; DELETE FROM ORDER_RULE_DATE_CRITERIA_DTL WHERE RULE_ID = {0}
--#2048@CProjects.ManageRule removes a rule ({0} RULE_ID)
DELETE FROM ORDER_RULE WHERE RULE_ID = {0}
--#2053@CProjects.ManageRule removes an attribute detail of a rule ({0} RULE_ID, {1} ATTRIBUTE_ID)
DELETE FROM ORDER_RULE_DTLS WHERE RULE_ID = {0} AND ATTRIBUTE_ID = {1}
--#2093@CProjects.ManageRule the list values of a custom-property detail of a rule ({0} CHAR_ID, {1} CLASS_ID, {2} OBJECT_TYPE, {3} RULE_ID)
DELETE FROM ORDER_RULE_CUSTOM_LOV_DTLS WHERE CUSTOM_RULE_ID IN (SELECT CUSTOM_RULE_ID FROM ORDER_RULE_CUSTOM_DTLS WHERE CHAR_ID = {0} AND CLASS_ID = {1} AND OBJECT_TYPE = {2} AND RULE_ID = {3})
--#2092@CProjects.ManageRule removes a custom-property detail of a rule ({0} CHAR_ID, {1} CLASS_ID, {2} OBJECT_TYPE, {3} RULE_ID)
DELETE FROM ORDER_RULE_CUSTOM_DTLS WHERE CHAR_ID = {0} AND CLASS_ID = {1} AND OBJECT_TYPE = {2} AND RULE_ID = {3}
--#60@CProjects.ManageRule the serial number the next rule of a rule set takes ({0} RULE_SET_ID; SL_NO is read; no row when the rule set does not exist)
SELECT coalesce((SELECT max(R.SL_NO) FROM ORDER_RULE R WHERE R.RULE_SET_ID = S.RULE_SET_ID), 0) + 1 AS SL_NO FROM ORDER_RULE_SET_MSTR S WHERE S.RULE_SET_ID = {0}
--#1015@CProjects.ManageRule changes a rule ({0} SET list, {1} RULE_ID)
UPDATE ORDER_RULE SET {0} WHERE RULE_ID = {1}
--#62@CProjects.ManageRule a rule ({0} RULE_ID; SL_NO and RULE_SET_ID are read)
SELECT * FROM ORDER_RULE WHERE RULE_ID = {0}
--#1018@CProjects.ManageRule changes an attribute detail of a rule ({0} SET list, {1} RULE_ID, {2} ATTRIBUTE_ID)
UPDATE ORDER_RULE_DTLS SET {0} WHERE RULE_ID = {1} AND ATTRIBUTE_ID = {2}
--#252@CProjects.ManageRule how many attribute and custom-property details decide a rule's actual date ({0} RULE_ID; CNT becomes ACT_DATE_MODE)
SELECT (SELECT count(*) FROM ORDER_RULE_DTLS WHERE RULE_ID = {0}) + (SELECT count(*) FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID = {0}) AS CNT
--#67@CProjects.GetProjectDetails ORDER_DETAILS of GetProjectDetails: the project row with the names of its calendar, revision series, personal folder and overtime approver ({0} ORDER_ID)
SELECT O.*, O.INT_REV_NO AS PROJ_INT_REV_NO, C.CALENDAR_NAME, R.REV_SERIES_NAME AS DOC_REV_SERIES_DESCR, F.FOLDER_NAME, U.USER_NAME AS TIME_SHEET_OVER_TIME_APPROVER_USER_NAME
FROM ORDER_MASTER O LEFT JOIN CALENDAR_MASTER C ON C.CALENDAR_ID = O.CALENDAR_ID LEFT JOIN REV_SERIES_HDR_MST R ON R.REV_SERIES_ID = O.DOC_REV_SERIES_ID
LEFT JOIN PERSONAL_FOLDER F ON F.FOLDER_ID = O.PF_FOLDER_ID LEFT JOIN USER_MSTR U ON U.USER_ID::varchar = O.TIME_SHEET_OVER_TIME_APPROVER WHERE O.ORDER_ID = {0}
--#69@CProjects.GetProjectDetails ORDER_RESOURCES of GetProjectDetails: the users of a project with their rights and names ({0} ORDER_ID)
SELECT R.*, R.BUDGETED_DURATION AS B_DURATION_ORG, U.USER_ID, U.USER_NAME, U.USERDISABLED FROM ORDER_RESOURCES R LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE R.ORDER_ID = {0} ORDER BY R.LOGIN_NAME
--#70@CProjects.GetProjectDetails ORDER_GROUP_RESOURCE of GetProjectDetails: the roles (user groups) the users of a project hold there ({0} ORDER_ID)
SELECT R.*, G.GROUP_NAME, U.USER_NAME FROM ORDER_RES_GROUP R LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = R.USER_GROUP_ID LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE R.ORDER_ID = {0} ORDER BY R.USER_GROUP_ID, R.LOGIN_NAME
--#71@CProjects.GetProjectDetails SYSTEM_DETAILS of GetProjectDetails: the systems of a project ({0} ORDER_ID)
SELECT * FROM ORDER_SYSTEM WHERE ORDER_ID = {0} ORDER BY ORD_SYS_ID
--#73@CProjects.GetProjectDetails APP_CODE_DETAILS of GetProjectDetails: the approval status codes of a project ({0} ORDER_ID)
SELECT * FROM ORDER_APP_STATUS_CODES WHERE ORDER_ID = {0} ORDER BY APP_STAT_CODE
--#74@CProjects.GetProjectDetails INT_STATUS_CODE_DETAILS of GetProjectDetails: the internal status codes of a project ({0} ORDER_ID)
SELECT * FROM ORDER_INT_STATUS_CODES WHERE ORDER_ID = {0} ORDER BY INT_STATUS_CODE
--#75@CProjects.GetProjectDetails BOARDS_DETAILS of GetProjectDetails: the meeting boards of a project ({0} ORDER_ID)
SELECT * FROM ORDER_MOM_BOARD WHERE ORDER_ID = {0} ORDER BY BOARD_CODE
--#76@CProjects.GetProjectDetails DOC_DETAILS of GetProjectDetails: the documents attached to a project ({0} ORDER_ID)
SELECT O.*, D.DOC_NO FROM ORDER_DOCUMENTS O LEFT JOIN DOC_INFO D ON D.IDOC_ID = O.IDOC_ID WHERE O.ORDER_ID = {0} ORDER BY O.IDOC_ID
--#77@CProjects.GetProjectDetails VIEW_RESOURCES_DETAILS of GetProjectDetails: the users who may view a project ({0} ORDER_ID)
SELECT V.*, U.USER_NAME FROM ORDER_VIEW_RESOURCES V LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = V.LOGIN_NAME WHERE V.ORDER_ID = {0} ORDER BY V.LOGIN_NAME
--#78@CProjects.GetProjectDetails TYPE_DETAILS of GetProjectDetails: the project types (items) of a project ({0} ORDER_ID)
SELECT T.*, P.ORDER_TYPE_DESC AS ORDER_TYPE_NAME FROM ORDER_TYPE T LEFT JOIN ORDER_TYPE_MSTR P ON P.ORDER_TYPE_ID = T.ORDER_TYPE_ID WHERE T.ORDER_ID = {0} ORDER BY T.ORD_ITEM_ID
--#79@CProjects.GetProjectDetails CORRESPONDENCE_DETAILS of GetProjectDetails: the correspondence attached to a project ({0} ORDER_ID)
SELECT * FROM ORDER_CORRESPONDENCE WHERE ORDER_ID = {0} ORDER BY CORR_ID
--#80@CProjects.GetProjectDetails REF_DETAILS of GetProjectDetails: the projects a project refers to ({0} ORDER_ID)
SELECT R.*, O.ORDER_NO AS REF_ORDER_NO, O.ORDER_DESCRIPTION AS REF_ORDER_DESCRIPTION FROM ORDER_REFERENCE R JOIN ORDER_MASTER O ON O.ORDER_ID = R.REF_ORDER_ID WHERE R.ORDER_ID = {0}
--#81@CProjects.GetProjectDetails REFERED_DETAILS of GetProjectDetails: the projects that refer to a project ({0} ORDER_ID)
SELECT R.*, O.ORDER_NO, O.ORDER_DESCRIPTION FROM ORDER_REFERENCE R JOIN ORDER_MASTER O ON O.ORDER_ID = R.ORDER_ID WHERE R.REF_ORDER_ID = {0}
--#82@CProjects.GetProjectDetails AREA_DETAILS of GetProjectDetails: the areas of a project, with the serial numbers of each and of its parent ({0} ORDER_ID)
SELECT A.*, A.SL_NO AS SL_NO_ORDER_AREA, P.SL_NO AS PARENT_SL_NO_ORDER_AREA FROM ORDER_AREA A LEFT JOIN ORDER_AREA P ON P.ORD_AREA_ID = A.PARENT_ORD_AREA_ID WHERE A.ORDER_ID = {0} ORDER BY A.SL_NO, A.ORD_AREA_ID
--#83@CProjects.GetProjectDetails RULE_DETAILS of GetProjectDetails: the rules of a project's rule sets ({0} ORDER_ID)
SELECT R.*, S.RULE_SET_NAME FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE S.ORDER_ID = {0} ORDER BY R.RULE_SET_ID, R.SL_NO
--#183@CProjects.GetProjectDetails RULE_ATTRIBUTE_LIST of GetProjectDetails: the attributes a project's rules test ({0} ORDER_ID, {1} the attribute name column of the session's language)
SELECT DISTINCT A.ATTRIBUTE_ID, A.{1} AS ATTRIBUTE_NAME, A.ATTRIBUTE_DATA_TYPE, D.ATTRIBUTE_VALUE FROM ORDER_RULE_DTLS D JOIN ORDER_RULE R ON R.RULE_ID = D.RULE_ID
JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID JOIN ORDER_RULE_ATTR_MSTR A ON A.ATTRIBUTE_ID = D.ATTRIBUTE_ID WHERE S.ORDER_ID = {0}
--#184@CProjects.GetProjectDetails RULE_ATTRIBUTE_DETAILS of GetProjectDetails: the attribute values of each rule of a project ({0} ORDER_ID, {1} the attribute name column of the session's language)
SELECT D.RULE_ID, D.ATTRIBUTE_ID, A.{1} AS ATTRIBUTE_NAME, A.ATTRIBUTE_DATA_TYPE, D.ATTRIBUTE_VALUE FROM ORDER_RULE_DTLS D JOIN ORDER_RULE R ON R.RULE_ID = D.RULE_ID
JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID LEFT JOIN ORDER_RULE_ATTR_MSTR A ON A.ATTRIBUTE_ID = D.ATTRIBUTE_ID WHERE S.ORDER_ID = {0} ORDER BY D.RULE_ID, D.ATTRIBUTE_ID
--#90@CProjects.GetProjectDetails RULE_SET of GetProjectDetails: the rule sets of a project ({0} ORDER_ID)
SELECT * FROM ORDER_RULE_SET_MSTR WHERE ORDER_ID = {0} ORDER BY RULE_SET_ID
--#85@CProjects.GetProjectDetails LCS_DETAILS of GetProjectDetails: the lifecycle (status codes) of a project ({0} ORDER_ID)
SELECT L.*, L.USE_EXISTING_REV_SERIES AS USE_EXT_REV_SERIES FROM ORDER_LCS L WHERE L.ORDER_ID = {0} ORDER BY L.ORD_LCS_ID
--#86@CProjects.GetProjectDetails TEMPLATE_DETAILS of GetProjectDetails: the document templates of a project ({0} ORDER_ID)
SELECT * FROM ORDER_DOC_TEMPLATES WHERE ORDER_ID = {0} ORDER BY TEMPLATE_ID
--#233@CProjects.GetProjectDetails MEETING_TEMPLATE_DETAILS of GetProjectDetails: the meeting templates of a project ({0} ORDER_ID)
SELECT * FROM ORDER_MEETING_TEMPLATES WHERE ORDER_ID = {0} ORDER BY TEMPLATE_ID
--#102@CProjects.GetProjectDetails TIMESHEET_ACTIVITY_DETAILS of GetProjectDetails: the timesheet activities of a project ({0} ORDER_ID)
SELECT * FROM ORDER_TIMELOG_ACTIVITY WHERE ORDER_ID = {0} ORDER BY ACTIVITY_ID
--#87@CProjects.GetProjectDetails LINEITEM_DETAILS of GetProjectDetails: the line items of a project ({0} ORDER_ID)
SELECT * FROM ORDER_LINE_ITEMS WHERE ORDER_ID = {0} ORDER BY ORD_LINE_ITEM_ID
--#72@CProjects.GetProjectDetails TRANSMITTAL_DETAILS of GetProjectDetails: the transmittal types of a project ({0} ORDER_ID; {1} the transmittal categories, a comma list)
SELECT T.*, T.DISTR_OPTION AS DISTRIBUTIONOPTION, T.OVERRIDE_DISTR_OPTION AS IS_OVERRIDE_DISTRIBUTIONOPTION, T.CONVERT_RPT_TO_PDF AS IS_CONVERT_RPT_TO_PDF
FROM ORDER_TRANSMITTAL_TYPES T WHERE T.ORDER_ID = {0} AND coalesce(T.TRANS_CATEGORY, 0) IN ({1}) ORDER BY T.TRANS_TYPE_CODE
--#177@CProjects.GetProjectDetails FILE_MATCHING_HDR of GetProjectDetails: the file matching options of a project ({0} ORDER_ID)
SELECT * FROM ORDER_FILE_MATCHING_HDR WHERE ORDER_ID = {0} ORDER BY FILE_MATCHING_ID
--#178@CProjects.GetProjectDetails FILE_MATCHING_DTL of GetProjectDetails: the properties each file matching option of a project reads ({0} ORDER_ID)
SELECT D.* FROM ORDER_FILE_MATCHING_DTL D JOIN ORDER_FILE_MATCHING_HDR H ON H.FILE_MATCHING_ID = D.FILE_MATCHING_ID WHERE H.ORDER_ID = {0} ORDER BY D.FILE_MATCHING_ID, D.SL_NO
--#180@CProjects.GetProjectDetails LCS_DIST_OPTION_USER_DTL of GetProjectDetails: the users a status code of a project's lifecycle is distributed to ({0} ORDER_ID)
SELECT D.*, U.USER_NAME FROM ORDER_LCS_USER_DISTRIBUTION D LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = D.LOGIN_NAME WHERE D.ORDER_ID = {0} ORDER BY D.STATUS_CODE, D.USER_SL_NO
--#181@CProjects.GetProjectDetails LCS_DIST_OPTION_USER_GROUP_DTL of GetProjectDetails: the user groups a status code of a project's lifecycle is distributed to ({0} ORDER_ID)
SELECT D.*, G.GROUP_NAME FROM ORDER_LCS_USER_GROUP_DISTRIBUTION D LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = D.GROUP_CODE WHERE D.ORDER_ID = {0} ORDER BY D.STATUS_CODE, D.GROUP_CODE
--#223@CProjects.GetProjectDetails LCS_DIST_OPTION_USER_EXT_DTL of GetProjectDetails: the external contacts a status code of a project's lifecycle is distributed to ({0} ORDER_ID)
SELECT D.*, E.EMAIL_NAME, E.EMAIL_ADDRESS FROM ORDER_LCS_USER_DISTRIBUTION_EXT D LEFT JOIN EMAIL_ADDRESS_BOOK_MST E ON E.EMAIL_ADDRESS_ID = D.EMAIL_ADDRESS_ID WHERE D.ORDER_ID = {0} ORDER BY D.STATUS_CODE, D.USER_SL_NO
--#10@CProjects.GetProjectDetails APR_REQ_CODE_DETAILS of GetProjectDetails: the approval requirement codes of a project ({0} ORDER_ID)
SELECT * FROM ORDER_APR_REQ_CODES WHERE ORDER_ID = {0} ORDER BY APR_REQ_CODE
--#194@CProjects.GetProjectDetails TRANS_TYPE_LCS_DTL of GetProjectDetails: the status codes each transmittal type of a project may carry ({0} ORDER_ID)
SELECT * FROM ORDER_TRANSMITTAL_TYPES_LCS WHERE ORDER_ID = {0} ORDER BY TRANS_TYPE_CODE, STATUS_CODE
--#206@CProjects.GetProjectDetails DOC_NUM_TEMPLATES of GetProjectDetails: the document numbering templates of a project ({0} ORDER_ID)
SELECT * FROM ORDER_DOC_NUM_TEMPLATE WHERE ORDER_ID = {0} ORDER BY DOC_NUM_TEMPLATE_ID
--#220@CProjects.GetProjectDetails ORDER_TRANS_TYPE_MAIL_TMPL of GetProjectDetails: the mail templates of a project's transmittal types ({0} ORDER_ID)
SELECT M.*, M.OPERATION_ID AS MAIL_OPERATION_ID FROM ORDER_TRANS_TYPE_MAIL_TMPL M WHERE M.ORDER_ID = {0} ORDER BY M.TRANS_TYPE_CODE
--#221@CProjects.GetProjectDetails PROJECT_SETTINGS of GetProjectDetails: the settings of a project, kept on its row ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#330@CProjects.GetProjectDetails ORDER_SETTINGS of GetProjectDetails: the further settings of a project ({0} ORDER_ID)
SELECT * FROM ORDER_SETTINGS WHERE ORDER_ID = {0}
--#222@CProjects.GetProjectDetails ORDER_RESOURCES_EXT of GetProjectDetails: the external contacts of a project ({0} ORDER_ID)
SELECT R.*, E.EMAIL_NAME, E.EMAIL_ADDRESS, E.DESIGNATION, E.COMPANY, E.PHONE FROM ORDER_RESOURCES_EXT R JOIN EMAIL_ADDRESS_BOOK_MST E ON E.EMAIL_ADDRESS_ID = R.EMAIL_ADDRESS_ID WHERE R.ORDER_ID = {0} ORDER BY R.EMAIL_ADDRESS_ID
--#224@CProjects.GetProjectDetails TRANS_TYPE_DIST_USER_DTL of GetProjectDetails: the users each transmittal type of a project is distributed to, by login name ({0} ORDER_ID)
SELECT D.*, U.LOGIN_NAME, U.USER_NAME FROM ORDER_TRANS_DISTRIBUTION D LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = D.USER_ID WHERE D.ORDER_ID = {0} ORDER BY D.TRANS_TYPE_CODE, D.USER_SL_NO
--#225@CProjects.GetProjectDetails TRANS_TYPE_DIST_USER_GROUP_DTL of GetProjectDetails: the user groups each transmittal type of a project is distributed to ({0} ORDER_ID)
SELECT D.*, G.GROUP_NAME FROM DISTRIBUTION_LIST_ORDER_GROUP D LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = D.GROUP_CODE WHERE D.ORDER_ID = {0} ORDER BY D.TRANS_TYPE_CODE, D.GROUP_CODE
--#226@CProjects.GetProjectDetails TRANS_TYPE_DIST_USER_EXT_DTL of GetProjectDetails: the external contacts each transmittal type of a project is distributed to ({0} ORDER_ID)
SELECT D.*, E.EMAIL_NAME, E.EMAIL_ADDRESS FROM ORDER_TRANS_DISTRIBUTION_EXT D LEFT JOIN EMAIL_ADDRESS_BOOK_MST E ON E.EMAIL_ADDRESS_ID = D.EMAIL_ADDRESS_ID WHERE D.ORDER_ID = {0} ORDER BY D.TRANS_TYPE_CODE, D.USER_SL_NO
--#236@CProjects.GetProjectDetails AGEING_DAYS_DETAILS of GetProjectDetails: the ageing days of a project per genealogy node ({0} ORDER_ID)
SELECT * FROM ORDER_GENO_AGEING_DAYS WHERE ORDER_ID = {0} ORDER BY GENO_KEY
--#238@CProjects.GetProjectDetails GENEALOGY_DETAILS of GetProjectDetails: the genealogy nodes of a project with their workflow team and status ({0} ORDER_ID)
SELECT O.*, G.LEVEL_CODE, G.LEVEL_DESCRIPTION FROM ORDER_GENEALOGY O LEFT JOIN GENEALOGY G ON G.GENO_KEY = O.GENO_KEY WHERE O.ORDER_ID = {0} ORDER BY O.GENO_KEY
--#244@CProjects.GetProjectDetails TRANS_DISTRIBUTION_OPTION of GetProjectDetails: the distribution option of each transmittal type of a project ({0} ORDER_ID)
SELECT TRANS_TYPE_CODE, DISTR_OPTION, OVERRIDE_DISTR_OPTION FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0} ORDER BY TRANS_TYPE_CODE
--#276@CProjects.GetProjectDetails TENDER_INT_DIST_LIST of GetProjectDetails: the internal distribution list of a project's tenders ({0} ORDER_ID)
SELECT D.*, U.LOGIN_NAME, U.USER_NAME FROM ORDER_TENDER_INT_DISTRIBUTION_LIST D LEFT JOIN USER_MSTR U ON U.USER_ID = D.USER_ID WHERE D.ORDER_ID = {0} ORDER BY D.USER_ID
--#276@CWorkBreakdownStructure.RollupResourceBooking GetResourceLoadingSummaryList: the resource loadings of a task, role (BOOKING_MODE 0) and resource (1) bookings: the query GetResourceLoadingList reads ({0} TASK_ID)
#30163@CWorkBreakdownStructure.GetResourceLoadingDetails
--#280@CProjects.GetProjectDetails ORDER_IP_ADDRESS_DTLS of GetProjectDetails: the IP addresses a project may be reached from ({0} ORDER_ID)
SELECT * FROM ORDER_IP_ADDRESS WHERE ORDER_ID = {0} ORDER BY ORDER_IP_ADDRESS_ID
--#295@CProjects.GetProjectDetails ROLE_COST_DETAILS of GetProjectDetails: the cost and overtime rate of each role (user group) on a project ({0} ORDER_ID)
SELECT C.*, G.GROUP_NAME FROM ORDER_GROUP C LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = C.GROUP_ID WHERE C.ORDER_ID = {0} ORDER BY C.ORDER_GROUP_ID
--#306@CProjects.GetProjectDetails BOOKINGCODE of GetProjectDetails: the time booking codes of a project ({0} ORDER_ID)
SELECT * FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = {0} ORDER BY BOOKING_CODE_ID
--#324@CProjects.GetProjectDetails TIME_SHEET_LOCKING_EXCEPTIONS of GetProjectDetails: the timesheet locking exceptions of a project ({0} ORDER_ID)
SELECT E.*, U.LOGIN_NAME, U.USER_NAME FROM ORDER_TIMELOG_LOCK_EXCEPTIONS E LEFT JOIN USER_MSTR U ON U.USER_ID = E.USER_ID WHERE E.ORDER_ID = {0} ORDER BY E.EXCEPTION_ID
--#326@CProjects.GetProjectDetails RULE_ACCESS of GetProjectDetails: the user groups that may use each rule of a project ({0} ORDER_ID)
SELECT A.* FROM ORDER_RULE_ACCESS_USER_GROUP A JOIN ORDER_RULE R ON R.RULE_ID = A.RULE_ID JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE S.ORDER_ID = {0} ORDER BY A.RULE_ID, A.GROUP_ID
--#331@CProjects.GetProjectDetails TRANS_TYPE_EXCHANGE_ORIGIN of GetProjectDetails: the exchange origins of each transmittal type of a project ({0} ORDER_ID)
SELECT * FROM ORDER_TRANS_TYPE_XCHANGE_ORIGIN WHERE ORDER_ID = {0} ORDER BY TRANS_TYPE_CODE, ORIGIN_ID
--#338@CProjects.GetProjectDetails TRANS_AUTO_GEN_VALUES of GetProjectDetails: the numbering start of each transmittal type of a project ({0} ORDER_ID)
SELECT BLK_RESERVE_ID, TRANS_TYPE_CODE, NUM_TEMPLATE_ID, BLK_ID, START_SERIAL_NO FROM ORDER_TRANS_AUTO_GEN_VALUES WHERE ORDER_ID = {0} ORDER BY TRANS_TYPE_CODE, BLK_RESERVE_ID
--#286@CProjects.GetProjectDetails CHECK_USER_TO_VIEW_ONLY_MEMBERS_DETAILS: a row when the login is a resource of the project and so may see its members ({0} login name, {1} ORDER_ID)
SELECT LOGIN_NAME FROM ORDER_RESOURCES WHERE upper(LOGIN_NAME) = upper('{0}') AND ORDER_ID = {1}
--#88@CProjects.GetProjectDetails CHECK_USER_TO_VIEW_PROJECT: whether a login with project security may see a project: as its resource, as a named viewer, or because all may ({0} login name, {1} ORDER_ID)
SELECT COUNT(*) AS "COUNT" FROM ORDER_MASTER O WHERE O.ORDER_ID = {1} AND (coalesce(O.ORDER_VIEW_ALL_RESOURCES, 0) = 1
    OR EXISTS (SELECT 1 FROM ORDER_RESOURCES R WHERE R.ORDER_ID = O.ORDER_ID AND upper(R.LOGIN_NAME) = upper('{0}'))
    OR EXISTS (SELECT 1 FROM ORDER_VIEW_RESOURCES V WHERE V.ORDER_ID = O.ORDER_ID AND upper(V.LOGIN_NAME) = upper('{0}')))
--#243@CProjects.GetProjectDetails DOC_LINK_TYPES of GetProjectDetails: the document link types a project allows, and how cross-references follow them ({0} ORDER_ID)
SELECT * FROM ORDER_DOC_LINK_TYPES WHERE ORDER_ID = {0} ORDER BY LINK_TYPE_ID
--#255@CProjects.CompleteProject the tasks and milestones of a project that are not yet marked completed (STATUS 4, WorkBreakdownStructure.TaskStatus.Completed, which CompleteWBS asks of every task) ({0} ORDER_ID); a row keeps the project from being completed
SELECT D.TASK_ID, D.TASK_NAME, D.IS_MILESTONE, D.STATUS FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE H.ORDER_ID = {0} AND coalesce(D.STATUS, 0) <> 4 AND coalesce(D.IS_INACTIVE, 0) = 0
--#1001@CProjects.CompleteProject completes a project: its row takes the SET list ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#30066@CSecurity.CheckTaskObjectSecurity GetUserCountForObjectAndControlUserExistStatusSQL: the users a task is given to, and 1 (ControlsStatuses.Incorrect) when it has some and the login is not one of them ({0} TASK_ID, {1} login)
SELECT count(*) AS User_Count, CASE WHEN count(*) > 0 AND count(*) FILTER (WHERE upper(LOGIN_NAME) = upper('{1}')) = 0 THEN 1 ELSE 0 END AS User_Exists FROM WBS_TASK_USERS WHERE TASK_ID = {0}
--#208@CProjects.ManageResourceLoading the booking mode and project of a booking: 0 a role, 1 a resource ({0} booking id)
SELECT * FROM (SELECT ORDER_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, ORDER_ID FROM ORDER_GROUP_BOOKING UNION ALL SELECT ORDER_RESOURCE_BOOKING_ID, 1, ORDER_ID FROM ORDER_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#2108@CProjects.ManageResourceLoading removes a role booking of a project and its distribution ({0} booking id)
DELETE FROM ORDER_GROUP_BOOKING_DISTRIBUTION WHERE ORDER_GROUP_BOOKING_ID = {0}; DELETE FROM ORDER_GROUP_BOOKING WHERE ORDER_GROUP_BOOKING_ID = {0}
--#1035@CProjects.ManageResourceLoading changes a role booking of a project ({0} SET list, {1} booking id)
UPDATE ORDER_GROUP_BOOKING SET {0} WHERE ORDER_GROUP_BOOKING_ID = {1}
--#2109@CProjects.ManageResourceLoading removes a resource booking of a project and its distribution ({0} booking id)
DELETE FROM ORDER_RESOURCE_BOOKING_DISTRIBUTION WHERE ORDER_RESOURCE_BOOKING_ID = {0}; DELETE FROM ORDER_RESOURCE_BOOKING WHERE ORDER_RESOURCE_BOOKING_ID = {0}
--#1036@CProjects.ManageResourceLoading changes a resource booking of a project ({0} SET list, {1} booking id)
UPDATE ORDER_RESOURCE_BOOKING SET {0} WHERE ORDER_RESOURCE_BOOKING_ID = {1}
--#30204@CProjects.RemoveNonProjectResources GET_ORDER_SETTINGS: the settings of a project ({0} ORDER_ID; BLOCK_TIMESHEET_WITHOUT_RES_BOOKING is kept)
SELECT * FROM ORDER_SETTINGS WHERE ORDER_ID = {0}
--#2003@CCustomProperties.RemoveCustomProperties RemoveCustomProperties: drops an object's custom property row of its object type's table ({0} object type, {1} object id, {2} the table, e.g. CUSTOM_PROJECT_CHAR_DETAILS)
DELETE FROM {2} WHERE OBJECT_ID = {1}
--#2004@CCustomProperties.RemoveCustomProperties drops the revisions of an object's custom property row ({0} object type, {1} object id, {2} the revision table)
DELETE FROM {2} WHERE OBJECT_ID = {1}
--#2005@CCustomProperties.RemoveCustomProperties drops the custom property values (list values) of an object ({0} object type, {1} object id)
DELETE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
--#2006@CCustomProperties.RemoveCustomProperties drops the custom property details of an object ({0} object type, {1} object id)
DELETE FROM CUSTOM_PROPERTY_DETAILS WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
--#2007@CCustomProperties.RemoveCustomProperties drops one revision of an object's custom property row ({0} object type, {1} object id, {2} revision, {3} the table)
DELETE FROM {3} WHERE OBJECT_ID = {1} AND INT_REV_NO = {2}
--#2008@CCustomProperties.RemoveCustomProperties drops one revision of an object's custom property revision rows ({0} object type, {1} object id, {2} revision, {3} the revision table)
DELETE FROM {3} WHERE OBJECT_ID = {1} AND INT_REV_NO = {2}
--#2009@CCustomProperties.RemoveCustomProperties drops the custom property values of one revision of an object ({0} object type, {1} object id, {2} revision)
DELETE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND OBJECT_REV_NO = {2}
--#2010@CCustomProperties.RemoveCustomProperties drops the custom property details of one revision of an object ({0} object type, {1} object id, {2} revision)
DELETE FROM CUSTOM_PROPERTY_DETAILS WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND INT_REV_NO = {2}
--#30206@CProjects.RemoveNonProjectResources UPD_ORDER_ARCHIVE_FIELD: marks a project archived, by whom and when ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#423@CDocument the genealogy node of the task a document is linked to (WBS_OBJECTS, object type 0 a document), from which its properties are inherited; no row when it is linked to none ({0} IDOC_ID)
SELECT W.GENO_KEY, W.TASK_ID FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0}
--#40@CDocument a file's upload status, when and by whom it was uploaded ({0} FILE_ID)
SELECT FILE_ID, UPLOAD_STATUS, FILE_UPLOADED_ON, LOGIN_NAME FROM FILE_INDEX WHERE FILE_ID = {0}
--#46@CProjects.ManageRuleCriteria RULE_DATE_CRITERIA_DTL_DEL_1: the date criteria of the rules of a rule set, before they are written again ({0} RULE_SET_ID)
DELETE FROM ORDER_RULE_DATE_CRITERIA_DTL WHERE RULE_SET_ID = {0}
--#45@CProjects.ManageRuleCriteria RULE_DATE_CRITERIA_DEL_1: the date criteria settings (calendar) of a rule set, before they are written again ({0} RULE_SET_ID)
DELETE FROM ORDER_RULE_DATE_CRITERIA WHERE RULE_SET_ID = {0}
--#44@CProjects.ManageRuleCriteria RULE_CRITERIA_DTL_SEL_1: the date criteria of the rules of a rule set with its calendar ({0} RULE_SET_ID)
SELECT D.RULE_SET_ID, D.RULE_ID, R.RULE_DESCRIPTION, D.SL_NO, D.REF_TYPE, D.REF_ID, D.REF_CRITERIA_DATE_TYPE, D.CRITERIA_OPERATOR, D.DURATION, D.CONSTRAINT_OPERATOR,
D.CONSTRAINT_REF_TYPE, D.CONSTRAINT_REF_ID, D.CONSTRAINT_REF_DATE_TYPE, C.CALENDAR_ID, C.IS_PLANNED_AS_FORECAST
FROM ORDER_RULE_DATE_CRITERIA_DTL D JOIN ORDER_RULE R ON R.RULE_ID = D.RULE_ID LEFT JOIN ORDER_RULE_DATE_CRITERIA C ON C.RULE_SET_ID = D.RULE_SET_ID
WHERE D.RULE_SET_ID = {0} ORDER BY D.SL_NO, D.RULE_ID
--#153 ValidateAccessLink: the header of link {0}; the caller picks the fields
SELECT * FROM (SELECT LINK_HDR.*, LINK_HDR.EXPIRES_ON AS EXPIRY_DATE FROM LINK_HDR) LINK_DETAILS WHERE LINK_ID = {0}
--#149 ValidateAccessLink: whether {1} is a recipient of link {0} and {2} the one-time password sent to it
SELECT CASE WHEN EXISTS (SELECT 1 FROM LINK_OTP_DTLS WHERE LINK_ID = {0} AND upper(RECIPIENT) = upper('{1}')) THEN 1 ELSE 0 END AS IS_VALID_RECIPIENT,
CASE WHEN EXISTS (SELECT 1 FROM LINK_OTP_DTLS WHERE LINK_ID = {0} AND upper(RECIPIENT) = upper('{1}') AND OTP = {2}) THEN 1 ELSE 0 END AS IS_VALID_OTP
--#154 ValidateAccessLink: the objects of link {0} with the link's object type; the caller picks the fields
SELECT * FROM (SELECT H.OBJECT_TYPE, O.OBJECT_ID, O.LINK_ID FROM LINK_HDR H INNER JOIN LINK_OBJECTS O ON O.LINK_ID = H.LINK_ID) LINK_OBJECTS WHERE LINK_ID = {0}
--#2092@CUtility.RegisterDivice RemoveDivice: the device registration of registration code {0}
DELETE FROM EXTERNAL_DEVICE_REGISTRATION WHERE REGISTRATION_CODE = '{0}'
--#18@CProjects.ManageUserRoles how many of the given (role, user) pairs a project already holds ({0} the pairs as an OR of (USER_GROUP_ID = .. AND LOGIN_NAME = ..), {1} ORDER_ID)
SELECT COUNT(*) AS "COUNT" FROM ORDER_RES_GROUP WHERE ORDER_ID = {1} AND ({0})
--#2028@CProjects.ManageUserRoles drops a role a user holds on a project ({0} ORDER_ID, {1} login name, {2} USER_GROUP_ID)
DELETE FROM ORDER_RES_GROUP WHERE ORDER_ID = {0} AND LOGIN_NAME = '{1}' AND USER_GROUP_ID = {2}
--#1004@CProjects.ManageUserRoles changes a role a user holds on a project ({0} the SET list, {1} login name, {2} ORDER_ID, {3} USER_GROUP_ID)
UPDATE ORDER_RES_GROUP SET {0} WHERE LOGIN_NAME = '{1}' AND ORDER_ID = {2} AND USER_GROUP_ID = {3}
--#30037@CWorkBreakdownStructure.ReforecastTaskRule GET_PROGRESS_TYPE_FOR_TASK: the project and progress type of a task whose rules are reforecast ({0} TASK_ID)
SELECT * FROM (SELECT D.TASK_ID, H.ORDER_ID, D.PROGRESS_VALUE_TYPE FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID) T WHERE T.TASK_ID = {0}
--#11@CWorkBreakdownStructure.ReforecastTaskRule GET_PREDECESSOR_RULE_DETAIL: the rule of a task whose finish moves the forecasts of the rules after it ({0} TASK_ID, {1} RULE_ID)
SELECT * FROM WBS_TASK_RULES WHERE TASK_ID = {0} AND RULE_ID = {1}
--#30041@CWorkBreakdownStructure.ReforecastTaskRule GET_SUCCESSOR_RULE_TO_REFORECAST: the rules of a task after the given rule, whose forecast finish dates are moved ({0} TASK_ID, {1} RULE_ID)
SELECT S.* FROM WBS_TASK_RULES S JOIN WBS_TASK_RULES P ON P.TASK_ID = S.TASK_ID AND P.RULE_ID = {1} WHERE S.TASK_ID = {0} AND S.SL_NO > P.SL_NO ORDER BY S.SL_NO
--#6@CCustomProperties.ValidateSaveCustomProperties ValidateSaveCustomProperties: the custom property row an object ({0} object type, {1} object id) already has in its object type's table {2}, with its field columns (read for the fields the input does not give)
SELECT * FROM {2} WHERE OBJECT_ID = {1}
--#25@CCustomProperties.ValidateSaveCustomProperties ValidateSaveCustomProperties: the custom field columns (FIELDS_LIST: A,B,C) that the stored row of object {1} of type {0} at revision {2} is read with: the fields of the characteristics linked to the object type (documents' also those of the classes linked to document organisations, DOC_ORGANIZATION 578) that stand as columns of the custom property tables
SELECT coalesce(string_agg(DISTINCT CH.FIELD_NAME, ','), '') AS FIELDS_LIST
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID
WHERE (L.OBJ_TYPE = {0} OR {0} = 0 AND L.OBJ_TYPE = 578) AND EXISTS (SELECT 1 FROM information_schema.columns IC WHERE IC.table_name LIKE 'custom\_%\_char\_details' AND IC.column_name = lower(CH.FIELD_NAME))
--#10@CCustomProperties.ValidateSaveCustomProperties ValidateSaveCustomProperties: the stored custom property row of object {1} of type {0} at revision {2} with the fields {3}: from its object type's table {4}, else from its revision table {5}
SELECT * FROM (SELECT 0 AS SRC, OBJECT_ID, OBJECT_REV_NO, {3} FROM {4} WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND OBJECT_REV_NO = {2}
UNION ALL SELECT 1, OBJECT_ID, OBJECT_REV_NO, {3} FROM {5} WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND OBJECT_REV_NO = {2}) V ORDER BY SRC
--#39@CCustomProperties.ValidateSaveCustomProperties ValidateSaveCustomProperties: the entries of the list of characteristic {0} in class {1} whose value is {2} (a list value given as text, without its LOV_ID)
SELECT LOV_ID FROM CUSTOM_LOV_MSTR WHERE CHAR_ID = {0} AND CLASS_ID = {1} AND LOV_VALUE = {2}
--#42@CCustomProperties.ValidateSaveCustomProperties ValidateSaveCustomProperties: the value and display text of list entry {0}
SELECT LOV_VALUE, LOV_DISPLAY FROM CUSTOM_LOV_MSTR WHERE LOV_ID = {0}
--#175 a routing comment already stored: the message text of length {0} and text {1}
SELECT MESSAGE_CONTENT_ID FROM MESSAGE_CONTENT_MASTER WHERE length(MESSAGE_CONTENT) = {0} AND MESSAGE_CONTENT = '{1}' LIMIT 1
--#1032@CWorkflow.ProcessAssign a started run ({0} RUN_ID): its stage resources given without a sequence act first (sequence 1)
UPDATE WF_RUN_STAGE_RES_LIST SET SEQUENCE = 1 WHERE RUN_ID = {0} AND SEQUENCE IS NULL
--#1033@CWorkflow.ProcessAssign a started run ({0} RUN_ID) begins at no progress
UPDATE WF_RUN SET PERCENTAGE_PROGRESS = 0 WHERE RUN_ID = {0} AND PERCENTAGE_PROGRESS IS NULL
--#1021@CWorkflow.ProcessAssign the stages a new routing ({0} ROUTING_ID) activates, per user it is sent to, as the object's active workflow stages (WF_RUN_STAGES)
INSERT INTO WF_RUN_STAGES (RUN_ID, ROUTING_ID, ROUTING_SUB_ID, STAGE_TYPE, IS_EXTERNAL, OBJECT_ID, OBJECT_TYPE, STATUS, SENT_TO_STAGE_ID, APPROVAL_OF_STAGE, WF_TEAM_ID, LOGIN_NAME, IS_ACTIVE)
SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, S.STAGE_TYPE, S.IS_EXTERNAL, R.OBJECT_ID, R.OBJECT_TYPE, S.STATUS, H.SENT_TO_STAGE_ID, S.APPROVAL_OF_STAGE, R.WF_TEAM_ID, H.SENT_TO, 1
FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = H.ROUTING_ID JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID WHERE H.ROUTING_ID = {0}
--#1021@CWorkflow.ProcessCloseRoute ProcessCloseRoute, after a close on routing {0}: its entries closed (CLOSED_ON) leave the object's active workflow stages (WF_RUN_STAGES), which #1021@CWorkflow.ProcessAssign entered per entry; ProcessRoute's #2029 closes them the same way
UPDATE WF_RUN_STAGES S SET IS_ACTIVE = 0 FROM WF_RUN_ROUTING_HISTORY H
WHERE S.ROUTING_ID = {0} AND H.RUN_ID = S.RUN_ID AND H.ROUTING_ID = S.ROUTING_ID AND H.ROUTING_SUB_ID = S.ROUTING_SUB_ID AND H.CLOSED_ON IS NOT NULL
--#1023@CWorkflow.ProcessAssign the users a new routing ({0} ROUTING_ID) is sent to without a plan date are due after the lead time of the team's stage
UPDATE WF_RUN_ROUTING_HISTORY H SET PLAN_DATE = H.SENT_DATE + make_interval(days => coalesce(T.TIME_ALLOT, 0)::int) FROM WF_RUN R, WF_TEAM_STAGE_DET T
WHERE H.ROUTING_ID = {0} AND H.PLAN_DATE IS NULL AND R.RUN_ID = H.RUN_ID AND T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
--#1024@CWorkflow.ProcessAssign the users a new routing ({0} ROUTING_ID) is sent to without a sequence act first (sequence 1)
UPDATE WF_RUN_ROUTING_HISTORY SET SEQUENCE = 1 WHERE ROUTING_ID = {0} AND SEQUENCE IS NULL
--#1@CDocument.ValidateCreateLiveCommentConfiguration OB_VALIDATE_DOC_UPLOAD_FAILED: the comment files of a session's activities whose upload did not complete ({0} SESSION_ID)
SELECT A.FILE_ID, A.COMMENT_FILE_ID FROM LIVE_COMMENT_SESSION_ACTVITIES A INNER JOIN FILE_INDEX F ON F.FILE_ID = A.COMMENT_FILE_ID
WHERE A.SESSION_ID = {0} AND F.UPLOAD_STATUS = 3
--#2@CDocument.ValidateCreateLiveCommentConfiguration OB_VALIDATE_PRINT_FAILED: the files of a session whose PDF could not be made ({0} SESSION_ID)
SELECT S.FILE_ID FROM LIVE_COMMENT_SESSION_FILES S INNER JOIN FILE_INDEX F ON F.FILE_ID = S.FILE_ID WHERE S.SESSION_ID = {0} AND F.PDF_CREATION_STATUS < 0
--#9@CDocument.CreateReplicationRequest UPDATE_FILE_REPLICA_HIT_COUNT: a file asked again on a server counts one hit more ({0} set statement, {1} FILE_ID, {2} SERVER_ID)
UPDATE FILE_REPLICA SET {0} WHERE FILE_ID = {1} AND SERVER_ID = {2}
--#249@CDocument.ManageDocumentCommenting ManageDocumentCommenting: the current revision and version of a document ({0} IDOC_ID)
SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#2056@CDocument.ManageDocumentCommenting ManageDocumentCommenting: a user's comment markers of one type on a document taken away ({0} IDOC_ID, {1} USER_ID, {2} COMMENT_TYPE)
DELETE FROM DOCUMENT_COMMENTING WHERE IDOC_ID = {0} AND USER_ID = {1} AND COMMENT_TYPE = {2}
--#285@CDocument.ManageDocumentCommenting GetDocumentCommentingDetails: a user's comment markers of one type on a document ({0} IDOC_ID, {1} USER_ID, {2} COMMENT_TYPE)
SELECT DOC_COMMENT_ID, IDOC_ID, INT_REV_NO, VERSION_NO, USER_ID, LOGIN_NAME, COMMENT_TYPE, PATH, MACHINE_NAME FROM DOCUMENT_COMMENTING
WHERE IDOC_ID = {0} AND USER_ID = {1} AND COMMENT_TYPE = {2}
--#284@CDocument.ManageDocumentCommenting GetDocumentCommentingDetails: a user's comment markers on a document ({0} IDOC_ID, {1} USER_ID)
SELECT DOC_COMMENT_ID, IDOC_ID, INT_REV_NO, VERSION_NO, USER_ID, LOGIN_NAME, COMMENT_TYPE, PATH, MACHINE_NAME FROM DOCUMENT_COMMENTING
WHERE IDOC_ID = {0} AND USER_ID = {1}
--#5001 GetPaymentTerms of CCost (GET_CONTRACTS_PAYMENT_TERM): the payment terms of commitment {0} in their order, {1} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT P.PAYMENT_TERM_ID, P.OBJECT_ID, P.OBJECT_TYPE, P.OBJECT_ID AS COMMITMENT_ID, P.PARENT_PAYMENT_TERM_ID, P.PAYMENT_TERM_LEVEL, P.SL_NO, P.IS_SUMMARY, P.PAYMENT_TERM_DESC, P.PAYMENT_TERM_TYPE, P.PAYMENT_PERCENTAGE, P.CERT_PLAN_START_DATE, P.CERT_PLAN_FINISH_DATE, P.CERT_FORECAST_START_DATE, P.CERT_FORECAST_FINISH_DATE, P.CERT_ACTUAL_DATE, P.CERT_PLAN_AMOUNT, P.CERT_FORECAST_AMOUNT, P.CERT_ACTUAL_AMOUNT, P.CERT_VOWD_AMOUNT, P.VOWD_PERCENTAGE, P.SPENT_PLAN_DATE, P.SPENT_FORECAST_DATE, P.SPENT_ACTUAL_DATE, P.SPENT_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS P) PAYMENT_TERMS WHERE OBJECT_ID = {0} {1} ORDER BY PAYMENT_TERM_LEVEL, SL_NO
--#1001@CTender.UpdateTenderProperties UpdateTenderProperties: the header of tender {1} at its latest revision takes the SET list {0}
UPDATE TENDER_DTL SET {0} WHERE TENDER_ID = {1} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {1})
--#2012@CTender.UpdateTenderProperties UpdateTenderProperties: removes specialisation {1} from tender {0}
DELETE FROM TENDER_SPECIALISATION WHERE TENDER_ID = {0} AND SPECIALISATION_ID = {1}
--#2013@CTender.UpdateTenderProperties UpdateTenderProperties: removes location {1} from tender {0}
DELETE FROM TENDER_LOCATION WHERE TENDER_ID = {0} AND LOCATION_ID = {1}
--#388 the files of a document and the files attached to it, checked for live comment sessions before it is deleted ({0} IDOC_ID, {1} INT_REV_NO or -1 for every revision)
SELECT DISTINCT F.FILE_ID::int AS FILE_ID FROM (SELECT FILE_ID, INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0} UNION ALL SELECT FILE_ID, INT_REV_NO FROM DOC_INFO_REV WHERE IDOC_ID = {0}
UNION ALL SELECT FILE_ID, LINK_OBJECT_INT_REV_NO FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = {0} AND LINK_OBJECT_TYPE = 0) F WHERE F.FILE_ID IS NOT NULL AND ({1} = -1 OR F.INT_REV_NO = {1})
--#24@CProjects.ManageTransTypeLCS ValidateManageTransTypeLCS: how many of the transmittal type codes {0} (a quoted comma list) project {1} has set up, as COUNT
SELECT count(DISTINCT TRANS_TYPE_CODE) AS COUNT FROM ORDER_TRANSMITTAL_TYPES WHERE TRANS_TYPE_CODE IN ({0}) AND ORDER_ID = {1}
--#27@CProjects.ManageTransTypeLCS ValidateManageTransTypeLCS: how many of the status codes {0} (a quoted comma list) are in the lifecycle of project {1}, as COUNT
SELECT count(DISTINCT STATUS_CODE) AS COUNT FROM ORDER_LCS WHERE STATUS_CODE IN ({0}) AND ORDER_ID = {1}
--#193@CProjects.ManageTransTypeLCS ValidateManageTransTypeLCS: how many of the (transmittal type, status code) pairs {1} (an OR of conditions) project {0} has already, as COUNT
SELECT count(*) AS COUNT FROM ORDER_TRANSMITTAL_TYPES_LCS WHERE ORDER_ID = {0} AND {1}
--#2104@CProjects.ManageTransTypeLCS ManageTransTypeLCS: drops status code {0} from transmittal type {2} of project {1}
DELETE FROM ORDER_TRANSMITTAL_TYPES_LCS WHERE STATUS_CODE = '{0}' AND ORDER_ID = {1} AND TRANS_TYPE_CODE = '{2}'
--#57@CProjects.GetGroupWiseLCSForProject SetGroupWiseSubmittalTypeForProject: gives submittal type {2} of project {0} to user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = {1} WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{2}'
--#43@CProjects.GetGroupWiseLCSForProject RemoveGroupWiseSubmittalTypeForProject: takes submittal type {2} of project {0} from user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = NULL WHERE ORDER_ID = {0} AND GROUP_CODE = {1} AND TRANS_TYPE_CODE = '{2}'
--#66@CWorkflow.ValidateCustomProperties GetSentItems: the workflow routings login {0} sent, one row a routing and user it went to (the object, its run and team, the stage and user it went to, when, its status and comments)
SELECT WFRH.RUN_ID, WFRH.ROUTING_ID, WFRH.ROUTING_SUB_ID, R.OBJECT_ID, R.OBJECT_TYPE, R.WF_TEAM_ID, WFRH.SENT_BY, WFRH.SENT_TO, WFRH.SENT_TO_STAGE_ID, WFRH.SENT_DATE AS SEND_ON,
    WFRH.STATUS, WFRH.ACTION_TAKEN, WFRH.ACTION_DATE, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS
FROM WF_RUN_ROUTING_HISTORY WFRH JOIN WF_RUN R ON R.RUN_ID = WFRH.RUN_ID LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = WFRH.ROUTING_COMMENTS_ID
WHERE WFRH.SENT_BY = '{0}'
--#5@CWorkBreakdownStructure.ReforecastTaskRule UPDATE_AUTO_SCHEDULE_MODE: sets ({0} the SET list, AUTO_SCHEDULE_ENABLED) task {1}
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#30054 GetAllChildTasks: the tasks under task {0}, at any depth (BetaDistributeTask reads TASK_ID and TASK_NAME)
WITH RECURSIVE CHILDREN (TASK_ID) AS (SELECT D.TASK_ID FROM WBS_DETAILS D WHERE D.PARENT_ID = {0}
UNION SELECT D.TASK_ID FROM WBS_DETAILS D JOIN CHILDREN C ON D.PARENT_ID = C.TASK_ID)
SELECT D.TASK_ID, D.TASK_NAME, D.SLNO FROM WBS_DETAILS D JOIN CHILDREN C ON C.TASK_ID = D.TASK_ID ORDER BY D.SLNO
--#30055 ViewByTask: task {0} (BetaDistributeTask keeps TASK_NAME)
SELECT TASK_ID, TASK_NAME, WBS_ID, TASK_REVNO, STATUS FROM WBS_DETAILS WHERE TASK_ID = {0}
--#24@CProjects.RemoveOrderTransTypeDistributionList ValidateRemoveOrderTransTypeDistributionList: how many of the transmittal type codes {0} (a quoted comma list) project {1} has set up, as COUNT
SELECT count(DISTINCT TRANS_TYPE_CODE) AS COUNT FROM ORDER_TRANSMITTAL_TYPES WHERE TRANS_TYPE_CODE IN ({0}) AND ORDER_ID = {1}
--#2134@CProjects.RemoveOrderTransTypeDistributionList RemoveOrderTransTypeDistributionList: takes login {2} of distribution list {3} off transmittal type {1} of project {0}
DELETE FROM ORDER_TRANS_DISTRIBUTION WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}' AND USER_ID = '{2}' AND DIST_LIST_ID = {3}
--#2135@CProjects.RemoveOrderTransTypeDistributionList RemoveOrderTransTypeDistributionList: takes user group {2} of distribution list {3} off transmittal type {1} of project {0}
DELETE FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}' AND GROUP_CODE = {2} AND DIST_LIST_ID = {3}
--#2127@CProjects.RemoveOrderTransTypeDistributionList RemoveOrderTransTypeDistributionList: takes external contact {3} of distribution list {2} off transmittal type {1} of project {0}
DELETE FROM ORDER_TRANS_DISTRIBUTION_EXT WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}' AND DIST_LIST_ID = {2} AND EMAIL_ADDRESS_ID = {3}
--#2141@CProjects.RemoveOrderTransTypeDistributionList RemoveOrderTransTypeDistributionList: takes the users of distribution list {2} off transmittal type {1} of project {0}
DELETE FROM ORDER_TRANS_DISTRIBUTION WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}' AND DIST_LIST_ID = {2}
--#2142@CProjects.RemoveOrderTransTypeDistributionList RemoveOrderTransTypeDistributionList: takes the user groups of distribution list {2} off transmittal type {1} of project {0}
DELETE FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}' AND DIST_LIST_ID = {2}
--#2143@CProjects.RemoveOrderTransTypeDistributionList RemoveOrderTransTypeDistributionList: takes the external contacts of distribution list {2} off transmittal type {1} of project {0}
DELETE FROM ORDER_TRANS_DISTRIBUTION_EXT WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}' AND DIST_LIST_ID = {2}
--#30166@CProjects.ManageServerConfiguration ValidateManageOrderViewResources (ORDER_VIEW_RESOURCES): how many of the logins {0} (a quoted comma list) may already view project {1}, as COUNT
SELECT COUNT(*) AS "COUNT" FROM ORDER_VIEW_RESOURCES WHERE LOGIN_NAME IN ({0}) AND ORDER_ID = {1}
--#9@CProjects.ManageServerConfiguration ManageOrderViewResources (ORDER_VIEW_RESOURCES_DELETE): login {1} may no longer view project {0}
DELETE FROM ORDER_VIEW_RESOURCES WHERE ORDER_ID = {0} AND LOGIN_NAME = '{1}'
--#30165@CProjects.ManageServerConfiguration ManageServerConfiguration (ORDER_REPLICA_SERVER_CONFIG_DELETE): project {0} no longer replicates to server {1}
DELETE FROM ORDER_REPLICA_SERVER_CONFIG WHERE ORDER_ID = {0} AND SERVER_ID = {1}
--#1005@CWorkflow.CanNextStageBeExternal LockProcess: the lock update of workflow run {1}, setting {0} (its own RUN_ID) so the run row stays locked for the transaction
UPDATE WF_RUN SET {0} WHERE RUN_ID = {1}
--#3002@CWorkflow.CanNextStageBeExternal LockProcess: runs the lock update {1} of workflow run {0} as one batch
{1}
--#67@CWorkflow.ValidateCustomProperties ValidateCustomProperties: the object routing {0} of a workflow run routes (object id and object type code)
SELECT R.OBJECT_ID, R.OBJECT_TYPE FROM WF_RUN_STAGE_STATUS S JOIN WF_RUN R ON R.RUN_ID = S.RUN_ID WHERE S.ROUTING_ID = {0}
--#234@CProjects.ManageDocTemplates ValidateManageMeetingTemplates: how many of the meeting templates {0} (comma list) project {1} has already
SELECT COUNT(*) AS COUNT FROM ORDER_MEETING_TEMPLATES WHERE TEMPLATE_ID IN ({0}) AND ORDER_ID = {1}
--#2144@CProjects.ManageDocTemplates ManageMeetingTemplates: removes meeting template {1} from project {0}
DELETE FROM ORDER_MEETING_TEMPLATES WHERE ORDER_ID = {0} AND TEMPLATE_ID = {1}
--#1001@CRequestForInformation SubmitRFI: an RFI's header takes the SET list ({0} the SET list, {1} RFI_ID)
UPDATE RFI_HDR SET {0} WHERE RFI_ID = {1}
--#2165@CProjects.ManageProjectRFITypes drops an RFI type from a project ({0} ORDER_ID, {1} RFI_TYPE_ID)
DELETE FROM ORDER_RFI_TYPES WHERE ORDER_ID = {0} AND RFI_TYPE_ID = {1}
--#2166@CProjects.ManageProjectRFITypes drops the user groups of a project's RFI type ({0} ORDER_ID, {1} RFI_TYPE_ID)
DELETE FROM ORDER_RFI_TYPE_USER_GROUPS WHERE ORDER_ID = {0} AND RFI_TYPE_ID = {1}
--#2164@CProjects.ManageProjectRFITypes drops the given user groups of a project's RFI type ({0} ORDER_ID, {1} RFI_TYPE_ID, {2} the groups' codes, comma separated)
DELETE FROM ORDER_RFI_TYPE_USER_GROUPS WHERE ORDER_ID = {0} AND RFI_TYPE_ID = {1} AND USER_GROUP_CODE IN ({2})
--#1051@CProjects.ManageProjectRFITypes a project's RFI type takes the SET list ({0} the SET list, {1} RFI_TYPE_ID, {2} ORDER_ID)
UPDATE ORDER_RFI_TYPES SET {0} WHERE RFI_TYPE_ID = {1} AND ORDER_ID = {2}
--#2006@CRequestForInformation RemoveRFI: an RFI's file deliveries ({0} RFI_ID)
DELETE FROM RFI_FILE_DELIVERY WHERE RFI_ID = {0}
--#2005@CRequestForInformation RemoveRFI: an RFI's notifications ({0} RFI_ID)
DELETE FROM RFI_NOTIFICATIONS WHERE RFI_ID = {0}
--#2004@CRequestForInformation RemoveRFI: an RFI's history ({0} RFI_ID)
DELETE FROM RFI_HIST WHERE RFI_ID = {0}
--#2003@CRequestForInformation RemoveRFI: an RFI's supporting files ({0} RFI_ID)
DELETE FROM RFI_SUPPORTING_FILES WHERE RFI_ID = {0}
--#2002@CRequestForInformation RemoveRFI: an RFI's ODAC rows ({0} RFI_ID)
DELETE FROM RFI_ODAC WHERE RFI_ID = {0}
--#2001@CRequestForInformation RemoveRFI: an RFI's conversations, then the RFI itself (the RFI_HDR row the removal audits as a DELETE) ({0} RFI_ID)
DELETE FROM RFI_CONVERSATIONS WHERE RFI_ID = {0}; DELETE FROM RFI_HDR WHERE RFI_ID = {0}
--#2001@CSubmittal.UpdateSubmittalFiles DetachSubmittalFiles: file {1} of submittal {0}
DELETE FROM SUBMITTAL_DET WHERE SUBMITTAL_ID = {0} AND SUBMITTAL_FILE_ID = {1}
--#1003@CSubmittal.UpdateSubmittalFiles UpdateSubmittalFiles: file {2} of submittal {1} takes the SET list {0} (its remarks, document type, or the file that replaces it)
UPDATE SUBMITTAL_DET SET {0} WHERE SUBMITTAL_ID = {1} AND SUBMITTAL_FILE_ID = {2}
--#1005@CTransmittal.UpdateTransmittalDocs UpdateTransmittalDocs: transmittal {1} takes the SET list {0} (its own id), which holds its row for the update of its documents
UPDATE TRANSMITTAL_MST SET {0} WHERE TRANS_ID = {1}
--#4@CTransmittal.UpdateTransmittalDocs UpdateTransmittalDocs: the header of transmittal {0}, its project as ORDER_ID, narrowed by the caller to the fields it reads
SELECT T.*, P.ORDER_ID FROM TRANSMITTAL_MST T JOIN LATERAL (SELECT T.PROJECT_ID AS ORDER_ID) P ON TRUE WHERE T.TRANS_ID = {0}
--#1008@CTransmittal.UpdateTransmittalDocs UpdateTransmittalDocs: document {2} of transmittal {1} takes the SET list {0}
UPDATE TRANS_DOC_DET SET {0} WHERE TRANS_ID = {1} AND IDOC_ID = {2}
--#30020 GetUserOrigin (GET_ORIGIN_TYPE): the origin of user {0} with its type, code and name
SELECT O.ORIGIN_TYPE AS ORIGIN, O.ORIGIN_CODE, O.ORIGIN_NAME FROM USER_MSTR U JOIN ORIGIN O ON O.ORIGIN_ID = U.ORIGIN_ID WHERE U.LOGIN_NAME = '{0}'
--#9@CMeeting.ValidateResumeMinutes Validate Hold/ResumeMinutes SEL_MINUTES: the minutes {0} with their meeting, description and status
SELECT MINUTES_ID, MEETING_ID, DESCRIPTION, STATUS AS MINUTES_STATUS FROM MEETING_MINUTES WHERE MINUTES_ID = {0}
--#30183@CMeeting.ValidateResumeMinutes Validate Hold/ResumeMinutes SEL_ACTION_OF_MINUTES: the action of login {0} (a quoted literal) on minutes {1}
SELECT MINUTES_ID, ACTIONEE, STATUS FROM MEETING_MINUTES_ACTIONEE WHERE ACTIONEE = {0} AND MINUTES_ID = {1}
--#30184@CMeeting.ValidateResumeMinutes Validate Hold/ResumeMinutes SEL_ATTENDANCEID: login {1} in meeting {0}, USER_STATUS UserStatus.Present (2) when his attendance is marked, else Active (1)
SELECT LOGIN_NAME, CASE WHEN ATTENDED = 1 THEN 2 ELSE 1 END AS USER_STATUS FROM MEETING_USERS WHERE MEETING_ID = {0} AND LOGIN_NAME = '{1}'
--#4@CMeeting.ValidateResumeMinutes ValidateResumeMinutes SEL_MINUTE_STATUS_TRACK_BEFORE_HOLD: who held minutes {0}, when their last status change is {1} (Hold)
SELECT H.ACTIONEE, COALESCE(U.USER_NAME, H.ACTIONEE) AS USER_NAME FROM MEETING_MINUTES_STATUS_HISTORY H LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = H.ACTIONEE
WHERE H.MINUTES_ID = {0} AND H.STATUS = {1} AND H.HISTORY_ID = (SELECT MAX(L.HISTORY_ID) FROM MEETING_MINUTES_STATUS_HISTORY L WHERE L.MINUTES_ID = {0})
--#5@CMeeting.ValidateResumeMinutes HoldMinute UPD_MINUTES_STATUS_MEETING_HELD: the set statement {0} on minutes {1}
UPDATE MEETING_MINUTES SET {0} WHERE MINUTES_ID = {1}
--#30185@CMeeting.ValidateResumeMinutes HoldMinute UPD_MINUTES_STATUS_UPDATE_HISTORY_MINUTE_HELD: a status history row of minutes {1} by login {2}, with the set statement {0}
INSERT INTO MEETING_MINUTES_STATUS_HISTORY (MINUTES_ID, ACTIONEE) VALUES ({1}, '{2}');
UPDATE MEETING_MINUTES_STATUS_HISTORY SET {0} WHERE HISTORY_ID = (SELECT MAX(HISTORY_ID) FROM MEETING_MINUTES_STATUS_HISTORY WHERE MINUTES_ID = {1})
--#29@CCost.GetSpentCashflow GetSpentCashflow of CCost: what the commitments of order {0} spend per period (a week where {4} is 2, else a month): the planned ({1}: the caller's range on SPENT_PLAN_DATE), forecast ({2}: on SPENT_FORECAST_DATE) and actual ({3}: on SPENT_ACTUAL_DATE) spending of their payment terms; {5} the week start and {6} the day of the month the caller gives (null: the calendar's)
SELECT PERIOD_START, sum(PLANNED_AMOUNT) AS PLANNED_AMOUNT, sum(FORECAST_AMOUNT) AS FORECAST_AMOUNT, sum(ACTUAL_AMOUNT) AS ACTUAL_AMOUNT FROM (
SELECT CASE WHEN {4} = 2 THEN date_trunc('week', SPENT_PLAN_DATE) ELSE date_trunc('month', SPENT_PLAN_DATE) END AS PERIOD_START, coalesce(P.CERT_PLAN_AMOUNT, 0) AS PLANNED_AMOUNT, 0 AS FORECAST_AMOUNT, 0 AS ACTUAL_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS P WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND P.OBJECT_ID IN (SELECT COMMITMENT_ID FROM COST_COMMITMENT WHERE ORDER_ID = {0}) {1}
UNION ALL SELECT CASE WHEN {4} = 2 THEN date_trunc('week', SPENT_FORECAST_DATE) ELSE date_trunc('month', SPENT_FORECAST_DATE) END, 0, coalesce(P.CERT_FORECAST_AMOUNT, P.CERT_PLAN_AMOUNT, 0), 0 FROM COST_COMMITMENT_PAYMENT_TERMS P WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND P.OBJECT_ID IN (SELECT COMMITMENT_ID FROM COST_COMMITMENT WHERE ORDER_ID = {0}) {2}
UNION ALL SELECT CASE WHEN {4} = 2 THEN date_trunc('week', SPENT_ACTUAL_DATE) ELSE date_trunc('month', SPENT_ACTUAL_DATE) END, 0, 0, coalesce(P.SPENT_AMOUNT, 0) FROM COST_COMMITMENT_PAYMENT_TERMS P WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND P.OBJECT_ID IN (SELECT COMMITMENT_ID FROM COST_COMMITMENT WHERE ORDER_ID = {0}) {3}
) CASHFLOW_SPENT GROUP BY PERIOD_START ORDER BY PERIOD_START
--#22@CProjects.ManageDocTemplates ValidateManageDocTemplates: how many of the document templates given ({0}, a comma list of TEMPLATE_IDs) project {1} has, as COUNT
SELECT count(DISTINCT TEMPLATE_ID) AS "COUNT" FROM ORDER_DOC_TEMPLATES WHERE TEMPLATE_ID IN ({0}) AND ORDER_ID = {1}
--#2032@CProjects.ManageDocTemplates ManageDocTemplates: takes document template {1} from project {0}
DELETE FROM ORDER_DOC_TEMPLATES WHERE ORDER_ID = {0} AND TEMPLATE_ID = {1}
--#34@CProjects.GetGroupWiseLCSForProject GetOrderStatus: the project (order) row ({0} ORDER_ID; FilterFields keeps ORDER_STATUS and PROJECT_ENQUIRY)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#56@CProjects.GetGroupWiseLCSForProject SetGroupWiseLCSForProject: gives lifecycle status {2} of project {0} to user group {1} (once)
INSERT INTO ORDER_LCS_GRP_LINK (ORDER_ID, GROUP_CODE, STATUS_CODE) SELECT {0}, {1}, '{2}'
WHERE NOT EXISTS (SELECT 1 FROM ORDER_LCS_GRP_LINK WHERE ORDER_ID = {0} AND GROUP_CODE = {1} AND STATUS_CODE = '{2}')
--#42@CProjects.GetGroupWiseLCSForProject RemoveGroupWiseLCSForProject: takes lifecycle status {2} of project {0} from user group {1}
DELETE FROM ORDER_LCS_GRP_LINK WHERE ORDER_ID = {0} AND GROUP_CODE = {1} AND STATUS_CODE = '{2}'
--#30@CProjects.GetGroupWiseLCSForProject GetGroupWiseLCSForProject1: the lifecycle statuses of project {0}, each with a user group it is given to (IS_EXISTS 1) or none (IS_EXISTS 0)
SELECT L.ORDER_ID, L.ORD_LCS_ID, L.STATUS_CODE, L.STATUS_DESC, G.GROUP_CODE, CASE WHEN G.GROUP_CODE IS NULL THEN 0 ELSE 1 END AS IS_EXISTS
FROM ORDER_LCS L LEFT JOIN ORDER_LCS_GRP_LINK G ON G.ORDER_ID = L.ORDER_ID AND G.STATUS_CODE = L.STATUS_CODE WHERE L.ORDER_ID = {0} ORDER BY L.ORD_LCS_ID, G.GROUP_CODE
--#9@CProjects.ManageNumberingTemplate GET_NUMBERING_TEMPLATE_LIST_IDS: the numbering templates project {0} has
SELECT DOC_NUM_TEMPLATE_ID FROM ORDER_DOC_NUM_TEMPLATE WHERE ORDER_ID = {0} ORDER BY DOC_NUM_TEMPLATE_ID
--#30159@CProjects.ManageNumberingTemplate GET_ORDER_INFO: the project (order) row ({0} ORDER_ID; FilterFields keeps the status columns)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#30155@CProjects.ManageNumberingTemplate DELETE_DOC_NUM_TEMPLATE: takes numbering template {0} from project {1}
DELETE FROM ORDER_DOC_NUM_TEMPLATE WHERE DOC_NUM_TEMPLATE_ID = {0} AND ORDER_ID = {1}
--#8@CProjects.ValidateAddOrderLifecycleDistributionOption ValidateAddOrderLifecycleDistributionOption: how many of the users given ({0}, a list of quoted login names) exist
SELECT count(DISTINCT LOGIN_NAME) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#74@CProjects.ValidateAddOrderLifecycleDistributionOption ValidateAddOrderLifecycleDistributionOption: how many of the distribution lists given ({0}, a comma list of DIST_LIST_IDs) exist
SELECT count(DISTINCT DIST_LIST_ID) AS "COUNT" FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_ID IN ({0})
--#54@CProjects.ValidateAddOrderLifecycleDistributionOption ValidateAddOrderLifecycleDistributionOption: how many of the user groups given ({0}, a comma list of GROUP_CODEs) exist
SELECT count(DISTINCT GROUP_CODE) AS "COUNT" FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#85@CCustomProperties.GetCustomObjectTableName InheritCustomPropertyClassFromParent: the custom property classes linked to the parent of a new genealogy level, which the level takes over ({0} the level's GENO_KEY)
SELECT L.OBJ_TYPE_ID, L.OBJ_TYPE, L.CLASS_ID, L.IS_MODIFIED FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN GENEALOGY G ON G.PARENT_GENO_KEY = L.OBJ_TYPE_ID WHERE G.GENO_KEY = {0}
--#1038@CDocument.ManageCorrespondenceFollowUp ManageCorrespondenceFollowUp: correspondence {1} takes the follow-up SET list {0}; login {2} is recorded as the one who changed it
UPDATE DOC_CORRESPONDENCE SET {0}, LAST_EDITED_BY = '{2}', LAST_EDITED_ON = getdate() WHERE CORR_ID = {1}
--#1004@CDocument.ManageCorrespondenceFollowUp ManageCorrespondenceFollowUp: the correspondence of document {1} takes the follow-up SET list {0} (due date, comments)
UPDATE DOC_CORRESPONDENCE SET {0} WHERE IDOC_ID = {1}
--#1042@CDocument.ManageCorrespondenceFollowUp ManageCorrespondenceFollowUp on release: correspondence {1} takes the follow-up SET list {0}
UPDATE DOC_CORRESPONDENCE SET {0} WHERE CORR_ID = {1}
--#30059 CompleteLinkedTasks: the tasks linked to a document whose workflow is complete (WBS_OBJECTS, object type 0 a document), in projects that complete such tasks (ORDER_MASTER.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE) ({0} IDOC_ID)
SELECT DISTINCT O.TASK_ID FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = W.WBS_ID JOIN ORDER_MASTER M ON M.ORDER_ID = H.ORDER_ID
WHERE O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0} AND M.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE = 1
--#30058 CompleteDocumentLinkedTask: task {0} when documents are linked to it (WBS_OBJECTS, object type 0) and every one of them is released (DOC_STATUS 12, as Release writes it), in a project that completes such tasks (as #30059) and not yet completed or closed; ACT_FINISH_DATE the last release
SELECT W.TASK_ID, max(D.RELEASED_ON) AS ACT_FINISH_DATE FROM WBS_DETAILS W JOIN WBS_HEADER H ON H.WBS_ID = W.WBS_ID JOIN ORDER_MASTER M ON M.ORDER_ID = H.ORDER_ID
JOIN WBS_OBJECTS O ON O.TASK_ID = W.TASK_ID AND O.OBJECT_TYPE = 0 LEFT JOIN DOC_INFO D ON D.IDOC_ID = O.OBJECT_ID
WHERE W.TASK_ID = {0} AND M.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE = 1 AND isnull(W.STATUS, 0) NOT IN (3, 4) GROUP BY W.TASK_ID HAVING bool_and(isnull(D.DOC_STATUS, 0) = 12)
--#86@CWorkflow.ProcessComplete GetRevisionDetails: the revision of the document workflow run {0} routes (internal, user and version numbers); no row for other objects
SELECT D.INT_REV_NO, D.INT_USER_REV_NO, D.VERSION_NO FROM WF_RUN R INNER JOIN DOC_INFO D ON D.IDOC_ID = R.OBJECT_ID AND R.OBJECT_TYPE IN ('DOC', 'DOCUMENT') WHERE R.RUN_ID = {0}
--#24@CDocument.SearchDocument SearchDocument TablePRProjectGroupINDOCUMENTTABLE, a document search with a criterion on GROUP_CODE or GROUP_DESC: the join of a document to its group, as SEARCH #9@CSearch.Search (the project system AddDocument sets as DOC_INFO.SYSTEM_ID); #4 gives its columns
LEFT JOIN ORDER_SYSTEM OS ON OS.ORDER_ID = DOC_INFO.ORDER_ID AND OS.ORD_SYS_ID = DOC_INFO.SYSTEM_ID
--#4@CDocument.SearchDocument SearchDocument FindGroupMatchInDocumentTable: the columns of the group #24 joins, added to the documents for the criterion that names them, as SEARCH #10@CSearch.Search
OS.SYSTEM_CODE AS GROUP_CODE, OS.DESCRIPTION AS GROUP_DESC, OS.ORD_SYS_ID AS GROUPCODE_ID
--#30182@CDocument.SearchDocument SearchDocument SimpleSearchFilterFieldsDefaultFields: the columns a document search returns beside ITEM_ID when no filter fields are named (IDOC_ID is its order)
IDOC_ID, DOC_NO, DOC_DESCRIPTION, ORDER_ID, DOC_STATUS
--#5@CWorkBreakdownStructure.GetUnCompletedTaskForReschedule GetProjectDeadlineDate: the calendar and end date of the project of WBS {0} (CALENDAR_ID is kept)
SELECT * FROM (SELECT H.WBS_ID, O.CALENDAR_ID, O.END_DATE FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W WHERE W.WBS_ID = {0}
--#30009@CWorkBreakdownStructure.CheckConstraintViolated WBS_REQ_DTL: the lock of WBS {0} (ValidateRescheduleUnCompletedTasks keeps IS_LOCKED, LOCKED_BY, LOCKED_ON)
SELECT WBS_ID, IS_LOCKED, LOCKED_BY, LOCKED_ON FROM WBS_HEADER WHERE WBS_ID = {0}
--#5@CWorkBreakdownStructure.CheckConstraintViolated WBS_TASKS_MIN_MAX (UpdateTaskConstraint builds it and runs it not): the earliest early start and latest early finish of the tasks of WBS {0}
SELECT min(EARLY_START_DATE) AS MIN_EARLY_START_DATE, max(EARLY_FINISH_DATE) AS MAX_EARLY_FINISH_DATE FROM WBS_DETAILS WHERE WBS_ID = {0}
--#4@CWorkBreakdownStructure.CheckConstraintViolated WBS_TASKS_BY_PROJID_PLUS_DURATION (UpdateRescheduleTasks): each task of WBS {0} staged in #WBS_DETAILS6 takes its rescheduled early dates as its early and forecast dates (the summary durations are then worked out from the forecast dates), its resume date where one is staged
UPDATE WBS_DETAILS D SET EARLY_START_DATE = T.EARLY_START_DATE, EARLY_FINISH_DATE = T.EARLY_FINISH_DATE, FORECAST_START_DATE = T.EARLY_START_DATE, FORECAST_FINISH_DATE = T.EARLY_FINISH_DATE, RESUME_DATE = coalesce(T.RESUME_DATE, D.RESUME_DATE) FROM #WBS_DETAILS6 T WHERE T.TASK_ID = D.TASK_ID AND D.WBS_ID = {0}
--#9@CWorkBreakdownStructure.CheckConstraintViolated WBS_TASK_LEVEL_DETAILS (UpdateRescheduleTasks): the levels of the tasks of WBS {0}, the deepest first (the caller keeps TASK_LEVEL of the first row)
SELECT DISTINCT coalesce(TASK_LEVEL, 0) AS TASK_LEVEL FROM WBS_DETAILS WHERE WBS_ID = {0} ORDER BY 1 DESC
--#30010@CWorkBreakdownStructure.CheckConstraintViolated WBS_UPD_TASK_CONSTRAINTS (UpdateRescheduleTasks): the summary tasks (IS_SUMMARY {0}) at level {1} of WBS {2} take the earliest forecast start and latest forecast finish of their child tasks as their early and forecast dates, a level at a time from the deepest up
UPDATE WBS_DETAILS P SET EARLY_START_DATE = C.START_DATE, EARLY_FINISH_DATE = C.FINISH_DATE, FORECAST_START_DATE = C.START_DATE, FORECAST_FINISH_DATE = C.FINISH_DATE
FROM (SELECT PARENT_ID, min(FORECAST_START_DATE) AS START_DATE, max(FORECAST_FINISH_DATE) AS FINISH_DATE FROM WBS_DETAILS WHERE WBS_ID = {2} GROUP BY PARENT_ID) C
WHERE C.PARENT_ID = P.TASK_ID AND P.WBS_ID = {2} AND P.IS_SUMMARY = {0} AND coalesce(P.TASK_LEVEL, 0) = {1} AND C.START_DATE IS NOT NULL
--#1002@CWorkflow.ProcessComplete ProcessComplete: the completed run {1} takes the SET list {0} (status, progress, last edit)
UPDATE WF_RUN SET {0} WHERE RUN_ID = {1}
--#1004@CWorkflow.ProcessComplete ProcessComplete: the routing completed (run {1}, routing {2}, sub routing {3}) takes the SET list {0} (operation, status, comments, closure)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTING_SUB_ID = {3}
--#1004@CWorkflow.ProcessCloseRoute ProcessClose: the routing entry closed (run {1}, routing {2}, sub routing {3}) takes the SET list {0} (close operation, notified, comments, response, closure)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTING_SUB_ID = {3}
--#1009@CWorkflow.ProcessComplete ProcessComplete: the assignments of run {1} still in status {2} (open) take the SET list {0} (completed)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND STATUS = {2}
--#2029@CWorkflow.ProcessComplete ProcessComplete: the object's active workflow stages of run {0}, routing {1} are closed
UPDATE WF_RUN_STAGES SET IS_ACTIVE = 0 WHERE RUN_ID = {0} AND ROUTING_ID = {1}
--#1003@CWorkflow.ProcessComplete ProcessComplete: the stage of run {1}, routing {2} takes the SET list {0} (completed, with the object's revision)
UPDATE WF_RUN_STAGE_STATUS SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2}
--#1006@CWorkflow.ProcessComplete ProcessComplete: the other stages of run {1} still in status {2} (open, parallel) take the SET list {0} (completed, with the object's revision)
UPDATE WF_RUN_STAGE_STATUS SET {0} WHERE RUN_ID = {1} AND STATUS = {2}
--#9201@CProjects.GetSchemaManageTimesheetActivity ValidateManageMeetingBoard (GET_COUNT_EXISTED_MOM_BOARD): how many of the meeting boards {0} project {1} already has
SELECT COUNT(DISTINCT BOARD_CODE) AS COUNT FROM ORDER_MOM_BOARD WHERE ORDER_ID = {1} AND BOARD_CODE IN ({0})
--#9@CRiskManagement.ManageRiskNotify USER_TO_NOTIFY (CRiskManagement.ValidateManageRiskNotify): the users {0} (a list of ids) that exist, one row each
SELECT USER_ID FROM USER_MSTR WHERE USER_ID IN ({0})
--#4@CWorkBreakdownStructure.ReforecastTaskRule IS_SUMMARIZE_TASK (CheckIgnoreChildSummaryWeightage): how many summary tasks above task {0} ignore their children's weightage, as CNT
WITH RECURSIVE P AS (SELECT D.PARENT_ID FROM WBS_DETAILS D WHERE D.TASK_ID = {0}::int UNION ALL SELECT C.PARENT_ID FROM WBS_DETAILS C JOIN P ON C.TASK_ID = P.PARENT_ID) SELECT COUNT(*) AS CNT FROM WBS_DETAILS D JOIN P ON D.TASK_ID = P.PARENT_ID WHERE D.IGNORE_CHILD_SUMMARY_WEIGHTAGE = 1
--#30187 GET_TASK_MIN_DET_W_ID (CWorkBreakdownStructure ValidateStartWorkflow, ValidateRemoveWorkflow): the task row of task {0} (FilterFields keeps APP_STATUS_CODE, TASK_NAME)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}
--#30043 GET_TASK_NOTIFICATION_BY_TASK_ID_AND_LOGIN_NAMES_AND_OPTION_IDS (CWorkBreakdownStructure ValidateManageNotification): how many notifications task {0} already has for the (login, event type) pairs of condition {1}, as COUNT
SELECT COUNT(*) AS COUNT FROM WBS_TASK_NOTIFICATION WHERE TASK_ID = {0} AND ({1})
--#14@CCustomProperties.ValidateSaveCustomProperties ValidateSaveCustomProperties: the mandatory custom property fields of an object type at a genealogy node or user group, which the input or the stored row must give ({0} object type, {1} genealogy key or group id; {2} the object, a document of which has too the classes linked to its organisation, as BASE #2)
SELECT C.CHAR_ID, C.CHAR_NAME, C.FIELD_NAME
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = CC.CHAR_ID
WHERE (L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1} OR {0} = 0 AND L.OBJ_TYPE = 578 AND L.OBJ_TYPE_ID::text = (SELECT D.DOC_ORIGIN_TYPE FROM DOC_INFO D WHERE D.IDOC_ID = {2})) AND CC.IS_MANDATORY = 1 AND coalesce(CC.IS_OBSOLETE, 0) = 0
--#69@CWorkflow.ValidateCustomProperties GetObjectWiseRoutingDetails: the routing entries of the workflow runs of objects {1} (a list of ids) of type {0}, each with its stage's type and status (callers filter on STAGE_TYPE, STAGE_STATUS, ROUTING_ID, WH_STATUS, SENT_TO_WS)
SELECT * FROM (SELECT WR.RUN_ID, WR.OBJECT_ID, WR.OBJECT_TYPE, WR.WF_TEAM_ID, WR.STATUS AS RUN_STATUS, RH.ROUTING_ID, RH.ROUTING_SUB_ID,
        RH.FROM_ROUTING_ID, RH.FROM_ROUTING_SUB_ID, RH.SENT_BY, RH.SENT_DATE, RH.SENT_TO, RH.SENT_TO_STAGE_ID, RH.SENT_TO_WS, RH.STATUS AS WH_STATUS,
        RH.GUIDED_UNGUIDED, RH.REQUEST, RH.SEQUENCE, SS.STAGE_ID, SS.STAGE_TYPE, SS.STATUS AS STAGE_STATUS, SS.IS_EXTERNAL, SS.APPROVAL_OF_STAGE,
        SS.STAGE_MAX_COUNTER, SS.IS_PARALLEL_TASK, SS.STAGE_SEQ_NO
    FROM WF_RUN WR
        JOIN WF_RUN_ROUTING_HISTORY RH ON RH.RUN_ID = WR.RUN_ID
        JOIN WF_RUN_STAGE_STATUS SS ON SS.ROUTING_ID = RH.ROUTING_ID
    WHERE WR.OBJECT_TYPE = '{0}' AND WR.OBJECT_ID IN ({1})) ROUTING_DETAILS
--#20@CChangeManagement.ValidateAcceptRequest ValidateAcceptRequest: the header of CR id {0} (STATUS, CR_MODE, CR_CATEGORY, CR_REF_NO)
SELECT CR_ID, CR_REF_NO, CR_CATEGORY, CR_MODE, STATUS, ORDER_ID, CREATED_BY FROM CR_MST WHERE CR_ID = {0}
--#8@CChangeManagement.ValidateAcceptRequest ValidateAcceptRequest: the process details' columns (read as structure only; no rows)
SELECT CAST(NULL AS integer) AS PROCESS_ID, CAST(NULL AS varchar(500)) AS PROCESS_NAME WHERE 1 = 0
--#16@CChangeManagement.ValidateAcceptRequest ValidateAcceptRequest: request {1} of CR id {0} with its object
SELECT R.REQUEST_ID, R.REQUEST_STATUS, O.OBJECT_ID, O.OBJECT_TYPE FROM CR_REQUESTS R JOIN CR_OBJECTS O ON O.CR_OBJ_ID = R.CR_OBJ_ID
WHERE R.CR_ID = {0} AND R.REQUEST_ID = {1}
--#15@CChangeManagement.ValidateAcceptRequest ValidateAcceptRequest: whether the object of request {1} of CR id {0} is checked out (IS_CHECKEDOUT; documents only), as RejectRequest's CHANGEMANAGEMENT #1@CChangeManagement.RejectRequest (plain #15 is CSecurity.GetSecurityAccess's WithOrgPrivilege)
SELECT O.CR_OBJ_ID, O.OBJECT_ID, O.OBJECT_TYPE, coalesce(F.IS_CHECKEDOUT, 0) AS IS_CHECKEDOUT FROM CR_REQUESTS R JOIN CR_OBJECTS O ON O.CR_OBJ_ID = R.CR_OBJ_ID
LEFT JOIN DOC_INFO D ON O.OBJECT_TYPE = 0 AND D.IDOC_ID = O.OBJECT_ID LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE R.CR_ID = {0}::int AND R.REQUEST_ID = {1}::int
--#78@CCustomProperties.GetCustomObjectTableName ManageObjectCustomProperty: the characteristics of class {0} that an object type the class is linked to does not have as a field yet (the type's field link is added, and the column in its table pair)
SELECT DISTINCT L.OBJ_TYPE AS OBJECT_TYPE, CH.CHAR_ID, CH.FIELD_NAME, coalesce(CH.LOV_TYPE, 0) AS LOV_TYPE, CH.DATA_TYPE, coalesce(CH.FIELD_SIZE, 0) AS FIELD_SIZE, CH.DECIMAL_SIZE
FROM CUSTOM_CLASS_CHAR_MSTR CC JOIN CUSTOM_CHAR_MSTR CH ON CH.CHAR_ID = CC.CHAR_ID JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID
WHERE CC.CLASS_ID = {0} AND CC.IS_OBSOLETE = 0 AND NOT EXISTS (SELECT 1 FROM CUSTOM_OBJECT_TYPE_CHAR_LINK T WHERE T.OBJECT_TYPE = L.OBJ_TYPE AND T.CHAR_ID = CH.CHAR_ID AND T.OBJECT_ID IS NULL)
--#4001@CCustomProperties.GetCustomObjectTableName ManageObjectCustomProperty: table {0} takes the column {1} of the type {2} (NVARCHAR(n), INT, DECIMAL(p,s), DATETIME as the caller names them)
DO $$ BEGIN EXECUTE 'ALTER TABLE {0} ADD COLUMN IF NOT EXISTS {1} ' || regexp_replace(regexp_replace('{2}', '^NVARCHAR', 'varchar', 'i'), '^DATETIME$', 'timestamp', 'i'); END $$
--#79@CCustomProperties.GetCustomObjectTableName ManageObjectCustomProperty: the fields of object types (OBJECT_TYPE, CHAR_ID, FIELD_NAME) whose characteristic no class linked to the type gives any more (after a change of class {0}); they are dropped
SELECT T.OBJECT_TYPE, T.CHAR_ID, T.FIELD_NAME FROM CUSTOM_OBJECT_TYPE_CHAR_LINK T
WHERE T.OBJECT_ID IS NULL AND NOT EXISTS (SELECT 1 FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID AND CC.IS_OBSOLETE = 0 WHERE L.OBJ_TYPE = T.OBJECT_TYPE AND CC.CHAR_ID = T.CHAR_ID)
--#86@CCustomProperties.GetCustomObjectTableName ManageObjectCustomProperty: the default bound to column {1} of table {0} (DEFAULT_NAME: the column, whose default is dropped before the column)
SELECT column_name AS DEFAULT_NAME FROM information_schema.columns WHERE table_name = lower('{0}') AND column_name = lower('{1}') AND column_default IS NOT NULL
--#4003@CCustomProperties.GetCustomObjectTableName ManageObjectCustomProperty: the default {1} (a column) of table {0} is dropped
ALTER TABLE {0} ALTER COLUMN {1} DROP DEFAULT
--#2019@CCustomProperties.GetCustomObjectTableName ManageObjectCustomProperty: the field link of characteristic {0} to object type {1} is dropped
DELETE FROM CUSTOM_OBJECT_TYPE_CHAR_LINK WHERE CHAR_ID = {0} AND OBJECT_TYPE = {1} AND OBJECT_ID IS NULL
--#4002@CCustomProperties.GetCustomObjectTableName ManageObjectCustomProperty: column {1} of table {0} is dropped, with the view over it (ModifyCustomObjectView builds it again)
ALTER TABLE {0} DROP COLUMN IF EXISTS {1} CASCADE
--#73@CCustomProperties.GetCustomObjectTableName ModifyCustomObjectView: the object types that custom property classes are linked to (OBJECT_TYPE), whose table pairs the views CUSTOM_OBJECT_CHAR_DETAILS(_REV) join
SELECT DISTINCT OBJ_TYPE AS OBJECT_TYPE FROM CUSTOM_OBJ_TYPE_CLASS_LINK ORDER BY 1
--#74@CCustomProperties.GetCustomObjectTableName ModifyCustomObjectView: per table pair of the session table {0} (CUSTOM_OBJECT_TABLES: OBJECT_TYPE, TABLE_NAME, TABLE_NAME_REV, loaded just before) that stands in the database, the part of the view (QUERY) and of the revision view (QUERY_REV): OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO and every custom field column of the tables (NULL where a table lacks it), so that the parts UNION ALL
WITH T AS (SELECT DISTINCT ON (lower(O.TABLE_NAME)) O.OBJECT_TYPE, lower(O.TABLE_NAME) AS TNAME, lower(O.TABLE_NAME_REV) AS RNAME FROM CUSTOM_OBJECT_TABLES O
           WHERE EXISTS (SELECT 1 FROM information_schema.tables I WHERE I.table_name = lower(O.TABLE_NAME)) AND EXISTS (SELECT 1 FROM information_schema.tables I WHERE I.table_name = lower(O.TABLE_NAME_REV))
           ORDER BY lower(O.TABLE_NAME), O.OBJECT_TYPE),
     C AS (SELECT I.table_name, I.column_name FROM information_schema.columns I WHERE I.table_name IN (SELECT TNAME FROM T UNION SELECT RNAME FROM T)),
     F AS (SELECT DISTINCT column_name FROM C WHERE column_name NOT IN ('object_type', 'object_id', 'object_rev_no', 'int_rev_no')),
     P AS (SELECT T.OBJECT_TYPE, N.TABLE_NAME, N.SEQ FROM T CROSS JOIN LATERAL (VALUES (T.TNAME, 0), (T.RNAME, 1)) AS N(TABLE_NAME, SEQ)),
     Q AS (SELECT P.OBJECT_TYPE, P.SEQ, 'SELECT '
                  || CASE WHEN EXISTS (SELECT 1 FROM C WHERE C.table_name = P.TABLE_NAME AND C.column_name = 'object_type') THEN 'coalesce(OBJECT_TYPE, ' || P.OBJECT_TYPE || ')' ELSE P.OBJECT_TYPE::text END || ' AS OBJECT_TYPE, OBJECT_ID, '
                  || CASE WHEN NOT EXISTS (SELECT 1 FROM C WHERE C.table_name = P.TABLE_NAME AND C.column_name = 'object_rev_no') THEN 'INT_REV_NO'
                          WHEN EXISTS (SELECT 1 FROM C WHERE C.table_name = P.TABLE_NAME AND C.column_name = 'int_rev_no') THEN 'coalesce(OBJECT_REV_NO, INT_REV_NO)' ELSE 'OBJECT_REV_NO' END || ' AS OBJECT_REV_NO'
                  || coalesce((SELECT string_agg(', ' || CASE WHEN EXISTS (SELECT 1 FROM C WHERE C.table_name = P.TABLE_NAME AND C.column_name = F.column_name) THEN F.column_name ELSE 'NULL AS ' || F.column_name END, '' ORDER BY F.column_name) FROM F), '')
                  || ' FROM ' || P.TABLE_NAME AS QUERY FROM P)
SELECT A.OBJECT_TYPE, A.QUERY, B.QUERY AS QUERY_REV FROM Q A JOIN Q B ON B.OBJECT_TYPE = A.OBJECT_TYPE AND B.SEQ = 1 WHERE A.SEQ = 0 ORDER BY A.OBJECT_TYPE
--#75@CCustomProperties.GetCustomObjectTableName ModifyCustomObjectView: whether the view {0} stands (VIEW_EXISTS 1 or 0)
SELECT CASE WHEN EXISTS (SELECT 1 FROM information_schema.views WHERE table_name = lower('{0}')) THEN 1 ELSE 0 END AS VIEW_EXISTS
--#14@CProjects.ManageTranstype ManageTranstype (IU_UPD_ORDER_TRANSMITTAL_TYPES): sets {0} (a SET list) on transmittal type {1} of project {2}
UPDATE ORDER_TRANSMITTAL_TYPES SET {0} WHERE TRANS_TYPE_CODE = '{1}' AND ORDER_ID = {2}
--#30218@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_TYPE_MAIL_TMPL): takes mail template setting {0} off a transmittal type of the project
DELETE FROM ORDER_TRANS_TYPE_MAIL_TMPL WHERE ORDER_TRANS_TYPE_MAIL_TMPL_ID = {0}
--#19@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANS_TYPE_XCHANGE_ORIGIN): takes Xchange origin {1} off the transmittal type of project {0} that has it
DELETE FROM ORDER_TRANS_TYPE_XCHANGE_ORIGIN WHERE ORDER_ID = {0} AND ORIGIN_ID = {1}
--#30214@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_AUTO_GEN_VALUES): takes the numbering block reserved as {0} (BLK_RESERVE_ID) off a transmittal type of the project
DELETE FROM ORDER_TRANS_AUTO_GEN_VALUES WHERE BLK_RESERVE_ID = {0}
--#17@CProjects.ManageTranstype ManageTranstype (IU_UPD_ORDER_TRANSMITTAL_AUTO_GEN_VALUES): sets {0} (a SET list, START_SERIAL_NO) on the numbering block reserved as {1}
UPDATE ORDER_TRANS_AUTO_GEN_VALUES SET {0} WHERE BLK_RESERVE_ID = {1}
--#18@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANS_DISTR_OPTIONS): takes distribution option (document type {2}) off transmittal type {1} of project {0}
DELETE FROM ORDER_TRANS_DISTRIBUTION_OPTION WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}' AND DOC_TYPE = {2}
--#4@CProjects.ManageLineItems ManageLineItems SET_LINE_ITEM: sets {0} (a SET list) on line item {1} of project {2}
UPDATE ORDER_LINE_ITEMS SET {0} WHERE ORD_LINE_ITEM_ID = {1} AND ORDER_ID = {2}
--#9@CProjects.ManageLineItems ManageLineItems DELETE_LINE_ITEM_DOCUMENTS: the document links of line item {0}, removed before the item
DELETE FROM ORDER_LINE_ITEMS_DOCUMENTS WHERE ORD_LINE_ITEM_ID = {0}
--#30021@CProjects.ManageLineItems ManageLineItems DELETE_LINE_ITEM: line item {1} of project {0}
DELETE FROM ORDER_LINE_ITEMS WHERE ORDER_ID = {0} AND ORD_LINE_ITEM_ID = {1}
--#30022@CProjects.ManageLineItems ManageLineItems DELETE_LINE_ITEMS_DOCUMENT: the link of line item {0} to document {1}
DELETE FROM ORDER_LINE_ITEMS_DOCUMENTS WHERE ORD_LINE_ITEM_ID = {0} AND IDOC_ID = {1}
--#3@CBillOfQuantity.GetOldData GetOldData BOQ_ITEM_DETAILS: the BOQ items BID of BOQ {1} matching the conditions {0} (" AND BID.BOQ_ITEM_ID IN( 5 )"), rate-only (IS_RATE_ONLY 1) where no quantity is stored, as ManageBOQ stores them
SELECT BID.*, CASE WHEN BID.QTY IS NULL THEN 1 ELSE 0 END AS IS_RATE_ONLY FROM BOQ_ITEM_DTL BID WHERE BID.BOQ_ID = {1} {0}
--#4@CBillOfQuantity.GetOldData GetOldData BOQ_ITEM_IMAGES: the images linked to the BOQ items BID matching the conditions {0} (ManageBOQ links them with LINK_TYPE BillOfQuantity.LinkTypes.Image, 2)
SELECT BID.BOQ_ITEM_ID, BID.OBJECT_ID, BID.OBJECT_TYPE, BID.DESCRIPTION FROM BOQ_ITEM_RELATED_OBJECTS BID WHERE BID.LINK_TYPE = 2 {0} ORDER BY BID.OBJECT_ID
--#5@CBillOfQuantity.GetOldData GetOldData BOQ_ITEM_ATTACHMENTS: the attachments of the BOQ items BID matching the conditions {0} (LINK_TYPE BillOfQuantity.LinkTypes.Attached, 1)
SELECT BID.BOQ_ITEM_ID, BID.OBJECT_ID, BID.OBJECT_TYPE, BID.DESCRIPTION FROM BOQ_ITEM_RELATED_OBJECTS BID WHERE BID.LINK_TYPE = 1 {0} ORDER BY BID.OBJECT_ID
--#6@CBillOfQuantity.GetOldData GetOldData BOQ_ITEM_RATESPLITUP: the rate split-up rows of the BOQ items BID matching the conditions {0}
SELECT BID.* FROM BOQ_ITEM_RATE_SPLITUP BID WHERE 1 = 1 {0} ORDER BY BID.RATE_TYPE_ID
--#7@CBillOfQuantity.GetOldData GetOldData BOQ_ITEM_AREA_QTY: the area quantities of the BOQ items BID matching the conditions {0}
SELECT BID.* FROM BOQ_ITEM_AREA_QTY BID WHERE 1 = 1 {0} ORDER BY BID.ORD_AREA_ID
--#278@CProjects.IsValidIPAddress ValidateManageProjectIPAddress: IP address range {0} (ORDER_IP_ADDRESS_ID) of project {1}, whose type, start and end a change is checked against
SELECT ORDER_IP_ADDRESS_ID, ORDER_ID, IP_ADDRESS_TYPE, IP_ADDRESS_START, IP_ADDRESS_END, DESCRIPTION FROM ORDER_IP_ADDRESS WHERE ORDER_IP_ADDRESS_ID = {0} AND ORDER_ID = {1}
--#2163@CProjects.ManageProjectIPAddress ManageProjectIPAddress: removes IP address range {0} (ORDER_IP_ADDRESS_ID)
DELETE FROM ORDER_IP_ADDRESS WHERE ORDER_IP_ADDRESS_ID = {0}
--#1050@CProjects.ManageProjectIPAddress ManageProjectIPAddress: sets {0} (a SET list) on IP address range {1} (ORDER_IP_ADDRESS_ID)
UPDATE ORDER_IP_ADDRESS SET {0} WHERE ORDER_IP_ADDRESS_ID = {1}
--#58 UpdateGenoAgeingDays: sets {0} (a SET list of the ageing limits) on the ageing days of genealogy node {1} in project {2}
UPDATE ORDER_GENO_AGEING_DAYS SET {0} WHERE GENO_KEY = {1} AND ORDER_ID = {2}
--#17@CMeeting.GetRoleBasedMeetingMail GetRoleBasedMeetingMail GET_MINUTES_BODY: the minutes {1} (ids, comma separated) of meeting {0}, the minutes table of the reminder (as MEETING #7@CMeeting.GetMeetingMail gives it to the meeting mails)
SELECT MINUTES_ID, TITLE, DESCRIPTION AS MINUTES, DUE_DATE FROM MEETING_MINUTES WHERE MEETING_ID = {0} AND MINUTES_ID IN ({1}) ORDER BY MINUTES_ID
--#30164@CWorkBreakdownStructure.GetResourceLoadingDetails GetResourceLoadingDetails (TB_GetResourceLoadingDetails, RES_LOADING_HDR): a role (BOOKING_MODE 0) or resource (1) booking of a task with its hours and spread settings ({0} booking id; as WSA_WI_WBS #271)
SELECT * FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, TASK_ID, GROUP_ID::text AS RESOURCE_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_GROUP_BOOKING
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, 1, TASK_ID, LOGIN_NAME, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#30163@CWorkBreakdownStructure.GetResourceLoadingDetails GetResourceLoadingList (GetResourceLoadingListExport): the role (BOOKING_MODE 0) and resource (1) bookings of a task, each as #30164 gives one ({0} TASK_ID)
SELECT * FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, TASK_ID, GROUP_ID::text AS RESOURCE_ID, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_GROUP_BOOKING
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, 1, TASK_ID, LOGIN_NAME, PLAN_START_DATE, PLAN_FINISH_DATE, FORECAST_START_DATE, FORECAST_FINISH_DATE, ACTIVITY_ID, DISCIPLINE_CODE, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION, EARNED_DURATION, ETC_DURATION, DISTRIBUTION, LOADING_TYPE, DISTRIBUTION_MODE, ALPHA_VALUE, BETA_VALUE, WEEK, MONTH_END, DISTRIBUTION_DATE, EARNED_PERCENTAGE, DISTRIBUTION_INTERVAL, BETA_DISTRIBUTION_TYPE FROM WBS_TASK_RESOURCE_BOOKING) B WHERE B.TASK_ID = {0} ORDER BY B.BOOKING_MODE, B.BOOKING_ID
--#9@CWorkBreakdownStructure.GetResourceLoadingDetails GetResourceLoadingDetails (TB_GetResourceLoadingDistribution, DISTRIBUTION_DTL): the hours of a booking of a task spread over dates ({0} booking id; as TASK #1@CWorkBreakdownStructure.BetaDistributeResDetails)
SELECT * FROM (SELECT WBS_TASK_GROUP_BOOKING_ID AS BOOKING_ID, GROUP_DISTRIBUTION_ID AS DISTRIBUTION_ID, SL_NO, DISTRIBUTION_DATE, BUDGETED_DURATION, FORECAST_DURATION FROM WBS_TASK_GROUP_BOOKING_DISTRIBUTION
UNION ALL SELECT WBS_TASK_RESOURCE_BOOKING_ID, RESOURCE_DISTRIBUTION_ID, SL_NO, DISTRIBUTION_DATE, BUDGETED_DURATION, FORECAST_DURATION FROM WBS_TASK_RESOURCE_BOOKING_DISTRIBUTION) D WHERE D.BOOKING_ID = {0} ORDER BY D.SL_NO
--#2007@CCertificateOfPayment.ManageCOP ManageCOP: removes the attachment of certificate {0} that is object {1} of object type {2}
DELETE FROM COP_ATTACHMENTS WHERE COP_ID = {0} AND OBJECT_ID = {1} AND OBJECT_TYPE = {2}
--#1002@CCertificateOfPayment.ManageCOP ManageCOP: the attachment of certificate {1} that is object {2} of object type {3} takes the SET list {0} (its description)
UPDATE COP_ATTACHMENTS SET {0} WHERE COP_ID = {1} AND OBJECT_ID = {2} AND OBJECT_TYPE = {3}
--#2011@CCertificateOfPayment.ManageCOP ManageCOP: removes the object {1} of object type {2} that certificate {0} certifies
DELETE FROM COP_OBJECTS WHERE COP_ID = {0} AND OBJECT_ID = {1} AND OBJECT_TYPE = {2}
--#1006@CCertificateOfPayment.ManageCOP ManageCOP: the object {2} of object type {3} that certificate {1} certifies takes the SET list {0} (its certifying amount)
UPDATE COP_OBJECTS SET {0} WHERE COP_ID = {1} AND OBJECT_ID = {2} AND OBJECT_TYPE = {3}
--#2008@CCertificateOfPayment.ManageCOP ManageCOP: removes the certified commitment line (COP_ITEMS) {0}
DELETE FROM COP_ITEMS WHERE COP_ITEM_ID = {0}
--#1003@CCertificateOfPayment.ManageCOP ManageCOP: the certified commitment line (COP_ITEMS) {1} takes the SET list {0} (its quantities)
UPDATE COP_ITEMS SET {0} WHERE COP_ITEM_ID = {1}
--#2009@CCertificateOfPayment.ManageCOP ManageCOP: removes the other payment item {0} of a certificate
DELETE FROM COP_OTHER_PAYMENT_ITEMS WHERE COP_OTHER_PAYMENT_ITEM_ID = {0}
--#1004@CCertificateOfPayment.ManageCOP ManageCOP: the other payment item {1} of a certificate takes the SET list {0}
UPDATE COP_OTHER_PAYMENT_ITEMS SET {0} WHERE COP_OTHER_PAYMENT_ITEM_ID = {1}
--#2010@CCertificateOfPayment.ManageCOP ManageCOP: removes the bank instrument {0} of a certificate
DELETE FROM COP_BANK_INSTRUMENT_DTL WHERE COP_BANK_INSTRUMENT_DTL_ID = {0}
--#1005@CCertificateOfPayment.ManageCOP ManageCOP: the bank instrument {1} of a certificate takes the SET list {0}
UPDATE COP_BANK_INSTRUMENT_DTL SET {0} WHERE COP_BANK_INSTRUMENT_DTL_ID = {1}
--#3@CWorkflow.ValidateAutoSend ValidateAutoSend: whether the stage of routing {1} of run {0} routes on by itself (its team stage's AUTO_ROUTE, 0 when not set)
SELECT A.AUTO_ROUTE FROM (SELECT isnull(T.AUTO_ROUTE, 0) AS AUTO_ROUTE FROM WF_RUN_STAGE_STATUS S JOIN WF_RUN R ON R.RUN_ID = S.RUN_ID
    JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = S.STAGE_ID WHERE S.RUN_ID = {0} AND S.ROUTING_ID = {1}) A
--#11@CProjects.RemoveNonProjectResources REMOVE_ORDER_RESOURCE_WITH_LOGIN_FIELD_CHECK (IsProjectResource): how many of the users {0} (quoted login names, comma separated) are resources of project {1}; the caller compares it with the count it gave
SELECT COUNT(DISTINCT LOGIN_NAME) AS RESOURCE_COUNT FROM ORDER_RESOURCES WHERE ORDER_ID = {1} AND LOGIN_NAME IN ({0})
--#22@CTender.IsTenderAdministrativeUser ProcessTenderReminderNotification: the vendors due the tender submission reminder mail (UpdateTenderSettings' "Tender submission reminder mail"): on tenders whose settings ask for it (REMINDER_MAIL_REQUIRED 1) and whose bid submission date, at the latest revision, is today or at most REMINDER_MAIL_DAYS days away, the vendors not left unselected, submitted or declined (VENDOR_STATUS 0/6/15, Tender.VendorStatus NotSelected/Submitted/Rejected) and not reminded yet (REMINDER_MAIL_STATUS, set by #1007), with the vendor's default user
SELECT V.TENDER_ID, V.ORIGIN_ID, O.DEFAULT_USER_ID AS USER_ID FROM TENDER_VENDORS V
INNER JOIN TENDER_SETTINGS S ON S.TENDER_ID = V.TENDER_ID INNER JOIN ORIGIN O ON O.ORIGIN_ID = V.ORIGIN_ID
INNER JOIN TENDER_DTL T ON T.TENDER_ID = V.TENDER_ID AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = V.TENDER_ID)
WHERE S.REMINDER_MAIL_REQUIRED = 1 AND O.DEFAULT_USER_ID IS NOT NULL AND T.BID_SUBMISSION_DATE::date - CURRENT_DATE BETWEEN 0 AND S.REMINDER_MAIL_DAYS
AND coalesce(V.VENDOR_STATUS, 0) NOT IN (0, 6, 15) AND coalesce(V.REMINDER_MAIL_STATUS, 0) <> 1 ORDER BY V.TENDER_ID, V.ORIGIN_ID
--#1007@CTender.IsTenderAdministrativeUser ProcessTenderReminderNotification: the vendor row of origin {2} on tender {1} takes the SET list {0} (REMINDER_MAIL_STATUS 1, reminded)
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#9@CDocument.ReplaceScanCopy IsUserRevisionExits: how many revisions of document {0} (the current one, DOC_INFO, and the older ones kept in DOC_INFO_REV) carry user revision {1}
SELECT count(*) AS CNT FROM (SELECT USER_REV_NO_VALUE FROM DOC_INFO WHERE IDOC_ID = {0} UNION ALL SELECT USER_REV_NO_VALUE FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND IS_DELETED = 0) R WHERE R.USER_REV_NO_VALUE = '{1}'
--#15@CTender.AddRecommendationAttachment ValidateRemoveRecommendation: the status of tender {0} (its latest revision), whose recommendation is to be removed
SELECT T.TENDER_STATUS FROM TENDER_DTL T WHERE T.TENDER_ID = {0} AND T.INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = T.TENDER_ID)
--#79@CTender.AddRecommendationAttachment RemoveRecommendation: the tender and the vendor (origin) of recommendation {0}
SELECT R.TENDER_ID, R.ORIGIN_ID FROM TENDER_RECOMMENDATION R WHERE R.RECOMMENDATION_ID = {0}
--#2017@CTender.AddRecommendationAttachment RemoveRecommendation: recommendation {0} is removed (run with the vendor's and the tender's status changes; its audit entry is logged after them)
DELETE FROM TENDER_RECOMMENDATION WHERE RECOMMENDATION_ID = {0}
--#1007@CTender.AddRecommendationAttachment RemoveRecommendation (Procurement.ChangeVendorStatus): the vendor row of origin {2} on tender {1} takes the SET list {0} (VENDOR_STATUS ReSolicitation)
UPDATE TENDER_VENDORS SET {0} WHERE TENDER_ID = {1} AND ORIGIN_ID = {2}
--#1021@CTender.AddRecommendationAttachment RemoveRecommendation (Procurement.UpdateStatusReSolicitation): tender {0}, its recommendation removed, is put out again: its latest revision takes Tender.TenderStatus.Re_bid (8), from which PublishTender publishes it
UPDATE TENDER_DTL SET TENDER_STATUS = 8 WHERE TENDER_ID = {0} AND INT_REV_NO = (SELECT max(R.INT_REV_NO) FROM TENDER_DTL R WHERE R.TENDER_ID = {0})
--#9@CWorkBreakdownStructure.GetUnCompletedTaskForReschedule UpdateRemainingDuration (UpdateTaskRemainingDurationFromWBSId): before a reschedule, each task of WBS {0} keeps as REMAINING_DURATION the share of its budgeted duration its progress has not done (RescheduleUnCompletedTasks takes budget less remaining as the days worked)
UPDATE WBS_DETAILS SET REMAINING_DURATION = coalesce(BUDGETED_DURATION, 0) * (100 - coalesce(PERCENT_COMPLETED, 0)) / 100 WHERE WBS_ID = {0}
--#9@CWorkBreakdownStructure.GetNextId GetWBSUsers: the header of WBS {0} with its project (the caller keeps ORDER_ID with FilterFields: a project's WBS reads #30016/#30015)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, H.STATUS, H.WBS_REVNO, H.REMARKS FROM WBS_HEADER H) W WHERE W.WBS_ID = {0}
--#30016@CWorkBreakdownStructure.GetNextId GetWBSUsers (GetOrderWBSTask), read back as WBS_USERS: the users of project WBS {0} with their WBS permission and name
SELECT U.WBS_ID, H.ORDER_ID, U.LOGIN_NAME, M.USER_NAME, U.WBS_PERMISSION, U.LAST_EDITED_BY, U.LAST_EDITED_ON
FROM WBS_USERS U JOIN WBS_HEADER H ON H.WBS_ID = U.WBS_ID LEFT JOIN USER_MSTR M ON upper(M.LOGIN_NAME) = upper(U.LOGIN_NAME) WHERE U.WBS_ID = {0} ORDER BY U.LOGIN_NAME
--#30015@CWorkBreakdownStructure.GetNextId GetWBSUsers (GetOrderSecurityDetails), batched after #30016: the rights users hold on the project of WBS {0} (OBJECT_USER_SECURITY, object type 490, Objects.PROJECT)
SELECT S.* FROM OBJECT_USER_SECURITY S JOIN WBS_HEADER H ON H.ORDER_ID = S.OBJECT_ID WHERE S.OBJECT_TYPE = 490 AND H.WBS_ID = {0}
--#30072 GET_CUST_CLASS_LST: the characteristic classes, whose names ManageCustomCharClassObjectLink logs for the classes it linked or took off (it picks them by CLASS_ID)
SELECT CLASS_ID, CLASS_NAME FROM CUSTOM_CLASS_MSTR
--#92@CWorkBreakdownStructure.RemoveTask RemoveTask: task {0} and the tasks under it at any depth, the deepest first and task {0} last, with the columns the caller reads (PARENT_ID, TASK_ID, TASK_REVNO, WBS_REVNO, WBS_ID, the task's last run RUN_ID, DOC_NO, CLIENT_DOC_NO, VENDOR_DOC_NO)
WITH RECURSIVE T AS (SELECT D.TASK_ID, D.PARENT_ID, D.WBS_ID, 0 AS DEPTH FROM WBS_DETAILS D WHERE D.TASK_ID = {0} UNION ALL SELECT C.TASK_ID, C.PARENT_ID, C.WBS_ID, T.DEPTH + 1 FROM WBS_DETAILS C JOIN T ON C.PARENT_ID = T.TASK_ID AND C.WBS_ID = T.WBS_ID)
SELECT D.PARENT_ID, D.TASK_ID, D.TASK_REVNO, H.WBS_REVNO, D.WBS_ID, (SELECT max(R.RUN_ID) FROM WF_RUN R WHERE R.OBJECT_ID = D.TASK_ID AND R.OBJECT_TYPE = 'TSK') AS RUN_ID, D.DOC_NO, D.CLIENT_DOC_NO, D.VENDOR_DOC_NO, D.TASK_NAME
FROM T JOIN WBS_DETAILS D ON D.TASK_ID = T.TASK_ID LEFT JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID ORDER BY T.DEPTH DESC, D.SLNO DESC
--#315@CWorkBreakdownStructure.RemoveTask RemoveTask: the files related to task {0} (WBS_TASK_RELATED_FILES), read before the batch takes the links away, so that their files are deleted after it
SELECT FILE_ID FROM WBS_TASK_RELATED_FILES WHERE TASK_ID = {0} AND FILE_ID IS NOT NULL
--#2011@CWorkBreakdownStructure.RemoveTask RemoveTask: the spread of the role bookings of task {0}
DELETE FROM WBS_TASK_GROUP_BOOKING_DISTRIBUTION WHERE WBS_TASK_GROUP_BOOKING_ID IN (SELECT WBS_TASK_GROUP_BOOKING_ID FROM WBS_TASK_GROUP_BOOKING WHERE TASK_ID = {0})
--#2012@CWorkBreakdownStructure.RemoveTask RemoveTask: the links of task {0} to its predecessors, and, with {1} 1, the links that name it as a predecessor
DELETE FROM TASK_LINKED_WBS_DTL WHERE TASK_ID = {0} OR ({1} = 1 AND PRE_TASK_ID = {0})
--#2007@CWorkBreakdownStructure.RemoveTask RemoveTask: the spread of the resource bookings of task {0}
DELETE FROM WBS_TASK_RESOURCE_BOOKING_DISTRIBUTION WHERE WBS_TASK_RESOURCE_BOOKING_ID IN (SELECT WBS_TASK_RESOURCE_BOOKING_ID FROM WBS_TASK_RESOURCE_BOOKING WHERE TASK_ID = {0})
--#2047@CWorkBreakdownStructure.RemoveTask RemoveTask: the role bookings of task {0}
DELETE FROM WBS_TASK_GROUP_BOOKING WHERE TASK_ID = {0}
--#2046@CWorkBreakdownStructure.RemoveTask RemoveTask: the resource bookings of task {0}
DELETE FROM WBS_TASK_RESOURCE_BOOKING WHERE TASK_ID = {0}
--#2006@CWorkBreakdownStructure.RemoveTask RemoveTask: the actual effort of task {0} by role
DELETE FROM WBS_TASK_GROUP_ACTUAL WHERE TASK_ID = {0}
--#2014@CWorkBreakdownStructure.RemoveTask RemoveTask: the actual effort of task {0} by resource
DELETE FROM WBS_TASK_RESOURCE_ACTUAL WHERE TASK_ID = {0}
--#2030@CWorkBreakdownStructure.RemoveTask RemoveTask: the durations of the resources of task {0}
DELETE FROM WBS_TASK_RESOURCE_DUR WHERE TASK_ID = {0}
--#2031@CWorkBreakdownStructure.RemoveTask RemoveTask: the attribute details of the rules of task {0}
DELETE FROM WBS_TASK_RULES_DTL WHERE TASK_ID = {0}
--#2032@CWorkBreakdownStructure.RemoveTask RemoveTask: the list values of the custom rules of task {0}
DELETE FROM WBS_TASK_RULE_CUSTOM_LOV_DTLS WHERE TASK_ID = {0}
--#2024@CWorkBreakdownStructure.RemoveTask RemoveTask: the custom rules of task {0}
DELETE FROM WBS_TASK_RULE_CUSTOM_DTLS WHERE TASK_ID = {0}
--#2023@CWorkBreakdownStructure.RemoveTask RemoveTask: the notifications of the rules of task {0}
DELETE FROM WBS_TASK_RULE_NOTIFICATION WHERE TASK_ID = {0}
--#2027@CWorkBreakdownStructure.RemoveTask RemoveTask: the date criteria of the rules of task {0}
DELETE FROM WBS_RULE_DATE_CRITERIA WHERE TASK_ID = {0}
--#2034@CWorkBreakdownStructure.RemoveTask RemoveTask: the rule sets of task {0}
DELETE FROM WBS_TASK_RULE_SET WHERE TASK_ID = {0}
--#2033@CWorkBreakdownStructure.RemoveTask RemoveTask: the progress balances of task {0}
DELETE FROM WBS_TASK_BALANCE WHERE TASK_ID = {0}
--#2041@CWorkBreakdownStructure.RemoveTask RemoveTask: the rules of task {0}
DELETE FROM WBS_TASK_RULES WHERE TASK_ID = {0}
--#2051@CWorkBreakdownStructure.RemoveTask RemoveTask: the correspondence of task {0}
DELETE FROM TASK_CORRESPONDENCE WHERE TASK_ID = {0}
--#2052@CWorkBreakdownStructure.RemoveTask RemoveTask: the event log of task {0}
DELETE FROM WBS_TASK_EVENT_LOG WHERE TASK_ID = {0}
--#2053@CWorkBreakdownStructure.RemoveTask RemoveTask: the users given access to task {0}
DELETE FROM WBS_TASK_USERS WHERE TASK_ID = {0}
--#2065@CWorkBreakdownStructure.RemoveTask RemoveTask: the objects (documents) linked to task {0}
DELETE FROM WBS_OBJECTS WHERE TASK_ID = {0}
--#1003@CWorkBreakdownStructure.RemoveTask RemoveTask: task {1} takes the SET list {0} (who removes it, and when), kept with the row by #3012
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#3012@CWorkBreakdownStructure.RemoveTask RemoveTask: the row of task {1} is kept in WBS_DETAILS_DEL at revision {0} of its WBS, as RemoveWBS keeps a header in WBS_HEADER_DEL
INSERT INTO WBS_DETAILS_DEL (TASK_ID, WBS_ID, WBS_REVNO, TASK_REVNO, PARENT_ID, SLNO, TASK_NAME, LAST_EDITED_BY, LAST_EDITED_ON) SELECT TASK_ID, WBS_ID, {0}, TASK_REVNO, PARENT_ID, SLNO, TASK_NAME, LAST_EDITED_BY, LAST_EDITED_ON FROM WBS_DETAILS WHERE TASK_ID = {1}
--#2013@CWorkBreakdownStructure.RemoveTask RemoveTask: the workflow runs of task {0} (WF_RUN of its id and type TSK, the last one flushed first by Workflow Remove) with the rows that name them, dependents first: their held routings, routing history and its kept copy, the copies of their stage statuses, resources and CC users that the flush kept (SaveOldRoutingDetails), their stage statuses, stages, resources and CC users, their operation logs and lock; then task {0} itself. Routing comments (MESSAGE_CONTENT_MASTER) stay: #175 gives one text to every routing that writes it
DELETE FROM WF_RUN_HELD WHERE ROUTING_ID IN (SELECT ROUTING_ID FROM WF_RUN_STAGE_STATUS WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK')); DELETE FROM WF_RUN_ROUTING_HISTORY_REV WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'); DELETE FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK');
DELETE FROM WF_RUN_STAGE_STATUS_PRES WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'); DELETE FROM WF_RUN_STAGE_RES_LIST_PRES WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'); DELETE FROM WF_RUN_STAGE_CC_RES_LIST_PRES WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK');
DELETE FROM WF_RUN_STAGE_STATUS WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'); DELETE FROM WF_RUN_STAGES WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'); DELETE FROM WF_RUN_STAGE_RES_LIST WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'); DELETE FROM WF_RUN_STAGE_CC_RES_LIST WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK');
DELETE FROM WF_OPERATION_LOG WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'); DELETE FROM OPERATION_LOG WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'); DELETE FROM WF_RUN_LOCK WHERE RUN_ID IN (SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK');
DELETE FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TSK'; DELETE FROM WBS_DETAILS WHERE TASK_ID = {0}
--#1022@CWorkBreakdownStructure.RemoveTask RemoveTask: the parent task {1} of a removed task takes the SET list {0} (back to not started, no progress or actual dates)
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#1061@CWorkBreakdownStructure.RemoveTask RemoveTask: the tasks of WBS {0} after the removed task's place {1} move up one place
UPDATE WBS_DETAILS SET SLNO = SLNO - 1 WHERE WBS_ID = {0} AND SLNO > {1}
--#30057@CWorkBreakdownStructure.GetUnCompletedTaskForReschedule GetUnCompletedTaskForReschedule: the tasks of WBS {0} as RescheduleUnCompletedTasks walks them, a row for each predecessor link (PRE_TASK_ID, TYPE, LAG, ELAG; IS_INACTIVE of the predecessor; a task with none once with PRE_TASK_ID empty), with the columns the caller reads, as #3@CWorkBreakdownStructure.GetMaxEarlyFinishParents gives them to UpdateCriticalPath; a finished task (actual finish or 100 percent) comes marked with the run's process code {1}, so its actual dates serve as its early dates, the others with an empty PROCESS_CODE to be scheduled from the reschedule date {2}; of the tasks under way, those whose finish ({3}: zero-progress tasks, read by the caller itself) has not passed by {2} come when {4} is 1, those whose finish has passed when {5} is 1
SELECT D.TASK_ID, D.WBS_ID, L.PRE_TASK_ID, L.TYPE, L.LAG, L.ELAG, P.IS_INACTIVE, D.IS_SUMMARY, D.BUDGETED_DURATION, D.REMAINING_DURATION, D.PERCENT_COMPLETED, D.TASK_CALENDAR_ID, D.ACT_START_DATE, D.ACT_FINISH_DATE,
D.FORECAST_START_DATE, D.FORECAST_FINISH_DATE, D.CONSTRAINT_TYPE, D.CONSTRAINT_DATE,
CASE WHEN D.ACT_FINISH_DATE IS NOT NULL OR coalesce(D.PERCENT_COMPLETED, 0) >= 100 THEN '{1}' ELSE '' END AS PROCESS_CODE
FROM WBS_DETAILS D LEFT JOIN TASK_LINKED_WBS_DTL L ON L.TASK_ID = D.TASK_ID LEFT JOIN WBS_DETAILS P ON P.TASK_ID = L.PRE_TASK_ID
WHERE D.WBS_ID = {0} AND (D.ACT_FINISH_DATE IS NOT NULL OR coalesce(D.PERCENT_COMPLETED, 0) >= 100 OR coalesce(D.PERCENT_COMPLETED, 0) = 0
    OR ({4} = 1 AND coalesce(D.FORECAST_FINISH_DATE, D.PLAN_FINISH_DATE, '{2}'::timestamp) >= '{2}'::timestamp)
    OR ({5} = 1 AND coalesce(D.FORECAST_FINISH_DATE, D.PLAN_FINISH_DATE, '{2}'::timestamp) < '{2}'::timestamp))
ORDER BY D.SLNO, D.TASK_ID
--#83@CTimeSheet.ValidateTimeRequest ValidateTimeRequest: origin {1} is one of project {0}'s time-log origins, those its booking codes are linked to (ORDER_TIMELOG_BOOKINGCODE_ORIGIN, ManageTimeSheetBookingCodeLink); no row: not of the project
SELECT O.ORIGIN_ID FROM ORDER_TIMELOG_BOOKINGCODE B JOIN ORDER_TIMELOG_BOOKINGCODE_ORIGIN O ON O.BOOKING_CODE_ID = B.BOOKING_CODE_ID WHERE B.ORDER_ID = {0} AND O.ORIGIN_ID = {1} LIMIT 1
--#87@CTimeSheet.ValidateTimeRequest ValidateTimeRequest: a row when origin {1} is an absence origin of project {0} (its booking codes link it to no activity) and the project has time requests with an activity, not rejected or cancelled, between {2} and {3}
SELECT R.REQUEST_ID FROM TSHT_REQUEST R WHERE R.ORDER_ID = '{0}' AND coalesce(R.ACTIVITY_ID, '') NOT IN ('', '0', '-1') AND coalesce(R.STATUS, 0) NOT IN (3, 5)
    AND R.START_TIME < '{3}'::timestamp AND R.END_TIME > '{2}'::timestamp
    AND NOT EXISTS (SELECT 1 FROM ORDER_TIMELOG_BOOKINGCODE B JOIN ORDER_TIMELOG_BOOKINGCODE_ORIGIN O ON O.BOOKING_CODE_ID = B.BOOKING_CODE_ID
        JOIN ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL A ON A.BOOKING_CODE_ORIGIN_ID = O.BOOKING_CODE_ORIGIN_ID WHERE B.ORDER_ID = {0} AND O.ORIGIN_ID = {1})
LIMIT 1
--#97@CTimeSheet.ValidateTimeRequest ValidateTimeRequest: as CNT, the time requests of user {2} on project {0} other than request {8}, not rejected or cancelled, and his time logs there, whose times overlap {3} to {4} (times are kept as entered, on the client's clock)
SELECT (SELECT COUNT(*) FROM TSHT_REQUEST R WHERE R.USER_ID = {2} AND R.ORDER_ID = '{0}' AND R.REQUEST_ID <> {8} AND coalesce(R.STATUS, 0) NOT IN (3, 5)
        AND R.START_TIME < '{4}'::timestamp AND R.END_TIME > '{3}'::timestamp)
    + (SELECT COUNT(*) FROM TSHT_TIME_LOGS T JOIN USER_MSTR U ON U.LOGIN_NAME = T.LOGIN_NAME WHERE U.USER_ID = {2} AND T.ORDER_ID = {0}
        AND T.START_TIME < '{4}'::timestamp AND T.END_TIME > '{3}'::timestamp) AS CNT
--#30217@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_TYPES_ALL): transmittal type {1} comes off project {0} with its set-up (mail templates, Xchange origins, lifecycle statuses, distribution users and groups) and all its rows, the group-wise ones too; the project's lifecycle statuses and Xchange incoming type no longer name it
DELETE FROM ORDER_TRANS_TYPE_MAIL_TMPL WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}';
DELETE FROM ORDER_TRANS_TYPE_XCHANGE_ORIGIN WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}';
DELETE FROM ORDER_TRANSMITTAL_TYPES_LCS WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}';
DELETE FROM ORDER_TRANS_DISTRIBUTION WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}';
DELETE FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}';
UPDATE ORDER_LCS SET TRANS_TYPE_CODE = NULL WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}';
UPDATE ORDER_MASTER SET XCHANGE_INCOMING_TRANS_TYPE_CODE = NULL WHERE ORDER_ID = {0} AND XCHANGE_INCOMING_TRANS_TYPE_CODE = '{1}';
DELETE FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}'
--#30216@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_DOCS_BLKS): the numbering blocks reserved for transmittal type {1} on project {0}
DELETE FROM ORDER_TRANS_AUTO_GEN_VALUES WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}'
--#30215@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_DOCS): the documents of the transmittals of type {1} of project {0}: the log of those detached, their client details and the document rows
DELETE FROM TRANS_DOC_DET_DEL WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}');
DELETE FROM TRANSMITTAL_DETAILS WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}');
DELETE FROM TRANS_DOC_DET WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}')
--#4@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_DOC_REFERENCE): what names a transmittal of type {1} of project {0}: a document sent with it is marked as sent with the latest transmittal still holding it (none when no other does, as DetachTransmittalDocs does, DOCUMENT #1027), a review package made for it no longer names it
UPDATE DOC_INFO SET TRANS_ID = (SELECT max(D.TRANS_ID) FROM TRANS_DOC_DET D WHERE D.IDOC_ID = DOC_INFO.IDOC_ID) WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}');
UPDATE PACKAGE_HDR SET TRANS_ID = NULL WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}')
--#5@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_FILES): the files of the transmittals of type {1} of project {0}: distribution option files, attachments and acknowledgement attachments
DELETE FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}');
DELETE FROM TRANSMITTAL_ATTACHMENT WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}');
DELETE FROM TRANS_ACK_ATTACHMENT WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}')
--#28@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_DOC_MARKUP): no table here holds markups of a transmittal (DOC_MARKUPS are the document's, which stays); the nearest rows, the kinds of document each transmittal of type {1} of project {0} distributes, go
DELETE FROM DISTRIBUTION_OPTION_TRANSMITTAL WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}')
--#29@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_DOC_RESERVE): no table here reserves documents for a transmittal (the type's numbering blocks go with #30216); the rows that keep each transmittal of type {1} of project {0} for Xchange origins (TRANS_ORIGIN) go
DELETE FROM TRANS_ORIGIN WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}')
--#8@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_RELEASE_HISTORY): the log (creation, release, acknowledgement...) of the transmittals of type {1} of project {0}
DELETE FROM TRANSMITTAL_OPERATION_LOG WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}')
--#9@CProjects.ManageTranstype ManageTranstype (IU_DEL_ORDER_TRANSMITTAL_DOC_SEAL): no table here holds seals; the last of the transmittal deletes takes the recipients of the transmittals of type {1} of project {0}, then the transmittals, after the rows that name them
DELETE FROM TRANS_TO_CC_DL_DET WHERE TRANS_ID IN (SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}');
DELETE FROM TRANSMITTAL_MST WHERE PROJECT_ID = {0} AND TRANS_TYPE_CODE = '{1}'
