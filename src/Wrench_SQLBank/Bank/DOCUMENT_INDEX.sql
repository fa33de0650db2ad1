--#2@CTransmittal.ValidateRelease ValidateRelease (QUERY_GET_TRANSMITTAL_DOC_CONFIG): the document settings a release of transmittal {0} follows (publishing, old versions, status-independent lifecycle), narrowed by the caller to the fields it reads
SELECT D.ENABLE_PUBLISHING, D.ALLOW_OLD_VERSION_DOCUMENTS, D.ALLOW_STATUS_INDPNDNT_LCS, {0} AS TRANS_ID FROM CONFIG_DOC D LIMIT 1
--#1@CTransmittal.ValidateRelease ValidateRelease (QUERY_GET_DOCS_LIST): the documents {0} (a list of ids) with their numbers and lifecycle codes
SELECT IDOC_ID, DOC_NO, LCS_CODE FROM DOC_INFO WHERE IDOC_ID IN ({0})
