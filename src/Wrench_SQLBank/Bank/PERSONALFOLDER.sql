--#20186 ClearPersonalFolderStructureUserCache: drops the cached folder structure of users ({0}: 5,7,9)
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN ({0})
--#1 ANCESTORS / GET_PERSONAL_FOLDER: a folder ({0}; empty for a top-level folder) and the folders under it, the folder itself first
WITH RECURSIVE F AS (SELECT PF.*, 0 AS DEPTH FROM PERSONAL_FOLDER PF WHERE PF.FOLDER_ID = NULLIF('{0}', '')::integer
    UNION ALL SELECT C.*, F.DEPTH + 1 FROM PERSONAL_FOLDER C JOIN F ON C.PARENT_FOLDER_ID = F.FOLDER_ID)
SELECT * FROM F ORDER BY DEPTH, FOLDER_ID
--#2 GET_PARENT_FOLDER_DETAILS: whether a folder ({0}; empty for a top-level folder) is published (EXIST: the number of users, groups and projects it is published to)
SELECT (SELECT count(*) FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE FOLDER_ID = NULLIF('{0}', '')::integer)
     + (SELECT count(*) FROM PERSONAL_FOLDER_PUBLISHED_GROUP WHERE FOLDER_ID = NULLIF('{0}', '')::integer)
     + (SELECT count(*) FROM PERSONAL_FOLDER_PUBLISHED_ORDER WHERE FOLDER_ID = NULLIF('{0}', '')::integer) AS EXIST
--#18 SQLValidateCreatePersonalFolder: the folder ({0}) a new folder is added to
SELECT FOLDER_ID, OBJECT_TYPE, OBJECT_SUB_TYPE FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0}
--#19 SQLValidateUserParentFolder: the folder ({0}) when the user ({1}) owns it or may manage it where it is published to the user or a group of the user
SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND (CREATED_USER_ID = {1}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {1} AND CAN_MANAGE = 1)
    OR FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {1} AND PG.CAN_MANAGE = 1))
--#1035 GetNextId of CPersonalFolder: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#3@CPersonalFolder.PersonalFolderCreate PUBLISH_GROUP: the groups a folder ({0}) is published to
SELECT GROUP_CODE, CAN_MANAGE FROM PERSONAL_FOLDER_PUBLISHED_GROUP WHERE FOLDER_ID = {0}
--#4@CPersonalFolder.PersonalFolderCreate PUBLISH_ORDER: the projects a folder ({0}) is published to
SELECT ORDER_ID FROM PERSONAL_FOLDER_PUBLISHED_ORDER WHERE FOLDER_ID = {0}
--#5@CPersonalFolder.PersonalFolderCreate PUBLISH_ORDER_USERS: the project origins a folder ({0}) is published to
SELECT ORDER_ID, ORIGIN_ID FROM PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN WHERE FOLDER_ID = {0}
--#6@CPersonalFolder.PersonalFolderCreate PUBLISH_USER: the users a folder ({0}) is published to
SELECT USER_ID, CAN_MANAGE FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE FOLDER_ID = {0}
--#5@CPersonalFolder.ValidateUpdatePersonalFolder ValidateUpdatePersonalFolder: the folder ({0}) when the user ({1}) owns it or may manage it where it is published to the user or a group of the user
SELECT FOLDER_ID, CREATED_USER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND (CREATED_USER_ID = {1}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {1} AND CAN_MANAGE = 1)
    OR FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {1} AND PG.CAN_MANAGE = 1))
--#12@CPersonalFolder.ValidateUpdatePersonalFolder ValidateUpdatePersonalFolder: the rule criteria stored for a folder ({0})
SELECT PF_CRITERIA_ID FROM PERSONAL_FOLDER_CRITERIA WHERE FOLDER_ID = {0} ORDER BY PF_CRITERIA_ID
--#3 IS_DEFAULT_FOLDER: the folder ({0}) when it is a top-level folder of the user ({1})
SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND PARENT_FOLDER_ID IS NULL AND CREATED_USER_ID = {1}
--#4 REMOVE_PERSONAL_FOLDER: a folder ({0}) with the rows that publish, hide and give it custom value lists
WITH U AS (DELETE FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE FOLDER_ID = {0}), G AS (DELETE FROM PERSONAL_FOLDER_PUBLISHED_GROUP WHERE FOLDER_ID = {0}),
     O AS (DELETE FROM PERSONAL_FOLDER_PUBLISHED_ORDER WHERE FOLDER_ID = {0}), R AS (DELETE FROM PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN WHERE FOLDER_ID = {0}),
     H AS (DELETE FROM PERSONAL_FOLDER_HIDDEN WHERE FOLDER_ID = {0}), L AS (DELETE FROM PERSONAL_FOLDER_CUSTOM_CHAR_LOV WHERE FOLDER_ID = {0})
