--#8 sqlidGetLogOperation_001 (CDefectManagement.GetLogOperation LOG_OPERATION): the defect operation log of object {0} of object type {1} (-1, the caller's value when no OBJECT_TYPE is named: every type), filter {2} (" AND ( ... )" or empty), newest first
SELECT * FROM (SELECT L.OPERATION_LOG_ID, L.OPERATION_TYPE, L.OBJECT_ID, L.OBJECT_TYPE, L.USER_ID, U.USER_NAME, U.LOGIN_NAME, L.LOG_TIME, L.LOG_DESCRIPTION, L.IP_ADDRESS
    FROM DEFECT_OPERATION_LOG L LEFT JOIN USER_MSTR U ON U.USER_ID = L.USER_ID) LOG_OPERATION
WHERE OBJECT_ID = {0} AND ({1} = -1 OR OBJECT_TYPE = {1}) {2} ORDER BY LOG_TIME DESC, OPERATION_LOG_ID DESC
