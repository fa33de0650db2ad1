--#11 ValidateCreatePackage: the packages other than {1} that carry package number {0} (CNT)
SELECT COUNT(*) AS CNT FROM PACKAGE_HDR WHERE PACKAGE_NUMBER = '{0}' AND PACKAGE_ID <> {1}
