--#16 FIND_DOCUMENT_BY_DOCID: a document ({0} document id)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#17 FIND_DOCUMENT_VERSION: a document at an internal revision ({0} document id, {1} internal revision)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#18 FIND_IDOC_TO_CHECK_ORDERID: the revisions of a document with their projects, the current one and those kept in DOC_INFO_REV ({0} document id)
SELECT INT_REV_NO, ORDER_ID FROM DOC_INFO WHERE IDOC_ID = {0} UNION SELECT INT_REV_NO, ORDER_ID FROM DOC_INFO_REV WHERE IDOC_ID = {0}
--#20 GET_DOCUMENT_INFO: the correspondence details of a document ({0} document id)
SELECT * FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}
--#22 GET_MULTIPLE_DOC_SERIES_MUST: the revision of a document and whether its genealogy node allows several revision series ({0} document id)
SELECT D.IDOC_ID, D.REV_NO_INDEX, D.REV_SERIES_ID, D.USER_REV_NO_VALUE, D.USER_REV_SERIES_ID, L.ALLOW_MULT_DOC_REV FROM DOC_INFO D LEFT JOIN DP_LEVEL_DOC L ON L.GENO_KEY = D.GENO_KEY WHERE D.IDOC_ID = {0}
