--#79 IsExternalLink (routing): how many external stages of the workflow runs of an object have been acted on (none: the first approval of the external workflow is not reached) ({0} object id)
SELECT count(*) AS CNT FROM WF_RUN_STAGES S WHERE S.OBJECT_ID = {0} AND S.IS_EXTERNAL = 1 AND S.STATUS <> 0
--#1@CWorkflow.ProcessForward ProcessForward (GetMessageContent): the stored comment of length {0} whose text is {1}
SELECT MESSAGE_CONTENT_ID FROM MESSAGE_CONTENT_MASTER WHERE length(MESSAGE_CONTENT) = {0} AND MESSAGE_CONTENT = '{1}'
--#2@CWorkflow.ProcessForward ProcessForward (UpdateRunRoutingHistory): marks entry {3} of routing {2} of run {1} as forwarded ({0} set statement)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTING_SUB_ID = {3}
--#3@CWorkflow.ProcessForward ProcessForward (UpdateWFRunRoutingHistoryRefCnt): each entry of run {0} keeps the count of the entries of its routing (a forward adds one)
UPDATE WF_RUN_ROUTING_HISTORY H SET REF_CNT = (SELECT count(*) FROM WF_RUN_ROUTING_HISTORY X WHERE X.ROUTING_ID = H.ROUTING_ID) WHERE H.RUN_ID = {0}
--#4@CWorkflow.ProcessForward ProcessForward (UpdateWFRunRoutingRefCnt): each routing of run {0} keeps the count of its entries (a forward adds one)
UPDATE WF_RUN_STAGE_STATUS S SET REF_CNT = (SELECT count(*) FROM WF_RUN_ROUTING_HISTORY X WHERE X.ROUTING_ID = S.ROUTING_ID) WHERE S.RUN_ID = {0}
--#127 CollectInfoForRouting: the entry of routing {0} sent to login {1}, with its stage and the run's team and object
SELECT H.ROUTING_ID, H.ROUTING_SUB_ID, H.RUN_ID, S.STAGE_ID, R.WF_TEAM_ID, R.OBJECT_ID, R.OBJECT_TYPE FROM WF_RUN_ROUTING_HISTORY H
    JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = H.ROUTING_ID JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID WHERE H.ROUTING_ID = {0} AND H.SENT_TO = '{1}' ORDER BY H.ROUTING_SUB_ID
--#129 CollectInfoForRouting: the stages the links of workflow team {0} lead to from stage {1}, with the link's type
SELECT L.DESTINATION_STAGE_ID AS STAGE_ID, coalesce(D.APPROVAL_OF_PARALLEL_STAGES, 0) AS APPROVAL_OF_PARALLEL_STAGES, D.STAGE_TYPE, L.LINK_TYPE
FROM WF_TEAM_LINK_DET L LEFT JOIN WF_TEAM_STAGE_DET D ON D.WF_TEAM_ID = L.WF_TEAM_ID AND D.STAGE_ID = L.DESTINATION_STAGE_ID WHERE L.WF_TEAM_ID = {0} AND L.SOURCE_STAGE_ID = {1} ORDER BY L.LINK_ID
--#130 CollectInfoForRouting: the mail that the mail mapping of workflow team {0} gives a routing from stage {1} of an object of type {2} to stage {3}
SELECT M.SUBJECT, M.MESSAGE FROM WF_TEAM_MAIL_MAPPING_DTLS M WHERE M.WF_TEAM_ID = {0} AND M.SOURCE_STAGE_ID = {1} AND M.OBJECT_TYPE = {2} AND M.DESTINATION_STAGE_ID = {3}
--#131 CollectInfoForRouting: the recipients of stage {3} of run {2} with the mail framed for them (subject {0}, message {1}): its resources (WF_RUN_STAGE_RES_LIST, route sub-type 2, as ModGeneric #5@CWorkflow.GetSentItems reads them) and its CC users (WF_RUN_STAGE_CC_RES_LIST, sub-type 1): ProcessAssign and ProcessRoute keep a resource of type 2 (Standard) in the one list and every other in the other
SELECT STAGE_ID, LOGIN_NAME, 2 AS ROUTE_SUB_TYPE, SEQUENCE, '{0}' AS SUBJECT, '{1}' AS MESSAGE FROM WF_RUN_STAGE_RES_LIST WHERE RUN_ID = {2} AND STAGE_ID = {3}
UNION ALL SELECT STAGE_ID, LOGIN_NAME, 1, NULL, '{0}', '{1}' FROM WF_RUN_STAGE_CC_RES_LIST WHERE RUN_ID = {2} AND STAGE_ID = {3}
--#58@CWorkBreakdownStructure.AssignWF ValidateAssignWF: the workflow teams in status {0} or {1} (2 checked in, 3; not the active, released 1 of TeamStatus), which a task may not take
SELECT WF_TEAM_ID FROM WF_TEAM_MST WHERE STATUS IN ({0}, {1})
