--#4 the details of a document at an internal revision, with its file ({0} document id, {1} internal revision, {2} login name)
SELECT D.*, D.DOC_WF_TEAM_ID AS WF_TEAM_ID, F.ORIGINAL_F_NAME, F.FILE_TYPE FROM DOC_INFO D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.IDOC_ID = {0} AND D.INT_REV_NO = {1} AND D.IS_DELETED = 0
--#222 the list rows of documents ({0} document ids, {1} further columns, each after a comma, or empty)
SELECT D.IDOC_ID, D.DOC_NO, D.SHEET_NO, D.DOC_DESCRIPTION, D.DOC_TYPE, D.DOC_STATUS, D.GENO_KEY, D.ORDER_ID, D.REV_NO_VALUE, D.USER_REV_NO_VALUE, D.INT_REV_NO, D.FILE_ID,
F.ORIGINAL_F_NAME, D.CREATED_BY, D.CREATED_ON {1} FROM DOC_INFO D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.IDOC_ID IN ({0}) AND D.IS_DELETED = 0 ORDER BY D.DOC_NO, D.SHEET_NO
