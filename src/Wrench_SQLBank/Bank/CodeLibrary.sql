--#154 GetMailTemplateMappingFields: the fields a mail template can map, filtered on column {0} (mappings.OBJECT_ID, the object type) by value {1} (every object type when {1} is below 1), named in column {2}
SELECT mappings.* FROM (SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID AS OBJECT_ID, FIELD_NAME, {2} AS DISPLAY_FIELD_NAME, DATA_TYPE FROM PROPERTY_MASTER) mappings
WHERE {1} < 1 OR {0} = {1} ORDER BY mappings.OBJECT_ID, mappings.PROPERTY_ID
--#1031 ManageCustomCharLOVMaster: {0} the SET list of value {1} of a characteristic's list
UPDATE CUSTOM_LOV_MSTR SET {0} WHERE LOV_ID = {1}
--#2050 ManageCustomCharLOVMaster DeleteCustomLOVRelation: the projects value {0} is kept for
DELETE FROM CUSTOM_PROJECT_LOV WHERE LOV_ID = {0}
--#2051 ManageCustomCharLOVMaster DeleteCustomLOV: value {0} of a characteristic's list
DELETE FROM CUSTOM_LOV_MSTR WHERE LOV_ID = {0}
