--#2 GetTaskDetails (GetCurrentTaskRevision): the current revision of task {0}, asked for with a negative revision (its WBS_DETAILS row; the caller keeps TASK_REVNO)
SELECT TASK_ID, TASK_REVNO FROM WBS_DETAILS WHERE TASK_ID = {0}
