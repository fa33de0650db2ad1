--#9001 GET_NOTIFICATION_RESOURCES: the notification resources of a document's genealogy node ({0} document, {1} operation type or 0 for all, {2} user or -1 for all)
SELECT NRP.*, U.LOGIN_NAME FROM DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL NRP
INNER JOIN DOC_INFO D ON D.GENO_KEY = NRP.GENO_KEY
INNER JOIN USER_MSTR U ON U.USER_ID = NRP.USER_ID
WHERE D.IDOC_ID = {0} AND ({1} = 0 OR NRP.OPERATION_TYPE = {1}) AND ({2} = -1 OR NRP.USER_ID = {2})
