--#2 InheritOrExtendSecurityDetails: the genealogy level ({0}) whose settings a new child inherits
SELECT GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, ACCESS_TYPE FROM GENEALOGY WHERE GENO_KEY = {0}
--#13 the parent level ({0}) of a new genealogy level
SELECT GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION FROM GENEALOGY WHERE GENO_KEY = {0}
--#6 the document settings of a genealogy node ({0} genealogy key)
SELECT * FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
--#3 the genealogy node {0} (genealogy key): its object type (OBJECT) and parent (PARENT_GENO_KEY) among its columns
SELECT * FROM GENEALOGY WHERE GENO_KEY = {0}
