--#302 the confidentiality and project of a document ({0} document id)
SELECT IDOC_ID, IS_CONFIDENTIAL, ORDER_ID FROM DOC_INFO WHERE IDOC_ID = {0}
--#2@CTransmittal.AttachTransmittalDocs AttachTransmittalDocs: the current revision, status, number, version and description of document {0}
SELECT IDOC_ID, INT_REV_NO, DOC_STATUS, DOC_NO, VERSION_NO, DOC_DESCRIPTION FROM DOC_INFO WHERE IDOC_ID = {0}
--#3@CTransmittal.AttachTransmittalDocs AttachTransmittalDocs: document {0} is marked as sent with the transmittal it was last attached to
UPDATE DOC_INFO SET TRANS_ID = (SELECT MAX(TRANS_ID) FROM TRANS_DOC_DET WHERE IDOC_ID = {0}) WHERE IDOC_ID = {0}
--#1@CTransmittal.AttachTransmittalDocs AttachTransmittalDocs (intRevOldQuery): the older revision {1} of document {0} (DOC_INFO_REV, as the revision writes it), its status, number, version and description
SELECT IDOC_ID, INT_REV_NO, DOC_STATUS, DOC_NO, VERSION_NO, DOC_DESCRIPTION FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
