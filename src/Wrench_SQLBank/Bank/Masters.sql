--#3009 ManageMasterSecurity: the master-level rights row of a login on a master item (an object type for the object-type checks), when it has none ({0} master item, {1} login, {2} granted by, {3} on, {4} IS_MODIFIED: the item)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 9, {0}, '{1}', '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND upper(LOGIN_NAME) = upper('{1}'))
--#1009 ManageMasterSecurity: sets the rights {0} (a SET list) of login {1} on master item {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {2} AND upper(LOGIN_NAME) = upper('{1}')
--#3010 ManageMasterSecurity: the master-level rights row of a group on a master item, when it has none ({0} master item, {1} group id, {2} granted by, {3} on, {4} IS_MODIFIED)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, GROUP_ID, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 9, {0}, {1}, '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND GROUP_ID = {1})
--#1010 ManageMasterSecurity: sets the rights {0} of group {1} on master item {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {2} AND GROUP_ID = {1}
