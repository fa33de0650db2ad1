--#1@CProjects.ReleaseProject ValidateManageServerConfiguration (STR_SQL_ID_EXACT_SERVER_COUNT): how many of the servers {0} (a comma list of SERVER_IDs) exist, as COUNT
SELECT COUNT(*) AS "COUNT" FROM SERVER_MST WHERE SERVER_ID IN ({0})
