--#8 ValidateSubmittalProperties: how many of the users {0} (quoted login names, comma separated) exist
SELECT COUNT(*) AS USER_COUNT FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
