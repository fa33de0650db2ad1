--#54 the active workflow stages of an object that a user holds ({0} object id, {1} object type code, {2} login name)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}' AND upper(LOGIN_NAME) = upper('{2}') AND IS_ACTIVE = 1
--#41 the active workflow stages of an object ({0} object type code, {1} object id)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_TYPE = '{0}' AND OBJECT_ID = {1} AND IS_ACTIVE = 1
--#355 whether a document must have run a workflow to be released: a task it is linked to demands it (WF_MANDATORY_FOR_LINKED_DOC 1) ({0} IDOC_ID)
SELECT max(W.WF_MANDATORY_FOR_LINKED_DOC) AS WF_MANDATORY_FOR_LINKED_DOC FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0}
--#109 the document task an object is handled through: the document task a document ({1} 0) is linked to, or the task itself ({1} 1) ({0} object id)
SELECT * FROM (SELECT W.TASK_ID, W.TASK_NAME, W.GENO_KEY FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE {1}::int = 0 AND O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0} AND W.IS_DOCUMENTTASK = 1
UNION ALL SELECT W.TASK_ID, W.TASK_NAME, W.GENO_KEY FROM WBS_DETAILS W WHERE {1}::int = 1 AND W.TASK_ID = {0}) DOC_TASK
--#268 ValidateManageOrigin: the workflow teams of the origin of type {0} and code {1}
SELECT COUNT(*) AS COUNT FROM WF_TEAM_ORIGINS T JOIN ORIGIN O ON O.ORIGIN_ID = T.ORIGIN_ID WHERE O.ORIGIN_STR = '{0}' AND O.ORIGIN_CODE = '{1}'
--#42@CWorkflow.2 the workflow run of a task or attachment kept under its object type number ({0} object type number, {1} object id, bound; WF_TEAM_ID, RUN_ID, TASK_ID are read)
SELECT RUN_ID, WF_TEAM_ID, OBJECT_ID AS TASK_ID FROM WF_RUN WHERE OBJECT_TYPE = {0}::text AND OBJECT_ID = {1}::int
