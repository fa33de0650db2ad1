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
--#1@CWorkBreakdownStructure.42 a WBS with the dates, status and progress mode of its project ({0} WBS_ID; STATUS is the project's, which ManageTask checks for a blocked order)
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
--#9301 HasLevelPrivilege: the rights a user holds at a security level on its related record ({0} login, {1} object type, {2} related id, {3} level): a module's (level 10) from every module he holds, each module naming its own fields; a genealogy node's (level 5) from the node, then its parents, nearest first; a master item's (9) from the item; a workflow's (32, {2} a run of it) from the stages of the run's team whose resource he is
WITH RECURSIVE NODES (GENO_KEY, DEPTH) AS (SELECT {2}::int, 0 UNION ALL SELECT G.PARENT_GENO_KEY, N.DEPTH + 1 FROM GENEALOGY G JOIN NODES N ON G.GENO_KEY = N.GENO_KEY WHERE {3}::int = 5 AND G.PARENT_GENO_KEY IS NOT NULL AND N.DEPTH < 100)
SELECT S.* FROM SECURITY_RIGHTS S LEFT JOIN NODES N ON N.GENO_KEY = S.RELATED_ID
WHERE S.SECURITY_LEVEL = {3}::int
AND ((S.SECURITY_LEVEL = 10 OR (S.SECURITY_LEVEL <> 32 AND N.GENO_KEY IS NOT NULL)) AND upper(S.LOGIN_NAME) = upper({0}::text)
     OR S.SECURITY_LEVEL = 32 AND EXISTS (SELECT 1 FROM WF_RUN_STAGES R JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID JOIN WF_TEAM_RES_DET D ON D.WF_TEAM_ID = T.WF_TEAM_ID
             WHERE R.RUN_ID = {2}::int AND D.STAGE_ID = S.STAGE_ID AND upper(D.LOGIN_NAME) = upper({0}::text)
             AND (S.WF_TEAM_ID = T.WF_TEAM_ID OR S.WF_TEAM_ID IS NULL AND S.RELATED_ID = T.WF_ID)))
ORDER BY N.DEPTH
--#9302 WithLevelPrivilege: the same rights held by the user or through the groups he is in
WITH RECURSIVE NODES (GENO_KEY, DEPTH) AS (SELECT {2}::int, 0 UNION ALL SELECT G.PARENT_GENO_KEY, N.DEPTH + 1 FROM GENEALOGY G JOIN NODES N ON G.GENO_KEY = N.GENO_KEY WHERE {3}::int = 5 AND G.PARENT_GENO_KEY IS NOT NULL AND N.DEPTH < 100)
SELECT S.* FROM SECURITY_RIGHTS S LEFT JOIN NODES N ON N.GENO_KEY = S.RELATED_ID
WHERE S.SECURITY_LEVEL = {3}::int
AND ((S.SECURITY_LEVEL = 10 OR (S.SECURITY_LEVEL <> 32 AND N.GENO_KEY IS NOT NULL))
     AND (upper(S.LOGIN_NAME) = upper({0}::text) OR S.GROUP_ID IN (SELECT G.GROUP_CODE FROM USERS_IN_GROUP G WHERE upper(G.LOGIN_NAME) = upper({0}::text)))
     OR S.SECURITY_LEVEL = 32 AND EXISTS (SELECT 1 FROM WF_RUN_STAGES R JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID JOIN WF_TEAM_RES_DET D ON D.WF_TEAM_ID = T.WF_TEAM_ID
             WHERE R.RUN_ID = {2}::int AND D.STAGE_ID = S.STAGE_ID AND upper(D.LOGIN_NAME) = upper({0}::text)
             AND (S.WF_TEAM_ID = T.WF_TEAM_ID OR S.WF_TEAM_ID IS NULL AND S.RELATED_ID = T.WF_ID)))
ORDER BY N.DEPTH
--#1@CWorkBreakdownStructure a WBS with its own status and lock and the dates, calendar and progress settings of its project ({0} WBS_ID; CWorkBreakdownStructure.101 reads STATUS, .132 CALENDAR_ID and START_DATE)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, H.STATUS, H.WBS_REVNO, H.IS_LOCKED, H.LOCKED_BY, O.START_DATE, O.END_DATE, O.CALENDAR_ID,
                      O.IS_PACKAGE_BASED_PROGRESS, O.CALC_PROGRESS_BASED_ON
               FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
--#1@CProjects the project (order) row ({0} ORDER_ID; CProjects.44/.45/.61 keep the columns they read with FilterFields)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#1@CDocument a document with the number of its project and the document settings of its genealogy node ({0} IDOC_ID; CDocument.20/.62/.93/UndoCheckOut keep the columns they read with FilterFields)
SELECT * FROM (SELECT D.*, O.ORDER_NO, L.DEF_GENO_KEY_COMMENT, L.ADD_AS_RELEASED
               FROM DOC_INFO D LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = D.ORDER_ID LEFT JOIN DP_LEVEL_DOC L ON L.GENO_KEY = D.GENO_KEY) DOC
