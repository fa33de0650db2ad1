--#4 GetStageObjectReferenceDetailsForAMove: routing {0} with its run's object, workflow team and design, and the stage it is at
SELECT X.* FROM (SELECT M.WF_ID, R.WF_TEAM_ID, S.STAGE_ID, R.OBJECT_ID, R.OBJECT_TYPE, T.STAGE_NAME
    FROM WF_RUN_STAGE_STATUS S JOIN WF_RUN R ON R.RUN_ID = S.RUN_ID JOIN WF_TEAM_MST M ON M.WF_TEAM_ID = R.WF_TEAM_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = S.STAGE_ID
    WHERE S.ROUTING_ID = {0}) X
--#5@CWorkflow.46 GetWFRunStageResources: the resources run {0} lists for its stage {1} (RESOURCE_TYPE 2, a resource of the stage)
SELECT S.*, 2 AS RESOURCE_TYPE FROM WF_RUN_STAGE_RES_LIST S WHERE S.RUN_ID = {0} AND S.STAGE_ID = {1} ORDER BY S.SEQUENCE, S.LOGIN_NAME
