--#1015 ManageWorkflowSecurity, controlled workflow: sets the rights {0} (a SET list) of stage {2} of workflow team {1} (made when missing)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, WF_TEAM_ID, STAGE_ID) SELECT 32, T.WF_ID, T.WF_TEAM_ID, {2} FROM WF_TEAM_MST T
WHERE T.WF_TEAM_ID = {1} AND NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 32 AND WF_TEAM_ID = {1} AND STAGE_ID = {2});
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 32 AND WF_TEAM_ID = {1} AND STAGE_ID = {2}
--#1016 ManageWorkflowSecurity, advanced workflow: sets the rights {0} of stage {2} of workflow {1}, for every team of it (made when missing)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, STAGE_ID) SELECT 32, {1}, {2}
WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 32 AND WF_TEAM_ID IS NULL AND RELATED_ID = {1} AND STAGE_ID = {2});
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 32 AND WF_TEAM_ID IS NULL AND RELATED_ID = {1} AND STAGE_ID = {2}
--#1@CWorkBreakdownStructure.ValidateManageResourceActualDuration ACTIVITY_DETAILS: the activity of a task's actual duration ({0} ACTIVITY_ID; a row when it exists)
SELECT ACTIVITY_ID, ACTIVITY_DESCRIPTION FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID = {0}
--#2@CWorkBreakdownStructure.ValidateManageResourceActualDuration GROUP_DETAILS: whether the role (user group) of a task's actual duration exists ({0} GROUP_CODE; COUNT is read)
SELECT count(*) AS "COUNT" FROM USER_GROUP_MSTR WHERE GROUP_CODE = {0}
