--#1 GET_HELPKEYS: how many versions the documents of a genealogy node keep, where the node sets it ({0} GENO_KEY)
SELECT GENO_KEY, NUMBER_OF_VERSIONS FROM DP_LEVEL_DOC WHERE GENO_KEY = {0} AND NUMBER_OF_VERSIONS IS NOT NULL
