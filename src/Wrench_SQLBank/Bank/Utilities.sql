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
--#9102 GET_AUTH_SETUP_DET: the system's authentication setup when it asks for a second factor
SELECT AUTHENTICATION_MODE, AUTHENTICATION_METHOD, MULTI_FACTOR_AUTH_OTP_SOURCE FROM SYS_CONFIG WHERE AUTHENTICATION_METHOD = 1
--#9101 GET_AUTH_MODE_AND_METHOD: the authentication mode and method of the system
SELECT AUTHENTICATION_MODE, AUTHENTICATION_METHOD, MULTI_FACTOR_AUTH_OTP_SOURCE, CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE FROM SYS_CONFIG
--#20036 GET_OPERATOR_AUTH_MODE_DET: the authentication mode and method of an origin
SELECT AUTHENTICATION_MODE, AUTHENTICATION_METHOD, MULTI_FACTOR_AUTH_OTP_SOURCE, CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE FROM ORIGIN WHERE ORIGIN_ID = {0}
--#5@CUtility.3 GetCacheDetails: the cached values of the user ({0} login name, {1} cache type, {2} cache item type, {3} "= '<item id>'" or "IS NULL")
SELECT * FROM CACHE_DETAILS WHERE upper(LOGIN_NAME) = upper('{0}') AND CACHE_TYPE = {1} AND CACHE_ITEM_TYPE = {2} AND CACHE_ITEM_ID {3}
