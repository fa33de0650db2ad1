--#224 SaveGenealogySettings: the settings of an object type, as Utilities #224 ({0} object type, {1} sub type or -1, {2} "=" or ">", {3} setting id)
SELECT C.CONFIG_ID, C.CONFIG_DESCRIPTION, C.OBJECT_TYPE, C.CONFIG_FIELD_NAME, C.CONFIG_DATA_TYPE, C.CONFIG_TABLE_NAME, C.DEFAULT_VALUE AS VALUE, C.DEFAULT_VALUE AS VALUE_DESC, C.CONFIG_TYPE,
C.IS_LOV, C.IS_MANDATORY, C.OBJECT_SUB_TYPE, C.DEFAULT_VALUE, C.REFERENCE_TABLE, C.REFERENCE_FIELD
FROM CONFIG_MSTR C WHERE C.OBJECT_TYPE IN ({0}) AND ({1} = -1 OR C.OBJECT_SUB_TYPE = {1}) AND C.CONFIG_ID {2} {3} ORDER BY C.CONFIG_ID
--#224 ValidateSaveGenealogySettings: the setting definitions of an object kind ({0}: 10, genealogy levels) for levels of an object type ({1}) whose kind compares {2} {3}
SELECT * FROM CONFIG_MSTR WHERE OBJECT_TYPE = {0} AND (OBJECT_SUB_TYPE = {1} OR OBJECT_SUB_TYPE = -1) AND CONFIG_TYPE {2} {3} ORDER BY CONFIG_ID
