--#1 GetPackageStatus (ValidateSubmitPackage, ValidateApprovePackage): package {0} as PACKAGE_HDR keeps it, narrowed by the callers to STATUS, VERSION_NO, PACKAGE_CATEGORY
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#2 GetPackageAttachments (ValidateSubmitPackage, ValidateApprovePackage): what is attached to package {0} at its version {1} (its COUNT, which the callers select and read by that name): its documents (PACKAGE_DOC_DET, keyed by package and version as this query is), the one thing an entry attaches to a package; they keep no category, so each counts for {2} (application or DigiCert)
SELECT * FROM (SELECT COUNT(*) AS COUNT FROM PACKAGE_DOC_DET WHERE PACKAGE_ID = {0} AND VERSION_NO = {1}) A
--#3 GetPackageDocs (ValidateSubmitPackage): how many documents package {0} holds (DOCS_COUNT)
SELECT COUNT(*) AS DOCS_COUNT FROM PACKAGE_DOC_DET WHERE PACKAGE_ID = {0}
--#4 GetUserReviewSeq (ValidateApprovePackage): the rows of user {2} in package {0}, version {1}, with the sequence due next: the lowest sequence among the version's rows not complete yet (PackageUsersStatus.Completed 1) (PACKAGE_SUB_ID, TYPE, SEQUENCE, NEXT_SEQUENCE)
SELECT * FROM (SELECT U.PACKAGE_SUB_ID, U.TYPE, U.SEQUENCE, U.LOGIN_NAME, (SELECT min(N.SEQUENCE) FROM PACKAGE_USERS_HISTORY N WHERE N.PACKAGE_ID = U.PACKAGE_ID AND N.VERSION_NO = U.VERSION_NO AND coalesce(N.STATUS, 0) <> 1) AS NEXT_SEQUENCE FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = {0} AND U.VERSION_NO = {1} AND upper(U.LOGIN_NAME) = upper('{2}')) R ORDER BY R.SEQUENCE, R.PACKAGE_SUB_ID
--#10 ValidateDetachPackageDocs: whether document {1} of package {0} is in use beyond the package, as the transmittal the package was sent in carries it (CNT)
SELECT COUNT(*) AS CNT FROM TRANS_DOC_DET T INNER JOIN PACKAGE_HDR H ON H.TRANS_ID = T.TRANS_ID WHERE H.PACKAGE_ID = {0} AND T.IDOC_ID = {1}
