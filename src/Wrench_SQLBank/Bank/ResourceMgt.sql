--#8@CProjects.ValidateManageResourceActualDuration whether the user exists ({0} quoted login name; COUNT is read)
SELECT count(*) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME = {0}
--#88@CProjects.ValidateManageResourceActualDuration the activity of a time booking ({0} ACTIVITY_ID; a row when it exists)
SELECT ACTIVITY_ID, ACTIVITY_DESCRIPTION FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID = {0}
--#89@CProjects.ValidateManageResourceActualDuration the discipline of a time booking ({0} DISCIPLINE_CODE; a row when it exists)
SELECT DISCPLINE_ID, DISCPLINE_CODE FROM DISCIPLINE_MSTR WHERE DISCPLINE_CODE = '{0}'
--#54@CProjects.ValidateManageResourceActualDuration whether the role (user group) exists ({0} GROUP_CODE; COUNT is read)
SELECT count(*) AS "COUNT" FROM USER_GROUP_MSTR WHERE GROUP_CODE = {0}
--#51@CProjects.ValidateManageResourceActualDuration a user ({0} login name; CALENDAR_ID is kept)
SELECT * FROM USER_MSTR WHERE LOGIN_NAME = '{0}'
