--#15@CTransmittal.8 UpdateTransmittalDocs: the older revision {1} of document {0} (DOC_INFO_REV, as the revision writes it), its status, number, version and description
SELECT IDOC_ID, INT_REV_NO, DOC_STATUS, DOC_NO, VERSION_NO, DOC_DESCRIPTION FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
