--#41 property sets: the custom property fields {0} (ids, comma separated) with their list type
SELECT CHAR_ID, LOV_TYPE FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID IN ({0})
