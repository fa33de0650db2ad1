--#1 spsLogHeaderSettingTableNames: the logged properties of object types ({0}: further conditions, each starting with AND)
SELECT OBJECT_TYPE, TABLE_NAME, FIELD_NAME, PROPERTY_ID FROM OPERATION_LOG_SETTINGS WHERE 1 = 1 {0}
