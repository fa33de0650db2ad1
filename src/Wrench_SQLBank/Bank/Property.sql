--#18 GetAddlnProperties: the mandatory custom properties of an object type at a genealogy node ({0} object type, {1} genealogy key, bound; FIELD_NAME, CHAR_NAME are read), as BIZ_18_CUSTOM_PROPERTY #1 reads them
SELECT FIELD_NAME, CHAR_NAME, CHAR_ID FROM CUSTOM_OBJECT_TYPE_CHAR_LINK WHERE OBJECT_TYPE = {0}::int AND OBJECT_ID = {1}::int AND IS_MANDATORY = 1
