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
