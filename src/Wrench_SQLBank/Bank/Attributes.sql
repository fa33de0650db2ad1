--#19 (CDefectManagement.GetIssueList) the custom property fields shown at a display level, comma separated ({0} level)
SELECT string_agg(CHAR_FIELD, ',') AS CHAR_LIST FROM CUSTOM_CLASS_CHAR_MSTR WHERE DISPLAY_LEVEL = {0}
