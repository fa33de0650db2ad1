--#14 the custom properties of object type {0} at genealogy node {1}
SELECT C.CHAR_ID, C.FIELD_NAME, C.CHAR_NAME, C.IS_MANDATORY FROM CUSTOM_OBJ_TYPE_CLASS_LINK L
JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = CC.CHAR_ID
WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1}
--#33 the custom property values of a genealogy node that a new document takes over ({0} genealogy key, {1} revision, {2} process id)
SELECT {2} AS PROCESS_ID, C.CHAR_FIELD, V.CHAR_VALUE, V.LOV_ID FROM CUSTOM_OBJECT_CHAR_LOV_VALUES V JOIN CUSTOM_CLASS_CHAR_MSTR C ON C.CHAR_ID = V.CHAR_ID
WHERE V.OBJECT_TYPE = 10 AND V.OBJECT_ID = {0} AND V.OBJECT_REV_NO = {1}
--#4 GetObjectCustomPropertyList: the custom properties (FIELD_NAME, CHAR_NAME) of the classes linked to object type {0}, item {1}
SELECT CH.FIELD_NAME, CH.CHAR_NAME FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1}
--#3 GET_CUSTOM_PROPERTY_SETS_MANDATORY_LIST: the mandatory custom properties (FIELD_NAME, CHAR_NAME) of the classes linked to object type {0}, item {1}
SELECT CH.FIELD_NAME, CH.CHAR_NAME FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1} AND (CC.IS_MANDATORY = 1 OR CH.IS_MANDATORY = 1)
--#1 SelectCustomPropertyByObjectAndID: the custom properties (FIELD_NAME, CHAR_NAME) of the classes linked to object type {0}, item {1}
SELECT CH.FIELD_NAME, CH.CHAR_NAME FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1}
--#1@CCustomProperties.ManageCustomCharClassLink PopulateCharMasterDetails: the characteristics linked to class {0}, with how they are linked
SELECT CC.CLASS_ID, CC.CHAR_ID, CH.CHAR_NAME, CH.FIELD_NAME, CH.DATA_TYPE, CH.FIELD_SIZE, CH.LOV_TYPE, CC.IS_MANDATORY, CC.MULTIPLE_LOV, CC.INHERIT_ON_REVISE, CC.IS_OBSOLETE
FROM CUSTOM_CLASS_CHAR_MSTR CC JOIN CUSTOM_CHAR_MSTR CH ON CH.CHAR_ID = CC.CHAR_ID WHERE CC.CLASS_ID = {0} ORDER BY CH.CHAR_NAME
--#2@CCustomProperties.ManageCustomCharClassLink PopulateCharMastersFilterProperties: the classes whose CLASS_ID is {0} {1} ("=" one class, ">" 0 every class), with the number of characteristics linked ({2}: further AND conditions)
SELECT C.CLASS_ID, C.CLASS_NAME, C.INHERIT_ON_REVISE, (SELECT COUNT(*) FROM CUSTOM_CLASS_CHAR_MSTR CC WHERE CC.CLASS_ID = C.CLASS_ID AND CC.IS_OBSOLETE = 0) AS CHAR_COUNT
FROM CUSTOM_CLASS_MSTR C WHERE C.CLASS_ID {0} {1} {2}
--#101@CCustomProperties.ManageCustomCharClassLink CustomCharClassLinkObsolete: {0} the set clause (IS_OBSOLETE) for every characteristic link of class {1}
UPDATE CUSTOM_CLASS_CHAR_MSTR SET {0} WHERE CLASS_ID = {1}
--#102@CCustomProperties.ManageCustomCharClassLink DeleteCustomCharClassLink: the link of class {0} and characteristic {1}
DELETE FROM CUSTOM_CLASS_CHAR_MSTR WHERE CLASS_ID = {0} AND CHAR_ID = {1}
--#103@CCustomProperties.ManageCustomCharClassLink DeleteCustomClassChar: characteristic {1} taken off the object types that had it through class {0}
DELETE FROM CUSTOM_OBJECT_TYPE_CHAR_LINK WHERE CHAR_ID = {1} AND (OBJECT_TYPE, OBJECT_ID) IN (SELECT OBJ_TYPE, OBJ_TYPE_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK WHERE CLASS_ID = {0})
--#105@CCustomProperties.ManageCustomCharClassLink GetCustomCharMstrProperties: the names of the characteristics {0} (a comma list of ids)
SELECT CHAR_ID, CHAR_NAME FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID IN ({0})
--#107@CCustomProperties.ManageCustomCharClassLink UpdateCustomCharClassLink: {0} the set clause for the link of class {1} and characteristic {2}
UPDATE CUSTOM_CLASS_CHAR_MSTR SET {0} WHERE CLASS_ID = {1} AND CHAR_ID = {2}
--#1@CCustomProperties.ValidateManageCustomCharClassObjectLink CHECK_FOR_DUP_OBJECT_TYPE_LINK: the classes among {0} (a comma list of ids) linked with object {1} of type {2} already
SELECT CLASS_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK WHERE CLASS_ID IN ({0}) AND OBJ_TYPE_ID = {1} AND OBJ_TYPE = {2}
--#2@CCustomProperties.ValidateManageCustomCharClassObjectLink CHECK_FOR_DUP_ADD_OBJECT_TYPE_LINK: the characteristics of the classes {0} that object {1} of type {2} has already through another class linked with it
SELECT DISTINCT CC.CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR CC JOIN CUSTOM_CLASS_CHAR_MSTR CO ON CO.CHAR_ID = CC.CHAR_ID AND CO.IS_OBSOLETE = 0 AND CO.CLASS_ID NOT IN ({0})
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CO.CLASS_ID AND L.OBJ_TYPE_ID = {1} AND L.OBJ_TYPE = {2} WHERE CC.CLASS_ID IN ({0}) AND CC.IS_OBSOLETE = 0
--#3@CCustomProperties.ValidateManageCustomCharClassObjectLink CHK_WF_TEAM_STAGE_VALID: stage {1} of workflow team {0}
SELECT WF_TEAM_ID, STAGE_ID FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1}
--#25@CCustomProperties SaveCustomProperties: the custom field columns (FIELDS_LIST: A,B,C) of object {1} of type {0} at revision {2}: the fields of the characteristics linked to its object type (documents' also those of the classes linked to document organisations, DOC_ORGANIZATION 578) that stand as columns of the custom property tables
SELECT coalesce(string_agg(DISTINCT CH.FIELD_NAME, ','), '') AS FIELDS_LIST
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID
WHERE (L.OBJ_TYPE = {0} OR {0} = 0 AND L.OBJ_TYPE = 578) AND EXISTS (SELECT 1 FROM information_schema.columns IC WHERE IC.table_name LIKE 'custom\_%\_char\_details' AND IC.column_name = lower(CH.FIELD_NAME))
--#6@CCustomProperties SaveCustomProperties of an old revision (below 0, AddDocument's REVISION_STATUS 1): the row of object {1} of type {0} in its object type's table {2}, whose custom fields give the old values for the change log
SELECT * FROM {2} WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
--#10@CCustomProperties SaveCustomProperties: the custom property row of object {1} of type {0} at revision {2} with the fields {3}, from its object type's table {4}, else from its revision table {5}
SELECT * FROM (SELECT 0 AS SRC, OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, {3} FROM {4} WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND OBJECT_REV_NO = {2}
UNION ALL SELECT 1, OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, {3} FROM {5} WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND OBJECT_REV_NO = {2}) V ORDER BY SRC
--#2003@CCustomProperties SaveCustomProperties: drops an object's custom property row of its object type's table before the new row goes in ({0} object type, {1} object id, {2} the table)
DELETE FROM {2} WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
--#1001@CCustomProperties SaveCustomProperties: the custom property row of object {1} of type {3} at revision {2} in its object type's table {4} takes the SET list {0}
UPDATE {4} SET {0} WHERE OBJECT_ID = {1} AND OBJECT_REV_NO = {2} AND OBJECT_TYPE = {3}
--#2001@CCustomProperties SaveCustomProperties: drops the list values object {0} of type {1} holds for characteristic {2} at its latest revision, before the entries picked go in
DELETE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND CHAR_ID = {2}
--#2002@CCustomProperties SaveCustomProperties: drops the list values object {0} of type {2} holds for characteristic {3} at its older revision {1}, before the entries picked go in
DELETE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES_REV WHERE OBJECT_ID = {0} AND OBJECT_REV_NO = {1} AND OBJECT_TYPE = {2} AND CHAR_ID = {3}
--#18@CCustomProperties SaveCustomProperties: the list values (LOV_VALUES, the display texts as the save joins them) that object {1} of type {2} holds for characteristic {0}, logged as the value changed
SELECT string_agg(M.LOV_DISPLAY, ',' ORDER BY M.LOV_VALUE) AS LOV_VALUES FROM CUSTOM_OBJECT_CHAR_LOV_VALUES V JOIN CUSTOM_LOV_MSTR M ON M.LOV_ID = V.LOV_ID
WHERE V.CHAR_ID = {0} AND V.OBJECT_ID = {1} AND V.OBJECT_TYPE = {2}
