--#2 GetIDocPackageAssociation (ValidateAttachPackageDocs): the package that holds document {0} already (PACKAGE_NUMBER; {1} the package document type, CRAFT_DOCUMENT_PACKAGE, the one kind PACKAGE_DOC_DET keeps)
SELECT H.PACKAGE_NUMBER FROM PACKAGE_DOC_DET D INNER JOIN PACKAGE_HDR H ON H.PACKAGE_ID = D.PACKAGE_ID WHERE D.IDOC_ID = {0}
--#3 GetPackageDetails (ValidateUpdatePackage, ValidateAttachPackageDocs): package {0} as PACKAGE_HDR keeps it, narrowed by the caller to the fields it reads
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#1 GetActivityList (ValidateUpdatePackage): the users of package {0} at its version, with their activity type and planned finish (TYPE, LOGIN_NAME, PLAN_FINISH_DATE)
SELECT U.PACKAGE_SUB_ID, U.LOGIN_NAME, U.TYPE, U.SEQUENCE, U.PLAN_FINISH_DATE, U.STATUS FROM PACKAGE_USERS_HISTORY U
WHERE U.PACKAGE_ID = {0} AND U.VERSION_NO = (SELECT max(H.VERSION_NO) FROM PACKAGE_HDR H WHERE H.PACKAGE_ID = {0})
