--#54 the active workflow stages of an object that a user holds ({0} object id, {1} object type code, {2} login name)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}' AND upper(LOGIN_NAME) = upper('{2}') AND IS_ACTIVE = 1
--#54@CDocument.Release Release ("my tasks with status new"): the open entries ({0} object id, {1} object type code) the login {2} holds at the object's active stages, the TO entry first (ROUTE_SUB_TYPE 2, as CTransmittal.Release names a TO resource; the one CanUserDoThisOperation lets complete)
SELECT * FROM (SELECT S.RUN_ID, S.ROUTING_ID, S.ROUTING_SUB_ID, S.STAGE_TYPE, H.ROUTE_SUB_TYPE FROM WF_RUN_STAGES S
    JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = S.RUN_ID AND H.ROUTING_ID = S.ROUTING_ID AND H.ROUTING_SUB_ID = S.ROUTING_SUB_ID
    WHERE S.OBJECT_ID = {0} AND S.OBJECT_TYPE = '{1}' AND upper(S.LOGIN_NAME) = upper('{2}') AND S.IS_ACTIVE = 1 AND H.STATUS = 0) MY_TASKS
ORDER BY CASE WHEN ROUTE_SUB_TYPE = 2 THEN 0 ELSE 1 END, ROUTING_SUB_ID
--#1@CChangeManagement.ValidateApproveCR Get_Users_Assigned_Stage (ValidateApproveCR): the active workflow stages of an object that a user holds ({0} object id, {1} object type code, {2} login name), #54's text: the open entries, the TO (work review) entry first, the one the approval completes
#54@CDocument.Release
--#1@CChangeManagement.ApproveCR WF_SQL_GET_MY_SUPERVISOR_TASK_COMMON (ApproveCR): the entry the approver holds at the change request's active stage ({0} object id, {1} object type code, {2} login name), whose routing the approval closes with its comment: #54's text, as ValidateApproveCR's #1
#54@CDocument.Release
--#41 the active workflow stages of an object ({0} object type code, {1} object id)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_TYPE = '{0}' AND OBJECT_ID = {1} AND IS_ACTIVE = 1
--#355 whether a document must have run a workflow to be released: a task it is linked to demands it (WF_MANDATORY_FOR_LINKED_DOC 1) ({0} IDOC_ID)
SELECT max(W.WF_MANDATORY_FOR_LINKED_DOC) AS WF_MANDATORY_FOR_LINKED_DOC FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0}
--#109 the document task an object is handled through: the document task a document ({1} 0) is linked to, or the task itself ({1} 1) ({0} object id)
SELECT * FROM (SELECT W.TASK_ID, W.TASK_NAME, W.GENO_KEY FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE {1}::int = 0 AND O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0} AND W.IS_DOCUMENTTASK = 1
UNION ALL SELECT W.TASK_ID, W.TASK_NAME, W.GENO_KEY FROM WBS_DETAILS W WHERE {1}::int = 1 AND W.TASK_ID = {0}) DOC_TASK
--#268 ValidateManageOrigin: the workflow teams of the origin of type {0} and code {1}
SELECT COUNT(*) AS COUNT FROM WF_TEAM_ORIGINS T JOIN ORIGIN O ON O.ORIGIN_ID = T.ORIGIN_ID WHERE O.ORIGIN_STR = '{0}' AND O.ORIGIN_CODE = '{1}'
--#42@CWorkflow.IsActiveUser the workflow run of a task or attachment kept under its object type number ({0} object type number, {1} object id, bound; WF_TEAM_ID, RUN_ID, TASK_ID are read)
SELECT RUN_ID, WF_TEAM_ID, OBJECT_ID AS TASK_ID FROM WF_RUN WHERE OBJECT_TYPE = {0}::text AND OBJECT_ID = {1}::int
--#89 the resources (RESOURCE_TYPE 2) and CC users (1) of the stages of workflow team {0}, as they serve project {1}, system {2}, area {3} and document folder {4}; {5} 1 also lists the stages without a resource; {6} further AND conditions on TEAM_RES, OSR, OAR, DRP
SELECT TEAM_RES.* FROM (SELECT S.WF_TEAM_ID, S.STAGE_ID, S.STAGE_NAME, S.STAGE_TYPE, R.LOGIN_NAME, R.USER_ID, R.RESOURCE_TYPE, R.SEQUENCE, R.LOCK_SEQUENCE, {1}::int AS ORDER_ID
    FROM WF_TEAM_STAGE_DET S LEFT JOIN (SELECT WF_TEAM_ID, STAGE_ID, LOGIN_NAME, USER_ID, 2 AS RESOURCE_TYPE, SEQUENCE, LOCK_SEQUENCE FROM WF_TEAM_RES_DET
        UNION ALL SELECT WF_TEAM_ID, STAGE_ID, LOGIN_NAME, USER_ID, 1, NULL, NULL FROM WF_TEAM_CC_RES_DET) R ON R.WF_TEAM_ID = S.WF_TEAM_ID AND R.STAGE_ID = S.STAGE_ID
    WHERE S.WF_TEAM_ID = {0}) TEAM_RES