WHERE DOC.IDOC_ID = {0}
--#1@CRequestForInformation an RFI with its project, status and coordinator ({0} RFI_ID)
SELECT RFI_ID, ORDER_ID, RFI_STATUS, RFI_COORDINATOR FROM RFI_HDR WHERE RFI_ID = {0}
--#1@CWorkflow the object and workflow team of a workflow run ({0} RUN_ID)
SELECT RUN_ID, OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID FROM WF_RUN WHERE RUN_ID = {0}
--#1@CCustomProperties the definition of a custom property field for an object type at a genealogy node or user group ({0} field name, {1} object type, {2} genealogy key or group id)
SELECT * FROM (SELECT C.CHAR_ID, C.CHAR_NAME, C.FIELD_NAME, C.DATA_TYPE, C.FIELD_SIZE, C.DECIMAL_SIZE, CC.IS_MANDATORY, C.LOV_TYPE, C.DEFAULT_VALUE, C.TABLE_ID,
                      CC.CLASS_ID, CC.IS_OBSOLETE, CC.MULTIPLE_LOV, L.OBJ_TYPE_ID, L.OBJ_TYPE, L.IS_MODIFIED
               FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = CC.CHAR_ID) P
WHERE upper(P.FIELD_NAME) = upper({0}) AND P.OBJ_TYPE = {1} AND P.OBJ_TYPE_ID = {2}
--#3@CPart.5 the stored row of a part ({0} PART_ID; ValidateUpdatePart keeps PART_ID, PART_NO, INT_REV_NO, PART_STATUS, PLANT_ID, GENO_KEY)
SELECT * FROM PART_MASTER WHERE PART_ID = {0}
--#3@CGenealogy.11 a genealogy level ({0} GENO_KEY; the file-link check reads OBJECT)
SELECT * FROM GENEALOGY WHERE GENO_KEY = {0}
--#15@CProjects.44 the status of the WBS of a project that is to be completed ({0} ORDER_ID; 2 marks the WBS for completion)
SELECT WBS_ID, STATUS AS WBS_STATUS FROM WBS_HEADER WHERE ORDER_ID = {0}
--#16@CCustomProperties.11 the fields of the custom properties of an object type at a genealogy node, as one list ({0} object type, {1} genealogy key)
SELECT string_agg(C.FIELD_NAME, ',' ORDER BY C.CHAR_ID) AS CHAR_LIST
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = CC.CHAR_ID
WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1}
--#20@CCustomProperties.8 the list values an object revision already holds for a custom property ({0} object id, {1} revision, {2} object type, {3} CHAR_ID)
SELECT OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, CHAR_ID, LOV_ID, CHAR_VALUE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES
WHERE OBJECT_ID = {0} AND OBJECT_REV_NO = {1} AND OBJECT_TYPE = {2} AND CHAR_ID = {3}
--#9301 HasLevelPrivilege: the rights a user holds at a security level on its related record ({0} login, {1} object type, {2} related id, {3} level): a module's (level 10) from every module he holds, each module naming its own fields; a genealogy node's (level 5) from the node, then its parents, nearest first
WITH RECURSIVE NODES (GENO_KEY, DEPTH) AS (SELECT {2}::int, 0 UNION ALL SELECT G.PARENT_GENO_KEY, N.DEPTH + 1 FROM GENEALOGY G JOIN NODES N ON G.GENO_KEY = N.GENO_KEY WHERE {3}::int = 5 AND G.PARENT_GENO_KEY IS NOT NULL AND N.DEPTH < 100)
SELECT S.* FROM SECURITY_RIGHTS S LEFT JOIN NODES N ON N.GENO_KEY = S.RELATED_ID
WHERE S.SECURITY_LEVEL = {3}::int AND upper(S.LOGIN_NAME) = upper({0}::text) AND (S.SECURITY_LEVEL = 10 OR N.GENO_KEY IS NOT NULL)
ORDER BY N.DEPTH
--#9302 WithLevelPrivilege: the same rights held by the user or through the groups he is in; at the workflow level (32) the rights of the stages of workflow {2} whose resource the user is
WITH RECURSIVE NODES (GENO_KEY, DEPTH) AS (SELECT {2}::int, 0 UNION ALL SELECT G.PARENT_GENO_KEY, N.DEPTH + 1 FROM GENEALOGY G JOIN NODES N ON G.GENO_KEY = N.GENO_KEY WHERE {3}::int = 5 AND G.PARENT_GENO_KEY IS NOT NULL AND N.DEPTH < 100)
SELECT S.* FROM SECURITY_RIGHTS S LEFT JOIN NODES N ON N.GENO_KEY = S.RELATED_ID
WHERE S.SECURITY_LEVEL = {3}::int AND (S.SECURITY_LEVEL = 10 OR N.GENO_KEY IS NOT NULL)
AND (upper(S.LOGIN_NAME) = upper({0}::text) OR S.GROUP_ID IN (SELECT G.GROUP_CODE FROM USERS_IN_GROUP G WHERE upper(G.LOGIN_NAME) = upper({0}::text))
     OR (S.SECURITY_LEVEL = 32 AND EXISTS (SELECT 1 FROM WF_TEAM_RES_DET D JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = D.WF_TEAM_ID
             WHERE T.WF_ID = S.RELATED_ID AND D.STAGE_ID = S.STAGE_ID AND upper(D.LOGIN_NAME) = upper({0}::text))))
