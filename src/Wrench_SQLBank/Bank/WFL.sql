--#1 GetStageType: the workflow team of run {0} ({1} the stage, unused)
SELECT WF_TEAM_ID FROM WF_RUN WHERE RUN_ID = {0}
--#3 GetStageType: the type the run {0} gave its stage {1} (the latest activation; no row while the stage has not been reached, then the team's type, #4, stands)
SELECT STAGE_TYPE FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0} AND STAGE_ID = {1} AND STAGE_TYPE IS NOT NULL ORDER BY ROUTING_ID DESC LIMIT 1
--#4 GetStageType: the type of stage {1} of workflow team {0}
SELECT STAGE_TYPE FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1}
