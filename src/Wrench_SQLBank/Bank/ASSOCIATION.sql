--#229 ValidateUpdateAssoDocument/UpdateAssoDocument: the association row {0} (DOC_INFO_ASSO by ASSO_ID, as DOCUMENTDETAILS #229 reads it for the delete); the callers keep LINK_OBJECT_ID, ASSOCIATION_TYPE, LINK_OBJECT_TYPE, REGD_IDOC_ID, REGD_IDOC_ID_INT_REV_NO, FILE_ID, IS_DEFAULT, CREATED_BY, LINK_OBJECT_INT_REV_NO, LINK_OBJECT_VER_NO, and no row means the association does not exist
SELECT * FROM DOC_INFO_ASSO WHERE ASSO_ID = {0}
--#322 ValidateUpdateAssoDocument: the registered document {0} at internal revision {1}, current or earlier (no row: it does not exist)
SELECT IDOC_ID, INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0} AND INT_REV_NO = {1} UNION SELECT IDOC_ID, INT_REV_NO FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#1019 UpdateAssoDocument: {0} the SET list of GetSetStatement (description, purpose, registered document, default flag), {1} ASSO_ID
UPDATE DOC_INFO_ASSO SET {0} WHERE ASSO_ID = {1}
