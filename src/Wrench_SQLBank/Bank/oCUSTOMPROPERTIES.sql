--#2 oCustomPropertiesByObject (CBillOfQuantity.GetBOQItemDetails): the custom property fields set up for an object type ({0}) and its id ({1}; {2} the custom field object type), as column lists (as Base #2)
SELECT * FROM (SELECT string_agg('C.' || CM.FIELD_NAME, ',' ORDER BY CM.CHAR_ID) AS CHAR_FIELD_CONVERTED, string_agg(CM.FIELD_NAME, ',' ORDER BY CM.CHAR_ID) AS CHAR_FIELD
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID = CC.CHAR_ID
WHERE L.OBJ_TYPE IN ({0}, {2}) AND L.OBJ_TYPE_ID = {1}) FIELDS
