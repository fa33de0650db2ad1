--#1 ManageModuleSecurity INSERT_HEADER: the module-level rights row of a login, when it has none ({0} module id, {1} login, {2} granted by, {3} on, {4} IS_MODIFIED: the module id)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 10, {0}, '{1}', '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 10 AND RELATED_ID = {0} AND upper(LOGIN_NAME) = upper('{1}'))
--#2 INSERT_HEADER_ACL: the module-level rights row of a group, when it has none ({0} module id, {1} group id, {2} granted by, {3} on, {4} IS_MODIFIED)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, GROUP_ID, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 10, {0}, {1}, '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 10 AND RELATED_ID = {0} AND GROUP_ID = {1})
--#3 UPDATE_HEADER: sets the rights {0} (a SET list) of login {1} in module {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 10 AND RELATED_ID = {2} AND upper(LOGIN_NAME) = upper('{1}')
--#4 UPDATE_HEADER_ACL: sets the rights {0} of group {1} in module {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 10 AND RELATED_ID = {2} AND GROUP_ID = {1}
