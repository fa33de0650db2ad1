--#54 the active workflow stages of an object that a user holds ({0} object id, {1} object type code, {2} login name)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}' AND upper(LOGIN_NAME) = upper('{2}') AND IS_ACTIVE = 1
--#41 the active workflow stages of an object ({0} object type code, {1} object id)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_TYPE = '{0}' AND OBJECT_ID = {1} AND IS_ACTIVE = 1
--#268 ValidateManageOrigin: the workflow teams of the origin of type {0} and code {1}
SELECT COUNT(*) AS COUNT FROM WF_TEAM_ORIGINS T JOIN ORIGIN O ON O.ORIGIN_ID = T.ORIGIN_ID WHERE O.ORIGIN_STR = '{0}' AND O.ORIGIN_CODE = '{1}'
--#42@CWorkflow.2 the workflow run of a task or attachment kept under its object type number ({0} object type number, {1} object id, bound; WF_TEAM_ID, RUN_ID, TASK_ID are read)
SELECT RUN_ID, WF_TEAM_ID, OBJECT_ID AS TASK_ID FROM WF_RUN WHERE OBJECT_TYPE = {0}::text AND OBJECT_ID = {1}::int
