--#1 LATEST_INT_VERSION_GET_PROPERTIES_BY_FILEID: the current revision and version of the document that holds a file, with its file name ({0} FILE_ID)
SELECT * FROM (SELECT D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, F.ORIGINAL_F_NAME FROM DOC_INFO D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID
WHERE D.IDOC_ID IN (SELECT IDOC_ID FROM DOC_INFO WHERE FILE_ID = {0} UNION SELECT IDOC_ID FROM DOC_INFO_REV WHERE FILE_ID = {0})) LATEST_VERSION
--#2 LATEST_INT_VERSION_GET_PROPERTIES_BY_FILENAME: the current revision and version of the documents whose file has a name, in a project or in any (-2) ({0} file name, {1} ORDER_ID or -2)
SELECT * FROM (SELECT D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, F.ORIGINAL_F_NAME FROM DOC_INFO D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID
WHERE upper(F.ORIGINAL_F_NAME) = upper('{0}') AND ({1} = -2 OR D.ORDER_ID = {1}) ORDER BY D.IDOC_ID DESC) LATEST_VERSION
--#3 PR_TO_FROM_FILE_ID_EXISTS_IN_OTHER_PROJECTS_FOR_FILE_NAME: how many other documents (in other projects, or anywhere for -2) have a file of the name ({0} ORDER_ID or -2, {1} file name, {2} IDOC_ID of the file given)
SELECT COUNT(*) AS CNT FROM DOC_INFO D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE upper(F.ORIGINAL_F_NAME) = upper('{1}') AND D.IDOC_ID <> {2} AND ({0} = -2 OR D.ORDER_ID <> {0})
