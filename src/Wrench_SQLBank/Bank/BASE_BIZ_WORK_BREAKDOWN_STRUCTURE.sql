--#55 ValidateUpdateRelatedItem: the related items of task {0} (WBS_OBJECTS; LINK_TYPE, OBJECT_ID and OBJECT_TYPE read; none is refused with 550)
SELECT * FROM WBS_OBJECTS WHERE TASK_ID = {0}
--#1038 UpdateRelatedItem: sets the weightage and progress of a related item of a task ({0} SET list of WEIGHTAGE, PERCENTAGE_PROGRESS; {1} TASK_ID, {2} OBJECT_ID, {3} OBJECT_TYPE)
UPDATE WBS_OBJECTS SET {0} WHERE TASK_ID = {1} AND OBJECT_ID = {2} AND OBJECT_TYPE = {3}
