--#20117@CWorkflow.30 ProcessModifyStageResource (GetWorkFlowNextMaxOrder): when the run {0} has a transmittal queue entry, the last entry of the open routing of stage {1} (ROUTING_SUB_ID) and the number of entries before it (USER_COUNT; the caller counts the last one)
SELECT max(H.ROUTING_SUB_ID) AS ROUTING_SUB_ID, count(*) - 1 AS USER_COUNT FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = H.ROUTING_ID AND S.STATUS = 0
WHERE H.RUN_ID = {0} AND S.STAGE_ID = {1} AND EXISTS (SELECT 1 FROM TRANS_QUEUE Q WHERE Q.RUN_ID = H.RUN_ID) GROUP BY H.RUN_ID
--#20131@CWorkflow.30 ProcessModifyStageResource (UpdateWFRunStagesUserCounts): the transmittal queue entries of run {1} for the open routing of stage {2} take the SET list {0} (the next entry and the stage's user count)
UPDATE TRANS_QUEUE SET {0} WHERE RUN_ID = {1} AND ROUTING_ID IN (SELECT S.ROUTING_ID FROM WF_RUN_STAGE_STATUS S WHERE S.RUN_ID = {1} AND S.STAGE_ID = {2} AND S.STATUS = 0)
