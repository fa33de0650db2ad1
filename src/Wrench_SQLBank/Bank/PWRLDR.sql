--#108 UpdateWFTeamMaster: this installation's system details (SYSTEM_ID {0} {1})
SELECT SYSTEM_ID, NATIVE_SERVER_ID FROM SYS_CONFIG WHERE SYSTEM_ID {0} {1}
--#1041 sets {0} (a SET list) on team {1}
UPDATE WF_TEAM_MST SET {0} WHERE WF_TEAM_ID = {1}
--#1039 sets {0} on stage {2} of team {1}
UPDATE WF_TEAM_STAGE_DET SET {0} WHERE WF_TEAM_ID = {1} AND STAGE_ID = {2}
--#1040 sets {0} on link {2} of team {1}
UPDATE WF_TEAM_LINK_DET SET {0} WHERE WF_TEAM_ID = {1} AND LINK_ID = {2}
--#1042 sets {0} on resource user {3} of stage {2} of team {1}
UPDATE WF_TEAM_RES_DET SET {0} WHERE WF_TEAM_ID = {1} AND STAGE_ID = {2} AND USER_ID = {3}
--#2063 removes resource user {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_RES_DET WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND USER_ID = {2}
--#2064 removes copied user {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_CC_RES_DET WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND USER_ID = {2}
--#2065 removes resource group {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_STAGE_RES_GROUP WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND GROUP_CODE = {2}
--#2066 removes copied group {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_STAGE_CC_RES_GROUP WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND GROUP_CODE = {2}
--#2073 removes escalation user {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_ESCAL_USER WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND USER_ID = {2}
--#2074 removes escalation group {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_ESCAL_GROUP WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND GROUP_CODE = {2}
--#2075 removes mailed user {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_CUS_MAIL_RES_DET WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND USER_ID = {2}
--#2076 removes mailed group {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_CUS_MAIL_GROUP_DET WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND GROUP_CODE = {2}
--#2071 removes origin {2} from stage {1} of team {0}
DELETE FROM WF_TEAM_STAGE_ORIGIN_DTLS WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1} AND ORIGIN_ID = {2}
--#2072 removes module {1} from team {0}
DELETE FROM WF_MODULE_MANGER WHERE WF_TEAM_ID = {0} AND MODULE_ID = {1}
--#201 the origins of {0} with their type and code
SELECT ORIGIN_ID, ORIGIN, ORIGIN_CODE FROM ORIGIN WHERE ORIGIN_ID IN ({0})