DELETE FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0}
--#5 REMOVE_PERSONAL_FOLDER_CACHE_COUNT: the cached structures (with their counts) of the users who have a folder ({0}) cached; they are read afresh
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN (SELECT USER_ID FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID = {0})
--#6 REMOVE_PERSONAL_FOLDER_CACHE_PF_MA_ASSOCIATE: the cached structures of the users who have a folder ({0}) cached with its linked objects
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN (SELECT USER_ID FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID = {0})
--#7 REMOVE_PERSONAL_FOLDER_CACHE_PF_RULE_ASSOCIATE: the cached structures of the users who have a folder ({0}) cached with its rules
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN (SELECT USER_ID FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID = {0})
--#8 REMOVE_PERSONAL_FOLDER_COUNT: the cached structures (with their counts) of the users who have a folder ({0}) cached
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN (SELECT USER_ID FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID = {0})
--#9 REMOVE_PERSONAL_FOLDER_MAIL_ITEM_CACHE: the cached structures of the users who have a mail folder ({0}) cached
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN (SELECT USER_ID FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID = {0})
--#10 REMOVE_PERSONAL_FOLDER_MAIL_ITEM_COUNT: the cached structures (with their mail counts) of the users who have a folder ({0}) cached
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN (SELECT USER_ID FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID = {0})
--#11 REMOVE_PERSONAL_FOLDER_PF_MA_ASSOCIATE: the objects linked by hand to a folder ({0})
DELETE FROM PERSONAL_FOLDER_OBJECTS WHERE FOLDER_ID = {0}
--#12 REMOVE_PERSONAL_FOLDER_RULE_ASSOCIATE: the rule criteria of a folder ({0})
DELETE FROM PERSONAL_FOLDER_CRITERIA WHERE FOLDER_ID = {0}
--#13 REMOVE_PERSONAL_FOLDER_STRUCTURE_CACHE: a folder ({0}) in the cached structures of users
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID = {0}
--#14 RETRIEVE_PERSONAL_FOLDER_ACCOUNT_ASSOCIATION: the folder ({0}) when the user ({1}) owns it or may manage it where it is published to the user or a group of the user
SELECT FOLDER_ID, CREATED_USER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND (CREATED_USER_ID = {1}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {1} AND CAN_MANAGE = 1)
    OR FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {1} AND PG.CAN_MANAGE = 1))
