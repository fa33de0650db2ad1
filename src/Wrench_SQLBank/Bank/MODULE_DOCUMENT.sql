--#76 the drawing references kept for a file name not yet stored, in a project or outside projects (-2), with the files the names now have ({0} file name, {1} ORDER_ID or -2)
SELECT * FROM (SELECT P.ID, (SELECT MAX(D.FILE_ID) FROM DOC_INFO D INNER JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE F.ORIGINAL_F_NAME = P.PARENT_FILE_NAME AND D.ORDER_ID = P.ORDER_ID) AS PARENT_FILE_ID,
       (SELECT MAX(D.FILE_ID) FROM DOC_INFO D INNER JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE F.ORIGINAL_F_NAME = P.LINK_FILE_NAME AND D.ORDER_ID = P.ORDER_ID) AS LINK_FILE_ID,
       P.LINK_FILE_LOCATION, P.ORDER_ID, P.QUANTITY, P.MATERIAL, P.RESET_XREF_PATH
FROM DOC_INFO_LINKS_PRESERV P WHERE P.PARENT_FILE_NAME = '{0}' AND P.ORDER_ID = {1}) R
--#74 AddXrefFiles: the document, revision and version that hold a file, with its name ({0} FILE_ID)
SELECT * FROM (SELECT D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, F.ORIGINAL_F_NAME FROM (SELECT IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID FROM DOC_INFO UNION
SELECT IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID FROM DOC_INFO_REV) D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.FILE_ID = {0}) FILE_DOCUMENT
--#75 AddXrefFiles: the current documents whose file has a name, in a project or in any (-2) ({0} file name, {1} ORDER_ID or -2)
SELECT * FROM (SELECT D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, F.ORIGINAL_F_NAME FROM DOC_INFO D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID
WHERE upper(F.ORIGINAL_F_NAME) = upper('{0}') AND ({1} = -2 OR D.ORDER_ID = {1}) ORDER BY D.IDOC_ID DESC) FILE_DOCUMENT
--#2030 AddXrefFiles: clears the reference between two document revisions before it is made again ({0} IDOC_ID, {1} INT_REV_NO, {2} X_IDOC_ID, {3} X_INT_REV_NO)
DELETE FROM DOC_INFO_LINKS WHERE IDOC_ID = {0} AND INT_REV_NO = {1} AND X_IDOC_ID = {2} AND X_INT_REV_NO = {3}
--#2029 AddXrefFiles: clears the reference kept by file names until the files were stored ({0} parent file name, {1} referenced file name, {2} ORDER_ID or -2)
DELETE FROM DOC_INFO_LINKS_PRESERV WHERE PARENT_FILE_NAME = '{0}' AND LINK_FILE_NAME = '{1}' AND ORDER_ID = {2}
