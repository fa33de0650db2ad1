--#11 GetDocumentDetails: a document's current record with its file's name ({0} IDOC_ID)
SELECT D.*, F.ORIGINAL_F_NAME FROM DOC_INFO D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.IDOC_ID = {0}