LEFT JOIN ORDER_SYSTEM OSR ON OSR.ORD_SYS_ID = {2} LEFT JOIN ORDER_AREA OAR ON OAR.ORD_AREA_ID = {3} LEFT JOIN DP_LEVEL_DOC DRP ON DRP.GENO_KEY = {4}
WHERE ({5} = 1 OR TEAM_RES.LOGIN_NAME IS NOT NULL) {6} ORDER BY TEAM_RES.STAGE_ID, TEAM_RES.RESOURCE_TYPE DESC, TEAM_RES.SEQUENCE
--#1 the workflow runs {0} (a RUN_ID or a comma list): object, type, team, status, progress
SELECT * FROM WF_RUN WHERE RUN_ID IN ({0})
--#3 routing {1} of run {0}: its stage, status and the team stage's progress share and what the stage asks of its users
SELECT * FROM (SELECT S.ROUTING_ID, S.RUN_ID, S.STAGE_ID, S.STATUS, S.IS_HELD, S.APPROVAL_OF_STAGE, S.STAGE_TYPE, T.STAGE_NAME, coalesce(T.PERCENT_COMP, 0) AS PERCENT_COMP, T.TIME_ALLOT,
    T.USER_ACCESS_ATTACHMENT_MANDATORY, T.USER_ACCESS_CLIENT_COMMENTS_MANDATORY, T.USER_ACCESS_COMMENT_MARKUP_MANDATORY, T.USER_ACCESS_SPECTER_MANDATORY, T.USER_ACCESS_SQUADCHECK_MANDATORY,
    T.USER_ACCESS_LINK_MANDATORY, T.USER_ACCESS_REFER_MANDATORY, T.USER_ACCESS_REFER_DOCUMENT_MANDATORY, T.USER_ACCESS_INT_APPR_STATUS_CODE_MANDATORY
FROM WF_RUN_STAGE_STATUS S JOIN WF_RUN R ON R.RUN_ID = S.RUN_ID LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = S.STAGE_ID
WHERE S.RUN_ID = {0} AND S.ROUTING_ID = {1}) WF_PATH
--#1002 updates a workflow run ({0} set statement, {1} RUN_ID)
UPDATE WF_RUN SET {0} WHERE RUN_ID = {1}
--#1011 updates a workflow run's progress ({0} set statement, {1} RUN_ID) and gives its open routing the same share ({2})
UPDATE WF_RUN SET {0} WHERE RUN_ID = {1};
UPDATE WF_RUN_STAGE_STATUS SET PERCENTAGE = {2} WHERE RUN_ID = {1} AND STATUS = 0
--#14 scheduled reassignment: the users of the open routings of run {3} (routing {4}, sub id {5}; -1 all) who have delegated their work on the day {0} (delegation pending, as ManageDelegation writes it, 9) with the kind {7}, and their delegates to add (LOGIN_NAME) as route type {8}; {6} a further AND condition on WRRH; {1} the order action and {2} the project are not compared for these objects
SELECT * FROM (SELECT WRRH.RUN_ID, WRRH.ROUTING_ID, WRRH.SENT_TO_STAGE_ID AS STAGE_ID, WRRH.ROUTING_SUB_ID, DU.LOGIN_NAME, 1 AS ADD_UPDATE_DELETE_REOPEN, RSM.COMMENTS,
    {8} AS ROUTE_SUB_TYPE, WRRH.SENT_TO AS USER_TO_DELETE,
    (SELECT 1 FROM WF_RUN_ROUTING_HISTORY X WHERE X.ROUTING_ID = WRRH.ROUTING_ID AND upper(X.SENT_TO) = upper(DU.LOGIN_NAME) LIMIT 1) AS ALREADY_EXIST,
    RSM.DELEGATION_ID, RSM.IS_ACTION, RSM.IS_FORWARD, RSM.IS_INFORMATION, WRRH.PROGRESS_MODE, NULL::int AS PROGRESS_AND_CLOSURE
FROM WF_RUN_ROUTING_HISTORY WRRH JOIN WF_RUN_STAGE_STATUS WRSS ON WRSS.ROUTING_ID = WRRH.ROUTING_ID AND WRSS.STATUS = 0
    JOIN USER_MSTR FU ON upper(FU.LOGIN_NAME) = upper(WRRH.SENT_TO)
    JOIN DELEGATION_REQUEST RSM ON RSM.FROM_USER = FU.USER_ID AND RSM.STATUS = 9 AND CAST('{0}' AS date) BETWEEN CAST(RSM.FROM_DATE AS date) AND CAST(RSM.TO_DATE AS date)
    JOIN DELEGATION_RESOURCE_DTL RSD ON RSD.DELEGATION_ID = RSM.DELEGATION_ID JOIN USER_MSTR DU ON DU.USER_ID = RSD.USER_ID
WHERE WRRH.RUN_ID = {3} AND ({4} < 0 OR WRRH.ROUTING_ID = {4}) AND ({5} < 0 OR WRRH.ROUTING_SUB_ID = {5}) AND WRRH.STATUS = 0 {6} AND {7}) RSQ
--#1022 a workflow started on an object ({0} object type as WBS_OBJECTS keeps it, {1} object id): the tasks it is linked to no longer name a workflow team of their own
UPDATE WBS_DETAILS SET WF_TEAM_ID = NULL WHERE TASK_ID IN (SELECT TASK_ID FROM WBS_OBJECTS WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1})
--#134 GetRoutingDetails: the routing history of run {0} ({1} AND WFRH.ROUTING_ID = n, {2} AND ROUTING_SUB_ID = n, or empty): who sent it to whom at which stage, its status and comments
SELECT WFRH.RUN_ID, WFRH.ROUTING_ID, WFRH.ROUTING_SUB_ID, WFRH.SENT_BY, WFRH.SENT_DATE, WFRH.SENT_TO_STAGE_ID, T.STAGE_NAME, WFRH.FROM_STAGE_ID, WFRH.SENT_TO, WFRH.STATUS, WFRH.USR_ACCESS,
    WFRH.GUIDED_UNGUIDED, WFRH.PROGRESS_MODE, WFRH.SEQUENCE, WFRH.PLAN_DATE, WFRH.ROUTE_SUB_TYPE, WFRH.WF_OPERATION_ID, WFRH.ACTION_DATE, WFRH.ACTION_TAKEN, WFRH.IS_READ, WFRH.PERCENTAGE,
    WFRH.ROUTING_COMMENTS_ID, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, WFRH.RESPONSE_COMMENTS_ID, MR.MESSAGE_CONTENT AS RESPONSE_COMMENTS
FROM WF_RUN_ROUTING_HISTORY WFRH JOIN WF_RUN R ON R.RUN_ID = WFRH.RUN_ID LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = WFRH.SENT_TO_STAGE_ID
    LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = WFRH.ROUTING_COMMENTS_ID LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = WFRH.RESPONSE_COMMENTS_ID
WHERE WFRH.RUN_ID = {0} {1} {2} ORDER BY WFRH.ROUTING_ID, WFRH.ROUTING_SUB_ID
--#4@CWorkflow.ValidateSend ValidateSend: the object a workflow run {0} routes (object id and object type code)
SELECT RUN_ID, OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID, STATUS FROM WF_RUN WHERE RUN_ID = {0}
--#5@CWorkflow.ValidateSend ValidateSend (IsStageValid): the link of workflow team {0} that leads from stage {1} to stage {2}
SELECT LINK_ID, LINK_TYPE, LINK_TEXT FROM WF_TEAM_LINK_DET WHERE WF_TEAM_ID = {0} AND SOURCE_STAGE_ID = {1} AND DESTINATION_STAGE_ID = {2}
--#18 GetWFRunStageResourceList (WFRUNSTAGERESOURCELIST): the resources of the stages of workflow runs, with the stage and user names ({0} empty or " AND ( filter )" on these columns)
SELECT X.* FROM (SELECT RL.RUN_ID, R.OBJECT_ID, R.OBJECT_TYPE, R.WF_TEAM_ID, RL.STAGE_ID, T.STAGE_NAME, RL.LOGIN_NAME, U.USER_ID, U.USER_NAME, RL.SEQUENCE,
        RL.PLAN_DATE, RL.SEND_MAIL, RL.LOCK_SEQUENCE, RL.MANUALLY_ADDED
    FROM WF_RUN_STAGE_RES_LIST RL JOIN WF_RUN R ON R.RUN_ID = RL.RUN_ID LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = RL.STAGE_ID
        LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = RL.LOGIN_NAME) X
WHERE 1 = 1 {0}
ORDER BY X.RUN_ID, X.STAGE_ID, X.SEQUENCE, X.LOGIN_NAME
--#161@CWorkflow.GetWFCommentLogList GetWFCommentLogList: the routings of every workflow run (CYCLE, in the order they began) of object {0} of type code {1} (runs hold the code GetObjectTypeCode writes: DOCUMENT for DOC, TASK for TSK) that user {2} sent or received, with their comments and the origin code of the sender (WF_ORIGIN); {3} the origin condition, {4} AND-filter
SELECT * FROM (SELECT R.RUN_ID, R.CYCLE, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM (SELECT RUN_ID, WF_TEAM_ID, CAST(ROW_NUMBER() OVER (ORDER BY RUN_ID) AS integer) AS CYCLE FROM WF_RUN
          WHERE OBJECT_ID = {0} AND OBJECT_TYPE IN ('{1}', CASE '{1}' WHEN 'DOC' THEN 'DOCUMENT' WHEN 'TSK' THEN 'TASK' END)) R
        JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = R.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE upper(H.SENT_BY) = upper('{2}') OR upper(H.SENT_TO) = upper('{2}')) WF_COMMENT_LOG
WHERE 1 = 1 {3} {4} ORDER BY CYCLE, SENT_DATE, ROUTING_ID, ROUTING_SUB_ID
--#166@CWorkflow.GetWFCommentLogList GetWFCommentLogList: the routings of cycle {2} (the run's place among the runs of object {0} of type code {1}), with their comments
SELECT * FROM (SELECT R.RUN_ID, R.CYCLE, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM (SELECT RUN_ID, WF_TEAM_ID, CAST(ROW_NUMBER() OVER (ORDER BY RUN_ID) AS integer) AS CYCLE FROM WF_RUN
          WHERE OBJECT_ID = {0} AND OBJECT_TYPE IN ('{1}', CASE '{1}' WHEN 'DOC' THEN 'DOCUMENT' WHEN 'TSK' THEN 'TASK' END)) R
        JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = R.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)) WF_COMMENT_LOG
