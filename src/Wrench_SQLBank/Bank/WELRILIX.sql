--#1043 UpdateDistributionList: sets {0} (a SET list) on distribution list {1}
UPDATE DISTRIBUTION_LIST SET {0} WHERE DL_ID = {1}
--#196 UpdateDistributionList: the users of the ids {0}, with their login names
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#1072 sets {0} on user {2} of distribution list {1}
UPDATE DISTRIBUTION_LIST_USERS SET {0} WHERE DIST_LIST_ID = {1} AND USER_ID = {2}
--#2024 removes user {1} from distribution list {0}
DELETE FROM DISTRIBUTION_LIST_USERS WHERE DIST_LIST_ID = {0} AND USER_ID = {1}
--#1073 sets {0} on user group {2} of distribution list {1}
UPDATE DISTRIBUTION_LIST_GROUP SET {0} WHERE DIST_LIST_ID = {1} AND GROUP_CODE = {2}
--#2026 removes user group {1} from distribution list {0}
DELETE FROM DISTRIBUTION_LIST_GROUP WHERE DIST_LIST_ID = {0} AND GROUP_CODE = {1}
--#1074 sets {0} on external contact {2} of distribution list {1}
UPDATE DISTRIBUTION_LIST_USERS_EXTERNAL SET {0} WHERE DL_ID = {1} AND EXTERNAL_USER_ID = {2}
--#2067 removes external contact {1} from distribution list {0}
DELETE FROM DISTRIBUTION_LIST_USERS_EXTERNAL WHERE DL_ID = {0} AND EXTERNAL_USER_ID = {1}
