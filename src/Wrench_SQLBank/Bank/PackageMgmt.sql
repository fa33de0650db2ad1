--#3 GetPackageDetails (ValidateUpdatePackage, ValidateAttachPackageDocs): package {0} as PACKAGE_HDR keeps it, narrowed by the caller to the fields it reads
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#1 GetActivityList (ValidateUpdatePackage): the users of package {0} at its version, with their activity type and planned finish (TYPE, LOGIN_NAME, PLAN_FINISH_DATE)
SELECT U.PACKAGE_SUB_ID, U.LOGIN_NAME, U.TYPE, U.SEQUENCE, U.PLAN_FINISH_DATE, U.STATUS FROM PACKAGE_USERS_HISTORY U
WHERE U.PACKAGE_ID = {0} AND U.VERSION_NO = (SELECT max(H.VERSION_NO) FROM PACKAGE_HDR H WHERE H.PACKAGE_ID = {0})
