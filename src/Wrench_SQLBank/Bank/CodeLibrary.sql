--#154 GetMailTemplateMappingFields: the fields a mail template can map, filtered on column {0} (mappings.OBJECT_ID, the object type) by value {1} (every object type when {1} is below 1), named in column {2}
SELECT mappings.* FROM (SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID AS OBJECT_ID, FIELD_NAME, {2} AS DISPLAY_FIELD_NAME, DATA_TYPE FROM PROPERTY_MASTER) mappings
WHERE {1} < 1 OR {0} = {1} ORDER BY mappings.OBJECT_ID, mappings.PROPERTY_ID
