--#9 DELETE_VIEW_CRITERIA_KEY_VALUES: the key values of view criterion {0}
DELETE FROM VIEW_CRITERIA_KEY_VALUES WHERE VIEW_CRITERIA_ID = {0}
--#10 DELETE_VIEW_CRITERIA: view criterion {0}
DELETE FROM VIEW_CRITERIA WHERE VIEW_CRITERIA_ID = {0}
--#38 Search: the columns a document search (not an association search) returns beside ITEM_ID when the caller names none (IDOC_ID is its default order)
IDOC_ID, DOC_NO, DOC_DESCRIPTION, ORDER_ID, DOC_STATUS
--#44 MakeQueryCreation: a document search; {0} the columns returned, {1} the columns added to the documents (",'' AS TEMP_DOC_NO ...", custom property fields), {2} the joins, {3} the WHERE (it may name the added columns), {4} the visibility condition
SELECT {0} FROM (SELECT * FROM (SELECT DOC_INFO.* {1} FROM DOC_INFO {2}) DOC_INFO {3}) DOC_SEARCH {4}
--#108@CSearch.8 LogSearch (SGUI_108): the join of a user log (OL) to its user's groups (UG), for a criterion on UG.GROUP_CODE
JOIN USER_MSTR UM ON UM.LOGIN_NAME = OL.LOGIN_NAME JOIN USER_GROUP UG ON UG.USER_ID = UM.USER_ID
--#109@CSearch.8 MakeLogQueryCreation (SGUI_109): the user-management log (sign-ins and sign-outs of USER_LOG, OL), with the joins {0} and the filter {1} (" AND (...)"), latest first
SELECT DISTINCT OL.LOG_ID, OL.LOGIN_NAME, OL.LOGIN_ON, OL.LOGOUT_ON, OL.LOGOUT_TYPE, OL.MACHINE_NAME, OL.IP_ADDRESS FROM USER_LOG OL {0} WHERE 1 = 1 {1} ORDER BY OL.LOGIN_ON DESC
