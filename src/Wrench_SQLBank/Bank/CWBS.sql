--#5 GetTaskOldData: a task's details as they stand before a change ({0} TASK_ID, bound; TASK_REVNO is read)
SELECT * FROM WBS_DETAILS WHERE TASK_ID = {0}::int
--#124 GetTaskOldData: the items related to a task (WBS_OBJECTS) as they stand before a change ({0} TASK_ID, bound)
SELECT * FROM WBS_OBJECTS WHERE TASK_ID = {0}::int
