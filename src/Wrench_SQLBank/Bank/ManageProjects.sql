--#2073 ManageProjectUserGroup: brings the roles a user holds on projects in line with his user groups, dropping those of a group he is no longer in ({0} login name)
DELETE FROM ORDER_RES_GROUP R WHERE upper(R.LOGIN_NAME) = upper('{0}')
AND NOT EXISTS (SELECT 1 FROM USERS_IN_GROUP G WHERE G.GROUP_CODE = R.USER_GROUP_ID AND upper(G.LOGIN_NAME) = upper(R.LOGIN_NAME))
