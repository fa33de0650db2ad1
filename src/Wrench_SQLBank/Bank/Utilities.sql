--#5 GetServerTypeDetails: type and parent of a server
SELECT SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID FROM SERVER_MST WHERE SERVER_ID = {0}
--#101 USER_SEC_OBJECT_DTL_DELETE: removes one user property security detail ({0} detail id)
DELETE FROM SEC_USER_PROPERTY_OBJECT_DTL WHERE SEC_OBJECT_DTL_ID = {0}
--#1 GetNextId: advances a counter ({0} table, {1} column) by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#224 GetControlSettings: the settings of object types, in this column order, which the caller reads by position ({0} object types, {1} sub type or -1, {2} "=" or ">", {3} setting id)
SELECT C.CONFIG_ID, C.CONFIG_DESCRIPTION, C.OBJECT_TYPE, C.CONFIG_FIELD_NAME, C.CONFIG_DATA_TYPE, C.CONFIG_TABLE_NAME, C.DEFAULT_VALUE AS VALUE, C.DEFAULT_VALUE AS VALUE_DESC, C.CONFIG_TYPE,
C.IS_LOV, C.IS_MANDATORY, C.OBJECT_SUB_TYPE, C.DEFAULT_VALUE, C.REFERENCE_TABLE, C.REFERENCE_FIELD
FROM CONFIG_MSTR C WHERE C.OBJECT_TYPE IN ({0}) AND ({1} = -1 OR C.OBJECT_SUB_TYPE = {1}) AND C.CONFIG_ID {2} {3} ORDER BY C.CONFIG_ID
--#225 GetControlSettings: the tables that hold the settings of object types ({0} object types, {1} sub type or -1)
SELECT DISTINCT CONFIG_TABLE_NAME FROM CONFIG_MSTR WHERE OBJECT_TYPE IN ({0}) AND ({1} = -1 OR OBJECT_SUB_TYPE = {1})
--#227 GetControlSettings: the stored values of a settings table ({0} table, {1} condition)
SELECT * FROM {0} WHERE {1}
--#228 ValidateSaveControlSettings: the given settings that belong to the object type ({0} setting ids, {1} object type, {2} sub type or -1)
SELECT CONFIG_ID, CONFIG_TYPE FROM CONFIG_MSTR WHERE CONFIG_ID IN ({0}) AND OBJECT_TYPE = {1} AND ({2} = -1 OR OBJECT_SUB_TYPE = {2})
--#235 ValidateSaveControlSettings / AuditChanges: how settings are stored and checked, one row per allowed value ({0} setting ids)
SELECT C.*, L.LOV_VALUE, L.LOV_DESCRIPTION FROM CONFIG_MSTR C LEFT JOIN CONFIG_LOV L ON L.CONFIG_ID = C.CONFIG_ID WHERE C.CONFIG_ID IN ({0})
--#239 GetControlSettings: the tables that hold the given settings ({0} setting ids)
SELECT CONFIG_TABLE_NAME FROM CONFIG_MSTR WHERE CONFIG_ID IN ({0})
--#9103 GET_SYSTEM_CONFIG: the system configuration
SELECT * FROM SYS_CONFIG
--#9102 GET_AUTH_SETUP_DET: the system's authentication setup when it asks for a second factor (AUTHENTICATION_METHOD 0, as AUTH_METHOD and CMaster.ValidateUpdateUser number two-factor)
SELECT AUTHENTICATION_MODE, AUTHENTICATION_METHOD, MULTI_FACTOR_AUTH_OTP_SOURCE FROM SYS_CONFIG WHERE AUTHENTICATION_METHOD = 0
--#9101 GET_AUTH_MODE_AND_METHOD: the authentication mode and method of the system
SELECT AUTHENTICATION_MODE, AUTHENTICATION_METHOD, MULTI_FACTOR_AUTH_OTP_SOURCE, CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE FROM SYS_CONFIG
--#20036 GET_OPERATOR_AUTH_MODE_DET: the authentication mode and method of an origin (none when ValidateCreateUser is given no origin, {0} empty)
SELECT AUTHENTICATION_MODE, AUTHENTICATION_METHOD, MULTI_FACTOR_AUTH_OTP_SOURCE, CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE FROM ORIGIN WHERE ORIGIN_ID = NULLIF('{0}', '')::integer
--#36@CUtility.GetObjectLogDetails GetObjectLogDetails: the BOQ of an id ({0})
SELECT * FROM BOQ_HDR WHERE BOQ_ID = {0}
--#37@CUtility.GetObjectLogDetails GetObjectLogDetails: the BOQ item of an id ({0})
SELECT * FROM BOQ_ITEM_DTL WHERE BOQ_ITEM_ID = {0}
--#38@CUtility.GetObjectLogDetails GetObjectLogDetails: the checklist of an id ({0})
SELECT * FROM CHECKLIST_MASTER WHERE CHECKLIST_ID = {0}
--#39@CUtility.GetObjectLogDetails GetObjectLogDetails: the checklist task (assignment) of an id ({0})
SELECT * FROM CHECKLIST_ASSIGNMENT_HDR WHERE CHECKLIST_ASSIGN_ID = {0}
--#40@CUtility.GetObjectLogDetails GetObjectLogDetails: the checklist and BOQ operation log rows of the ids given ({0}, comma separated), with the user who logged them
SELECT L.OPERATION_LOG_ID, L.OPERATION_TYPE, L.OBJECT_TYPE, L.OBJECT_ID, L.ITEM_ID, L.LOG_TIME, L.DESCRIPTION, L.IP_ADDRESS, L.USER_ID, U.LOGIN_NAME, U.USER_NAME FROM (
    SELECT OPERATION_LOG_ID, OPERATION_TYPE, OBJECT_TYPE, OBJECT_ID, CHECKLIST_ITEM_ID AS ITEM_ID, LOG_TIME, DESCRIPTION, IP_ADDRESS, USER_ID FROM CHECKLIST_OPERATION_LOG
    UNION ALL SELECT OPERATION_LOG_ID, OPERATION_TYPE, 72, BOQ_ID, BOQ_ITEM_ID, LOG_TIME, LOG_DESCRIPTION, IP_ADDRESS, USER_ID FROM BOQ_OPERATION_LOG
) L LEFT JOIN USER_MSTR U ON U.USER_ID = L.USER_ID WHERE L.OPERATION_LOG_ID IN ({0}) ORDER BY L.LOG_TIME DESC
--#6@CUtility.ValidateUpdateView ValidateUpdateView: the stored view {0}, its creator and where it belongs
SELECT VIEW_ID, VIEW_NAME, FILE_ID, ACCESSIBILITY, MODULE, OBJECT_TYPE, VIEW_TYPE, IS_MODULE_DEFAULT, USAGE, OBJECT_SUB_CATEGORY, CREATED_BY FROM VIEW_HEADER WHERE VIEW_ID = {0}
--#66 the views of a name ({0}) for a module ({1}), object type ({2}) and sub category ({3}, -1 for none) but view {4}, with the name of their creator
SELECT V.VIEW_ID, V.VIEW_NAME, V.ACCESSIBILITY, V.CREATED_BY, U.USER_NAME AS CREATED_BY_USER_NAME FROM VIEW_HEADER V
LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(V.CREATED_BY)
WHERE upper(V.VIEW_NAME) = upper('{0}') AND V.MODULE = {1} AND V.OBJECT_TYPE = {2} AND isnull(V.OBJECT_SUB_CATEGORY, -1) = CAST(NULLIF('{3}', '') AS integer) AND V.VIEW_ID <> {4}
--#5@CUtility.GetDueDate GetCacheDetails: the cached values of the user ({0} login name, {1} cache type, {2} cache item type, {3} "= '<item id>'" or "IS NULL")
SELECT * FROM CACHE_DETAILS WHERE upper(LOGIN_NAME) = upper('{0}') AND CACHE_TYPE = {1} AND CACHE_ITEM_TYPE = {2} AND CACHE_ITEM_ID {3}
--#30152@CDocument.BulkAddAssoDocument GetCorrespondenceDocWorkorderList: the numbers of the documents of the correspondences correspondence {0} replies to
SELECT DISTINCT D.DOC_NO FROM DOC_CORRESPONDENCE_DET T JOIN DOC_CORRESPONDENCE P ON P.CORR_ID = T.PARENT_CORR_ID JOIN DOC_INFO D ON D.IDOC_ID = P.IDOC_ID WHERE T.CORR_ID = {0}
--#2@CDocument.BulkAddAssoDocument UpdateCorrespondenceParentReferenceNumber: correspondence {1} set as the caller's SET statement says ({0})
UPDATE DOC_CORRESPONDENCE SET {0} WHERE CORR_ID = {1}
--#20136@CDelegation GetNextId: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#236 GetControlSettings: the settings of an object type stored in one table, in the column order of #224 ({0} object type, {1} sub type or -1, {2} table, {3} "=" or ">", {4} setting id)
SELECT C.CONFIG_ID, C.CONFIG_DESCRIPTION, C.OBJECT_TYPE, C.CONFIG_FIELD_NAME, C.CONFIG_DATA_TYPE, C.CONFIG_TABLE_NAME, C.DEFAULT_VALUE AS VALUE, C.DEFAULT_VALUE AS VALUE_DESC, C.CONFIG_TYPE,
C.IS_LOV, C.IS_MANDATORY, C.OBJECT_SUB_TYPE, C.DEFAULT_VALUE, C.REFERENCE_TABLE, C.REFERENCE_FIELD
FROM CONFIG_MSTR C WHERE C.OBJECT_TYPE = {0} AND ({1} = -1 OR C.OBJECT_SUB_TYPE = {1}) AND C.CONFIG_TABLE_NAME = '{2}' AND C.CONFIG_ID {3} {4} ORDER BY C.CONFIG_ID
--#1@CUtility.CreateCache CreateCache (CACHE_UPDATE): the user's cache of a type, item type and item id set as the caller's SET statement says ({0} set, {1} login name, {2} cache type, {3} cache item type, {4} item id)
UPDATE CACHE_DETAILS SET {0} WHERE LOGIN_NAME = '{1}' AND CACHE_TYPE = {2} AND CACHE_ITEM_TYPE = {3} AND CACHE_ITEM_ID = '{4}'
--#2@CUtility.CreateCache CreateCache (CACHE_UPDATE_EXCLUDE_ITEM_ID): the user's cache of a type and item type set as the caller's SET statement says ({0} set, {1} login name, {2} cache type, {3} cache item type)
UPDATE CACHE_DETAILS SET {0} WHERE LOGIN_NAME = '{1}' AND CACHE_TYPE = {2} AND CACHE_ITEM_TYPE = {3}
--#2001 DeleteCache: drops the user's cache of a type, item type and item id ({0} login name, {1} cache type, {2} cache item type, {3} item id)
DELETE FROM CACHE_DETAILS WHERE LOGIN_NAME = '{0}' AND CACHE_TYPE = {1} AND CACHE_ITEM_TYPE = {2} AND CACHE_ITEM_ID = '{3}'
--#2096 DeleteCache: drops the user's caches of a type and item type ({0} login name, {1} cache type, {2} cache item type)
DELETE FROM CACHE_DETAILS WHERE LOGIN_NAME = '{0}' AND CACHE_TYPE = {1} AND CACHE_ITEM_TYPE = {2}
