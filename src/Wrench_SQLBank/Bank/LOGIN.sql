--#27 how many of the given (user group, user) pairs are memberships ({0} the pairs as an OR of (GROUP_CODE = .. AND LOGIN_NAME = ..)); ValidateManageUserRoles compares COUNT with the number of pairs
SELECT COUNT(*) AS "COUNT" FROM USERS_IN_GROUP WHERE {0}