--#15 RETRIEVE_PERSONAL_FOLDER_COUNT: the folder ({0}) with the number of folders under it
SELECT PF.FOLDER_ID, (SELECT count(*) FROM PERSONAL_FOLDER C WHERE C.PARENT_FOLDER_ID = PF.FOLDER_ID) AS CHILD_COUNT FROM PERSONAL_FOLDER PF WHERE PF.FOLDER_ID = {0}
--#16 UPDATE_CACHE_STRUCTURE_HEADER: the cached structures of the users who have a renamed folder ({0}) cached; they are read afresh
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN (SELECT USER_ID FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID = {0})
--#17 UPDATE_PERSONAL_FOLDER_HEADER: sets the columns given ({1}: COL = value, ...) of a folder ({0})
UPDATE PERSONAL_FOLDER SET {1} WHERE FOLDER_ID = {0}
--#20187 ClearPersonalFolderStructureCache: the cached structures of the users who have any of the folders ({0}: 5,7,9) cached; they are read afresh
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN (SELECT USER_ID FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID IN ({0}))
--#8@CPersonalFolder_PersonalFolderCopy FOLDER_INFO: the header of a folder ({0}) that is copied
SELECT FOLDER_ID, PARENT_FOLDER_ID, FOLDER_NAME, OBJECT_TYPE, OBJECT_SUB_TYPE, VIEW_MODE, RULE_EXTERNAL, RULE_INTERNAL, SYS_CRITERIA_ID, CUST_CRITERIA_ID, COUNT_REQURIED
FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0}
--#10@CPersonalFolder_PersonalFolderCopy PARENT_CHILD_INFO: the folders under the folder ({0}) a copy goes to (their names must not clash)
SELECT FOLDER_ID, FOLDER_NAME FROM PERSONAL_FOLDER WHERE PARENT_FOLDER_ID = {0}
--#12@CPersonalFolder_PersonalFolderCopy the rule criteria of a folder ({0}) that is copied
SELECT SL_NO, PROPERTY_ID, PROPERTY_VALUE, OPERATOR, CONDITION1, CONDITION2, CONDITION3, PROPERTY_TYPE, PROPERTY_KEY_VALUE
FROM PERSONAL_FOLDER_CRITERIA WHERE FOLDER_ID = {0} ORDER BY SL_NO, PF_CRITERIA_ID
--#13@CPersonalFolder_PersonalFolderCopy the objects linked by hand to a folder ({0}) that is copied, with the folder's object type
SELECT PO.OBJECT_ID, PF.OBJECT_TYPE FROM PERSONAL_FOLDER_OBJECTS PO JOIN PERSONAL_FOLDER PF ON PF.FOLDER_ID = PO.FOLDER_ID WHERE PO.FOLDER_ID = {0}
--#15@CPersonalFolder_PersonalFolderCopy the custom characteristic value lists of a folder ({0}) that is copied
SELECT LOV_ID FROM PERSONAL_FOLDER_CUSTOM_CHAR_LOV WHERE FOLDER_ID = {0}
--#122 PersonalFolderCopy: the condition that leaves out the folders ({0}: 5,7,9) the caller excludes from a copy
 AND FOLDER_ID NOT IN ({0})
--#121 PersonalFolderCopy FOLDER_CHILD_INFO: a folder ({0}) and the folders under it, parents before their children ({1}: a further condition on FOLDER_ID)
WITH RECURSIVE F AS (SELECT FOLDER_ID, PARENT_FOLDER_ID, 0 AS DEPTH FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0}
    UNION ALL SELECT C.FOLDER_ID, C.PARENT_FOLDER_ID, F.DEPTH + 1 FROM PERSONAL_FOLDER C JOIN F ON C.PARENT_FOLDER_ID = F.FOLDER_ID
    WHERE C.FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE true {1}))
SELECT FOLDER_ID, PARENT_FOLDER_ID FROM F ORDER BY DEPTH, FOLDER_ID
--#1015 PersonalFolderCopy: sets the columns given ({1}: COL = value, ...) of the folders made by a bulk operation ({0})
UPDATE PERSONAL_FOLDER SET {1} WHERE BULK_OPERATION_ID = {0}
--#2025 PersonalFolderCopy: the mark of a copy in progress of a folder ({1}) under a parent ({0}) by a user ({2})
DELETE FROM PERSONAL_FOLDER_COPY_LOG WHERE PARENT_FOLDER_ID = {0} AND FOLDER_ID = {1} AND USER_ID = {2}
--#1@CPersonalFolder.ValidateCopyPersonalFolder GetDeletedEntriesForObject: a copy in progress of a folder ({1}) under a parent ({0}) by a user ({2}), the latest first
SELECT FOLDER_ID, PARENT_FOLDER_ID, USER_ID, CREATED_ON FROM PERSONAL_FOLDER_COPY_LOG
WHERE PARENT_FOLDER_ID = {0} AND FOLDER_ID = {1} AND USER_ID = {2} ORDER BY CREATED_ON DESC
--#2@CPersonalFolder.ValidateCopyPersonalFolder GetFileFolders: the kind of a folder ({0})
SELECT FOLDER_ID, OBJECT_TYPE, OBJECT_SUB_TYPE FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0}
--#3@CPersonalFolder.ValidateCopyPersonalFolder GetFolderFolders: the folders under a folder ({0})
SELECT FOLDER_ID, FOLDER_NAME FROM PERSONAL_FOLDER WHERE PARENT_FOLDER_ID = {0}
--#4@CPersonalFolder.ValidateCopyPersonalFolder GetPersonalFolderHeader: a folder ({0}) when the user ({1}) owns it or it is published to the user or a group of the user
SELECT FOLDER_ID, FOLDER_NAME, OBJECT_TYPE, OBJECT_SUB_TYPE FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND (CREATED_USER_ID = {1}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {1})
    OR FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {1}))
