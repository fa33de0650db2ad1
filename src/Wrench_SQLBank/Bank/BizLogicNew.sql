--#1 GetPackageStatus (ValidateSubmitPackage, ValidateApprovePackage): package {0} as PACKAGE_HDR keeps it, narrowed by the callers to STATUS, VERSION_NO, PACKAGE_CATEGORY
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#3 GetPackageDocs (ValidateSubmitPackage): how many documents package {0} holds (DOCS_COUNT)
SELECT COUNT(*) AS DOCS_COUNT FROM PACKAGE_DOC_DET WHERE PACKAGE_ID = {0}
