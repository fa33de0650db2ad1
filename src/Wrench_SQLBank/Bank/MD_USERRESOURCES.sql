--#9 V_GET_USER_RESOURCES: how many of the login names {0} (a quoted list) are users
SELECT COUNT(*) AS COUNT FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
