--#11 ValidateDetachTransmittalDocs (GetDocumentInfoForIds): documents {0} (an id list), narrowed by the caller to their revision, number, transmittal and status
SELECT * FROM DOC_INFO WHERE IDOC_ID IN ({0})
