--#81 the workflow runs an object takes part in through the tasks it is linked to ({0} object id, {1} object type number; RUN_ID is read)
SELECT R.RUN_ID, O.TASK_ID, O.OBJECT_ID, O.OBJECT_TYPE FROM WBS_OBJECTS O JOIN WF_RUN R ON R.OBJECT_ID = O.TASK_ID AND R.OBJECT_TYPE = 'TSK' WHERE O.OBJECT_ID = {0}::int AND O.OBJECT_TYPE = {1}::int
--#82 the objects mapped to task {0} (CWorkflow.IsActiveUser HasDirectOrIndirectWF: OBJECT_ID and OBJECT_TYPE, a number, are handed to #81; RUN_ID is the object's own run, under the code its type's runs are kept: DOC for a document, 0)
SELECT O.OBJECT_ID, O.OBJECT_TYPE, R.RUN_ID FROM WBS_OBJECTS O LEFT JOIN WF_RUN R ON R.OBJECT_ID = O.OBJECT_ID AND R.OBJECT_TYPE = 'DOC' AND O.OBJECT_TYPE = 0 WHERE O.TASK_ID = {0}::int