--#5@CPersonalFolder.ValidatePersonalFolderUnHide PERSONAL_FOLDER_UNHIDE_VALIDATE: a folder ({1}) the user ({0}) has hidden
SELECT FOLDER_ID, USER_ID FROM PERSONAL_FOLDER_HIDDEN WHERE USER_ID = {0} AND FOLDER_ID = {1}
--#2@CPersonalFolder.PersonalFolderUnHide PERSONAL_FOLDER_HIDDEN_DELETE: shows again a folder ({0}) the user ({1}) has hidden
DELETE FROM PERSONAL_FOLDER_HIDDEN WHERE FOLDER_ID = {0} AND USER_ID = {1}
--#1004 PersonalFoldePublish: sets the columns given ({0}: COL = value, ...) of a folder ({1}) published to a user ({2})
UPDATE PERSONAL_FOLDER_PUBLISHED_USER SET {0} WHERE FOLDER_ID = {1} AND USER_ID = {2}
--#1005 PersonalFoldePublish: sets the columns given ({0}) of a folder ({1}) published to a group ({2})
UPDATE PERSONAL_FOLDER_PUBLISHED_GROUP SET {0} WHERE FOLDER_ID = {1} AND GROUP_CODE = {2}
--#1006 PersonalFoldePublish: sets the columns given ({0}) of a folder ({1}) published to a project ({2})
UPDATE PERSONAL_FOLDER_PUBLISHED_ORDER SET {0} WHERE FOLDER_ID = {1} AND ORDER_ID = {2}
--#1007 PersonalFoldePublish: sets the columns given ({0}) of a folder ({1}) published to an origin ({3}) of a project ({2})
UPDATE PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN SET {0} WHERE FOLDER_ID = {1} AND ORDER_ID = {2} AND ORIGIN_ID = {3}
--#20188 GetParentFolderAccessUserDtls: the users of a group ({0}) a folder is published to
SELECT DISTINCT USER_ID FROM USER_GROUP WHERE GROUP_CODE = {0}
--#20190 GetPFDocumentSecurityDetail: the users of the team of a project ({0}) a folder is published to
SELECT DISTINCT U.USER_ID FROM ORDER_RESOURCES R JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE R.ORDER_ID = {0}
--#1@CPersonalFolder.ValidateUnPublishPersonalFolder PersonalFolderGetLoginName: the owner of a folder ({0}) when it is the user ({1})
SELECT PF.FOLDER_ID, U.LOGIN_NAME FROM PERSONAL_FOLDER PF JOIN USER_MSTR U ON U.USER_ID = PF.CREATED_USER_ID WHERE PF.FOLDER_ID = {0} AND PF.CREATED_USER_ID = {1}
--#4001 PersonalFolderUnPublish DELETE_FOLDER: a folder ({0}) published to a user ({1})
DELETE FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE FOLDER_ID = {0} AND USER_ID = {1}
--#4002 PersonalFolderUnPublish DELETE_CHILD_FOLDER: a folder ({0}) published to a group ({1})
DELETE FROM PERSONAL_FOLDER_PUBLISHED_GROUP WHERE FOLDER_ID = {0} AND GROUP_CODE = {1}
--#4003 PersonalFolderUnPublish DELETE_DC: a folder ({0}) published to a project ({1})
DELETE FROM PERSONAL_FOLDER_PUBLISHED_ORDER WHERE FOLDER_ID = {0} AND ORDER_ID = {1}
--#4004 PersonalFolderUnPublish DELETE_DC_DOCUMENT_CATEGORY: a folder ({0}) published to the origins of a project ({1})
DELETE FROM PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN WHERE FOLDER_ID = {0} AND ORDER_ID = {1}
--#4005 PersonalFolderUnPublish DELETE_INDIVIDUAL_DC: a folder ({0}) published to one origin ({2}) of a project ({1})
DELETE FROM PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN WHERE FOLDER_ID = {0} AND ORDER_ID = {1} AND ORIGIN_ID = {2}
--#20191 GetPFInfopodSecurityDetail: the users of an origin ({0}) a folder is published to
SELECT DISTINCT U.USER_ID FROM USER_MSTR U WHERE U.ORIGIN_ID = {0}
--#2@CPersonalFolder.ValidatePublishPersonalFolder GetPersonalFolderForUser: the folder ({0}) when the user ({1}) may manage it: his own, or published to him or a group of his for managing
SELECT FOLDER_ID, FOLDER_NAME, OBJECT_TYPE, OBJECT_SUB_TYPE FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND (CREATED_USER_ID = {1}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {1} AND CAN_MANAGE = 1)
    OR FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {1} AND PG.CAN_MANAGE = 1))
