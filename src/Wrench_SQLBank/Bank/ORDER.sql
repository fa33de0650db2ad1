--#1 a project ({0} ORDER_ID): its record, as the callers read its number, description, rates and settings
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#276 DraftTender: the tender internal distribution list of project {0}, which a new tender of it takes over
SELECT L.ORDER_ID, L.USER_ID FROM ORDER_TENDER_INT_DISTRIBUTION_LIST L WHERE L.ORDER_ID = {0}
--#1@CProjects.82 GET_ADDED_USER_COUNT_MULTIPLE_FOXO: how many of the users given ({0}, a list of quoted login names) exist
SELECT count(DISTINCT LOGIN_NAME) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#8@CProjects.82 VALIDATE_DISTRIBUTION_LIST: how many of the distribution lists given ({0}, a comma list of DIST_LIST_IDs) exist
SELECT count(DISTINCT DIST_LIST_ID) AS "COUNT" FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_ID IN ({0})
--#9@CProjects.82 VALIDATE_USER_GROUP: how many of the user groups given ({0}, a comma list of GROUP_CODEs) exist
SELECT count(DISTINCT GROUP_CODE) AS "COUNT" FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
