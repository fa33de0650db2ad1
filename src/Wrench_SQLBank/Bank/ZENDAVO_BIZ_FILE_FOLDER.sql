--#1 ValidateTransmittalProperties (ZENDAVO_BIZ_SQL_GET_USER_COUNT): how many of the recipients named ({0}, a list of quoted login names) are users
SELECT COUNT(*) AS USER_COUNT FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
