--#27 how many of the given (user group, user) pairs are memberships ({0} the pairs as an OR of (GROUP_CODE = .. AND LOGIN_NAME = ..)); ValidateManageUserRoles compares COUNT with the number of pairs
SELECT COUNT(*) AS "COUNT" FROM USERS_IN_GROUP WHERE {0}
--#1 GetLoginNameByUserIds: the login names of users {0} (a comma-joined list of user ids)
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#1@CUtility GetUserData: user {0} with the flags and dates that decide whether it may work
SELECT USER_ID, LOGIN_NAME, USER_NAME, USERDISABLED, VALID_FROM, VALID_TO FROM USER_MSTR WHERE USER_ID = {0}
--#8 ValidateUpdateView: the users among the login names given a view's default ({0}: the quoted login names, comma separated)
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
