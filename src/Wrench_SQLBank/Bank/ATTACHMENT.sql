--#81 the workflow runs an object takes part in through the tasks it is linked to ({0} object id, {1} object type number; RUN_ID is read)
SELECT R.RUN_ID, O.TASK_ID, O.OBJECT_ID, O.OBJECT_TYPE FROM WBS_OBJECTS O JOIN WF_RUN R ON R.OBJECT_ID = O.TASK_ID AND R.OBJECT_TYPE = 'TSK' WHERE O.OBJECT_ID = {0}::int AND O.OBJECT_TYPE = {1}::int
