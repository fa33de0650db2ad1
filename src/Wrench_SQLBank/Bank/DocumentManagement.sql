--#430@CDocument.ValidateLinkDocument ValidateLinkDocument: revision {1} of document {0}, its status and whether it is the current one (IS_LATEST 1: DOC_INFO; 0: an older revision kept in DOC_INFO_REV)
SELECT IDOC_ID, INT_REV_NO, DOC_STATUS, 1 AS IS_LATEST FROM DOC_INFO WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
UNION ALL SELECT IDOC_ID, INT_REV_NO, DOC_STATUS, 0 FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND INT_REV_NO = {1} AND IS_DELETED = 0
--#41@CDocument.ValidateLinkDocument ValidateLinkDocument: an association document {0} already holds with revision {2} of document {1} (DOC_INFO_ASSO made on the document, LINK_OBJECT_TYPE 0), whose ASSOCIATION_TYPE names what it is; no row lets the link through
SELECT ASSOCIATION_TYPE FROM DOC_INFO_ASSO WHERE LINK_OBJECT_TYPE = 0 AND LINK_OBJECT_ID = {0} AND DOC_ID_ASSO = {1} AND ASSO_INT_REV_NO = {2}
