--#79 IsExternalLink (routing): how many external stages of the workflow runs of an object have been acted on (none: the first approval of the external workflow is not reached) ({0} object id)
SELECT count(*) AS CNT FROM WF_RUN_STAGES S WHERE S.OBJECT_ID = {0} AND S.IS_EXTERNAL = 1 AND S.STATUS <> 0
--#1@CWorkflow.28 ProcessForward (GetMessageContent): the stored comment of length {0} whose text is {1}
SELECT MESSAGE_CONTENT_ID FROM MESSAGE_CONTENT_MASTER WHERE length(MESSAGE_CONTENT) = {0} AND MESSAGE_CONTENT = '{1}'
--#2@CWorkflow.28 ProcessForward (UpdateRunRoutingHistory): marks entry {3} of routing {2} of run {1} as forwarded ({0} set statement)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTING_SUB_ID = {3}
