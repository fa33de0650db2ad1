--#6 COMMON_CONFIG_SQL: the authentication settings of a user by login name
SELECT U.USER_ID, U.AUTHENTICATION_MODE, U.ORIGIN_ID, SC.MULTI_FACTOR_AUTH_OTP_SOURCE
FROM USER_MSTR U CROSS JOIN SYS_CONFIG SC WHERE upper(U.LOGIN_NAME) = upper({0})
--#21 SEL_OTP_SQL: the one-time passwords of a registration code ({1}: further AND conditions)
SELECT OTP_ID, AUTHENTICATION_TYPE, AUTHENTICATION_ID, OTP, OBJECT_TYPE, OBJECT_ID, OTP_TYPE, OTP_COUNTER, CREATED_ON, LAST_EDITED_ON
FROM WRENCH_OTP WHERE AUTHENTICATION_ID = '{0}' {1}
--#1@CGenealogy.2 GetGenealogyAccessType: a new genealogy level ({0}) takes the access type of its parent
UPDATE GENEALOGY SET ACCESS_TYPE = (SELECT P.ACCESS_TYPE FROM GENEALOGY P WHERE P.GENO_KEY = GENEALOGY.PARENT_GENO_KEY) WHERE GENO_KEY = {0}
--#20498 AddUserTransaction: a user's rights row on an object, once ({0} object type, {1} object id, {2} login, {3} by, {4} on, {5} object id)
INSERT INTO OBJECT_USER_SECURITY (OBJECT_TYPE, OBJECT_ID, LOGIN_NAME, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT {0}, {1}, '{2}', '{3}', '{4}', {5} WHERE NOT EXISTS (SELECT 1 FROM OBJECT_USER_SECURITY WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND LOGIN_NAME = '{2}')
--#20499 UpdateUserOnObject: sets the rights of a user on an object ({0} the SET list, {1} login, {2} object type, {3} object id)
UPDATE OBJECT_USER_SECURITY SET {0} WHERE LOGIN_NAME = '{1}' AND OBJECT_TYPE = {2} AND OBJECT_ID = {3}
--#1035 GetNextID of CTimeSheet: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#30064@CMail.2 ExternalMailOperations (GET_ALL_ADMINISTRATORS): the other servers of this installation, whose mails server {0} also sweeps
SELECT SERVER_ID FROM SERVER_MST WHERE SERVER_ID <> {0}