ORDER BY N.DEPTH
--#2091@CProjects.18 the list values of the custom-property details of rules that are removed ({0} RULE_ID list)
DELETE FROM ORDER_RULE_CUSTOM_LOV_DTLS WHERE CUSTOM_RULE_ID IN (SELECT CUSTOM_RULE_ID FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID IN ({0}))
--#2090@CProjects.18 the custom-property details of rules that are removed ({0} RULE_ID list)
DELETE FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID IN ({0})
--#2049@CProjects.18 the attribute details, user groups and date criteria of a rule that is removed ({0} RULE_ID)
DELETE FROM ORDER_RULE_DTLS WHERE RULE_ID = {0}; DELETE FROM ORDER_RULE_ACCESS_USER_GROUP WHERE RULE_ID = {0}; DELETE FROM ORDER_RULE_DATE_CRITERIA_DTL WHERE RULE_ID = {0}
--#2048@CProjects.18 removes a rule ({0} RULE_ID)
DELETE FROM ORDER_RULE WHERE RULE_ID = {0}
--#2053@CProjects.18 removes an attribute detail of a rule ({0} RULE_ID, {1} ATTRIBUTE_ID)
DELETE FROM ORDER_RULE_DTLS WHERE RULE_ID = {0} AND ATTRIBUTE_ID = {1}
--#2093@CProjects.18 the list values of a custom-property detail of a rule ({0} CHAR_ID, {1} CLASS_ID, {2} OBJECT_TYPE, {3} RULE_ID)
DELETE FROM ORDER_RULE_CUSTOM_LOV_DTLS WHERE CUSTOM_RULE_ID IN (SELECT CUSTOM_RULE_ID FROM ORDER_RULE_CUSTOM_DTLS WHERE CHAR_ID = {0} AND CLASS_ID = {1} AND OBJECT_TYPE = {2} AND RULE_ID = {3})
--#2092@CProjects.18 removes a custom-property detail of a rule ({0} CHAR_ID, {1} CLASS_ID, {2} OBJECT_TYPE, {3} RULE_ID)
DELETE FROM ORDER_RULE_CUSTOM_DTLS WHERE CHAR_ID = {0} AND CLASS_ID = {1} AND OBJECT_TYPE = {2} AND RULE_ID = {3}
--#60@CProjects.18 the serial number the next rule of a rule set takes ({0} RULE_SET_ID; SL_NO is read; no row when the rule set does not exist)
SELECT coalesce((SELECT max(R.SL_NO) FROM ORDER_RULE R WHERE R.RULE_SET_ID = S.RULE_SET_ID), 0) + 1 AS SL_NO FROM ORDER_RULE_SET_MSTR S WHERE S.RULE_SET_ID = {0}
--#1015@CProjects.18 changes a rule ({0} SET list, {1} RULE_ID)
UPDATE ORDER_RULE SET {0} WHERE RULE_ID = {1}
--#62@CProjects.18 a rule ({0} RULE_ID; SL_NO and RULE_SET_ID are read)
SELECT * FROM ORDER_RULE WHERE RULE_ID = {0}
--#1018@CProjects.18 changes an attribute detail of a rule ({0} SET list, {1} RULE_ID, {2} ATTRIBUTE_ID)
UPDATE ORDER_RULE_DTLS SET {0} WHERE RULE_ID = {1} AND ATTRIBUTE_ID = {2}
--#252@CProjects.18 how many attribute and custom-property details decide a rule's actual date ({0} RULE_ID; CNT becomes ACT_DATE_MODE)
SELECT (SELECT count(*) FROM ORDER_RULE_DTLS WHERE RULE_ID = {0}) + (SELECT count(*) FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID = {0}) AS CNT
