--#1 InvalidUserOperation: the users of {0} that are already resources of stage {2} of team {1}
SELECT USER_ID AS item FROM WF_TEAM_RES_DET WHERE WF_TEAM_ID = {1} AND STAGE_ID = {2} AND USER_ID IN ({0})
--#2 InvalidGroupOperation: the user groups of {0} that are already resources of stage {2} of team {1}
SELECT GROUP_CODE AS item FROM WF_TEAM_STAGE_RES_GROUP WHERE WF_TEAM_ID = {1} AND STAGE_ID = {2} AND GROUP_CODE IN ({0})
--#3 GetListOfInvalideUsers: the user ids of {0} that name no active user
SELECT I.item FROM unnest(ARRAY[{0}]::int[]) AS I (item) WHERE NOT EXISTS (SELECT 1 FROM USER_MSTR U WHERE U.USER_ID = I.item AND isnull(U.IS_DELETED, 0) = 0)
--#4 GetListOfInvalideUsersCalendar: the users of {0} whose calendar does not exist
SELECT U.USER_ID AS item FROM USER_MSTR U WHERE U.USER_ID IN ({0}) AND U.CALENDAR_ID IS NOT NULL AND NOT EXISTS (SELECT 1 FROM CALENDAR_MASTER C WHERE C.CALENDAR_ID = U.CALENDAR_ID)
--#5 GetListOfWrongGroup: the group codes of {0} that name no user group
SELECT I.item FROM unnest(ARRAY[{0}]::int[]) AS I (item) WHERE NOT EXISTS (SELECT 1 FROM USER_GROUP_MSTR G WHERE G.GROUP_CODE = I.item)
--#6 GetCalendarMaster: the calendar ids of {0} that name no calendar
SELECT I.item FROM unnest(ARRAY[{0}]::int[]) AS I (item) WHERE NOT EXISTS (SELECT 1 FROM CALENDAR_MASTER C WHERE C.CALENDAR_ID = I.item)
--#7 GetWorkOriginMaster: the origin ids of {0} that name no origin
SELECT I.item FROM unnest(ARRAY[{0}]::int[]) AS I (item) WHERE NOT EXISTS (SELECT 1 FROM ORIGIN O WHERE O.ORIGIN_ID = I.item)
--#8 GetExistWFTeamId: team {0} and its workflow ({1}, the session's server, is not needed: teams are not kept per server)
SELECT WF_TEAM_ID, WF_ID, STATUS FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}
--#9 GetExistWFId: workflow design {0}
SELECT WF_ID, STATUS FROM WF_MST WHERE WF_ID = {0}
--#10 GetExistStageIdFromWF: the stages of workflow design {0}
SELECT STAGE_ID FROM WF_STAGE_DET WHERE WF_ID = {0}
--#11 GetExistLinkIdFromWF: the links of workflow design {0}
SELECT LINK_ID FROM WF_LINK_DET WHERE WF_ID = {0}
