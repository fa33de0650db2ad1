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
--#1@CUtility.WrenchDriveCreateFolder WrenchDriveCreateFolder (Account_Manager_By_Geno): the Windows accounts of the users granted right {1} = {2} on genealogy level {0} who are resources of order {3}
SELECT DISTINCT A.WINDOWS_USER_NAME FROM SEC_GENEALOGY_USER S JOIN USER_AUTHENTICATION_DETAILS A ON upper(A.LOGIN_NAME) = upper(S.LOGIN_NAME)
WHERE S.GENO_KEY = {0} AND S.{1} = {2} AND A.WINDOWS_USER_NAME IS NOT NULL AND EXISTS (SELECT 1 FROM ORDER_RESOURCES R WHERE R.ORDER_ID = {3} AND upper(R.LOGIN_NAME) = upper(S.LOGIN_NAME))
--#2@CUtility.WrenchDriveCreateFolder WrenchDriveCreateFolder (Account_Manager_By_Geno_New): the Windows accounts of the users granted right {1} = {2} on genealogy level {0} (a lot folder)
SELECT DISTINCT A.WINDOWS_USER_NAME FROM SEC_GENEALOGY_USER S JOIN USER_AUTHENTICATION_DETAILS A ON upper(A.LOGIN_NAME) = upper(S.LOGIN_NAME)
WHERE S.GENO_KEY = {0} AND S.{1} = {2} AND A.WINDOWS_USER_NAME IS NOT NULL
--#3@CUtility.WrenchDriveCreateFolder WrenchDriveCreateFolder (Production_QA_By_Geno): the Windows accounts of the members of the groups granted right {1} = {2} on genealogy level {0} (a lot folder)
SELECT DISTINCT A.WINDOWS_USER_NAME FROM SECURITY_RIGHTS S JOIN USER_GROUP UG ON UG.GROUP_CODE = S.GROUP_ID JOIN USER_MSTR U ON U.USER_ID = UG.USER_ID
JOIN USER_AUTHENTICATION_DETAILS A ON upper(A.LOGIN_NAME) = upper(U.LOGIN_NAME)
WHERE S.SECURITY_LEVEL = 5 AND S.RELATED_ID = {0} AND S.{1} = {2} AND A.WINDOWS_USER_NAME IS NOT NULL
--#4@CUtility.WrenchDriveCreateFolder WrenchDriveCreateFolder (Production_QA_By_Geno_Order): the Windows accounts of the members of the groups granted right {1} = {2} on genealogy level {0} who are resources of order {3}
SELECT DISTINCT A.WINDOWS_USER_NAME FROM SECURITY_RIGHTS S JOIN USER_GROUP UG ON UG.GROUP_CODE = S.GROUP_ID JOIN USER_MSTR U ON U.USER_ID = UG.USER_ID
JOIN USER_AUTHENTICATION_DETAILS A ON upper(A.LOGIN_NAME) = upper(U.LOGIN_NAME)
WHERE S.SECURITY_LEVEL = 5 AND S.RELATED_ID = {0} AND S.{1} = {2} AND A.WINDOWS_USER_NAME IS NOT NULL AND EXISTS (SELECT 1 FROM ORDER_RESOURCES R WHERE R.ORDER_ID = {3} AND upper(R.LOGIN_NAME) = upper(U.LOGIN_NAME))
