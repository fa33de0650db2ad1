--#54 the active workflow stages of an object that a user holds ({0} object id, {1} object type code, {2} login name), as WORKFLOW #54 (ValidateRelease reads whether the login holds a stage of the document's or its task's workflow)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}' AND upper(LOGIN_NAME) = upper('{2}') AND IS_ACTIVE = 1
