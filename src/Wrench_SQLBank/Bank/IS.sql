--#8 the users among a list of login names ({0}: N'...' literals, comma separated); ValidateCreateProject compares COUNT with the number it names
SELECT COUNT(*) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
