--#2 the custom property fields set up for an object type ({0}) and module ({1}; {2} the custom field object type), as column lists. A document (type 0) has too the classes linked to its organisation (DOC_ORGANIZATION 578 at its DOC_ORIGIN_TYPE, ManageCustomCharClassObjectLink).
SELECT * FROM (SELECT string_agg('C.' || CM.FIELD_NAME, ',' ORDER BY CM.CHAR_ID) AS CHAR_FIELD_CONVERTED, string_agg(CM.FIELD_NAME, ',' ORDER BY CM.CHAR_ID) AS CHAR_FIELD
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID = CC.CHAR_ID
WHERE L.OBJ_TYPE IN ({0}, {2}) AND L.OBJ_TYPE_ID = {1} OR {0} = 0 AND L.OBJ_TYPE = 578 AND L.OBJ_TYPE_ID::text = (SELECT D.DOC_ORIGIN_TYPE FROM DOC_INFO D WHERE D.IDOC_ID = {1})) FIELDS
--#4 the custom properties set up for an object type ({0}) and module ({1}), without values, with their defaults, which the task and task-rule checks read ({2} the login name); a document's as #2
SELECT CM.CHAR_ID, CM.CHAR_NAME, CM.FIELD_NAME AS CHAR_FIELD, CM.DATA_TYPE, CC.MULTIPLE_LOV, CC.IS_MANDATORY, CC.IS_OBSOLETE, CM.DEFAULT_VALUE, CAST(NULL AS varchar) AS CHAR_VALUE
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID = CC.CHAR_ID
WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1} OR {0} = 0 AND L.OBJ_TYPE = 578 AND L.OBJ_TYPE_ID::text = (SELECT D.DOC_ORIGIN_TYPE FROM DOC_INFO D WHERE D.IDOC_ID = {1}) ORDER BY CM.CHAR_ID
--#46 the custom property values of an object ({0} type, {1} id, {2} revision)
SELECT CHAR_ID, CHAR_VALUE, LOV_ID FROM CUSTOM_PROPERTY_DETAILS WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND INT_REV_NO = {2}
--#3 GetCustomProperties: the custom properties set up for an object type ({7}) and module ({1}) with the values object {2} of type {0} has at revision {3} in its type's table {8} (else in {9}); {4}/{5} the field lists, {6} the login name; a document's as #2
SELECT CM.CHAR_ID, CM.CHAR_NAME, CM.FIELD_NAME AS CHAR_FIELD, CM.DATA_TYPE, CC.MULTIPLE_LOV, CC.IS_MANDATORY, CC.IS_OBSOLETE, CM.DEFAULT_VALUE,
(SELECT V.J ->> lower(CM.FIELD_NAME) FROM (SELECT 0 AS K, to_jsonb(C) AS J FROM {8} C WHERE C.OBJECT_TYPE = {0} AND C.OBJECT_ID = {2} AND C.OBJECT_REV_NO = {3}
 UNION ALL SELECT 1, to_jsonb(R) FROM {9} R WHERE R.OBJECT_TYPE = {0} AND R.OBJECT_ID = {2} AND R.OBJECT_REV_NO = {3}) V ORDER BY V.K LIMIT 1) AS CHAR_VALUE
FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID = CC.CHAR_ID
WHERE L.OBJ_TYPE = {7} AND L.OBJ_TYPE_ID = {1} OR {7} = 0 AND L.OBJ_TYPE = 578 AND L.OBJ_TYPE_ID::text = (SELECT D.DOC_ORIGIN_TYPE FROM DOC_INFO D WHERE D.IDOC_ID = {1}) ORDER BY CM.CHAR_ID
