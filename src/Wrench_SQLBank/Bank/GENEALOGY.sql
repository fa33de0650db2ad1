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
--#4@CGenealogy.3 DELETE_DEALENTRY_REFAIL: the deal-entry records of a genealogy level ({0}) of an object type ({1}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY, {1} AS OBJECT WHERE false
--#30002 DELETE_WRENCHBACKGROUNDSETTINGDATA: the background-process settings of a genealogy level ({0}) of an object type ({1}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY, {1} AS OBJECT WHERE false
--#5@CGenealogy.3 DELETE_MATERIAL_GENEALOGY: the material links of a genealogy level ({0}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY WHERE false
--#3@CGenealogy.3 DELETE_CONTRACT_GENO_MAPPING: the contracts mapped to a process genealogy level ({0}); this installation keeps none, so none are found to remove
SELECT {0} AS GENO_KEY WHERE false
