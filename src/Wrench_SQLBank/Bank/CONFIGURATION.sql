--#224 the control settings of an object type ({0}; {1} the parent object) whose id is {2} {3}, with the default value
SELECT CONFIG_ID, CONFIG_DESCRIPTION, OBJECT_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE, CAST(DEFAULT_VALUE AS varchar(400)) AS VALUE
FROM CONFIG_MSTR WHERE OBJECT_TYPE = {0} AND CONFIG_ID {2} {3}
--#1028 updates a settings table ({0}: table, {1}: SET list, {2}: condition)
UPDATE {0} SET {1} WHERE {2}