WHERE CYCLE = {2} ORDER BY SENT_DATE, ROUTING_ID, ROUTING_SUB_ID
--#172@CWorkflow.GetWFCommentLogList GetWFCommentLogList: the cycles of object {0} of type code {1}: its workflow runs in the order they began
SELECT CAST(ROW_NUMBER() OVER (ORDER BY R.RUN_ID) AS integer) AS CYCLE, R.RUN_ID, R.WF_TEAM_ID, T.WF_TEAM_NAME, R.STATUS
FROM WF_RUN R LEFT JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID
WHERE R.OBJECT_ID = {0} AND R.OBJECT_TYPE IN ('{1}', CASE '{1}' WHEN 'DOC' THEN 'DOCUMENT' WHEN 'TSK' THEN 'TASK' END) ORDER BY R.RUN_ID
--#2@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA (GetWFCommentLogDetails): routing {0} of operation {1} sent at {3} (any time when empty), its comments and those of its receivers, with the origin code of the sender (WF_ORIGIN); {2} AND-filter, {4} the origin condition
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0} AND H.WF_OPERATION_ID = {1} AND ('{3}' = '' OR date_trunc('second', H.SENT_DATE) = CAST(NULLIF('{3}', '') AS timestamp))) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {2} {4} ORDER BY ROUTING_SUB_ID
--#3@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_BY_ID (GetWFCommentLogDetails, a cycle named): routing {0} of operation {1} sent at {3} (any time when empty), as #2
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0} AND H.WF_OPERATION_ID = {1} AND ('{3}' = '' OR date_trunc('second', H.SENT_DATE) = CAST(NULLIF('{3}', '') AS timestamp))) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {2} {4} ORDER BY ROUTING_SUB_ID
--#8@CWorkflow.CanModifyStageResource GetRoutingHistoryStageRes: every resource routing (sub id) of routing {1} of run {0}: to whom, its status, route sub type and sequence
SELECT RUN_ID, ROUTING_ID, ROUTING_SUB_ID, SENT_BY, SENT_TO, SENT_TO_STAGE_ID, STATUS, ROUTE_SUB_TYPE, SEQUENCE, WF_OPERATION_ID
FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID = {0} AND ROUTING_ID = {1} ORDER BY ROUTING_SUB_ID
--#2@CWorkflow.ValidateSend ValidateSend (GetStageLinkDetails): the link of workflow team {0} that leads from stage {1} to stage {2}, with its type
SELECT LINK_ID, LINK_TYPE, LINK_TEXT FROM WF_TEAM_LINK_DET WHERE WF_TEAM_ID = {0} AND SOURCE_STAGE_ID = {1} AND DESTINATION_STAGE_ID = {2}
--#6@CWorkflow.ValidateSend ValidateSend (ValidateBOMTaskHighVersion): the BOM view links of the task run {0} routes, with the revision referenced, the document's current one and whether the open stage blocks progress when they differ
SELECT L.TASK_ID, L.REF_IDOC_ID, L.REF_USER_REV_NO_VALUE, D.USER_REV_NO_VALUE, COALESCE(MAX(S.BLOCK_PROGRESS_IF_REF_DOC_REVISED), 0) AS BLOCK_PROGRESS_IF_REF_DOC_REVISED
FROM WF_RUN R INNER JOIN TASK_BOM_VIEW_LINK L ON L.TASK_ID = R.OBJECT_ID AND R.OBJECT_TYPE IN ('TASK', 'TSK')
LEFT JOIN DOC_INFO D ON D.IDOC_ID = L.REF_IDOC_ID
LEFT JOIN WF_RUN_STAGE_STATUS RS ON RS.RUN_ID = R.RUN_ID AND RS.STATUS = 0
LEFT JOIN WF_TEAM_STAGE_DET S ON S.WF_TEAM_ID = R.WF_TEAM_ID AND S.STAGE_ID = RS.STAGE_ID
WHERE R.RUN_ID = {0} GROUP BY L.TASK_ID, L.REF_IDOC_ID, L.REF_USER_REV_NO_VALUE, D.USER_REV_NO_VALUE
--#1003@CWorkflow.ProcessRoute ProcessRoute: closes routing {2} of run {1} ({0} set statement)
UPDATE WF_RUN_STAGE_STATUS SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2}
--#1008@CWorkflow.ProcessRoute ProcessRoute: closes the open entries of routing {2} of run {1} sent to users of the route sub types {3} (a comma list) ({0} set statement)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTE_SUB_TYPE IN ({3}) AND STATUS = 0
--#1014@CWorkflow.ProcessRoute ProcessRoute: closes the entries of routing {2} of run {1} sent to robos (route sub type {3}) ({0} set statement)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTE_SUB_TYPE = {3}
--#1004@CWorkflow.ProcessRoute ProcessRoute: the operation the user took on entry {3} of routing {2} of run {1} ({0} set statement)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTING_SUB_ID = {3}
--#2029@CWorkflow.ProcessRoute ProcessRoute: the object's active workflow stages of run {0}, routing {1} (the routing it closes) are closed, as ProcessComplete's #2029 closes them
UPDATE WF_RUN_STAGES SET IS_ACTIVE = 0 WHERE RUN_ID = {0} AND ROUTING_ID = {1}
--#175@CWorkflow.ProcessRoute ProcessRoute: the message content of a routing comment of length {0} and text {1}
SELECT MESSAGE_CONTENT_ID FROM MESSAGE_CONTENT_MASTER WHERE length(MESSAGE_CONTENT) = {0} AND MESSAGE_CONTENT = '{1}'
--#5@CWorkflow.ProcessRoute ProcessRoute: entry {2} of routing {1} of run {0} (its stage, batch delegation and receiver)
SELECT ROUTING_ID, ROUTING_SUB_ID, SENT_TO_STAGE_ID, BATCH_DELEGATION_ID, SENT_TO FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID = {0} AND ROUTING_ID = {1} AND ROUTING_SUB_ID = {2}
--#165@CWorkflow.ProcessRoute ProcessRoute: the entries of routing {1} of run {0} (its stage, batch delegation and receiver)
SELECT ROUTING_ID, ROUTING_SUB_ID, SENT_TO_STAGE_ID, BATCH_DELEGATION_ID, SENT_TO FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID = {0} AND ROUTING_ID = {1} ORDER BY ROUTING_SUB_ID
--#2006@CWorkflow.ProcessRoute ProcessRoute: the resources of stage {1} of run {0} are cleared before those routed to are written
DELETE FROM WF_RUN_STAGE_RES_LIST WHERE RUN_ID = {0} AND STAGE_ID = {1}
--#2011@CWorkflow.ProcessRoute ProcessRoute: the CC users of stage {1} of run {0} are cleared before those routed to are written
DELETE FROM WF_RUN_STAGE_CC_RES_LIST WHERE RUN_ID = {0} AND STAGE_ID = {1}
--#1032@CWorkflow.ProcessRoute ProcessRoute: the stage resources of run {0} given without a sequence act first (sequence 1)
UPDATE WF_RUN_STAGE_RES_LIST SET SEQUENCE = 1 WHERE RUN_ID = {0} AND SEQUENCE IS NULL
--#1033@CWorkflow.ProcessRoute ProcessRoute: run {0} begins at no progress when it has none
UPDATE WF_RUN SET PERCENTAGE_PROGRESS = 0 WHERE RUN_ID = {0} AND PERCENTAGE_PROGRESS IS NULL
--#1020@CWorkflow.ProcessRoute ProcessRoute: the resources of stage {2} of run {1} take the SET list {0} (no sequence when the stage is not sequential)
UPDATE WF_RUN_STAGE_RES_LIST SET {0} WHERE RUN_ID = {1} AND STAGE_ID = {2}
--#1021@CWorkflow.ProcessRoute ProcessRoute: the stages the new routing {0} activates, per user it is sent to, as the object's active workflow stages (WF_RUN_STAGES)
INSERT INTO WF_RUN_STAGES (RUN_ID, ROUTING_ID, ROUTING_SUB_ID, STAGE_TYPE, IS_EXTERNAL, OBJECT_ID, OBJECT_TYPE, STATUS, SENT_TO_STAGE_ID, APPROVAL_OF_STAGE, WF_TEAM_ID, LOGIN_NAME, IS_ACTIVE)
SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, S.STAGE_TYPE, S.IS_EXTERNAL, R.OBJECT_ID, R.OBJECT_TYPE, S.STATUS, H.SENT_TO_STAGE_ID, S.APPROVAL_OF_STAGE, R.WF_TEAM_ID, H.SENT_TO, 1
FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = H.ROUTING_ID JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID WHERE H.ROUTING_ID = {0}
--#1023@CWorkflow.ProcessRoute ProcessRoute: the users the new routing {0} is sent to without a plan date are due after the lead time of the team's stage
UPDATE WF_RUN_ROUTING_HISTORY H SET PLAN_DATE = H.SENT_DATE + make_interval(days => coalesce(T.TIME_ALLOT, 0)::int) FROM WF_RUN R, WF_TEAM_STAGE_DET T
WHERE H.ROUTING_ID = {0} AND H.PLAN_DATE IS NULL AND R.RUN_ID = H.RUN_ID AND T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
--#1024@CWorkflow.ProcessRoute ProcessRoute: the users the new routing {0} is sent to without a sequence act first (sequence 1)
UPDATE WF_RUN_ROUTING_HISTORY SET SEQUENCE = 1 WHERE ROUTING_ID = {0} AND SEQUENCE IS NULL
--#4@CWorkflow.ValidateFlushWF ValidateFlushWF WORKFLOW_REPORT_CHECKOUT_DOCUMENTS: the documents of run {0} still checked out: the run's document (object type DOC) or the documents of the run's task (WBS_OBJECTS, object type 0)
SELECT D.IDOC_ID, D.DOC_NO, F.COUT_BY FROM WF_RUN W JOIN DOC_INFO D ON (W.OBJECT_TYPE = 'DOC' AND D.IDOC_ID = W.OBJECT_ID) OR (W.OBJECT_TYPE <> 'DOC' AND D.IDOC_ID IN (SELECT O.OBJECT_ID FROM WBS_OBJECTS O WHERE O.OBJECT_TYPE = 0 AND O.TASK_ID = W.OBJECT_ID))
JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE W.RUN_ID = {0} AND F.IS_CHECKEDOUT = 1
--#2@CWorkflow.LogOperation LogOperation (GetOperationLogDescByRouting): the object, team and entries of routing {1} of run {0} (entry {2}, every entry when not above 0) an operation ({3}) acted on
SELECT * FROM (SELECT R.OBJECT_TYPE, R.OBJECT_ID, R.WF_TEAM_ID, H.ROUTING_ID, H.ROUTING_SUB_ID FROM WF_RUN R JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = R.RUN_ID
WHERE R.RUN_ID = {0} AND H.ROUTING_ID = {1} AND ({2} <= 0 OR H.ROUTING_SUB_ID = {2})) L ORDER BY ROUTING_SUB_ID
--#3@CWorkflow.LogOperation LogOperation (GetOperationLogDescByStage): the object, team and routings of run {0} at stage {1} (a reassign)
SELECT * FROM (SELECT R.OBJECT_TYPE, R.OBJECT_ID, R.WF_TEAM_ID, S.ROUTING_ID FROM WF_RUN R JOIN WF_RUN_STAGE_STATUS S ON S.RUN_ID = R.RUN_ID WHERE R.RUN_ID = {0} AND S.STAGE_ID = {1}) L ORDER BY ROUTING_ID
--#4@CWorkflow.LogOperation LogOperation (GetOperationLogDescForFlush): the object, team and every routing entry of run {0} (a flush)
SELECT * FROM (SELECT R.OBJECT_TYPE, R.OBJECT_ID, R.WF_TEAM_ID, H.ROUTING_ID, H.ROUTING_SUB_ID FROM WF_RUN R JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = R.RUN_ID WHERE R.RUN_ID = {0}) L ORDER BY ROUTING_ID, ROUTING_SUB_ID
--#5@CWorkflow.ProcessUpdateRoutingDetails ProcessDelegation: entry {2} of routing {1} of run {0} (its stage, batch delegation, receiver and resource type), as #5@CWorkflow.ProcessRoute
SELECT * FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID = {0} AND ROUTING_ID = {1} AND ROUTING_SUB_ID = {2}
--#5@CWorkflow.LogOperation LogOperation (GetOperationLogDescForIndividualRouting): the object, team and the one entry {2} of routing {1} of run {0} (hold, resume, acknowledge, complete, close)
SELECT * FROM (SELECT R.OBJECT_TYPE, R.OBJECT_ID, R.WF_TEAM_ID, H.ROUTING_ID, H.ROUTING_SUB_ID FROM WF_RUN R JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = R.RUN_ID
WHERE R.RUN_ID = {0} AND H.ROUTING_ID = {1} AND H.ROUTING_SUB_ID = {2}) L
--#6@CWorkflow.LogOperation LogOperation (GetOperationLogDescForRedirect): the object, team and entries of routing {1} of run {0} a redirect ({2}) acted on
SELECT * FROM (SELECT R.OBJECT_TYPE, R.OBJECT_ID, R.WF_TEAM_ID, H.ROUTING_ID, H.ROUTING_SUB_ID FROM WF_RUN R JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = R.RUN_ID WHERE R.RUN_ID = {0} AND H.ROUTING_ID = {1}) L ORDER BY ROUTING_SUB_ID
--#7@CWorkflow.LogOperation LogOperation (GetStageName): the name of the team stage routing {1} of run {0} is at
SELECT T.STAGE_NAME FROM WF_RUN_STAGE_STATUS S JOIN WF_RUN R ON R.RUN_ID = S.RUN_ID JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = S.STAGE_ID WHERE S.RUN_ID = {0} AND S.ROUTING_ID = {1}
--#8@CWorkflow.LogOperation LogOperation (GetStageNameByStageID): the name of stage {1} of workflow team {0}
SELECT STAGE_NAME FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = {0} AND STAGE_ID = {1}
--#9@CWorkflow.LogOperation LogOperation (GetTowardStageName): the name of the team stage that routing {1} of run {0} was routed on to
SELECT DISTINCT T.STAGE_NAME FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
WHERE H.RUN_ID = {0} AND H.FROM_ROUTING_ID = {1}
--#1@CWorkflow.LogOperation LogOperation (GetOperationLogDesc): the object, team and the open routing entries of run {0} (what a send routed on to)
SELECT * FROM (SELECT R.OBJECT_TYPE, R.OBJECT_ID, R.WF_TEAM_ID, H.ROUTING_ID, H.ROUTING_SUB_ID FROM WF_RUN R JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = R.RUN_ID WHERE R.RUN_ID = {0} AND H.STATUS = 0) L ORDER BY ROUTING_ID, ROUTING_SUB_ID
--#55@CWorkflow.ValidateModifyStageResource ValidateModifyStageResource: the routing entries of stage {1} of run {0}
SELECT H.* FROM WF_RUN_ROUTING_HISTORY H WHERE H.RUN_ID = {0} AND H.SENT_TO_STAGE_ID = {1}
--#7@CWorkflow.CanModifyStageResource CanModifyStageResource (GetResourcesRoutingHistory): the routing entries of stage {1} of run {0}, with their stage's type and status and whether the user is disabled
SELECT H.ROUTING_ID, H.ROUTING_SUB_ID, H.RUN_ID, H.SENT_TO, H.SENT_BY, H.ROUTE_SUB_TYPE, H.GUIDED_UNGUIDED, H.STATUS, H.SEQUENCE, S.STAGE_TYPE, S.STATUS AS STAGE_STATUS, U.USERDISABLED
FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = H.ROUTING_ID LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = H.SENT_TO WHERE H.RUN_ID = {0} AND S.STAGE_ID = {1}
--#4@CWorkflow.CanModifyStageResource CanModifyStageResource (GetAllStageRes): the resources of stage {1} of run {0}
SELECT L.RUN_ID, L.STAGE_ID, L.LOGIN_NAME FROM WF_RUN_STAGE_RES_LIST L WHERE L.RUN_ID = {0} AND L.STAGE_ID = {1}
--#9@CWorkflow.CanModifyStageResource CanModifyStageResource (GetStageMailsSent): the copy (mail) resources of stage {1} of run {0}
SELECT L.RUN_ID, L.STAGE_ID, L.LOGIN_NAME FROM WF_RUN_STAGE_CC_RES_LIST L WHERE L.RUN_ID = {0} AND L.STAGE_ID = {1}
--#20118@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (GetWorkFlowRoutingInfo): the resources of stage {1} of run {0}, with the routing entry each holds in the stage's open routing (the caller picks its fields)
SELECT * FROM (SELECT L.RUN_ID, L.STAGE_ID, L.LOGIN_NAME, L.SEQUENCE, L.SEND_MAIL, L.PLAN_DATE, L.LOCK_SEQUENCE, L.REASSIGN_DETAILS, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.REASSIGN_TYPE
FROM WF_RUN_STAGE_RES_LIST L LEFT JOIN WF_RUN_STAGE_STATUS S ON S.RUN_ID = L.RUN_ID AND S.STAGE_ID = L.STAGE_ID AND S.STATUS = 0
LEFT JOIN WF_RUN_ROUTING_HISTORY H ON H.ROUTING_ID = S.ROUTING_ID AND H.SENT_TO = L.LOGIN_NAME AND H.ROUTE_SUB_TYPE = 2 WHERE L.RUN_ID = {0} AND L.STAGE_ID = {1}) R
--#20114@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (GetRunResourceList): the routing entries of status {2} at stage {1} of run {0}
SELECT H.* FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = H.ROUTING_ID WHERE H.RUN_ID = {0} AND S.STAGE_ID = {1} AND H.STATUS = {2}
--#20112@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (GetRoutingPropagationStatus): how routing entry {2} of routing {1} of run {0} progresses, its comments, request and dates
SELECT H.PROGRESS_AND_CLOSURE, H.PROGRESS_MODE, H.ROUTING_COMMENTS_ID, H.REQUEST, H.PLAN_DATE, H.ALERT_DATE, H.DUE_DATE FROM WF_RUN_ROUTING_HISTORY H
WHERE H.RUN_ID = {0} AND H.ROUTING_ID = {1} AND H.ROUTING_SUB_ID = {2}
--#20116@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (GetUserNameId): the user id of login {0}
SELECT U.USER_ID AS USERNAME_ID FROM USER_MSTR U WHERE U.LOGIN_NAME = '{0}'
--#20111@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (GetMessageContentId): a stored message text {1} of length {0}
SELECT M.MESSAGE_CONTENT_ID FROM MESSAGE_CONTENT_MASTER M WHERE length(M.MESSAGE_CONTENT) = {0} AND M.MESSAGE_CONTENT = '{1}' ORDER BY M.MESSAGE_CONTENT_ID LIMIT 1
--#20113@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (GetRunChecklist): the user that entry {1} of run {0} was sent to (USER_NAME, for the operation log)
SELECT H.SENT_TO, U.USER_NAME FROM WF_RUN_ROUTING_HISTORY H LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = H.SENT_TO WHERE H.RUN_ID = {0} AND H.ROUTING_SUB_ID = {1}
--#20110@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (GetActiveUser): whether the open routing of stage {1} of run {0} is held, by whom and since when
SELECT S.ROUTING_ID, S.IS_HELD, S.HELD_BY, S.HELD_DATE FROM WF_RUN_STAGE_STATUS S WHERE S.RUN_ID = {0} AND S.STAGE_ID = {1} AND S.STATUS = 0
--#20119@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (InsertResource): login {4}, whose entry {3} of routing {2} is handed on, stays a resource of stage {1} of run {0} (once)
INSERT INTO WF_RUN_STAGE_RES_LIST (RUN_ID, STAGE_ID, LOGIN_NAME, MANUALLY_ADDED) SELECT {0}, {1}, '{4}', 1
WHERE NOT EXISTS (SELECT 1 FROM WF_RUN_STAGE_RES_LIST L WHERE L.RUN_ID = {0} AND L.STAGE_ID = {1} AND L.LOGIN_NAME = '{4}')
--#20120@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (InsertResourceCC): login {2} is a CC user of stage {1} of run {0} (once)
INSERT INTO WF_RUN_STAGE_CC_RES_LIST (RUN_ID, STAGE_ID, LOGIN_NAME, MANUALLY_ADDED) SELECT {0}, {1}, '{2}', 1
WHERE NOT EXISTS (SELECT 1 FROM WF_RUN_STAGE_CC_RES_LIST L WHERE L.RUN_ID = {0} AND L.STAGE_ID = {1} AND L.LOGIN_NAME = '{2}')
--#20121@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (ModifyResource): entry {2} of run {1} sent as route sub type {3} takes the SET list {0} (reassigned: its status and comments)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_SUB_ID = {2} AND ROUTE_SUB_TYPE = {3}
--#20125@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (ReopenResource): entry {3} of run {1} at stage {2}, sent as route sub type {4}, takes the SET list {0} (handed on: its status, reassign date and operation)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND SENT_TO_STAGE_ID = {2} AND ROUTING_SUB_ID = {3} AND ROUTE_SUB_TYPE = {4}
--#20115@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (GetRunRoutingData): entry {1} of run {0} with the text of its comments (ROUTING_COMMENTS; the caller picks its fields)
SELECT * FROM (SELECT H.*, M.MESSAGE_CONTENT AS ROUTING_COMMENTS FROM WF_RUN_ROUTING_HISTORY H LEFT JOIN MESSAGE_CONTENT_MASTER M ON M.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
WHERE H.RUN_ID = {0} AND H.ROUTING_SUB_ID = {1}) R
--#20126@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (ReopenResourceRun): entry {2} of run {1} takes the SET list {0} (reopened)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_SUB_ID = {2}
--#20127@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (ReplaceRoutingHistory): the entries of routing {2} of run {1} at stage {3} sent to login {4} as route sub type {5} take the SET list {0}
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND SENT_TO_STAGE_ID = {3} AND SENT_TO = '{4}' AND ROUTE_SUB_TYPE = {5}
--#20124@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (RemoveChecklistStageResources): the active workflow stages of the action-list entries (route sub type 19, ResourceType.ActionList) of routing {0}, before the checklists are reassigned
DELETE FROM WF_RUN_STAGES W WHERE W.ROUTING_ID = {0} AND W.ROUTING_SUB_ID IN (SELECT H.ROUTING_SUB_ID FROM WF_RUN_ROUTING_HISTORY H WHERE H.ROUTING_ID = {0} AND H.ROUTE_SUB_TYPE = 19)
--#20122@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (RemoveChecklistRespHistory): the responses of the action-list entries (route sub type 19) of routing {0}
UPDATE WF_RUN_ROUTING_HISTORY SET RESPONSE_ID = NULL, RESPONSE_COMMENTS_ID = NULL WHERE ROUTING_ID = {0} AND ROUTE_SUB_TYPE = 19
--#20123@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (RemoveChecklistRoutHistory): the action-list entries (route sub type 19) of routing {0}
DELETE FROM WF_RUN_ROUTING_HISTORY WHERE ROUTING_ID = {0} AND ROUTE_SUB_TYPE = 19
--#20128@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (UnHoldUnReadResource): the entries of run {0} just handed on (ROUTE_STATUS 8, unrouted) are unread and not held
UPDATE WF_RUN_ROUTING_HISTORY SET IS_READ = 0, HELD_ON = NULL, HOLD_DURATION = NULL WHERE RUN_ID = {0} AND ROUTE_STATUS = 8
--#20109@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (ActiveUserPropagation): the object's active workflow stages (WF_RUN_STAGES, as #1021@CWorkflow.ProcessRoute writes them) follow the open entries of run {0}: an entry no longer open leaves them, an open one not yet there joins them
DELETE FROM WF_RUN_STAGES W WHERE W.RUN_ID = {0} AND EXISTS (SELECT 1 FROM WF_RUN_ROUTING_HISTORY H WHERE H.ROUTING_ID = W.ROUTING_ID AND H.ROUTING_SUB_ID = W.ROUTING_SUB_ID AND H.STATUS <> 0);
INSERT INTO WF_RUN_STAGES (RUN_ID, ROUTING_ID, ROUTING_SUB_ID, STAGE_TYPE, IS_EXTERNAL, OBJECT_ID, OBJECT_TYPE, STATUS, SENT_TO_STAGE_ID, APPROVAL_OF_STAGE, WF_TEAM_ID, LOGIN_NAME, IS_ACTIVE)
SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, S.STAGE_TYPE, S.IS_EXTERNAL, R.OBJECT_ID, R.OBJECT_TYPE, S.STATUS, H.SENT_TO_STAGE_ID, S.APPROVAL_OF_STAGE, R.WF_TEAM_ID, H.SENT_TO, 1
FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = H.ROUTING_ID AND S.STATUS = 0 JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
WHERE H.RUN_ID = {0} AND H.STATUS = 0 AND NOT EXISTS (SELECT 1 FROM WF_RUN_STAGES W WHERE W.ROUTING_ID = H.ROUTING_ID AND W.ROUTING_SUB_ID = H.ROUTING_SUB_ID)
--#20130@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (UpdateHeldStatus): routing {2} of run {1} takes the SET list {0} (held by the new user)
UPDATE WF_RUN_STAGE_STATUS SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2}
--#20129@CWorkflow.ProcessModifyStageResource ProcessModifyStageResource (UpdateHeldRoutingHistory): the entries of routing {2} of run {1} sent to login {3}, not accepted ({4}) nor routed on ({5}), take the SET list {0} (the hold's details)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND SENT_TO = '{3}' AND STATUS <> {4} AND ROUTE_SUB_TYPE <> {5}
--#38@CWorkflow.SaveOldRoutingDetails SaveOldRoutingDetails: the stage resources of run {0} (kept as the object's last assignees before a flush)
SELECT STAGE_ID, LOGIN_NAME, SEQUENCE, SEND_MAIL, PLAN_DATE, LOCK_SEQUENCE FROM WF_RUN_STAGE_RES_LIST WHERE RUN_ID = {0} ORDER BY STAGE_ID, SEQUENCE
--#39@CWorkflow.SaveOldRoutingDetails SaveOldRoutingDetails: the CC users of the stages of run {0}
SELECT STAGE_ID, LOGIN_NAME FROM WF_RUN_STAGE_CC_RES_LIST WHERE RUN_ID = {0} ORDER BY STAGE_ID
--#37@CWorkflow.SaveOldRoutingDetails SaveOldRoutingDetails: every routing entry of run {0}, in the order it was sent, with the names of its stages, sender and receiver, its comments and the revision its stage was at
SELECT * FROM (SELECT NULL::int AS CLIP, H.ROUTING_ID, H.ROUTING_SUB_ID, H.SENT_TO_STAGE_ID, H.SEQUENCE, H.PLAN_DATE, T.STAGE_NAME, H.SENT_TO, UT.USER_NAME AS SENTTO, UT.USER_NAME,
    H.SENT_BY, UB.USER_NAME AS SENTBY, H.SENT_DATE, H.STATUS, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, NULL::varchar AS REASSIGN_DETAILS, H.LAST_EDITED_ON, H.REQUEST,
    FT.STAGE_NAME AS FROM_STAGE_NAME, H.PERCENT_USER_COMPLETED, H.USER_PERCENT_DESC,
    to_char(coalesce(H.CLOSED_ON, H.ACTION_DATE, getdate()) - H.SENT_DATE, 'HH24:MI') AS DUR_HH_MM, NULL::varchar AS TIME_SPENT_FORMAT,
    H.FROM_ROUTING_ID, H.FROM_ROUTING_SUB_ID, H.FROM_STAGE_ID, H.ROUTE_SUB_TYPE, NULL::numeric AS CHECK_OUT_DURATION, H.GUIDED_UNGUIDED, H.PROGRESS_MODE, NULL::int AS RESPONSE,
    H.USR_ACCESS, H.LAST_EDITED_BY, NULL::timestamp AS ALERT_DATE, H.PLAN_DATE AS DUE_DATE, H.ALERT_STATUS, H.SEND_MAIL, NULL::int AS ROUTE_STATUS, NULL::timestamp AS HELD_ON,
    NULL::numeric AS HOLD_DURATION, H.IS_READ, NULL::varchar AS HELD_DETAILS, NULL::int AS IS_REDIRECTED, S.IS_HELD AS WF_ON_HOLD, H.OPERATION_ID, H.OPERATION_ON, NULL::int AS IS_FORWARDED,
    S.INT_USER_REV_NO, S.INT_REV_NO, S.VERSION_NO, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, H.CLOSED_ON, H.ROUTING_COMMENTS_ID, H.RECEIVERS_COMMENTS_ID, H.RESPONSE_ID
FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID LEFT JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = H.ROUTING_ID
    LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID LEFT JOIN WF_TEAM_STAGE_DET FT ON FT.WF_TEAM_ID = R.WF_TEAM_ID AND FT.STAGE_ID = H.FROM_STAGE_ID
    LEFT JOIN USER_MSTR UT ON upper(UT.LOGIN_NAME) = upper(H.SENT_TO) LEFT JOIN USER_MSTR UB ON upper(UB.LOGIN_NAME) = upper(H.SENT_BY)
    LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RECEIVERS_COMMENTS_ID
WHERE H.RUN_ID = {0}) WRRH ORDER BY ROUTING_ID, ROUTING_SUB_ID
--#48@CWorkflow.SaveOldRoutingDetails SaveOldRoutingDetails: the stage status rows (routings) of run {0}
SELECT ROUTING_ID, RUN_ID, STAGE_ID, STATUS, IS_HELD, ACTIVATED_ON, COMPLETED_ON, CONSIDER_ENTRY, APPROVAL_OF_STAGE, STAGE_TYPE, IS_EXTERNAL, INT_REV_NO, INT_USER_REV_NO, VERSION_NO,
    PERCENTAGE, PREV_ROUTING_ID, CLOSED_ON, REDIRECTED_BY, REDIRECTED_ON FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0} ORDER BY ROUTING_ID
