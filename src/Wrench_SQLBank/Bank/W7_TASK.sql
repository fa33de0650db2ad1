--#1 ValidateLinkedTasksCircularDependency: the tasks that follow task {0} through its links, directly or further on (a predecessor among them would close a circle)
WITH RECURSIVE SUCCESSORS (TASK_ID) AS (SELECT L.TASK_ID FROM TASK_LINKED_WBS_DTL L WHERE L.PRE_TASK_ID = {0}
UNION SELECT L.TASK_ID FROM TASK_LINKED_WBS_DTL L JOIN SUCCESSORS S ON L.PRE_TASK_ID = S.TASK_ID)
SELECT TASK_ID FROM SUCCESSORS
