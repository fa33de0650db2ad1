--#1 DocCinEditable: how many packages hold a document ({0} IDOC_ID)
SELECT COUNT(*) AS CNT FROM PACKAGE_DOC_DET WHERE IDOC_ID = {0}
--#8 IsUserPkgCreator: how many of the packages that hold a document a user created ({0} IDOC_ID, {1} login name)
SELECT COUNT(*) AS CNT FROM PACKAGE_DOC_DET D INNER JOIN PACKAGE_HDR H ON H.PACKAGE_ID = D.PACKAGE_ID WHERE D.IDOC_ID = {0} AND upper(H.CREATED_BY) = upper('{1}')
