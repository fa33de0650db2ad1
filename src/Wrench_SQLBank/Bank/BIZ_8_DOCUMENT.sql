--#16 FIND_DOCUMENT_BY_DOCID: a document ({0} document id)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#17 FIND_DOCUMENT_VERSION: a document at an internal revision ({0} document id, {1} internal revision)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#20 GET_DOCUMENT_INFO: the correspondence details of a document ({0} document id)
SELECT * FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}
