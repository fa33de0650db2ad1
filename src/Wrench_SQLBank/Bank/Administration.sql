--#19 the custom property fields shown at a display level, comma separated ({0} level)
SELECT string_agg(CHAR_FIELD, ',') AS CHAR_LIST FROM CUSTOM_CLASS_CHAR_MSTR WHERE DISPLAY_LEVEL = {0}
--#45 the custom property values of documents shown at a display level ({0} level, {1} document ids)
SELECT V.OBJECT_ID AS IDOC_ID, C.CHAR_FIELD, V.CHAR_VALUE, V.LOV_ID FROM CUSTOM_OBJECT_CHAR_LOV_VALUES V JOIN CUSTOM_CLASS_CHAR_MSTR C ON C.CHAR_ID = V.CHAR_ID
WHERE V.OBJECT_TYPE = 0 AND V.OBJECT_ID IN ({1}) AND C.DISPLAY_LEVEL = {0}
--#6@CGenealogy GET_DATA_PRIVILEGE_FOR_OBJ_TYPE: the settings of an object type's genealogy levels (kept as the settings of object type 10, genealogy levels, with the object type as sub type) and where each is stored ({0} 1: every setting, {1} object type, {2} comparison, {3} setting id)
SELECT CONFIG_ID, LINK_CONFIG_ID, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE FROM CONFIG_MSTR WHERE OBJECT_TYPE = 10 AND OBJECT_SUB_TYPE = {1} AND CONFIG_ID {2} {3} ORDER BY CONFIG_ID
--#2@CGenealogy GET_CONFIG_ATTRIBUTES: the stored settings of a level in one settings table ({0} table, {1} key column, {2} level key)
SELECT * FROM {0} WHERE {1} = {2}
--#3@CGenealogy GET_CONFIG_IN_USE_LIST: inheriting from the parent, the level itself, with its count of rows in the data-privilege table ({0} GENO_KEY, {1} key column, {2} data-privilege table)
SELECT G.GENO_KEY, (SELECT COUNT(*) FROM {2} D WHERE D.{1} = G.GENO_KEY) AS D_CNT FROM GENEALOGY G WHERE G.GENO_KEY = {0}
--#4@CGenealogy GET_CONFIG_IN_USE_LIST_OPTION2: extending to children, every level under the level, with its count of rows in the data-privilege table ({0} GENO_KEY, {1} data-privilege table)
WITH RECURSIVE C AS (SELECT GENO_KEY FROM GENEALOGY WHERE PARENT_GENO_KEY = {0} UNION ALL SELECT G.GENO_KEY FROM GENEALOGY G JOIN C ON G.PARENT_GENO_KEY = C.GENO_KEY)
SELECT C.GENO_KEY, (SELECT COUNT(*) FROM {1} D WHERE D.GENO_KEY = C.GENO_KEY) AS D_CNT FROM C
--#9@CGenealogy INHERIT_FROM_PARENT_OPTION2: extending to children, the keys of every level under the level ({0} GENO_KEY, {1} data-privilege table)
WITH RECURSIVE C AS (SELECT GENO_KEY FROM GENEALOGY WHERE PARENT_GENO_KEY = {0} UNION ALL SELECT G.GENO_KEY FROM GENEALOGY G JOIN C ON G.PARENT_GENO_KEY = C.GENO_KEY)
SELECT C.GENO_KEY FROM C
--#5@CGenealogy GET_CONFIG_IN_USE_LIST_OPTION3: applying to the same code, the levels of the object type with the level code, with their count of rows in the data-privilege table ({0} object type, {1} level code, {2} data-privilege table)
SELECT G.GENO_KEY, (SELECT COUNT(*) FROM {2} D WHERE D.GENO_KEY = G.GENO_KEY) AS D_CNT FROM GENEALOGY G WHERE G.OBJECT = {0} AND G.LEVEL_CODE = '{1}'
--#12@CGenealogy UPDATE_CONFIG_VALUES: the target levels' row of the data-privilege table takes the source level's values ({0} target levels, {1} SET list reading the source row D, {2} table, {3} its columns, {4} key column, {5} source level, {6} the level)
UPDATE {2} SET {1} FROM (SELECT {3} FROM {2} WHERE {4} = {5}) D WHERE {2}.{4} IN (SELECT T.GENO_KEY FROM ({0}) T) AND {2}.{4} <> {5}
--#11@CGenealogy UPDATE_CONFIG_OVERRIDE: target levels with no row in the data-privilege table get the source level's ({0} target levels, {1} table, {2} copied columns, {3} source level)
INSERT INTO {1} (GENO_KEY, {2}) SELECT T.GENO_KEY, {2} FROM (SELECT {2} FROM {1} WHERE GENO_KEY = {3}) D CROSS JOIN ({0}) T WHERE NOT EXISTS (SELECT 1 FROM {1} X WHERE X.GENO_KEY = T.GENO_KEY)
--#1@CGenealogy DELETE_CONFIG_VALUES: clears a level's rows in a settings table ({0} table, {1} condition on its key)
DELETE FROM {0} WHERE {1}
--#10@CGenealogy INSERT_DATA_PRIVILEGE: the data privileges a level takes from its parent ({0} parent GENO_KEY, {1} level or -1); this installation keeps them in the settings tables written before, so nothing more is added
SELECT {0} AS PARENT_GENO_KEY, {1} AS GENO_KEY WHERE false
--#2@CDocument.GetRevisionInfo GetRevisionInfo S_LCS_BY_LCS_ID: the revision series of life-cycle status {0}
SELECT REV_SERIES_ID, USE_EXT_REV_SERIES FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_ID = {0}
--#3@CDocument.GetRevisionInfo GetRevisionInfo S_ORDER_REV_NO_BY_INDEX: the internal and external revision at index {1} of revision series {0}
SELECT INTERNAL_REV_NO, EXTERNAL_REV_NO FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = {0} AND INTERNAL_REV_NO = {1}
--#82 the object's row of a custom property table when it already holds the value given ({0} table, {1} object type, {2} object id, {3} revision, {4} the caller's condition on the field)
SELECT OBJECT_ID FROM {0} WHERE OBJECT_TYPE = {1} AND OBJECT_ID = {2} AND OBJECT_REV_NO = {3} {4}
--#1@CWorkBreakdownStructure.IsResourceBookingAvailable GET_PROJECT_SETTINGS_FOR_ORDER_ID: the settings of a project ({0} ORDER_ID; BLOCK_TIMESHEET_WITHOUT_RES_BOOKING is kept)
SELECT * FROM ORDER_SETTINGS WHERE ORDER_ID = {0}
--#1@CMail.GetMailList NotifyMail ePermittedUserLoginNames: the login names of the users {0} (a comma list of USER_IDs) a mail goes to, of those still permitted (neither disabled nor deleted)
SELECT LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0}) AND USERDISABLED = 0 AND IS_DELETED = 0
--#15 ContentSearch (CSearch.MakeQueryCreation): the type, vault path and content-search settings of server {0} (CONTENT_SEARCH_MODE: 0 or none reads the vault's files, 1 the dtSearch index)
SELECT SERVER_TYPE, SERVER_VAULT_PATH, CONTENT_SEARCH_MODE, DT_SEARCH_APP_PATH, DT_SEARCH_INDEX_REPOSITORY FROM SERVER_MST WHERE SERVER_ID = {0}
