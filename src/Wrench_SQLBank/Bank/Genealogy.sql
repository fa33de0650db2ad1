--#6 the document settings of a genealogy node ({0} genealogy key)
SELECT * FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
