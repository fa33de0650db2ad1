--#5 IssueTask: the task issued ({0} SET list, {1} TASK_ID)
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#6 IssueTask: the documents linked to a task (WBS_OBJECTS, object type 0 a document) ({0} TASK_ID)
SELECT OBJECT_ID FROM WBS_OBJECTS WHERE TASK_ID = {0} AND OBJECT_TYPE = 0
--#7 ProcessTaskLinkingConstraints (ID_SETWARNINGFORTASK): the warning of a link whose predecessor had not started or finished when the task did ({0} SET list: WARNING, {1} TASK_ID, {2} PRE_TASK_ID)
UPDATE TASK_LINKED_WBS_DTL SET {0} WHERE TASK_ID = {1} AND PRE_TASK_ID = {2}