--#30121@CPersonalFolder.ValidateExtentPersonalFolderRule PFPTD_ID_VALIDATION: the rule criteria of a folder ({0}) whose rules are extended to the folders under it
SELECT FOLDER_ID, PF_CRITERIA_ID FROM PERSONAL_FOLDER_CRITERIA WHERE FOLDER_ID = {0}
--#30120@CPersonalFolder.ValidateExtentPersonalFolderRule PERSONAL_FOLDER_ID_VALIDATION: the folder ({0}) when the user ({1}) may manage it: his own, or published to him or a group of his for managing
SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND (CREATED_USER_ID = {1}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {1} AND CAN_MANAGE = 1)
    OR FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {1} AND PG.CAN_MANAGE = 1))
--#30119@CPersonalFolder.ValidateExtentPersonalFolderRule ExtentPersonalFolderRule: the rule criteria ({1}: 5,7,9) of a folder ({0}) that are extended to the folders under it
SELECT PF_CRITERIA_ID, PROPERTY_ID, OPERATOR, PROPERTY_TYPE, PROPERTY_VALUE FROM PERSONAL_FOLDER_CRITERIA
WHERE FOLDER_ID = {0} AND PF_CRITERIA_ID = ANY (string_to_array(NULLIF('{1}', ''), ',')::integer[])
--#30119@CPersonalFolder.ExtentPersonalFolderRule ExtentPersonalFolderRule: a rule criterion ({1}) of a folder ({0}) whose value is extended to the folders under it
SELECT PF_CRITERIA_ID, PROPERTY_ID, OPERATOR, PROPERTY_TYPE, PROPERTY_VALUE FROM PERSONAL_FOLDER_CRITERIA WHERE FOLDER_ID = {0} AND PF_CRITERIA_ID = {1}
--#30122@CPersonalFolder.ExtentPersonalFolderRule PersonalFolderResultDataTypeGroup: the rule criteria of the folders under a folder ({0})
WITH RECURSIVE F AS (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE PARENT_FOLDER_ID = {0}
    UNION ALL SELECT C.FOLDER_ID FROM PERSONAL_FOLDER C JOIN F ON C.PARENT_FOLDER_ID = F.FOLDER_ID)
SELECT PC.FOLDER_ID, PC.PF_CRITERIA_ID, PC.PROPERTY_ID, PC.OPERATOR, PC.PROPERTY_TYPE, PC.PROPERTY_VALUE FROM PERSONAL_FOLDER_CRITERIA PC JOIN F ON F.FOLDER_ID = PC.FOLDER_ID
ORDER BY PC.FOLDER_ID, PC.PF_CRITERIA_ID
--#103 GetPersonalFolderCriteria: the properties a folder rule can test: the custom characteristics of the classes linked to each object type (PROPERTY_TYPE 2)
SELECT CH.CHAR_ID AS PROPERTY_ID, CH.FIELD_NAME AS PROPERTY_NAME, CH.CHAR_NAME AS DESCRIPTION, CH.CHAR_NAME AS DISPLAY_FIELD_NAME, CH.DATA_TYPE, CH.LOV_TYPE,
       2 AS PROPERTY_TYPE, 1 AS PROPERTY_USAGE, L.OBJ_TYPE AS OBJECT_TYPE
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0 JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID
--#17@CPersonalFolder.GetPersonalFolderCriteria GetPersonalFolderCriteria PERSONAL_FOLDER_CRITERIA: the properties ({1}: their source) of an object type ({0}, or its custom-field type {2}) used as {6}, narrowed by {3}; {4}/{5}: the description and display columns of the user's language
SELECT DISTINCT PROPERTY_INFO.PROPERTY_ID, PROPERTY_INFO.PROPERTY_NAME, PROPERTY_INFO.{4} AS DESCRIPTION, PROPERTY_INFO.{5} AS DISPLAY_FIELD_NAME,
       PROPERTY_INFO.DATA_TYPE, PROPERTY_INFO.LOV_TYPE, PROPERTY_INFO.PROPERTY_TYPE, PROPERTY_INFO.PROPERTY_USAGE
