--#1 GetPackageStatus (ValidateSubmitPackage, ValidateApprovePackage): package {0} as PACKAGE_HDR keeps it, narrowed by the callers to STATUS, VERSION_NO, PACKAGE_CATEGORY
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#3 GetPackageDocs (ValidateSubmitPackage): how many documents package {0} holds (DOCS_COUNT)
SELECT COUNT(*) AS DOCS_COUNT FROM PACKAGE_DOC_DET WHERE PACKAGE_ID = {0}
--#10 ValidateDetachPackageDocs: whether document {1} of package {0} is in use beyond the package, as the transmittal the package was sent in carries it (CNT)
SELECT COUNT(*) AS CNT FROM TRANS_DOC_DET T INNER JOIN PACKAGE_HDR H ON H.TRANS_ID = T.TRANS_ID WHERE H.PACKAGE_ID = {0} AND T.IDOC_ID = {1}
