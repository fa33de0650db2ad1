--#54 the active workflow stages of an object that a user holds ({0} object id, {1} object type code, {2} login name)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}' AND upper(LOGIN_NAME) = upper('{2}') AND IS_ACTIVE = 1
--#41 the active workflow stages of an object ({0} object type code, {1} object id)
SELECT * FROM WF_RUN_STAGES WHERE OBJECT_TYPE = '{0}' AND OBJECT_ID = {1} AND IS_ACTIVE = 1
--#355 whether a document must have run a workflow to be released: a task it is linked to demands it (WF_MANDATORY_FOR_LINKED_DOC 1) ({0} IDOC_ID)
SELECT max(W.WF_MANDATORY_FOR_LINKED_DOC) AS WF_MANDATORY_FOR_LINKED_DOC FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0}
--#109 the document task an object is handled through: the document task a document ({1} 0) is linked to, or the task itself ({1} 1) ({0} object id)
SELECT * FROM (SELECT W.TASK_ID, W.TASK_NAME, W.GENO_KEY FROM WBS_OBJECTS O JOIN WBS_DETAILS W ON W.TASK_ID = O.TASK_ID WHERE {1}::int = 0 AND O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0} AND W.IS_DOCUMENTTASK = 1
UNION ALL SELECT W.TASK_ID, W.TASK_NAME, W.GENO_KEY FROM WBS_DETAILS W WHERE {1}::int = 1 AND W.TASK_ID = {0}) DOC_TASK
--#268 ValidateManageOrigin: the workflow teams of the origin of type {0} and code {1}
SELECT COUNT(*) AS COUNT FROM WF_TEAM_ORIGINS T JOIN ORIGIN O ON O.ORIGIN_ID = T.ORIGIN_ID WHERE O.ORIGIN_STR = '{0}' AND O.ORIGIN_CODE = '{1}'
--#42@CWorkflow.2 the workflow run of a task or attachment kept under its object type number ({0} object type number, {1} object id, bound; WF_TEAM_ID, RUN_ID, TASK_ID are read)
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