--#40@CWorkflow.SaveOldRoutingDetails SaveOldRoutingDetails: the last cycle of routings saved for object {0} of type code {1} (none: NULL)
SELECT max(CYCLE) AS CYCLE FROM WF_RUN_ROUTING_HISTORY_REV WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}'
--#2023@CWorkflow.SaveOldRoutingDetails SaveOldRoutingDetails: the saved stage resources of object {0} of type code {1} give way to those saved now
DELETE FROM WF_RUN_STAGE_RES_LIST_PRES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}'
--#2024@CWorkflow.SaveOldRoutingDetails SaveOldRoutingDetails: the saved CC users of object {0} of type code {1} give way to those saved now
DELETE FROM WF_RUN_STAGE_CC_RES_LIST_PRES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}'
--#2031@CWorkflow.ProcessUpdateRoutingDetails ProcessFlushWF: run {0} ends, flushed, with no progress (its routings are kept in WF_RUN_ROUTING_HISTORY_REV)
UPDATE WF_RUN SET STATUS = 4, COMPLETED_ON = getdate(), PERCENTAGE_PROGRESS = 0 WHERE RUN_ID = {0}
--#2013@CWorkflow.ProcessUpdateRoutingDetails ProcessFlushWF: the open routing entries of run {0} are closed
UPDATE WF_RUN_ROUTING_HISTORY SET STATUS = 1, CLOSED_ON = getdate() WHERE RUN_ID = {0} AND STATUS = 0
--#2014@CWorkflow.ProcessUpdateRoutingDetails ProcessFlushWF: the open routings (stages) of run {0} are closed
UPDATE WF_RUN_STAGE_STATUS SET STATUS = 1, CLOSED_ON = getdate() WHERE RUN_ID = {0} AND STATUS = 0
--#2015@CWorkflow.ProcessUpdateRoutingDetails ProcessFlushWF: the object of run {0} is no longer at an active workflow stage
DELETE FROM WF_RUN_STAGES WHERE RUN_ID = {0}
--#2016@CWorkflow.ProcessUpdateRoutingDetails ProcessFlushWF: the stage resources of run {0} are cleared (SaveOldRoutingDetails kept them in WF_RUN_STAGE_RES_LIST_PRES)
DELETE FROM WF_RUN_STAGE_RES_LIST WHERE RUN_ID = {0}
--#2017@CWorkflow.ProcessUpdateRoutingDetails ProcessFlushWF: the CC users of run {0} are cleared (kept in WF_RUN_STAGE_CC_RES_LIST_PRES)
DELETE FROM WF_RUN_STAGE_CC_RES_LIST WHERE RUN_ID = {0}
--#2021@CWorkflow.ProcessUpdateRoutingDetails ProcessFlushWF: no routing of run {0} stays held, and none keeps a progress share
UPDATE WF_RUN_STAGE_STATUS SET IS_HELD = 0, PERCENTAGE = 0 WHERE RUN_ID = {0}
--#2022@CWorkflow.ProcessUpdateRoutingDetails ProcessFlushWF: no routing entry of run {0} keeps a progress share
UPDATE WF_RUN_ROUTING_HISTORY SET PERCENTAGE = 0 WHERE RUN_ID = {0}
--#30@CWorkflow.GetWFResources CanForward: how entry {2} of routing {1} of run {0} moves on (PROGRESS_MODE, 0 without the owner's action)
SELECT PROGRESS_MODE FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID = {0} AND ROUTING_ID = {1} AND ROUTING_SUB_ID = {2}
--#8@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_M1 (GetWFCommentLogDetails, operation 6): every entry of routing {0}, its comments and those of its receivers, as #2; {1} AND-filter
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0}) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {1} ORDER BY ROUTING_SUB_ID
--#4@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_BY_ID_M1 (GetWFCommentLogDetails, operation 6, a cycle named): every entry of routing {0}, as #8@CWorkflow.GetWFCommentLogDetails; {1} AND-filter
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0}) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {1} ORDER BY ROUTING_SUB_ID
--#9@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_M2 (GetWFCommentLogDetails, operation 5): the entries of routing {0} sent at {1} (any time when empty), as #2; {2} AND-filter
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0} AND ('{1}' = '' OR date_trunc('second', H.SENT_DATE) = CAST(NULLIF('{1}', '') AS timestamp))) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {2} ORDER BY ROUTING_SUB_ID
--#5@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_BY_ID_M2 (GetWFCommentLogDetails, operation 5, a cycle named): the entries of routing {0} sent at {1} (any time when empty), as #9@CWorkflow.GetWFCommentLogDetails; {2} AND-filter
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0} AND ('{1}' = '' OR date_trunc('second', H.SENT_DATE) = CAST(NULLIF('{1}', '') AS timestamp))) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {2} ORDER BY ROUTING_SUB_ID
--#10@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_M3 (GetWFCommentLogDetails, operation 4): the entries of routing {0} sent at {1} (any time when empty), as #2; {2} AND-filter
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0} AND ('{1}' = '' OR date_trunc('second', H.SENT_DATE) = CAST(NULLIF('{1}', '') AS timestamp))) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {2} ORDER BY ROUTING_SUB_ID
--#6@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_BY_ID_M3 (GetWFCommentLogDetails, operation 4, a cycle named): the entries of routing {0} sent at {1} (any time when empty), as #10@CWorkflow.GetWFCommentLogDetails; {2} AND-filter
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0} AND ('{1}' = '' OR date_trunc('second', H.SENT_DATE) = CAST(NULLIF('{1}', '') AS timestamp))) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {2} ORDER BY ROUTING_SUB_ID
--#1@CWorkflow.IsWFDocumentFileUploaded ProcessAutoRoute (CHK_USER_ASSIGNED_TO_AUTO_ROUTE_STAGE): the resources of stage {1} of run {0}, as #4@CWorkflow.CanModifyStageResource
SELECT L.RUN_ID, L.STAGE_ID, L.LOGIN_NAME FROM WF_RUN_STAGE_RES_LIST L WHERE L.RUN_ID = {0} AND L.STAGE_ID = {1}
--#11@CWorkflow.IsWFDocumentFileUploaded ProcessAutoRoute (LATEST_ROUTE_DETAILS): routing {1} of run {0}: its stage (with the team stage's name) and the run's object
SELECT L.* FROM (SELECT S.STAGE_ID, T.STAGE_NAME, R.OBJECT_ID, R.OBJECT_TYPE FROM WF_RUN_STAGE_STATUS S JOIN WF_RUN R ON R.RUN_ID = S.RUN_ID
    LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = S.STAGE_ID WHERE S.RUN_ID = {0} AND S.ROUTING_ID = {1}) L
