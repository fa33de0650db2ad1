--#8 GetTaskEventLog: the entries of a task's event log not removed (STATUS 2, EntityLifecycle.DELETED, as ManageTaskEventLog marks them) ({0} TASK_ID)
SELECT * FROM WBS_TASK_EVENT_LOG WHERE TASK_ID = {0}::int AND coalesce(STATUS, 0) <> 2 ORDER BY EVENT_LOG_ID
