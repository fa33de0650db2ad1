--#104 the codes of an origin a new user takes over
SELECT ORIGIN_ID, ORIGIN_CODE AS ORIGIN_STR, ORIGIN_CODE, ORIGIN_NAME FROM ORIGIN WHERE ORIGIN_ID = {0}
--#107 the system settings a new user's control settings start from
SELECT PROJECT_SEC_BEHAVIOR, USE_COMMA_SEPERATD_FOR_NUMERIC_VALUES, DEFAULT_XREF_GENO_KEY, DEFAULT_XREF_SHT_SIZE FROM SYS_CONFIG
--#1012 updates a user's membership of a group ({0}: SET list, {1} group code, {2} user id)
UPDATE USERS_IN_GROUP SET {0} WHERE GROUP_CODE = {1} AND USER_ID = {2}
--#1014 updates a user ({0}: SET list, {1} user id)
UPDATE USER_MSTR SET {0} WHERE USER_ID = {1}
