--#25 ReviseCustomProperties: the custom field columns (FIELDS_LIST: A,B,C) of the characteristics linked to an object type ({0})
SELECT coalesce(string_agg(DISTINCT CH.FIELD_NAME, ','), '') AS FIELDS_LIST
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0}
