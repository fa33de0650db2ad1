--#1 active_char_list: the field columns of the active custom properties of documents (object type 0) as one list (CHAR_LIST; one row, empty when there are none)
SELECT coalesce(string_agg(DISTINCT CH.FIELD_NAME, ','), '') AS CHAR_LIST
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = 0