--#28@CWorkflow.IsWFDocumentFileUploaded ProcessAutoRoute (UPDATE_AUTO_CLOSE_ATTEMPT_IN_WF_DETAILS): routing {2} of run {1} counts one automatic route attempt more ({0} set statement)
UPDATE WF_RUN_STAGE_STATUS SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2}
--#11@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_M4 (GetWFCommentLogDetails, operation 11): the entries of routing {0} of operation {1} sent at {3} (any time when empty), as #2 without the origin condition; {2} AND-filter
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0} AND H.WF_OPERATION_ID = {1} AND ('{3}' = '' OR date_trunc('second', H.SENT_DATE) = CAST(NULLIF('{3}', '') AS timestamp))) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {2} ORDER BY ROUTING_SUB_ID
--#7@CWorkflow.GetWFCommentLogDetails WF_COMMENTS_DATA_BY_ID_M4 (GetWFCommentLogDetails, operation 11, a cycle named): as #11@CWorkflow.GetWFCommentLogDetails; {2} AND-filter
SELECT * FROM (SELECT H.RUN_ID, H.ROUTING_ID, H.ROUTING_SUB_ID, H.WF_OPERATION_ID, H.SENT_BY, H.SENT_TO, H.SENT_DATE, H.FROM_STAGE_ID, FS.STAGE_NAME AS FROM_STAGE_NAME,
        H.SENT_TO_STAGE_ID, T.STAGE_NAME, H.STATUS, H.ACTION_DATE, H.ACTION_TAKEN, MC.MESSAGE_CONTENT AS ROUTING_COMMENTS, MR.MESSAGE_CONTENT AS RECEIVERS_COMMENTS, MC.MESSAGE_FILE_ID, MR.MESSAGE_FILE_ID AS RECEIVERS_COMMENTS_MESSAGE_FILE_ID,
        COALESCE(SU.ORIGIN_CODE, '') AS WF_ORIGIN
    FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        LEFT JOIN WF_TEAM_STAGE_DET T ON T.WF_TEAM_ID = R.WF_TEAM_ID AND T.STAGE_ID = H.SENT_TO_STAGE_ID
        LEFT JOIN WF_TEAM_STAGE_DET FS ON FS.WF_TEAM_ID = R.WF_TEAM_ID AND FS.STAGE_ID = H.FROM_STAGE_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MC ON MC.MESSAGE_CONTENT_ID = H.ROUTING_COMMENTS_ID
        LEFT JOIN MESSAGE_CONTENT_MASTER MR ON MR.MESSAGE_CONTENT_ID = H.RESPONSE_COMMENTS_ID
        LEFT JOIN USER_MSTR SU ON upper(SU.LOGIN_NAME) = upper(H.SENT_BY)
    WHERE H.ROUTING_ID = {0} AND H.WF_OPERATION_ID = {1} AND ('{3}' = '' OR date_trunc('second', H.SENT_DATE) = CAST(NULLIF('{3}', '') AS timestamp))) WF_COMMENT_LOG_DETAILS
