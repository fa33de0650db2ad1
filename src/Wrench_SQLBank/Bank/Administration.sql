--#19 the custom property fields shown at a display level, comma separated ({0} level)
SELECT string_agg(CHAR_FIELD, ',') AS CHAR_LIST FROM CUSTOM_CLASS_CHAR_MSTR WHERE DISPLAY_LEVEL = {0}
--#45 the custom property values of documents shown at a display level ({0} level, {1} document ids)
SELECT V.OBJECT_ID AS IDOC_ID, C.CHAR_FIELD, V.CHAR_VALUE, V.LOV_ID FROM CUSTOM_OBJECT_CHAR_LOV_VALUES V JOIN CUSTOM_CLASS_CHAR_MSTR C ON C.CHAR_ID = V.CHAR_ID
WHERE V.OBJECT_TYPE = 0 AND V.OBJECT_ID IN ({1}) AND C.DISPLAY_LEVEL = {0}
--#2@CDocument.89 GetRevisionInfo S_LCS_BY_LCS_ID: the revision series of life-cycle status {0}
SELECT REV_SERIES_ID, USE_EXT_REV_SERIES FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_ID = {0}
--#3@CDocument.89 GetRevisionInfo S_ORDER_REV_NO_BY_INDEX: the internal and external revision at index {1} of revision series {0}
SELECT INTERNAL_REV_NO, EXTERNAL_REV_NO FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = {0} AND INTERNAL_REV_NO = {1}
