--#55 ValidateUpdateRelatedItem: the related items of task {0} (WBS_OBJECTS; LINK_TYPE, OBJECT_ID and OBJECT_TYPE read; none is refused with 550)
SELECT * FROM WBS_OBJECTS WHERE TASK_ID = {0}
--#1038 UpdateRelatedItem: sets the weightage and progress of a related item of a task ({0} SET list of WEIGHTAGE, PERCENTAGE_PROGRESS; {1} TASK_ID, {2} OBJECT_ID, {3} OBJECT_TYPE)
UPDATE WBS_OBJECTS SET {0} WHERE TASK_ID = {1} AND OBJECT_ID = {2} AND OBJECT_TYPE = {3}
--#2010 RemoveRelatedItem: removes a related item of a task ({0} TASK_ID, {1} OBJECT_ID, {2} OBJECT_TYPE, bound), the WBS_OBJECTS row AttachRelatedItem wrote
DELETE FROM WBS_OBJECTS WHERE TASK_ID = {0}::int AND OBJECT_ID = {1}::int AND OBJECT_TYPE = {2}::int
--#1190 RemoveRelatedItem, a document taken off ("to remove links between wrench doc", {0} IDOC_ID, bound): no table here keeps a link of a document to a task beyond WBS_OBJECTS, which #2010 removes: removes nothing
SELECT {0}::integer AS IDOC_ID WHERE false
--#51 RemoveRelatedItem (Status Change): the items still related to task {0} (bound) with the task's workflow team (OBJECT_TYPE and WF_TEAM_ID read: none a document clears DOC_CREATED_ON; no team resets STATUS_UPDATE_METHOD, which AttachRelatedItem sets for a task with a team)
SELECT O.*, W.WF_TEAM_ID FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE O.TASK_ID = {0}::int
--#1003 RemoveRelatedItem: sets the columns of a task ({0} SET list of DOC_CREATED_ON and STATUS_UPDATE_METHOD, {1} TASK_ID)
UPDATE WBS_DETAILS SET {0} WHERE TASK_ID = {1}
--#1118 RemoveRelatedItem, after the status change: the first of three refreshes of task {0} (bound) where AttachRelatedItem refreshes the task's templates of processes (TASK #1@CWorkBreakdownStructure.AttachRelatedItem); no table holds them: changes nothing
SELECT {0}::integer AS TASK_ID WHERE false
--#1120 RemoveRelatedItem, then: as TASK #5@CWorkBreakdownStructure.AttachRelatedItem, the templates of workflow activities of task {0} (bound); no table holds them: changes nothing
#1118
--#1122 RemoveRelatedItem, then: as TASK #6@CWorkBreakdownStructure.AttachRelatedItem, the templates of workflow items of task {0} (bound); no table holds them: changes nothing
#1118
