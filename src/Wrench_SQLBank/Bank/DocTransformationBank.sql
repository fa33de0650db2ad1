--#11 GetDocumentDetails: a document's current record ({0} IDOC_ID)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
