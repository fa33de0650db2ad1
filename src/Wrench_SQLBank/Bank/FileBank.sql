--#1 DocumentFiles: every file of the document, revised and versioned too, marked deleted ({0} IDOC_ID)
UPDATE FILE_INDEX SET IS_DELETED = 1 WHERE FILE_ID IN (SELECT FILE_ID FROM DOC_INFO_REV WHERE IDOC_ID = {0} UNION SELECT FILE_ID FROM DOC_INFO_VER WHERE IDOC_ID = {0})
