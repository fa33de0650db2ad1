--#77 property sets: how many of the custom property fields {0} (ids, comma separated) exist
SELECT COUNT(*) AS COUNT FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID IN ({0})
--#78 property sets: how many of the properties {0} (ids, comma separated) exist
SELECT COUNT(*) AS COUNT FROM PROPERTY_MASTER WHERE PROPERTY_ID IN ({0})
