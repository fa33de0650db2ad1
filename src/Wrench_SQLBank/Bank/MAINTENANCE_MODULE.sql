--#10 SQL_ALREADY_CREATED_DL_USERS_BY_ID: the users of {0} (a list of user ids) who are on a distribution list master already, as item
SELECT DISTINCT U.USER_ID AS item FROM DISTRIBUTION_LIST_USERS U JOIN DISTRIBUTION_LIST_MSTR M ON M.DIST_LIST_ID = U.DIST_LIST_ID WHERE U.USER_ID IN ({0})
--#12 SQL_ALREADY_CREATED_DL_USER_GROUP_BY_CODE: the user groups of {0} (a list of group codes) that are on a distribution list master already, as item
SELECT DISTINCT G.GROUP_CODE AS item FROM DISTRIBUTION_LIST_GROUP G JOIN DISTRIBUTION_LIST_MSTR M ON M.DIST_LIST_ID = G.DIST_LIST_ID WHERE G.GROUP_CODE IN ({0})
