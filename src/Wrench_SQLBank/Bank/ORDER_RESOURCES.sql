--#5 the user groups of a user ({0} login name; LinkOrder keeps GROUP_CODE)
SELECT G.* FROM USERS_IN_GROUP G WHERE upper(G.LOGIN_NAME) = upper('{0}')
