--#2 the custom property fields set up for an object type ({0}) and genealogy node ({1}; {2} the custom field object type), as column lists (SaveAsDocument)
SELECT * FROM (SELECT string_agg('C.' || CM.FIELD_NAME, ',' ORDER BY CM.CHAR_ID) AS CHAR_FIELD_CONVERTED, string_agg(CM.FIELD_NAME, ',' ORDER BY CM.CHAR_ID) AS CHAR_FIELD
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID = CC.CHAR_ID
WHERE L.OBJ_TYPE IN ({0}, {2}) AND L.OBJ_TYPE_ID = {1}) FIELDS
--#40 the custom property values of a document ({2}, revision {3}) in its object type's table ({8}; {5} the fields #2 lists), one row per field (SaveAsDocument)
SELECT CM.FIELD_NAME, to_jsonb(C) ->> lower(CM.FIELD_NAME) AS CHAR_VALUE, NULL::int AS LOV_ID
FROM {8} C JOIN CUSTOM_CHAR_MSTR CM ON lower(CM.FIELD_NAME) = ANY (string_to_array(lower('{5}'), ','))
WHERE C.OBJECT_ID = {2}
