--#6 whether a genealogy node takes correspondence ({0} genealogy key)
SELECT GENO_KEY, GENO_CORRES FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
