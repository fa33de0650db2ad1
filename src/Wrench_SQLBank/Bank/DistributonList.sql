--#1 DL_READ_CHECK_EXISTING_USER_GROUP: of the group codes {0} (a comma list), those no user group has
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM NOT IN (SELECT GROUP_CODE FROM USER_GROUP_MSTR)
--#2 DL_READ_CHECK_EXISTING_USERS_LIST: of the user ids {0} (a comma list), those no active user has
SELECT ITEM FROM unnest(ARRAY[{0}]) AS L (ITEM) WHERE ITEM NOT IN (SELECT USER_ID FROM USER_MSTR WHERE isnull(IS_DELETED, 0) = 0)
--#3 DL_READ_USER_CHECK_USER_NAME: the login names of the user ids {0} (a comma list)
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
