--#25 ReviseCustomProperties: the custom field columns (FIELDS_LIST: A,B,C) of the characteristics linked to an object type ({0}) that stand as columns of the custom property tables (#3001 copies them), as CUSTOMPROPERTIES #25@CCustomProperties lists them for the save (documents' also those of the classes linked to document organisations)
SELECT coalesce(string_agg(DISTINCT CH.FIELD_NAME, ','), '') AS FIELDS_LIST
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE (L.OBJ_TYPE = {0} OR {0} = 0 AND L.OBJ_TYPE = 578)
AND EXISTS (SELECT 1 FROM information_schema.columns IC WHERE IC.table_name LIKE 'custom\_%\_char\_details' AND IC.column_name = lower(CH.FIELD_NAME))
--#3001 ReviseCustomProperties: keeps the custom property row of object {1} of type {0} (its fields {2}, A,B,C as #25 gives them) in the revision table {4} of its object type's table {3}, at the revision it had
INSERT INTO {4} (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, {2}) SELECT OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, {2} FROM {3} WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
--#1003 ReviseCustomProperties: the custom property row of object {1} of type {0} in its object type's table {2} moves on to the object's next revision (a revise raises the revision by one, as RevisePart's INT_REV_NO + 1)
UPDATE {2} SET OBJECT_REV_NO = OBJECT_REV_NO + 1 WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
--#3002 ReviseCustomProperties: keeps the list values picked for object {1} of type {0} in CUSTOM_OBJECT_CHAR_LOV_VALUES_REV, the table SaveCustomProperties writes an older revision's picks to, at the revision they had
INSERT INTO CUSTOM_OBJECT_CHAR_LOV_VALUES_REV (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, CHAR_ID, LOV_ID, CHAR_VALUE) SELECT OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, CHAR_ID, LOV_ID, CHAR_VALUE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
--#1004 ReviseCustomProperties: the list values picked for object {1} of type {0} (CUSTOM_OBJECT_CHAR_LOV_VALUES, the latest revision's) move on to its next revision, as #1003 moves its row
UPDATE CUSTOM_OBJECT_CHAR_LOV_VALUES SET OBJECT_REV_NO = OBJECT_REV_NO + 1 WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
