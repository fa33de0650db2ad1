--#79 the tasks whose progress follows an object ({0} object id, {1} object type: 0 a document)
SELECT TASK_ID FROM WBS_OBJECTS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1}
