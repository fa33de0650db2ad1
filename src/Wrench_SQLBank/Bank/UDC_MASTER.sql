--#1@CMaster.ValidateUpdateCustomCharMaster ValidateUpdateCustomCharMaster (UDC_CHAR_VALUES): characteristic {0} as stored: its field, data type, list type, size and decimals
SELECT CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE, LOV_TYPE, FIELD_SIZE, DECIMAL_SIZE FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = {0}