WHERE 1 = 1 {2} ORDER BY ROUTING_SUB_ID
--#1@CTransmittal.ManageTransmitalQueue ManageTransmitalQueue (GetOutPutStageDetail): routing {0} as the stage its queue entry is headed for: its first sub entry and the number of users it went to
SELECT RH.ROUTING_ID AS NEXT_ROUTING_ID, MIN(RH.ROUTING_SUB_ID) AS NEXT_ROUTING_SUB_ID, COUNT(*) AS NEXT_STAGE_USER_COUNT
FROM WF_RUN_ROUTING_HISTORY RH WHERE RH.ROUTING_ID = {0} GROUP BY RH.ROUTING_ID
--#149@CTimesheet.ReviewTimeRequest ReviewTimeRequest: the open workflow step of time request {0} (object type code {1}, "TRQ") held by login {2}: its run, routing, sub entry and the stage it was sent to
SELECT RUN_ID, ROUTING_ID, ROUTING_SUB_ID, SENT_TO_STAGE_ID FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}' AND upper(LOGIN_NAME) = upper('{2}') AND IS_ACTIVE = 1 ORDER BY ROUTING_ID DESC, ROUTING_SUB_ID DESC
--#76@CUtility.ManageScheduledProcess ManageScheduledProcess: the message of mail {0} (a saved mail, or the batch mail of a batch) and the file it was moved to, if any
SELECT MAIL_ID, MESSAGE, MESSAGE_FILE_ID FROM MAIL_BOX WHERE MAIL_ID = {0}
--#78@CUtility.ManageScheduledProcess ManageScheduledProcess: how many mails carry mail {0} as their batch mail (BATCH_MAIL_ID); a batch split into its mails shares its message file with them
SELECT COUNT(*) AS EXT FROM MAIL_BOX WHERE BATCH_MAIL_ID = {0}
--#1003@CUtility.ManageScheduledProcess ManageScheduledProcess: mail {1} takes the SET list {0} (its message file and the message's plain text)
UPDATE MAIL_BOX SET {0} WHERE MAIL_ID = {1}
--#1020@CUtility.ManageScheduledProcess ManageScheduledProcess: the mails of batch mail {1} take its message file {0}
UPDATE MAIL_BOX SET MESSAGE_FILE_ID = {0} WHERE BATCH_MAIL_ID = {1}
--#75@CUtility.ManageScheduledProcess ManageScheduledProcess (operation 3, a workflow message content ProcessRoute saved): the mail that carries message content {0} (MAIL_BOX.MESSAGE_CONTENT_ID, as CMail.ProcessInternalMail saves it), its message, the file it was moved to and its batch mail, if any
SELECT MAIL_ID, MESSAGE, MESSAGE_FILE_ID, BATCH_MAIL_ID FROM MAIL_BOX WHERE MESSAGE_CONTENT_ID = {0} ORDER BY MAIL_ID LIMIT 1
--#77@CUtility.ManageScheduledProcess ManageScheduledProcess (operation 3): message content {0} itself (no mail carries it), its text and the file it was moved to, if any
SELECT MESSAGE_CONTENT_ID, MESSAGE_CONTENT AS MESSAGE, MESSAGE_FILE_ID FROM MESSAGE_CONTENT_MASTER WHERE MESSAGE_CONTENT_ID = {0}
--#1019@CUtility.ManageScheduledProcess ManageScheduledProcess (operation 3): the mails that carry message content {1} take the SET list {0} (its message file and the message's plain text)
UPDATE MAIL_BOX SET {0} WHERE MESSAGE_CONTENT_ID = {1}
--#1@CWorkflow.ValidateUpdateRoutingDetails ValidateUpdateRoutingDetails (GetWFStageStakeholders): the resources of stage {1} of run {0} (its resource list, with their sequence and plan date), with the status of the stage's latest routing (STAGE_STATUS) and of the resource's entry in it (STATUS, none while not sent to)
SELECT L.LOGIN_NAME, L.SEQUENCE, L.PLAN_DATE, S.STATUS AS STAGE_STATUS, H.STATUS FROM WF_RUN_STAGE_RES_LIST L
    LEFT JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = (SELECT max(ROUTING_ID) FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0} AND STAGE_ID = {1})
    LEFT JOIN WF_RUN_ROUTING_HISTORY H ON H.ROUTING_ID = S.ROUTING_ID AND H.SENT_TO = L.LOGIN_NAME AND H.ROUTING_SUB_ID = (SELECT max(ROUTING_SUB_ID) FROM WF_RUN_ROUTING_HISTORY WHERE ROUTING_ID = S.ROUTING_ID AND SENT_TO = L.LOGIN_NAME)
