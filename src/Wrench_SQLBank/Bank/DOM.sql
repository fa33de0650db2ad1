--#12 GetDocDataByIdocIds: documents of a list ({0} IDOC_IDs, comma separated)
SELECT D.*, O.ORDER_NO, O.ORDER_DESCRIPTION FROM DOC_INFO D LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = D.ORDER_ID WHERE D.IDOC_ID IN ({0})
--#12@CDocument.GetUsersForDocumentModificationMail CollectInfoForDocumentModificationMailBulk (GetDocDataByIdocIds): the documents {0} at their latest revision (no revision change is kept, REVISION_CHANGE 0)
SELECT IDOC_ID, INT_REV_NO, DOC_NO, 0 AS REVISION_CHANGE FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#25@CDocument.GetUsersForDocumentModificationMail GetUsersForDocumentModificationMail (GetModificationUsers): the links {0} of document {1} at revision {2}: the documents that link it (IDOC_ID) beside the document itself (X_IDOC_ID)
SELECT L.IDOC_ID, L.X_IDOC_ID FROM DOC_INFO_LINKS L WHERE L.X_IDOC_ID = {1} AND isnull(L.X_INT_REV_NO, {2}) = {2}
--#244@CDocument.GetUsersForDocumentModificationMail GetUsersForDocumentModificationMail: the users to tell of the change of document {0} ({1}): the notification pool (notify on edit) of the nodes of the documents {2}, then the parts {3}-{7}
SELECT U.LOGIN_NAME, P.OPERATION_TYPE, 'Notification pool' AS ACTION FROM DOC_INFO D JOIN DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL P ON P.GENO_KEY = D.GENO_KEY AND P.NOTIFY_ON_EDIT = 1
JOIN USER_MSTR U ON U.USER_ID = P.USER_ID WHERE D.IDOC_ID {2}
{3} {4} {5} {6} {7}
--#245@CDocument.GetUsersForDocumentModificationMail (part of #244, a document with no links): the user who created document {0}
UNION SELECT D.CREATED_BY, 1, 'Created' FROM DOC_INFO D WHERE D.IDOC_ID = {0} AND D.CREATED_BY IS NOT NULL
--#246@CDocument.GetUsersForDocumentModificationMail (part of #244, linked documents of {0}): the users who created the documents {1}
UNION SELECT D.CREATED_BY, 1, 'Created' FROM DOC_INFO D WHERE D.IDOC_ID IN ({1}) AND D.CREATED_BY IS NOT NULL
--#247@CDocument.GetUsersForDocumentModificationMail (part of #244, a modification of {0} with linked documents): the users who have the files of the documents {1} checked out
UNION SELECT F.COUT_BY, 2, 'Checked out' FROM DOC_INFO D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.IDOC_ID IN ({1}) AND F.IS_CHECKEDOUT = 1 AND F.COUT_BY IS NOT NULL
--#248@CDocument.GetUsersForDocumentModificationMail (part of #244, linked documents): the users who last edited the documents {1} that link document {0}
UNION SELECT D.LAST_EDITED_BY, 3, 'Edited' FROM DOC_INFO D WHERE D.IDOC_ID IN ({1}) AND D.IDOC_ID <> {0} AND D.LAST_EDITED_BY IS NOT NULL
--#377@CDocument.GetUsersForDocumentModificationMail (part of #244, a modification): the user who last edited document {0}
UNION SELECT D.LAST_EDITED_BY, 3, 'Edited' FROM DOC_INFO D WHERE D.IDOC_ID = {0} AND D.LAST_EDITED_BY IS NOT NULL
