--#78@CWorkflow.PathFinder PathFinder: the open routings (STATUS 0) of run {0}, with their stage (UPDATE_STATUS is set by the caller)
SELECT ROUTING_ID, STAGE_ID, 0 AS UPDATE_STATUS FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0} AND STATUS = 0
