--#2 InheritOrExtendSecurityDetails: the genealogy level ({0}) whose settings a new child inherits
SELECT GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, ACCESS_TYPE FROM GENEALOGY WHERE GENO_KEY = {0}
--#13 the parent level ({0}) of a new genealogy level
SELECT GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION FROM GENEALOGY WHERE GENO_KEY = {0}
--#6 the document settings of a genealogy node ({0} genealogy key)
SELECT * FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
--#11 DELETE_DOC_TEMPLATES: document template {1} from genealogy node {0}
DELETE FROM DOC_GENO_TEMPLATES WHERE GENO_KEY = {0} AND TEMPLATE_ID = {1}
--#3 the genealogy level ({0}) with its parent (0 for a root level), object and level number
SELECT GENO_KEY, coalesce(PARENT_GENO_KEY, 0) AS PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION FROM GENEALOGY WHERE GENO_KEY = {0}
--#8 GET_GENEALOGY_BY_GENO_KEY: the genealogy level ({0}) that is updated
SELECT GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION FROM GENEALOGY WHERE GENO_KEY = {0}
--#9 GET_LEVELNAME_BY_GENO_KEY: the genealogy level ({0}) that is removed
SELECT GENO_KEY, OBJECT, LEVEL_CODE, LEVEL_DESCRIPTION FROM GENEALOGY WHERE GENO_KEY = {0}
--#30001 DELETE_BOOKGROUPING: the book groupings of a genealogy level ({0}) of an object type ({1}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY, {1} AS OBJECT WHERE false
--#4@CGenealogy.UpdateGenealogy DELETE_DEALENTRY_REFAIL: the deal-entry records of a genealogy level ({0}) of an object type ({1}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY, {1} AS OBJECT WHERE false
--#30002 DELETE_WRENCHBACKGROUNDSETTINGDATA: the background-process settings of a genealogy level ({0}) of an object type ({1}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY, {1} AS OBJECT WHERE false
--#5@CGenealogy.UpdateGenealogy DELETE_MATERIAL_GENEALOGY: the material links of a genealogy level ({0}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY WHERE false
--#3@CGenealogy.UpdateGenealogy DELETE_CONTRACT_GENO_MAPPING: the contracts mapped to a process genealogy level ({0}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY WHERE false
--#30076 GET_GENO_USERS: the users (LOGIN_NAME) that hold rights on a genealogy level ({0} GENO_KEY; {1} its object type), which a new level under it takes over
SELECT DISTINCT LOGIN_NAME FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 5 AND RELATED_ID = {0} AND LOGIN_NAME IS NOT NULL
--#1@CGenealogy.CreateGenealogy GET_GENO_GROUPS: the user groups (USER_GROUP_ID) that hold rights on a genealogy level ({0} GENO_KEY; {1} its object type), which a new level under it takes over
SELECT DISTINCT GROUP_ID AS USER_GROUP_ID FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 5 AND RELATED_ID = {0} AND GROUP_ID IS NOT NULL
--#1@CGenealogy.CopyGenealogy GENOLIST: a level to copy ({0} GENO_KEY) and every level under it, parents before their children; NEW_PARENT_GENO_KEY is filled in as the copies are made
WITH RECURSIVE T AS (SELECT GENO_KEY, PARENT_GENO_KEY, LEVEL_CODE, LEVEL_DESCRIPTION, 0 AS DEPTH FROM GENEALOGY WHERE GENO_KEY = {0}
    UNION ALL SELECT G.GENO_KEY, G.PARENT_GENO_KEY, G.LEVEL_CODE, G.LEVEL_DESCRIPTION, T.DEPTH + 1 FROM GENEALOGY G JOIN T ON G.PARENT_GENO_KEY = T.GENO_KEY)
