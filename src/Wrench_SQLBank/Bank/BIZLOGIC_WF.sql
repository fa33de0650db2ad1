--#1 GetProductLineScope: the order line items of the given product lines ({0}: comma list of ids) for a preference mode ({1})
SELECT ORD_LINE_ITEM_ID FROM ORDER_LINE_ITEMS
WHERE PRODUCT_LINE_ID = ANY (string_to_array({0}, ',')::integer[]) AND MODE_CODE = {1}::integer
--#5@CWorkflow.ProcessResume ProcessResume: the routing history entry {2} of routing {1} of run {0} (its hold start, hold duration and held details)
SELECT * FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID = {0} AND ROUTING_ID = {1} AND ROUTING_SUB_ID = {2}
--#1003@CWorkflow.ProcessResume ProcessHold/ProcessResume: routing {2} of run {1} takes the SET list {0} (held flag, held by, held date)
UPDATE WF_RUN_STAGE_STATUS SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2}
--#1004@CWorkflow.ProcessResume ProcessHold/ProcessResume/ProcessAcknowledge: entry {3} of routing {2} of run {1} takes the SET list {0}
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTING_SUB_ID = {3}
--#1007@CWorkflow.ProcessResume ProcessResume: the open held-run row of entry {2} of routing {1} takes the SET list {0} (its end)
UPDATE WF_RUN_HELD SET {0} WHERE ROUTING_ID = {1} AND ROUTING_SUB_ID = {2} AND HELD_TO IS NULL
--#1008@CWorkflow.ProcessResume ProcessAcknowledge: routing {2} of run {1}, not yet at status {3} and sent to the user {4}, takes the SET list {0} (acknowledged)
UPDATE WF_RUN_STAGE_STATUS SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND coalesce(STATUS, 0) <> {3}
    AND EXISTS (SELECT 1 FROM WF_RUN_ROUTING_HISTORY H WHERE H.RUN_ID = {1} AND H.ROUTING_ID = {2} AND upper(H.SENT_TO) = upper('{4}'))
