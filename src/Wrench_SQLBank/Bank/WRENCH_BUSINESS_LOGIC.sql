--#207 the project of the document that already has a number and sheet ({0} document number, {1} sheet number)
SELECT IDOC_ID, ORDER_ID FROM DOC_INFO WHERE DOC_NO = '{0}' AND SHEET_NO = '{1}'
--#38 the documents of a project whose file has a name ({0} project or -2 for documents outside projects, {1} file name, {2} document to leave out or -2)
SELECT COUNT(*) AS ROW_COUNT FROM DOC_INFO D INNER JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID
WHERE (({0} = -2 AND D.ORDER_ID IS NULL) OR D.ORDER_ID = {0}) AND upper(F.ORIGINAL_F_NAME) = upper('{1}') AND D.IDOC_ID <> {2}
