--#1 GET_MANDATORY_CUSTOM_PRP_FOR_OBJECT: the mandatory custom properties of an object type at a genealogy node ({0} object type, {1} genealogy key)
SELECT FIELD_NAME, CHAR_NAME, CHAR_ID FROM CUSTOM_OBJECT_TYPE_CHAR_LINK WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND IS_MANDATORY = 1
