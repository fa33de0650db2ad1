--#9 DELETE_VIEW_CRITERIA_KEY_VALUES: the key values of view criterion {0}
DELETE FROM VIEW_CRITERIA_KEY_VALUES WHERE VIEW_CRITERIA_ID = {0}
--#10 DELETE_VIEW_CRITERIA: view criterion {0}
DELETE FROM VIEW_CRITERIA WHERE VIEW_CRITERIA_ID = {0}
--#9@CSearch.Search Search, a direct document search with a criterion or a filter on GROUP_CODE, GROUP_DESC or GROUPCODE_ID: the join of a document to its group, the system of its project it is set to (DOC_INFO.SYSTEM_ID, as AddDocument checks it: an ORD_SYS_ID of the project's ORDER_SYSTEM, whose SYSTEM_CODE is a group code of PART_GROUP_MSTR and DESCRIPTION that group's GROUP_DESC, as ManageSystem writes them); #10 gives its columns
LEFT JOIN ORDER_SYSTEM OS ON OS.ORDER_ID = DOC_INFO.ORDER_ID AND OS.ORD_SYS_ID = DOC_INFO.SYSTEM_ID
--#10@CSearch.Search Search: the columns of the group #9 joins, added to the documents for the criterion that names them (GROUP_CODE its code, GROUP_DESC its description, GROUPCODE_ID its id in the project)
OS.SYSTEM_CODE AS GROUP_CODE, OS.DESCRIPTION AS GROUP_DESC, OS.ORD_SYS_ID AS GROUPCODE_ID
--#38 Search: the columns a document search (not an association search) returns beside ITEM_ID when the caller names none (IDOC_ID is its default order)
IDOC_ID, DOC_NO, DOC_DESCRIPTION, ORDER_ID, DOC_STATUS
--#44 MakeQueryCreation: a document search over the documents not deleted (as DMS #1); {0} the columns returned, {1} the columns added to the documents (",'' AS TEMP_DOC_NO ...", custom property fields), {2} the joins, {3} the WHERE (it may name the added columns), {4} the visibility condition; GENEALOGY_STRING, the string of the document's level, is there for the Folder criterion
SELECT {0} FROM (SELECT * FROM (SELECT DOC_INFO.*, GENEALOGY.GENEALOGY_STRING {1} FROM (SELECT * FROM DOC_INFO WHERE isnull(IS_DELETED, 0) = 0) DOC_INFO LEFT JOIN GENEALOGY ON GENEALOGY.GENO_KEY = DOC_INFO.GENO_KEY {2}) DOC_INFO {3}) DOC_SEARCH {4}
--#108@CSearch.LogSearch LogSearch (SGUI_108): the join of a user log (OL) to its user's groups (UG), for a criterion on UG.GROUP_CODE
JOIN USER_MSTR UM ON UM.LOGIN_NAME = OL.LOGIN_NAME JOIN USER_GROUP UG ON UG.USER_ID = UM.USER_ID
--#109@CSearch.LogSearch MakeLogQueryCreation (SGUI_109): the user-management log (sign-ins and sign-outs of USER_LOG, OL), with the joins {0} and the filter {1} (" AND (...)"), latest first
SELECT DISTINCT OL.LOG_ID, OL.LOGIN_NAME, OL.LOGIN_ON, OL.LOGOUT_ON, OL.LOGOUT_TYPE, OL.MACHINE_NAME, OL.IP_ADDRESS FROM USER_LOG OL {0} WHERE 1 = 1 {1} ORDER BY OL.LOGIN_ON DESC
--#106 Search, a content search of documents: the joins that give, beside a document's own file, the files attached to it (DOC_INFO_ASSO rows of the document object at its revision, DIA) and the distribution option files of its correspondence (CDO), whose ids #107 adds for the file filter ContentSearch builds
LEFT JOIN DOC_INFO_ASSO DIA ON DIA.LINK_OBJECT_TYPE = 0 AND DIA.LINK_OBJECT_ID = DOC_INFO.IDOC_ID AND DIA.LINK_OBJECT_INT_REV_NO = DOC_INFO.INT_REV_NO LEFT JOIN DOC_CORRESPONDENCE DCO ON DCO.IDOC_ID = DOC_INFO.IDOC_ID LEFT JOIN CORRESPONDENCE_DISTRIBUTION_OPTION_FILES CDO ON CDO.CORR_ID = DCO.CORR_ID
--#107 Search, a content search of documents: the file ids its filter names (DFILE_ID the document's file, DIAFILE_ID an attached file, CORRES_DISC_OPTION_FILE_ID a distribution option file of its correspondence), over the joins of #106
, DOC_INFO.FILE_ID AS DFILE_ID, DIA.FILE_ID AS DIAFILE_ID, CDO.FILE_ID AS CORRES_DISC_OPTION_FILE_ID