FROM (SELECT * FROM ({1}) P WHERE P.OBJECT_TYPE IN ({0}, {2}) AND P.PROPERTY_USAGE IN ({6})) PROPERTY_INFO {3}
ORDER BY PROPERTY_INFO.PROPERTY_ID
--#18@CPersonalFolder.GetPersonalFolderCriteria GetPersonalFolderCriteria PERSONAL_FOLDER_CRITERIA_LOV: the value lists of the custom characteristics of an object type ({0}); {1}: the value column of the user's language
SELECT DISTINCT LM.CHAR_ID AS PROPERTY_ID, LM.LOV_ID, LM.{1} AS LOV_VALUE, LM.LOV_DESCRIPTION
FROM CUSTOM_LOV_MSTR LM JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = LM.CHAR_ID JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID
WHERE L.OBJ_TYPE = {0} ORDER BY LM.CHAR_ID, LM.LOV_ID
--#19@CPersonalFolder.GetPersonalFolderCriteria PERSONAL_FOLDER_SYSTEM_RULES: the system rules of an object type ({0}) and sub-type ({1}: a condition); {2}: the name column of the user's language
SELECT SYS_CRITERIA_ID, OBJECT_TYPE, OBJECT_SUB_TYPE, {2} AS SYS_CRITERIA_NAME, IS_VISIBLE FROM PERSONAL_FOLDER_SYS_CRITERIA WHERE OBJECT_TYPE = {0} {1} ORDER BY SYS_CRITERIA_ID
--#110 GetPersonalFolderCriteria PERSONAL_FOLDER_CUSTOM_RULES: the custom rules of an object type ({0}) and sub-type ({1}: a condition)
SELECT CUST_CRITERIA_ID, OBJECT_TYPE, OBJECT_SUB_TYPE, CUST_CRITERIA_NAME, IS_VISIBLE FROM PERSONAL_FOLDER_CUSTOM_CRITERIA WHERE OBJECT_TYPE = {0} {1} ORDER BY CUST_CRITERIA_ID
--#20192 GetPersonalFolderInfo PERSONAL_FOLDER_INFO: the folders that meet a condition ({0}: " AND ...", empty for all)
SELECT PF.FOLDER_ID, PF.PARENT_FOLDER_ID, PF.FOLDER_NAME, PF.FOLDER_STRING, PF.LEVEL_NUMBER, PF.OBJECT_TYPE, PF.OBJECT_SUB_TYPE, PF.VIEW_MODE,
       PF.SYS_CRITERIA_ID, PF.CUST_CRITERIA_ID, PF.COUNT_REQURIED, PF.CREATED_USER_ID, PF.CREATED_ON
FROM PERSONAL_FOLDER PF WHERE true {0} ORDER BY PF.LEVEL_NUMBER, PF.FOLDER_STRING
--#30177@CPersonalFolder.ValidateMangePersonalFolderRule GetPersonalFolderPropertiesByCriteria: the properties ({1}: 5,7,9) a folder rule of an object type ({0}) tests; {2}: the description column of the user's language
SELECT CH.CHAR_ID AS PROPERTY_ID, CH.FIELD_NAME AS PROPERTY_NAME, CH.CHAR_NAME AS {2}, CH.DATA_TYPE, CH.LOV_TYPE, 2 AS PROPERTY_TYPE
FROM CUSTOM_CHAR_MSTR CH WHERE CH.CHAR_ID IN ({1})
  AND CH.CHAR_ID IN (SELECT CC.CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR CC JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0})
--#30201 GET_PERSONAL_FOLDER: a folder ({0}) and the folders under it, the folder itself first (the user ({1}) when given is not compared)
WITH RECURSIVE F AS (SELECT PF.*, 0 AS DEPTH FROM PERSONAL_FOLDER PF WHERE PF.FOLDER_ID = {0}
    UNION ALL SELECT C.*, F.DEPTH + 1 FROM PERSONAL_FOLDER C JOIN F ON C.PARENT_FOLDER_ID = F.FOLDER_ID)
SELECT * FROM F ORDER BY DEPTH, FOLDER_ID
--#30176@CPersonalFolder.ValidateMangePersonalFolderRule GetPersonalFolderCriteria: the folder ({0}) whose rules are validated
SELECT FOLDER_ID, OBJECT_TYPE, OBJECT_SUB_TYPE, VIEW_MODE, SYS_CRITERIA_ID, CUST_CRITERIA_ID, RULE_INTERNAL FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0}
