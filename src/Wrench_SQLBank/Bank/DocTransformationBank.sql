--#11 GetDocumentDetails: a document's current record with its file's name ({0} IDOC_ID)
SELECT D.*, F.ORIGINAL_F_NAME FROM DOC_INFO D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.IDOC_ID = {0}
--#13 GetFilesByDocumentId: every file of a document, current, revised and versioned, removed after the delete ({0} IDOC_ID)
SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0} AND FILE_ID IS NOT NULL UNION SELECT FILE_ID FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND FILE_ID IS NOT NULL UNION SELECT FILE_ID FROM DOC_INFO_VER WHERE IDOC_ID = {0} AND FILE_ID IS NOT NULL
