--#33 the custom property values of a genealogy node that a new document takes over ({0} genealogy key, {1} revision, {2} process id)
SELECT {2} AS PROCESS_ID, C.CHAR_FIELD, V.CHAR_VALUE, V.LOV_ID FROM CUSTOM_OBJECT_CHAR_LOV_VALUES V JOIN CUSTOM_CLASS_CHAR_MSTR C ON C.CHAR_ID = V.CHAR_ID
WHERE V.OBJECT_TYPE = 10 AND V.OBJECT_ID = {0} AND V.OBJECT_REV_NO = {1}
