--#1@CWorkBreakdownStructure.NeedAutoManualTaskRule CheckIfValidLoginExists: how many of the task's resources are users ({0} a comma list of quoted login names; the count is read from the first column)
SELECT count(*) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
