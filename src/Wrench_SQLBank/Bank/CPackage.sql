--#11 ValidateCreatePackage: the packages other than {1} that carry package number {0} (CNT)
SELECT COUNT(*) AS CNT FROM PACKAGE_HDR WHERE PACKAGE_NUMBER = '{0}' AND PACKAGE_ID <> {1}
--#13 ValidateCreatePackage/ValidateUpdatePackage: the users of package {0} at version {1} (LOGIN_NAME, TYPE, PACKAGE_SUB_ID)
SELECT PACKAGE_ID, PACKAGE_SUB_ID, VERSION_NO, LOGIN_NAME, TYPE, SEQUENCE, PLAN_FINISH_DATE, STATUS FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} ORDER BY PACKAGE_SUB_ID
--#7 ValidatePackageProperties: the transmittal users of package {0} (LOGIN_NAME, TYPE)
SELECT PACKAGE_ID, LOGIN_NAME, TYPE FROM PACKAGE_TRANS_USERS WHERE PACKAGE_ID = {0} ORDER BY LOGIN_NAME
--#4 ValidatePackageProperties: package {0} as PACKAGE_HDR keeps it, narrowed by the caller to VERSION_NO, STATUS, PACKAGE_CATEGORY, COMPLETION_DUE_ON, CREATED_ON
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#14 ValidatePackageProperties: how many of the package users named ({0}, a list of quoted PACKAGE_SUB_IDs) are users of package {1} at version {2}, whose rows an update changes or removes
SELECT COUNT(*) AS CNT FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND PACKAGE_SUB_ID IN ({0})
