--#80 the custom characteristics ({0} characteristic ids) of an object type ({1}) that rule criteria name: their field in the object's custom-field view, data type, value list and name; documents' also those of the classes linked to document organisations (DOC_ORGANIZATION 578)
SELECT DISTINCT CH.CHAR_ID, CH.FIELD_NAME, CH.DATA_TYPE, CH.LOV_TYPE, CH.CHAR_NAME
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0 JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID
WHERE CH.CHAR_ID IN ({0}) AND (L.OBJ_TYPE = {1} OR {1} = 0 AND L.OBJ_TYPE = 578)
ORDER BY CH.CHAR_ID
