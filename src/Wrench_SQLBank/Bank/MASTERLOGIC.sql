--#236 GetCustomCharMasterDetails: the characteristics of the ids {0} (a comma list)
SELECT C.CHAR_ID, C.CHAR_NAME, C.FIELD_NAME, C.DATA_TYPE, C.FIELD_SIZE, C.DECIMAL_SIZE, C.IS_MANDATORY, C.LOV_TYPE AS CHAR_TYPE, C.DEFAULT_VALUE, C.QUERY
FROM CUSTOM_CHAR_MSTR C WHERE C.CHAR_ID IN ({0}) ORDER BY C.CHAR_ID
--#156 the kinds of value a characteristic holds (CEnumerator.DBManager.DataTypes)
SELECT DATA_TYPE, DATA_TYPE_NAME FROM (VALUES (1, 'Integer'), (2, 'Decimal'), (3, 'Text'), (4, 'Date and time')) AS T (DATA_TYPE, DATA_TYPE_NAME) ORDER BY DATA_TYPE
--#157 the ways a characteristic takes its values: entered, from a query, from a list
SELECT CHAR_TYPE, CHAR_TYPE_NAME FROM (VALUES (1, 'Entered'), (2, 'From a query'), (3, 'From a list')) AS T (CHAR_TYPE, CHAR_TYPE_NAME) ORDER BY CHAR_TYPE
