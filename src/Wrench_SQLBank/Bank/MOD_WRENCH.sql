--#7 doc_by_file_id: the document, revision and version that hold a file, with its name ({0} FILE_ID)
SELECT * FROM (SELECT D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, D.FILE_ID, F.ORIGINAL_F_NAME FROM (SELECT IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID FROM DOC_INFO UNION
SELECT IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID FROM DOC_INFO_REV) D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.FILE_ID = {0}) FILE_DOCUMENT
--#67 xref_doc_by_doc_id_rev_id: removes the xref of a drawing revision to a document revision ({0} parent IDOC_ID, {1} parent INT_REV_NO, {2} referenced IDOC_ID, {3} referenced INT_REV_NO)
DELETE FROM DOC_INFO_LINKS WHERE IDOC_ID = {0} AND INT_REV_NO = {1} AND X_IDOC_ID = {2} AND X_INT_REV_NO = {3}
--#68 xref_doc_by_ext_file_name: removes an xref kept by file names until the files are stored ({0} parent file name, {1} referenced file name, {2} ORDER_ID or -2)
DELETE FROM DOC_INFO_LINKS_PRESERV WHERE PARENT_FILE_NAME = '{0}' AND LINK_FILE_NAME = '{1}' AND ORDER_ID = {2}
--#69 xref_doc_by_ext_file_name_order_id: the current documents whose file has a name, in a project or in any (0 or less) ({0} file name, {1} ORDER_ID)
SELECT * FROM (SELECT D.FILE_ID, D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, F.ORIGINAL_F_NAME FROM DOC_INFO D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID
WHERE upper(F.ORIGINAL_F_NAME) = upper('{0}') AND ({1} <= 0 OR D.ORDER_ID = {1}) ORDER BY D.IDOC_ID DESC) FILE_DOCUMENT
