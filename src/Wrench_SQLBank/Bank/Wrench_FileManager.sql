--#298@CDocument.61 UpdateDocument: the users a correspondence's recipients name, by login name ({0} quoted login names, comma separated)
SELECT LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
