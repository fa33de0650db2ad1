--#154 GetTemplateObjectProperties: the properties templates of category {0} can map (every category when {0} is below 1), named in column {1}, {2} the caller's " AND ..." conditions on OBJECT_TYPE_ID, PROPERTY_TYPE and the filter
SELECT * FROM (SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID, TEMPLATE_CATEGORY_ID, FIELD_NAME, {1} AS DISPLAY_FIELD_NAME, DATA_TYPE FROM PROPERTY_MASTER
               WHERE {0} < 1 OR TEMPLATE_CATEGORY_ID IS NULL OR TEMPLATE_CATEGORY_ID = {0}) P WHERE 1 = 1 {2}
