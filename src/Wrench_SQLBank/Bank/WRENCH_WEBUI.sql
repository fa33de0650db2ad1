--#11 FLT_GET_SEARCH_OBJECT_IN_CLAUSE: the condition statements 10 and 62 take as {3} (after AND) for an object (not branch) search; C is the criteria/display table
AND C.BRANCH_SEARCH IN (0)
--#62 the search criteria of a searchable object ({0} searchable object, {1} object type, {2} language CRITERIA_NAME column, {3} condition #9/#11, or empty); GetSearchCriteria reads CRITERIA_FIELD_NAME
SELECT C.SEARCH_CRITERIA_ID, C.SL_NO, C.CRITERIA_FIELD_NAME, C.{2} AS CRITERIA_NAME, C.CRITERIA_DATA_TYPE, C.CRITERIA_FIELD_SIZE FROM SEARCH_CRITERIA C WHERE C.SEARCHABLE_OBJECT = {0} AND C.OBJECT_TYPE = {1} {3} ORDER BY C.SL_NO
--#10 FLT_GET_SEARCH_DISPLAY_DETAILS: the display columns of a searchable object ({0} searchable object, {1} object type, {2} language DISPLAY_FIELD_NAME column, {3} condition #9/#11, or empty)
SELECT C.SEARCH_DISPLAY_ID, C.SL_NO, C.FIELD_NAME, C.{2} AS DISPLAY_FIELD_NAME FROM SEARCH_DISPLAY_DETAILS C WHERE C.SEARCHABLE_OBJECT = {0} AND C.OBJECT_TYPE = {1} {3} ORDER BY C.SL_NO
--#9@CSearch.GetSearchCriteria FLT_GET_SEARCH_BRANCH_IN_CLAUSE: the condition statements 10 and 62 take as {3} (after AND) for a branch search (the branch-only criteria and columns); C is the criteria/display table
AND C.BRANCH_SEARCH IN (1)
--#17@CSearch.GetSearchCriteria ValidateLogSearch (GET_LOG_SELECTED_CRITERIA): the log search criteria of searchable object {0} named by the condition {1} (CRITERIA_FIELD_NAME = '...' OR ...), with their data type and name
SELECT CRITERIA_FIELD_NAME, CRITERIA_DATA_TYPE, CRITERIA_NAME, CRITERIA_FIELD_SIZE FROM LOG_SEARCH_CRITERIA WHERE SEARCHABLE_OBJECT = {0} AND ({1})
--#101@CSearch.GetSearchCriteria GetSearchCriteria by search mode: the display fields of searchable object {0} in search mode {1} (SEARCH_DISPLAY_DETAILS of that object type, {2} the language DISPLAY_FIELD_NAME column), then the active custom properties linked to its custom field object type {3}
SELECT C.SEARCH_DISPLAY_ID, C.SL_NO, C.FIELD_NAME, C.{2} AS DISPLAY_FIELD_NAME FROM SEARCH_DISPLAY_DETAILS C WHERE C.SEARCHABLE_OBJECT = {0} AND C.OBJECT_TYPE = {1}
UNION ALL
SELECT DISTINCT NULL::integer, NULL::integer, CH.FIELD_NAME, CH.CHAR_NAME FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
    JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {3}
