--#302 GetNextId of CMaster for a master table: the highest key {0} of table {1} (0 when empty)
SELECT coalesce(max({0}), 0) FROM {1}
--#118 GetBulkOperationDetails: the bulk operation of an id ({0})
SELECT BULK_OPERATION_ID, OBJECT_TYPE, OPERATION_ID, SUB_OPERATION_ID, BULK_OPERATION_CODE, LOGIN_NAME, TOTAL_COUNT, PROCESS_COUNT, PROCESS_STATUS, STATUS, FILE_ID, EXT_FILE_ID, REMARKS, CREATED_ON, LAST_EDITED_ON
FROM BULK_OPERATIONS WHERE BULK_OPERATION_ID = {0}
--#122 GetBulkOperationList: the bulk operations ({0} further AND conditions), the latest first
SELECT BULK_OPERATION_ID, OBJECT_TYPE, OPERATION_ID, SUB_OPERATION_ID, BULK_OPERATION_CODE, LOGIN_NAME, TOTAL_COUNT, PROCESS_COUNT, PROCESS_STATUS, STATUS, FILE_ID, EXT_FILE_ID, REMARKS, CREATED_ON, LAST_EDITED_ON
FROM BULK_OPERATIONS WHERE BULK_OPERATION_ID > 0 {0} ORDER BY BULK_OPERATION_ID DESC
--#1011 UpdateBulkOperation: sets ({0} the SET list) bulk operation {1}
UPDATE BULK_OPERATIONS SET {0} WHERE BULK_OPERATION_ID = {1}
--#3001 ManageGenealogySecurity: the genealogy-level rights row of a login on genealogy node {0}, when it has none ({1} login, {2} the node's object type, {3} granted by, {4} on, {5} IS_MODIFIED: the node)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, OBJECT_TYPE, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 5, {0}, '{1}', {2}, '{3}', '{4}', {5} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 5 AND RELATED_ID = {0} AND upper(LOGIN_NAME) = upper('{1}'))
--#1001 ManageGenealogySecurity: sets the rights {0} (a SET list) of login {1} on genealogy node {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 5 AND RELATED_ID = {2} AND upper(LOGIN_NAME) = upper('{1}')
--#3003 ManageGenealogySecurity: the rights rows of a login on the nodes under genealogy node {0}, where it has none ({1} login, {2} object type, {3} granted by, {4} on, {5} IS_MODIFIED)
WITH RECURSIVE SUBTREE (GENO_KEY) AS (SELECT GENO_KEY FROM GENEALOGY WHERE PARENT_GENO_KEY = {0} UNION ALL SELECT G.GENO_KEY FROM GENEALOGY G JOIN SUBTREE S ON G.PARENT_GENO_KEY = S.GENO_KEY)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, OBJECT_TYPE, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 5, T.GENO_KEY, '{1}', {2}, '{3}', '{4}', {5} FROM SUBTREE T
WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = T.GENO_KEY AND upper(R.LOGIN_NAME) = upper('{1}'))
--#1003 ManageGenealogySecurity: sets the rights {0} of login {2} on genealogy node {1} and the nodes under it whose key is {3} {4} (<> -1: all of them, extended to the children; = the node: the node alone)
WITH RECURSIVE SUBTREE (GENO_KEY) AS (SELECT {1} UNION ALL SELECT G.GENO_KEY FROM GENEALOGY G JOIN SUBTREE S ON G.PARENT_GENO_KEY = S.GENO_KEY)
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 5 AND upper(LOGIN_NAME) = upper('{2}') AND RELATED_ID IN (SELECT GENO_KEY FROM SUBTREE) AND RELATED_ID {3} {4}
--#3005 ManageGenealogySecurity: the rights rows of a login on the other nodes of the same level code and object as genealogy node {0}, where it has none ({1} login, {2} object type, {3} granted by, {4} on, {5} IS_MODIFIED)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, OBJECT_TYPE, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 5, G.GENO_KEY, '{1}', {2}, '{3}', '{4}', {5} FROM GENEALOGY G JOIN GENEALOGY N ON N.GENO_KEY = {0} AND G.LEVEL_CODE = N.LEVEL_CODE AND G.OBJECT = N.OBJECT
WHERE G.GENO_KEY <> {0} AND NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = G.GENO_KEY AND upper(R.LOGIN_NAME) = upper('{1}'))
--#1005 ManageGenealogySecurity: sets the rights {0} of login {2} on every node of the same level code and object as genealogy node {1}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 5 AND upper(LOGIN_NAME) = upper('{2}')
AND RELATED_ID IN (SELECT G.GENO_KEY FROM GENEALOGY G JOIN GENEALOGY N ON N.GENO_KEY = {1} AND G.LEVEL_CODE = N.LEVEL_CODE AND G.OBJECT = N.OBJECT)
--#3002 ManageGenealogySecurity: the genealogy-level rights row of group {1} on genealogy node {0}, when it has none ({2} object type, {3} granted by, {4} on, {5} IS_MODIFIED)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, GROUP_ID, OBJECT_TYPE, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 5, {0}, {1}, {2}, '{3}', '{4}', {5} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 5 AND RELATED_ID = {0} AND GROUP_ID = {1})
--#1002 ManageGenealogySecurity: sets the rights {0} of group {1} on genealogy node {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 5 AND RELATED_ID = {2} AND GROUP_ID = {1}
--#3004 ManageGenealogySecurity: the rights rows of group {1} on the nodes under genealogy node {0}, where it has none ({2} object type, {3} granted by, {4} on, {5} IS_MODIFIED)
WITH RECURSIVE SUBTREE (GENO_KEY) AS (SELECT GENO_KEY FROM GENEALOGY WHERE PARENT_GENO_KEY = {0} UNION ALL SELECT G.GENO_KEY FROM GENEALOGY G JOIN SUBTREE S ON G.PARENT_GENO_KEY = S.GENO_KEY)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, GROUP_ID, OBJECT_TYPE, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 5, T.GENO_KEY, {1}, {2}, '{3}', '{4}', {5} FROM SUBTREE T
WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = T.GENO_KEY AND R.GROUP_ID = {1})
--#1004 ManageGenealogySecurity: sets the rights {0} of group {2} on genealogy node {1} and the nodes under it whose key is {3} {4}
WITH RECURSIVE SUBTREE (GENO_KEY) AS (SELECT {1} UNION ALL SELECT G.GENO_KEY FROM GENEALOGY G JOIN SUBTREE S ON G.PARENT_GENO_KEY = S.GENO_KEY)
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 5 AND GROUP_ID = {2} AND RELATED_ID IN (SELECT GENO_KEY FROM SUBTREE) AND RELATED_ID {3} {4}
--#3006 ManageGenealogySecurity: the rights rows of group {1} on the other nodes of the same level code and object as genealogy node {0}, where it has none ({2} object type, {3} granted by, {4} on, {5} IS_MODIFIED)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, GROUP_ID, OBJECT_TYPE, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 5, G.GENO_KEY, {1}, {2}, '{3}', '{4}', {5} FROM GENEALOGY G JOIN GENEALOGY N ON N.GENO_KEY = {0} AND G.LEVEL_CODE = N.LEVEL_CODE AND G.OBJECT = N.OBJECT
WHERE G.GENO_KEY <> {0} AND NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = G.GENO_KEY AND R.GROUP_ID = {1})
--#1006 ManageGenealogySecurity: sets the rights {0} of group {2} on every node of the same level code and object as genealogy node {1}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 5 AND GROUP_ID = {2}
AND RELATED_ID IN (SELECT G.GENO_KEY FROM GENEALOGY G JOIN GENEALOGY N ON N.GENO_KEY = {1} AND G.LEVEL_CODE = N.LEVEL_CODE AND G.OBJECT = N.OBJECT)
--#4 ManageGenealogySecurity: the genealogy rights of login {0} on node {1} that a node inherits or extends ({2} object type of the node)
SELECT R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = {1} AND upper(R.LOGIN_NAME) = upper('{0}')
--#14 ManageGenealogySecurity: the genealogy rights of group {0} on node {2} that a node inherits or extends ({1} object type of the node)
SELECT R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = {2} AND R.GROUP_ID = {0}
--#54 ManageGenealogySecurity: the genealogy rights rows of the logins {1} (quoted, comma separated) on node {0} and the nodes under it whose key is {2} {3}
WITH RECURSIVE SUBTREE (GENO_KEY) AS (SELECT {0} UNION ALL SELECT G.GENO_KEY FROM GENEALOGY G JOIN SUBTREE S ON G.PARENT_GENO_KEY = S.GENO_KEY)
SELECT R.RELATED_ID AS GENO_KEY, R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID IN (SELECT GENO_KEY FROM SUBTREE) AND R.RELATED_ID {2} {3}
AND upper(R.LOGIN_NAME) IN (SELECT upper(L) FROM unnest(ARRAY[{1}]::text[]) AS L)
--#51 ManageGenealogySecurity: the genealogy rights rows of the logins {1} on node {0}
SELECT R.RELATED_ID AS GENO_KEY, R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = {0}
AND upper(R.LOGIN_NAME) IN (SELECT upper(L) FROM unnest(ARRAY[{1}]::text[]) AS L)
--#49 ManageGenealogySecurity: the genealogy rights rows of the logins {1} on the nodes of the same level code and object as node {0}
SELECT R.RELATED_ID AS GENO_KEY, R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5
AND R.RELATED_ID IN (SELECT G.GENO_KEY FROM GENEALOGY G JOIN GENEALOGY N ON N.GENO_KEY = {0} AND G.LEVEL_CODE = N.LEVEL_CODE AND G.OBJECT = N.OBJECT)
AND upper(R.LOGIN_NAME) IN (SELECT upper(L) FROM unnest(ARRAY[{1}]::text[]) AS L)
--#48 ManageGenealogySecurity: the genealogy rights rows of the groups {1} (ids, comma separated) on node {0} and the nodes under it whose key is {2} {3}
WITH RECURSIVE SUBTREE (GENO_KEY) AS (SELECT {0} UNION ALL SELECT G.GENO_KEY FROM GENEALOGY G JOIN SUBTREE S ON G.PARENT_GENO_KEY = S.GENO_KEY)
SELECT R.RELATED_ID AS GENO_KEY, R.GROUP_ID AS USER_GROUP_ID, R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID IN (SELECT GENO_KEY FROM SUBTREE) AND R.RELATED_ID {2} {3}
AND R.GROUP_ID IN ({1})
--#52 ManageGenealogySecurity: the genealogy rights rows of the groups {1} on node {0}
SELECT R.RELATED_ID AS GENO_KEY, R.GROUP_ID AS USER_GROUP_ID, R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = {0} AND R.GROUP_ID IN ({1})
--#50 ManageGenealogySecurity: the genealogy rights rows of the groups {1} on the nodes of the same level code and object as node {0}
SELECT R.RELATED_ID AS GENO_KEY, R.GROUP_ID AS USER_GROUP_ID, R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5
AND R.RELATED_ID IN (SELECT G.GENO_KEY FROM GENEALOGY G JOIN GENEALOGY N ON N.GENO_KEY = {0} AND G.LEVEL_CODE = N.LEVEL_CODE AND G.OBJECT = N.OBJECT)
AND R.GROUP_ID IN ({1})
--#35 CSecurity.GetNextId: the counters of the installation (the caller keeps the one it raised)
SELECT * FROM SYS_COUNTERS
--#1017 CSecurity.GetNextId: raises a counter ({0} the SET list: the counter plus one)
UPDATE SYS_COUNTERS SET {0}
