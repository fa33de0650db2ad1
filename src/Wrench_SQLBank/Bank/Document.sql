--#9301 GetObjectInfo: the genealogy node and creator of a document ({0} document id)
SELECT IDOC_ID, GENO_KEY, CREATED_BY FROM DOC_INFO WHERE IDOC_ID = {0}
