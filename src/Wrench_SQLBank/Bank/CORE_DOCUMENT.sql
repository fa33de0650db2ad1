--#2095 GetTaskList: the temporary table of the task ids a task-selection filter names ({0} its name, #TASK_LIST; the caller then loads the ids into its TASK_ID and the filter reads WD.TASK_ID IN (SELECT TASK_ID FROM #TASK_LIST))
CREATE TEMP TABLE IF NOT EXISTS {0} (TASK_ID integer)