SELECT GENO_KEY, PARENT_GENO_KEY, LEVEL_CODE, LEVEL_DESCRIPTION, NULL::integer AS NEW_PARENT_GENO_KEY FROM T ORDER BY DEPTH, GENO_KEY
--#30213 GENOPARENTLIST: a level to copy without the levels under it ({0} GENO_KEY)
SELECT GENO_KEY, PARENT_GENO_KEY, LEVEL_CODE, LEVEL_DESCRIPTION, NULL::integer AS NEW_PARENT_GENO_KEY FROM GENEALOGY WHERE GENO_KEY = {0}
--#3@CGenealogy.CopyGenealogy DELETESTTNG: clears the rights kept on a copied level ({0} its GENO_KEY)
DELETE FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 5 AND RELATED_ID = {0}
--#4@CGenealogy.CopyGenealogy INSERTSTTNG: gives a copied level ({0}) the rights kept on the level it was copied under ({1}); {2}: the rights fields, each after a comma
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, GROUP_ID, OBJECT_TYPE {2})
SELECT SECURITY_LEVEL, {0}, LOGIN_NAME, GROUP_ID, OBJECT_TYPE {2} FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 5 AND RELATED_ID = {1}
--#5@CGenealogy.CopyGenealogy UPDTGNGEY: records of the level a copy ({0}) was made from ({2}) under its new parent ({1}) that go over to the copy; this installation keeps none beyond the rights and settings copied before, so none are changed
SELECT {0} AS GENO_KEY, {1} AS PARENT_GENO_KEY, {2} AS SOURCE_GENO_KEY WHERE false
--#1@CGenealogy.SaveGenealogySettings DELETE_DISTRIBUTION_OPTION_GENEALOGY: the distribution option of a document type ({1}) on a genealogy level ({0})
DELETE FROM DISTRIBUTION_OPTION_GENEALOGY WHERE GENO_KEY = {0} AND DOC_TYPE = {1}
--#30025@CGenealogy.SaveGenealogySettings DELETE_DOC_AD_NUMBER_OPTION: the numbering-from-file option of an object property ('{1}') on a genealogy level ({0})
DELETE FROM DP_LEVEL_DOC_AD_NUMBER_OPTION WHERE GENO_KEY = {0} AND OBJECT_PROPERTIES = '{1}'
--#3@CGenealogy.SaveGenealogySettings DELETE_DOC_APPR_MAP: the approval-code map of an approval status code ('{1}') on a genealogy level ({0})
DELETE FROM DP_LEVEL_DOC_APPR_MAP WHERE GENO_KEY = {0} AND APP_STAT_CODE = '{1}'
--#4@CGenealogy.SaveGenealogySettings DELETE_DOC_CHECKOUT_PATH_CONFIG: the check-out path of a project ({1}; -2 for all projects) on a genealogy level ({0})
DELETE FROM DOC_CHECKOUT_PATH_CONFIG WHERE GENO_KEY = {0} AND PROJECT_ID = {1}
--#5@CGenealogy.SaveGenealogySettings DELETE_DOC_COPYOUT_PATH_CONFIG: the copy-out path of a project ({1}; -2 for all projects) on a genealogy level ({0})
DELETE FROM DOC_COPYOUT_PATH_CONFIG WHERE GENO_KEY = {0} AND PROJECT_ID = {1}
--#30026@CGenealogy.SaveGenealogySettings DELETE_DOC_DEFAULT_GENO_KEY: the default level ({2}) of a level type ({1}) on a genealogy level ({0})
DELETE FROM DP_LEVEL_DOC_DEFAULT_GENO_KEY WHERE GENO_KEY = {0} AND DEF_GENO_TYPE = {1} AND DEF_GENO_KEY = {2}
--#7@CGenealogy.SaveGenealogySettings DELETE_DOC_GRP_RESOURCE_POOL: a user group ({1}) from the resource pool of a genealogy level ({0})
DELETE FROM DP_LEVEL_DOC_GRP_RESOURCE_POOL WHERE GENO_KEY = {0} AND GROUP_CODE = {1}
--#8@CGenealogy.SaveGenealogySettings DELETE_DOC_NOTIFICATION_GROUP_POOL: a user group ({1}) from the notification pool of a genealogy level ({0})
DELETE FROM DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL WHERE GENO_KEY = {0} AND GROUP_CODE = {1}
--#9@CGenealogy.SaveGenealogySettings DELETE_DOC_NOTIFICATION_RESOURCE_POOL: a user ({1}) from the notification pool of a genealogy level ({0})
DELETE FROM DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL WHERE GENO_KEY = {0} AND USER_ID = {1}
--#10@CGenealogy.SaveGenealogySettings DELETE_DOC_RESOURCE_POOL: a user ({1}) from the resource pool of a genealogy level ({0})
DELETE FROM DP_LEVEL_DOC_RESOURCE_POOL WHERE GENO_KEY = {0} AND USER_ID = {1}
--#30028@CGenealogy.SaveGenealogySettings DELETE_DOC_STAGE_RES_DOC_TYPES: the stage-based document type ({1}) of a genealogy level ({0})
DELETE FROM DP_LEVEL_STAGE_RES_DOC_TYPES WHERE GENO_KEY = {0} AND DOC_TYPE = {1}
--#12@CGenealogy.SaveGenealogySettings UPDATE_DISTRIBUTION_OPTION_GENEALOGY: {0} the SET list of the distribution option of a document type ({2}) on a genealogy level ({1})
UPDATE DISTRIBUTION_OPTION_GENEALOGY SET {0} WHERE GENO_KEY = {1} AND DOC_TYPE = {2}
--#30027@CGenealogy.SaveGenealogySettings UPDATE_DOC_AD_NUMBER_OPTION: {0} the SET list of the numbering-from-file option of an object property ('{2}') on a genealogy level ({1})
UPDATE DP_LEVEL_DOC_AD_NUMBER_OPTION SET {0} WHERE GENO_KEY = {1} AND OBJECT_PROPERTIES = '{2}'
--#14@CGenealogy.SaveGenealogySettings UPDATE_DOC_APPR_MAP: {0} the SET list of the approval-code map of an approval status code ('{2}') on a genealogy level ({1})
UPDATE DP_LEVEL_DOC_APPR_MAP SET {0} WHERE GENO_KEY = {1} AND APP_STAT_CODE = '{2}'
--#15@CGenealogy.SaveGenealogySettings UPDATE_DOC_CHECKOUT_PATH_CONFIG: {0} the SET list of the check-out path of a project ({2}) on a genealogy level ({1})
UPDATE DOC_CHECKOUT_PATH_CONFIG SET {0} WHERE GENO_KEY = {1} AND PROJECT_ID = {2}
--#16@CGenealogy.SaveGenealogySettings UPDATE_DOC_COPYOUT_PATH_CONFIG: {0} the SET list of the copy-out path of a project ({2}) on a genealogy level ({1})
UPDATE DOC_COPYOUT_PATH_CONFIG SET {0} WHERE GENO_KEY = {1} AND PROJECT_ID = {2}
--#17@CGenealogy.SaveGenealogySettings UPDATE_DOC_GRP_RESOURCE_POOL: {0} the SET list of a user group ({2}) in the resource pool of a genealogy level ({1})
UPDATE DP_LEVEL_DOC_GRP_RESOURCE_POOL SET {0} WHERE GENO_KEY = {1} AND GROUP_CODE = {2}
--#18@CGenealogy.SaveGenealogySettings UPDATE_DOC_NOTIFICATION_GROUP_POOL: {0} the SET list of a user group ({2}) in the notification pool of a genealogy level ({1})
UPDATE DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL SET {0} WHERE GENO_KEY = {1} AND GROUP_CODE = {2}
--#19@CGenealogy.SaveGenealogySettings UPDATE_DOC_NOTIFICATION_RESOURCE_POOL: {0} the SET list of a user ({2}) in the notification pool of a genealogy level ({1})
UPDATE DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL SET {0} WHERE GENO_KEY = {1} AND USER_ID = {2}
--#20@CGenealogy.SaveGenealogySettings UPDATE_DOC_RESOURCE_POOL: {0} the SET list of a user ({2}) in the resource pool of a genealogy level ({1})
UPDATE DP_LEVEL_DOC_RESOURCE_POOL SET {0} WHERE GENO_KEY = {1} AND USER_ID = {2}
