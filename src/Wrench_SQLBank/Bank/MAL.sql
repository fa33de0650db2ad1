--#362 GetLinkConfiguredDetails: the fields a link of object type {0} gives, with their description ({1} the description column of the language)
SELECT FIELD_NAME, {1} AS DESCRIPTION FROM LINK_CONFIG_FIELDS WHERE OBJECT_TYPE = {0} ORDER BY DISPLAY_ORDER
