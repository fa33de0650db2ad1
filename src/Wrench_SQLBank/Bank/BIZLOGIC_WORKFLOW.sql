--#2 GET_STAGE_PROPERTY_FOR_TEAM: the properties of stage {1} of workflow team {0} (USR_ACCESS: whether the stage's users may comment)
SELECT S.*, coalesce(S.USER_ACCESS_COMMENT, 0) AS USR_ACCESS FROM WF_TEAM_STAGE_DET S WHERE S.WF_TEAM_ID = {0} AND S.STAGE_ID = {1}
