--#1@CProjects.ManageServerConfiguration ValidateManageOrderViewResources (GET_USER_BY_LOGINS): how many of the logins {0} (a quoted comma list) are users, as COUNT
SELECT COUNT(*) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
