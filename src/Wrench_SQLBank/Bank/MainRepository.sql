--#86 the custom property columns among the fields given ({0} the placeholders of the field names, comma separated)
SELECT FIELD_NAME FROM CUSTOM_CHAR_MSTR WHERE FIELD_NAME IN ({0})
