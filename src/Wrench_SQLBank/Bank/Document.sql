--#9001 GET_NOTIFICATION_RESOURCES: the notification resources of a document's genealogy node ({0} document, {1} operation type or 0 for all, {2} user or -1 for all)
SELECT NRP.*, U.LOGIN_NAME FROM DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL NRP
INNER JOIN DOC_INFO D ON D.GENO_KEY = NRP.GENO_KEY
INNER JOIN USER_MSTR U ON U.USER_ID = NRP.USER_ID
WHERE D.IDOC_ID = {0} AND ({1} = 0 OR NRP.OPERATION_TYPE = {1}) AND ({2} = -1 OR NRP.USER_ID = {2})
--#9002 LIST_LINK_DOCUMENTS: the documents linked to document {0} by links of kind {1}, with their document type
SELECT L.X_IDOC_ID AS LINK_OBJECT_ID, L.X_INT_REV_NO AS LINK_OBJECT_INT_REV_NO, D.DOC_TYPE AS LINK_DOC_TYPE
FROM DOC_INFO_LINKS L INNER JOIN DOC_INFO D ON D.IDOC_ID = L.X_IDOC_ID
WHERE L.IDOC_ID = {0} AND L.LINK_TYPE = {1}
--#9003 COUNT_RELEASED_DOC: whether document {0} is in status {1} (the caller adds its association criteria)
SELECT COUNT(*) AS DOC_COUNT FROM DOC_INFO WHERE IDOC_ID = {0} AND DOC_STATUS = {1}
--#9301 GetObjectInfo: the genealogy node and creator of a document ({0} document id)
SELECT IDOC_ID, GENO_KEY, CREATED_BY FROM DOC_INFO WHERE IDOC_ID = {0}
--#431 the origin of a user ({0} user id)
SELECT U.ORIGIN_ID, O.ORIGIN_TYPE, O.ORIGIN_CODE FROM USER_MSTR U LEFT JOIN ORIGIN O ON O.ORIGIN_ID = U.ORIGIN_ID WHERE U.USER_ID = {0}
--#1001 updates a document ({0} set statement, {1} document id)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
--#1007 updates a file ({0} set statement, {1} file id)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#1031 marks a registered file ({0} set statement, {1} file id)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#20 the document that already has a number and sheet ({0} document id to leave out or -1, {1} document number, {2} sheet number)
SELECT IDOC_ID, REV_NO_VALUE, USER_REV_NO_VALUE FROM DOC_INFO WHERE DOC_NO = '{1}' AND SHEET_NO = '{2}' AND IDOC_ID <> {0}
--#317 a correspondence that holds a document number ({0} number, {1} document id to leave out)
SELECT IDOC_ID FROM DOC_INFO WHERE DOC_NO = '{0}' AND IDOC_ID <> {1} AND DOC_TYPE = 28
--#257 the external addresses of a correspondence not yet in the address book of a user ({0} correspondence id, {1} login name)
SELECT R.RECIPIENTS AS EMAIL_ADDRESS FROM CORRESPONDENCE_EXT_RECIPIENTS R WHERE R.CORR_ID = {0}
AND NOT EXISTS (SELECT 1 FROM EMAIL_ADDRESS_BOOK_MST B WHERE B.OBJECT_TYPE = 20 AND B.OBJECT_ID = '{1}' AND upper(B.EMAIL_ADDRESS) = upper(R.RECIPIENTS))
--#7 GET_FILE_PROPERTIES: the stored properties of file {0}
SELECT * FROM FILE_INDEX WHERE FILE_ID = {0}
--#1@CUtility.67 ValidateUpdateLink: the documents {0} (ids, comma separated) of a link with their current revision, version and file
SELECT IDOC_ID, DOC_NO, INT_REV_NO, VERSION_NO, FILE_ID FROM DOC_INFO WHERE IDOC_ID IN ({0})
