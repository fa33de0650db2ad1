--#1 GetObjectRunDetails: the workflow run of an object, removed with it ({0} object type code, {1} object id)
SELECT RUN_ID, WF_TEAM_ID, OBJECT_ID, OBJECT_TYPE FROM WF_RUN WHERE OBJECT_TYPE = '{0}' AND OBJECT_ID = {1}
