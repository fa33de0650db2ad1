--#9 DELETE_VIEW_CRITERIA_KEY_VALUES: the key values of view criterion {0}
DELETE FROM VIEW_CRITERIA_KEY_VALUES WHERE VIEW_CRITERIA_ID = {0}
--#10 DELETE_VIEW_CRITERIA: view criterion {0}
DELETE FROM VIEW_CRITERIA WHERE VIEW_CRITERIA_ID = {0}
--#38 Search: the columns a document search (not an association search) returns beside ITEM_ID when the caller names none (IDOC_ID is its default order)
IDOC_ID, DOC_NO, DOC_DESCRIPTION, ORDER_ID, DOC_STATUS
--#44 MakeQueryCreation: a document search; {0} the columns returned, {1} the columns added to the documents (",'' AS TEMP_DOC_NO ..."), {2} the joins, {3} the WHERE, {4} the visibility condition
SELECT {0} FROM (SELECT DOC_INFO.* {1} FROM DOC_INFO {2} {3}) DOC_SEARCH {4}
