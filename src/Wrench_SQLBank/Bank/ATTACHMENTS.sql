--#54@CProjects.ManageRoleCost how many of the roles (user groups) exist ({0} GROUP_CODE list; COUNT is read)
SELECT count(*) AS "COUNT" FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
