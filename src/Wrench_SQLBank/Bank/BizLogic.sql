--#3 GetLoginDetailsQry: the open session of a login id
SELECT LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, LOGIN_TIME, LAST_ACCESS_TIME
FROM LOGIN_DETAILS
WHERE LOGIN_ID = {0} AND LOGOUT_TIME IS NULL
--#6 GetUpdateLoginDetailLogoutQry: closes a session
UPDATE LOGIN_DETAILS SET LOGOUT_TIME = getdate(), LOGIN_STATUS = 0 WHERE LOGIN_ID = {0}
--#7 GetUserCodeFromLoginName: the user of a login name
SELECT USER_ID, USER_NAME, LANGUAGE FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0}) AND isnull(IS_DELETED, 0) = 0
--#10 ReleaseUsedLicenceQry: frees the licence seat of a session
DELETE FROM USED_LICENSE WHERE LOGIN_ID = {0}
--#1 a WBS with the dates, status and progress mode of its project ({0} WBS_ID)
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
--#20 HasOrgPrivilege: the rights a user holds on an object type, no object id ({0} login, {1} object type)
SELECT S.* FROM ORG_USER_SECURITY S WHERE upper(S.LOGIN_NAME) = upper({0}) AND S.OBJECT_TYPE = {1}
--#15 WithOrgPrivilege: the rights a user holds on an object type through the groups he is in ({0} login, {1} object type)
SELECT S.* FROM ORG_GROUP_SECURITY S INNER JOIN USERS_IN_GROUP G ON G.GROUP_CODE = S.GROUP_ID
WHERE upper(G.LOGIN_NAME) = upper({0}) AND S.OBJECT_TYPE = {1}
--#51 RemoveGenoAgeingDays: drops the ageing days of genealogy node {0} in project {1}
DELETE FROM ORDER_GENO_AGEING_DAYS WHERE GENO_KEY = {0} AND ORDER_ID = {1}
--#3@CPart.5 ValidateUpdatePart: the part ({0}) at its latest internal revision
SELECT * FROM PART_MASTER WHERE PART_ID = {0} ORDER BY INT_REV_NO DESC LIMIT 1
--#16@CCustomProperties.11 CheckMandatoryCustomProperties: the mandatory custom characteristics (CHAR_LIST: 5,7,9) of an object type ({0}); {1}: the module key of the object
SELECT coalesce(string_agg(DISTINCT CC.CHAR_ID::text, ','), '') AS CHAR_LIST
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID
WHERE L.OBJ_TYPE = {0} AND CC.IS_MANDATORY = 1 AND CC.IS_OBSOLETE = 0
--#35@CPart.15 GetPartRevisionHistory PART_RevDetails: the revisions of a part ({0}) from revision {1} on, the kept ones and the current one
SELECT PART_ID, INT_REV_NO, REV_NO_INDEX, PART_NO, PART_DESC, PART_STATUS, REV_COMMENTS, REVISED_BY, REVISED_ON, APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON
FROM (SELECT PART_ID, INT_REV_NO, REV_NO_INDEX, PART_NO, PART_DESC, PART_STATUS, REV_COMMENTS, REVISED_BY, REVISED_ON, APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON
      FROM PART_MASTER_REV WHERE PART_ID = {0}
      UNION ALL
      SELECT PART_ID, INT_REV_NO, REV_NO_INDEX, PART_NO, PART_DESC, PART_STATUS, NULL, NULL, NULL, APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON
      FROM PART_MASTER WHERE PART_ID = {0}) R
WHERE INT_REV_NO >= {1} ORDER BY INT_REV_NO
--#36@CPart.15 GetPartRevisionHistory PART_RevDocDetails: the documents attached to a part ({0}) ({1}: the revision the history starts at)
SELECT PD.PART_ID, PD.IDOC_ID, PD.INT_REV_NO_DOC, PD.LINK_TYPE, D.DOC_NO, D.DOC_DESCRIPTION, PD.LAST_EDITED_BY, PD.LAST_EDITED_ON
FROM PART_DOCUMENTS PD LEFT JOIN DOC_INFO D ON D.IDOC_ID = PD.IDOC_ID WHERE PD.PART_ID = {0} ORDER BY PD.IDOC_ID
--#3@CGenealogy.11 ValidateSaveGenealogySettings: the genealogy level ({0}) whose settings are saved
SELECT GENO_KEY, OBJECT, LEVEL_CODE, PARENT_GENO_KEY FROM GENEALOGY WHERE GENO_KEY = {0}
--#8@CGenealogy.11 ValidateSaveGenealogySettings: the settings row of a genealogy level ({1}) in the settings table of its object ({0})
SELECT * FROM {0} WHERE GENO_KEY = {1}
