--#8 the users among a list of login names ({0}: N'...' literals, comma separated)
SELECT COUNT(*) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#28 the disciplines among a list of discipline codes ({0}: N'...' literals, comma separated)
SELECT COUNT(*) AS "COUNT" FROM DISCIPLINE_MSTR WHERE DISCPLINE_CODE IN ({0})
