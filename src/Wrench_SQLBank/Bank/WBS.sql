--#16 GetWBSDetailsOnTaskRedirect: the project (order) of a task ({0} task id)
SELECT TASK_ID, ORDER_ID FROM WBS_DETAILS WHERE TASK_ID = {0}
