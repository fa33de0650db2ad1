--#3 GetProcessWFMetaData_1 (ValidateActivateDeActivateStage): the object and workflow team of workflow run {0} (object id and object type code)
SELECT RUN_ID, OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID FROM WF_RUN WHERE RUN_ID = {0}
