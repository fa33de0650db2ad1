--#224 SaveControlSettings: the settings of an object type, as Utilities #224 ({0} object type, {1} sub type or -1, {2} "=" or ">", {3} setting id)
SELECT C.CONFIG_ID, C.CONFIG_DESCRIPTION, C.OBJECT_TYPE, C.CONFIG_FIELD_NAME, C.CONFIG_DATA_TYPE, C.CONFIG_TABLE_NAME, C.DEFAULT_VALUE AS VALUE, C.DEFAULT_VALUE AS VALUE_DESC, C.CONFIG_TYPE,
C.IS_LOV, C.IS_MANDATORY, C.OBJECT_SUB_TYPE, C.DEFAULT_VALUE, C.REFERENCE_TABLE, C.REFERENCE_FIELD
FROM CONFIG_MSTR C WHERE C.OBJECT_TYPE IN ({0}) AND ({1} = -1 OR C.OBJECT_SUB_TYPE = {1}) AND C.CONFIG_ID {2} {3} ORDER BY C.CONFIG_ID
--#1028 SaveControlSettings: stores settings in their table ({0} table, {1} SET list, {2} condition)
UPDATE {0} SET {1} WHERE {2}
--#3 GetControlSettings: the genealogy level whose settings are read, with its object type ({0} GENO_KEY)
SELECT GENO_KEY, OBJECT FROM GENEALOGY WHERE GENO_KEY = {0}
