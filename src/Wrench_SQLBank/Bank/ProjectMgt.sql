--#1@CProjects.ValidateManageResourceActualDuration a project ({0} ORDER_ID; START_DATE, END_DATE and ROLE_MANDATORY_FOR_TIMESHEET are kept)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#250@CProjects.ValidateManageResourceActualDuration the resources of a project ({0} ORDER_ID)
SELECT ORDER_ID, LOGIN_NAME FROM ORDER_RESOURCES WHERE ORDER_ID = {0}
