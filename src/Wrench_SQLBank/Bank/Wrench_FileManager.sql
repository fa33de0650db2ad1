--#298@CDocument.UpdateDocument UpdateDocument: the users a correspondence's recipients name, by login name ({0} quoted login names, comma separated)
SELECT LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#323@CDocument.UpdateDocument UpdateDocument: the user groups a correspondence's recipients name (GROUP_TYPE 2, {0} comma separated GROUP_IDs: USER_GROUP_MSTR.GROUP_CODE, as the add check reads USERS_IN_GROUP), with their names
SELECT GROUP_CODE AS GROUP_ID, GROUP_NAME FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
