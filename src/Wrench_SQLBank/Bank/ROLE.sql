--#1@CWorkBreakdownStructure.ValidateManageResourceActualDuration ROLE_LIST: whether the resource (user) of a task's actual duration exists ({0} quoted login name; COUNT is read)
SELECT count(*) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME = {0}
