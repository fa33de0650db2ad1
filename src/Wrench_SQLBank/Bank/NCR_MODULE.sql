--#19 (CDefectManagement.GetNCRList) the custom property fields shown at a display level, comma separated ({0} level: 78 safety, 79 quality; {1} the NCR type)
SELECT string_agg(CHAR_FIELD, ',') AS CHAR_LIST FROM CUSTOM_CLASS_CHAR_MSTR WHERE DISPLAY_LEVEL = {0}
