--#9 ValidateCreatePackage: the transmittal types set up for project {0} (TRANS_TYPE_CODE, NUM_TEMPLATE_ID)
SELECT TRANS_TYPE_CODE, NUM_TEMPLATE_ID FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0}
--#267@CWorkBreakdownStructure.ValidateManageRoleActualDuration the project of a task ({0} TASK_ID; ORDER_ID is kept)
SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = (SELECT WBS_ID FROM WBS_DETAILS WHERE TASK_ID = {0})
--#386@CWorkBreakdownStructure.ValidateManageRoleActualDuration the actual durations booked on a task by role ({0} TASK_ID; rows picked by WBS_TASK_GROUP_ACTUAL_ID, ACTIVITY_ID, DISCIPLINE_CODE, GROUP_ID, BOOKING_CODE_ID read)
SELECT * FROM WBS_TASK_GROUP_ACTUAL WHERE TASK_ID = {0}
