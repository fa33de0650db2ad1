--#1@CPackage.SendPackageMail DocCinEditable: how many packages hold a document ({0} IDOC_ID)
SELECT COUNT(*) AS CNT FROM PACKAGE_DOC_DET WHERE IDOC_ID = {0}
--#8@CPackage.SendPackageMail IsUserPkgCreator: how many of the packages that hold a document a user created ({0} IDOC_ID, {1} login name)
SELECT COUNT(*) AS CNT FROM PACKAGE_DOC_DET D INNER JOIN PACKAGE_HDR H ON H.PACKAGE_ID = D.PACKAGE_ID WHERE D.IDOC_ID = {0} AND upper(H.CREATED_BY) = upper('{1}')
--#2@CPackage.GetPackageDetails GetNextId: raises counter {1} of {0} by {2} and gives its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#1011@CPackage.CreatePackage CreatePackage: records the package number as the last one generated for its type in the project ({0} the SET list, {1} ORDER_ID, {2} TRANS_TYPE_CODE, {3} the number's template)
UPDATE ORDER_TRANSMITTAL_TYPES SET {0} WHERE ORDER_ID = {1} AND TRANS_TYPE_CODE = '{2}' AND coalesce(NUM_TEMPLATE_ID, -1) = {3}
--#4@Package.ValidateApi (GET_PACKAGE_DETAILS): package {0} as PACKAGE_HDR keeps it, narrowed by the caller to the fields it reads (STATUS, VERSION_NO, PACKAGE_CATEGORY, PACKAGE_NUMBER)
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#12@CPackage.GetPackageDetails GetNextPackageSubId (UpdatePackageSubId): package {1} takes the SET list {0} (its next package user sub id raised by one)
UPDATE PACKAGE_HDR SET {0} WHERE PACKAGE_ID = {1}
--#1@CPackage.GetPackageDetails GetPackageWorkspace (GetFailedPackages): the packages in whose current version user {0} gave the approval result {1} (Rejected)
SELECT H.* FROM PACKAGE_HDR H WHERE EXISTS (SELECT 1 FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = H.PACKAGE_ID AND U.VERSION_NO = H.VERSION_NO AND upper(U.LOGIN_NAME) = upper('{0}') AND U.RESPONSE = {1})
--#13@CPackage.GetPackageDetails GetPackageWorkspace (GetFailedPackagesCount): how many packages #1 lists for the same user and result (TOTAL_COUNT)
SELECT COUNT(*) AS TOTAL_COUNT FROM PACKAGE_HDR H WHERE EXISTS (SELECT 1 FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = H.PACKAGE_ID AND U.VERSION_NO = H.VERSION_NO AND upper(U.LOGIN_NAME) = upper('{0}') AND U.RESPONSE = {1})
--#8@CPackage.GetPackageDetails GetPackageWorkspace (GetUnapprovedPackages): the packages in the statuses {2} (a list) in whose current version user {0} is a user with the approval result {1} (Pending) or none yet
SELECT H.* FROM PACKAGE_HDR H WHERE H.STATUS IN ({2}) AND EXISTS (SELECT 1 FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = H.PACKAGE_ID AND U.VERSION_NO = H.VERSION_NO AND upper(U.LOGIN_NAME) = upper('{0}') AND coalesce(U.RESPONSE, {1}) = {1})
--#9@CPackage.GetPackageDetails GetPackageWorkspace (GetUnapprovedPackagesCount): how many packages #8 lists for the same user, result and statuses (TOTAL_COUNT)
SELECT COUNT(*) AS TOTAL_COUNT FROM PACKAGE_HDR H WHERE H.STATUS IN ({2}) AND EXISTS (SELECT 1 FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = H.PACKAGE_ID AND U.VERSION_NO = H.VERSION_NO AND upper(U.LOGIN_NAME) = upper('{0}') AND coalesce(U.RESPONSE, {1}) = {1})
--#10@CPackage.GetPackageDetails GetPackageWorkspace (GetUnassignedPackages): the packages user {0} created that no user other than their creator is assigned to in their current version
SELECT H.* FROM PACKAGE_HDR H WHERE upper(H.CREATED_BY) = upper('{0}') AND NOT EXISTS (SELECT 1 FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = H.PACKAGE_ID AND U.VERSION_NO = H.VERSION_NO AND upper(U.LOGIN_NAME) <> upper('{0}'))
--#11@CPackage.GetPackageDetails GetPackageWorkspace (GetUnassignedPackagesCount): how many packages #10 lists for user {0} (TOTAL_COUNT)
SELECT COUNT(*) AS TOTAL_COUNT FROM PACKAGE_HDR H WHERE upper(H.CREATED_BY) = upper('{0}') AND NOT EXISTS (SELECT 1 FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = H.PACKAGE_ID AND U.VERSION_NO = H.VERSION_NO AND upper(U.LOGIN_NAME) <> upper('{0}'))
--#3@CPackage.GetPackageDetails GetPackageDetails (GetPackageDocuments, DOCUMENTS): the documents of package {0} at its current version with their numbers and responses ({1} the login reading them: a document's rows are the same for every reader)
SELECT D.PACKAGE_ID, D.VERSION_NO, D.IDOC_ID, D.INT_REV_NO, D.DOC_VERSION_NO, D.RESPONSE, D.COMMENTS, D.PACKAGE_SUB_ID, I.DOC_NO, I.DOC_DESCRIPTION FROM PACKAGE_DOC_DET D INNER JOIN PACKAGE_HDR H ON H.PACKAGE_ID = D.PACKAGE_ID AND H.VERSION_NO = D.VERSION_NO LEFT JOIN DOC_INFO I ON I.IDOC_ID = D.IDOC_ID WHERE D.PACKAGE_ID = {0} ORDER BY D.IDOC_ID
--#4@CPackage.GetPackageDetails GetPackageDetails (GetPackageHeader, PACKAGE_HEADER and the transmittal letter's fields): package {0} as PACKAGE_HDR keeps it; no table names a transmittal category's description (TRANS_CATEGORY_DESC)
SELECT * FROM (SELECT H.*, CAST(NULL AS varchar) AS TRANS_CATEGORY_DESC FROM PACKAGE_HDR H) P WHERE P.PACKAGE_ID = {0}
--#5@CPackage.GetPackageDetails GetPackageDetails (GetPackageReviewers, APPROVERS / DOCUMENT_CONTROLLERS): the users of package {0} of type {1} at version {2}
SELECT U.* FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = {0} AND U.TYPE = {1} AND U.VERSION_NO = {2} ORDER BY U.SEQUENCE, U.PACKAGE_SUB_ID
--#6@CPackage.GetPackageDetails GetPackageDetails (GetPackageReviewHistory, APPROVAL_HISTORY): the users of package {0} of the types {1} (a list) in every version
SELECT U.* FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = {0} AND U.TYPE IN ({1}) ORDER BY U.VERSION_NO, U.SEQUENCE, U.PACKAGE_SUB_ID
--#7@CPackage.GetPackageDetails GetPackageDetails (GetPackageTransUsers, TRANSMITTAL_USERS): the transmittal users of package {0}
SELECT T.* FROM PACKAGE_TRANS_USERS T WHERE T.PACKAGE_ID = {0}
--#3@CPackage.ApprovePackage SubmitPackage, ApprovePackage (GetPackageDetails): package {0} as PACKAGE_HDR keeps it, narrowed by the callers to VERSION_NO, PACKAGE_NUMBER, PACKAGE_CATEGORY, LEAD_REVIEWER
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#7@CPackage.ApprovePackage SubmitPackage, ApprovePackage (MarkComplete): hands package {0}, version {1}, to the users of the types {2} (a list): the rows of every other type that are not complete yet are marked complete (PackageUsersStatus.Completed 1)
UPDATE PACKAGE_USERS_HISTORY SET STATUS = 1 WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND coalesce(TYPE, 0) NOT IN ({2}) AND coalesce(STATUS, 0) <> 1
--#11@CPackage.ApprovePackage SubmitPackage, ApprovePackage (UpdatePackageMaster): package {1} takes the SET list {0}
UPDATE PACKAGE_HDR SET {0} WHERE PACKAGE_ID = {1}
--#12@CPackage.ApprovePackage SubmitPackage, ApprovePackage (UpdatePackageUsers): the users of package {1}, version {2}, of type {3} take the SET list {0}
UPDATE PACKAGE_USERS_HISTORY SET {0} WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND TYPE = {3}
--#2@CPackage.ApprovePackage ApprovePackage (ClearProcessIdFromPackageUsers): the users of package {0}, version {1}, lose their process mark
UPDATE PACKAGE_USERS_HISTORY SET PROCESS_ID = NULL WHERE PACKAGE_ID = {0} AND VERSION_NO = {1}
--#4@CPackage.ApprovePackage ApprovePackage (GetPackageUsers): the rows of user {3} in package {0}, version {1}, with status {2} (Due), narrowed by the caller to SEQUENCE, TYPE
SELECT * FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND STATUS = {2} AND upper(LOGIN_NAME) = upper('{3}') ORDER BY SEQUENCE, PACKAGE_SUB_ID
--#5@CPackage.ApprovePackage ApprovePackage (GetPackageUserType): the type of the row of user {3} in package {0}, version {1}, with status {2} (Due), the user who approves now (TYPE)
SELECT * FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND STATUS = {2} AND upper(LOGIN_NAME) = upper('{3}') ORDER BY SEQUENCE, PACKAGE_SUB_ID
--#6@CPackage.ApprovePackage ApprovePackage (GetProcessId): how many rows of package {0}, version {1}, with status {2} (Due) belong to users other than {3}, the approvals still owed besides this one (CNT)
SELECT COUNT(*) AS CNT FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND STATUS = {2} AND upper(LOGIN_NAME) <> upper('{3}')
--#8@CPackage.ApprovePackage ApprovePackage (PackageResponseUpdate): the rows of user {3} in package {1}, version {2}, with status {4} (Due) take the SET list {0} (the approval result)
UPDATE PACKAGE_USERS_HISTORY SET {0} WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND upper(LOGIN_NAME) = upper('{3}') AND STATUS = {4}
--#9@CPackage.ApprovePackage ApprovePackage (PackageUserFinish): the rows of package {1}, version {2}, with status {3} (Due) of user {4} take the SET list {0} (completed, and when)
UPDATE PACKAGE_USERS_HISTORY SET {0} WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND STATUS = {3} AND upper(LOGIN_NAME) = upper('{4}')
--#7@CPackage.SendPackageMail SendPackageMail (GetVersionNoandPkgNumber): package {0} as PACKAGE_HDR keeps it, narrowed by the caller to VERSION_NO, PACKAGE_NUMBER, PACKAGE_CATEGORY
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#2@CPackage.SendPackageMail SendPackageMail (GetAllPackageUsers): the users of package {0}, version {1}, whose turn is at sequence {2} or later (the approver's when he replies; -1 when it is submitted: every user with a turn, not the initiator's or submitter's rows), the mail's recipients (LOGIN_NAME, PACKAGE_SUB_ID, TYPE)
SELECT * FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND SEQUENCE >= {2} ORDER BY SEQUENCE, PACKAGE_SUB_ID
--#4@CPackage.SendPackageMail SendPackageMail (GetCurrentPackageUsers): the users of package {0}, version {1}, of type {2} (Recipient: whether the submit's read-receipt mail goes) (LOGIN_NAME, PACKAGE_SUB_ID, TYPE)
SELECT * FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND TYPE = {2} ORDER BY PACKAGE_SUB_ID
--#5@CPackage.SendPackageMail SendPackageMail (GetDocuments): the documents of package {0} at its current version as the mail's table lists them (the caller narrows it to the T-SQL names [Sl.No], [Document Number], [Description], [Due On])
SELECT * FROM (SELECT row_number() OVER (ORDER BY D.IDOC_ID) AS "Sl.No", I.DOC_NO AS "Document Number", I.DOC_DESCRIPTION AS "Description", H.COMPLETION_DUE_ON AS "Due On" FROM PACKAGE_DOC_DET D INNER JOIN PACKAGE_HDR H ON H.PACKAGE_ID = D.PACKAGE_ID AND H.VERSION_NO = D.VERSION_NO LEFT JOIN DOC_INFO I ON I.IDOC_ID = D.IDOC_ID WHERE D.PACKAGE_ID = {0}) P
--#5@Package.ValidateApi ManagePackageDocsResponse's check (IS_NEXT_PROCESSOR): the rows of user {2} in package {0}, version {1}, with the sequence due next, as BizLogicNew #4 gives them to the approval's check (PACKAGE_SUB_ID, TYPE, SEQUENCE, NEXT_SEQUENCE)
SELECT * FROM (SELECT U.PACKAGE_SUB_ID, U.TYPE, U.SEQUENCE, U.LOGIN_NAME, (SELECT min(N.SEQUENCE) FROM PACKAGE_USERS_HISTORY N WHERE N.PACKAGE_ID = U.PACKAGE_ID AND N.VERSION_NO = U.VERSION_NO AND coalesce(N.STATUS, 0) <> 1) AS NEXT_SEQUENCE FROM PACKAGE_USERS_HISTORY U WHERE U.PACKAGE_ID = {0} AND U.VERSION_NO = {1} AND upper(U.LOGIN_NAME) = upper('{2}')) R ORDER BY R.SEQUENCE, R.PACKAGE_SUB_ID
--#2@Package.ValidateApi ManagePackageDocsResponse's check (GET_LOGIN_RESPONSE_COUNT): how many documents of package {0}, version {1}, do not have the response {2} (3, DocResponse.COMPLETE) yet, the responses still due (CNT); ClosePackage closes the package when none is
SELECT * FROM (SELECT COUNT(*) AS CNT FROM PACKAGE_DOC_DET WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND coalesce(RESPONSE, 0) <> {2}) R
--#2@CPackage.ClosePackage
#2@Package.ValidateApi
--#3@Package.ValidateApi ValidateCompletePackage (GET_PACKAGE_COMPLETED_DATE): when package {0}, version {1}, was closed: the COMPLETED_ON of its "Closed By" row, the user row with status {2} (RESPONDED) and response type {3} (COMPLETE)
SELECT * FROM (SELECT COMPLETED_ON FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND STATUS = {2} AND RESPONSE_TYPE = {3} ORDER BY COMPLETED_ON DESC) R
--#1@Package.ValidateApi ValidateCompletePackage (GET_IDOC_TRANS_ID): the transmittal that sends the documents of package {0}, made on or after the day {1} it was closed (yyyy/MM/dd; none: any day), the latest first (TRANS_ID)
SELECT * FROM (SELECT T.TRANS_ID FROM TRANSMITTAL_MST T WHERE coalesce(T.IS_DELETED, 0) = 0 AND coalesce(T.CREATED_ON, now()) >= coalesce(CAST(nullif('{1}', '') AS date), T.CREATED_ON, now()) AND EXISTS (SELECT 1 FROM TRANS_DOC_DET TD INNER JOIN PACKAGE_DOC_DET D ON D.IDOC_ID = TD.IDOC_ID WHERE TD.TRANS_ID = T.TRANS_ID AND coalesce(TD.IS_DELETED, 0) = 0 AND D.PACKAGE_ID = {0}) ORDER BY T.TRANS_ID DESC) R
