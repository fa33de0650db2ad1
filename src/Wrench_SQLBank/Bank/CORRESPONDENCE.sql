--#298 AddDocument: the users a correspondence is sent to, by login name ({0} quoted login names, comma separated)
SELECT LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