WHERE L.RUN_ID = {0} AND L.STAGE_ID = {1}
--#53@CWorkflow.ProcessUpdateRoutingDetails ProcessUpdateRoutingDetails: the latest routing of stage {1} of run {0} and its status (STAGE_STATUS)
SELECT ROUTING_ID, STATUS AS STAGE_STATUS FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0} AND STAGE_ID = {1} ORDER BY ROUTING_ID DESC LIMIT 1
--#1015@CWorkflow.ProcessUpdateRoutingDetails ProcessUpdateRoutingDetails: the resource {3} of stage {2} of run {1} takes the SET list {0} (its sequence or plan date)
UPDATE WF_RUN_STAGE_RES_LIST SET {0} WHERE RUN_ID = {1} AND STAGE_ID = {2} AND LOGIN_NAME = '{3}'
--#1004@CWorkflow.ProcessUpdateRoutingDetails ProcessUpdateRoutingDetails: entry {3} of routing {2} of run {1} takes the SET list {0} (its read flag, progress, status or alert status)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTING_SUB_ID = {3}
--#1018@CWorkflow.ProcessUpdateRoutingDetails ProcessUpdateRoutingDetails: entry {3} of routing {2} of run {1} takes the SET list {0} (its check-out duration, CHECK_OUT_DURATION)
UPDATE WF_RUN_ROUTING_HISTORY SET {0} WHERE RUN_ID = {1} AND ROUTING_ID = {2} AND ROUTING_SUB_ID = {3}
--#180 the latest run of an object on a workflow team (CWorkflow.GetWFResources GetWFResources: {0} object id, {1} object type code, {2} WF_TEAM_ID; RUN_ID and INT_REV_NO, the revision the run was started for, are read)
SELECT R.RUN_ID, S.INT_REV_NO FROM WF_RUN R LEFT JOIN WF_RUN_STAGE_STATUS S ON S.RUN_ID = R.RUN_ID WHERE R.OBJECT_ID = {0} AND R.OBJECT_TYPE = '{1}' AND R.WF_TEAM_ID = {2} ORDER BY R.RUN_ID DESC, S.ROUTING_ID LIMIT 1
--#107@CUtility.GetMessageMapFields GetWebLinkSetting: the web-link flags (ENABLE_LINK_IN_INT_MAIL, ENABLE_LINK_IN_EXT_MAIL) of the mails of workflow operation {0}; every workflow operation's mail is saved under the workflow routing mail operation (CEnumerator.Operations.Route 54: CWorkflow.IsWFDocumentFileUploaded, GetMailDetails), whose system mail settings hold them
SELECT ENABLE_LINK_IN_INT_MAIL, ENABLE_LINK_IN_EXT_MAIL FROM MAIL_SETTINGS_SYS WHERE OPERATION_ID = 54
