--#4@CPackage.ManagePackageDocsResponse CompletePackage: package {0} as PACKAGE_HDR keeps it, narrowed by the caller to VERSION_NO, PACKAGE_NUMBER
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#1002 ManagePackageDocsResponse, CompletePackage, ClosePackage: package {1} takes the SET list {0}
UPDATE PACKAGE_HDR SET {0} WHERE PACKAGE_ID = {1}
--#1006@CPackage.ManagePackageDocsResponse ManagePackageDocsResponse: the response of package user {3} (PACKAGE_SUB_ID) on document {4} of package {1}, version {2}: the document's row takes the SET list {0} (RESPONSE, COMMENTS) and the responder
UPDATE PACKAGE_DOC_DET SET {0}, PACKAGE_SUB_ID = {3} WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND IDOC_ID = {4}
--#1013@CPackage.ManagePackageDocsResponse ManagePackageDocsResponse: a new response on document {2} of package {0}, version {1}, replaces the earlier one: its response, comments and responder are cleared first
UPDATE PACKAGE_DOC_DET SET RESPONSE = NULL, COMMENTS = NULL, PACKAGE_SUB_ID = NULL WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND IDOC_ID = {2}
--#1014@CPackage.ManagePackageDocsResponse CompletePackage: the user rows of package {1}, version {2}, process mark {3} (0: none) that no user finished take the SET list {0} (published, and when)
UPDATE PACKAGE_USERS_HISTORY SET {0} WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND coalesce(PROCESS_ID, 0) = {3} AND COMPLETED_ON IS NULL
--#1015@CPackage.ManagePackageDocsResponse CompletePackage: the rows of the completing user {4} in package {1}, version {2}, process mark {3} (0: none) take the SET list {0} (completed, and when)
UPDATE PACKAGE_USERS_HISTORY SET {0} WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND coalesce(PROCESS_ID, 0) = {3} AND upper(LOGIN_NAME) = upper('{4}')
--#1016@CPackage.ClosePackage ClosePackage: the row {3} (PACKAGE_SUB_ID) of package {1}, version {2}, takes the SET list {0} (the "Closed By" row)
UPDATE PACKAGE_USERS_HISTORY SET {0} WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND PACKAGE_SUB_ID = {3}
