--#260 GetRecentList: the user's recently opened objects, latest first ({0} row count, {1} user id)
SELECT OBJECT_ID, OBJECT_TYPE, GROUP_TYPE, ACCESSED_ON FROM USER_RECENT_LIST WHERE USER_ID = {1} ORDER BY RECENT_ID DESC LIMIT {0}
--#1@CProjects.ManageTimeSheetLockExceptions ValidateManageTimeSheetLockExceptions (CheckTimelogLockExceptionStatusByExceptionId): the lock exceptions {0} and their status
SELECT EXCEPTION_ID, STATUS, DATE_FROM, DATE_TO, VALIDITY_DATE FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE EXCEPTION_ID IN ({0})
--#2@CProjects.ManageTimeSheetLockExceptions ManageTimeSheetLockExceptions (DeleteTimelogLockExceptionsByExceptionId): removes lock exception {0}
DELETE FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE EXCEPTION_ID = {0}
--#3@CProjects.ManageTimeSheetLockExceptions ValidateManageTimeSheetLockExceptions (GetOrderDetails): project {0}
SELECT ORDER_ID, ORDER_NO, START_DATE, END_DATE FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#11@CProjects.ManageTimeSheetLockExceptions ManageTimeSheetLockExceptions (UpdateTimelogLockExceptionsDetails): sets {0} on lock exception {1}
UPDATE ORDER_TIMELOG_LOCK_EXCEPTIONS SET {0} WHERE EXCEPTION_ID = {1}
--#2@CProjects.ValidateManageRule GetOrderInfo: a project ({0} ORDER_ID; ValidateManageRule keeps ORDER_NO, START_DATE, END_DATE)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#1@CProjects.ValidateManageRule GetOrderDescription: the rule sets of a project with their rules ({0} ORDER_ID; RULE_SET_ID and RULE_DESCRIPTION are read)
SELECT S.RULE_SET_ID, R.RULE_ID, R.RULE_DESCRIPTION FROM ORDER_RULE_SET_MSTR S LEFT JOIN ORDER_RULE R ON R.RULE_SET_ID = S.RULE_SET_ID WHERE S.ORDER_ID = {0}
--#5@CProjects.ValidateManageRule PrjGetRuleDescriptionCount: another rule of the rule set with the description ({0} RULE_SET_ID, {1} description with its quotes doubled, {2} RULE_ID; COUNT is read)
SELECT count(*) AS "COUNT" FROM ORDER_RULE WHERE RULE_SET_ID = {0} AND RULE_DESCRIPTION = '{1}' AND RULE_ID <> {2}
--#4@CProjects.ValidateManageRule PrjGetRuleCount: how many of the rules belong to the project ({0} ORDER_ID, {1} RULE_ID list; COUNT is read)
SELECT count(*) AS "COUNT" FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE S.ORDER_ID = {0} AND R.RULE_ID IN ({1})
--#1 GET_ORDER_MASTER: the project (order) row ({0} ORDER_ID); callers keep the columns they read with FilterFields
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#2 UPDATE_ORDER_MASTER: changes a project ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#6 UPDATE_ORDER_SETTINGS: changes the settings of a project ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_SETTINGS SET {0} WHERE ORDER_ID = {1}
--#1@CProjects.ValidateManageRoleActualDuration a project ({0} ORDER_ID; START_DATE and END_DATE are kept)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#251@CProjects.ValidateManageRoleActualDuration the roles booked on a project ({0} ORDER_ID)
SELECT ORDER_GROUP_BOOKING_ID, GROUP_ID, BUDGETED_DURATION FROM ORDER_GROUP_BOOKING WHERE ORDER_ID = {0}
--#211@CProjects.ValidateManageRoleActualDuration an actual duration a role booked on a project ({0} ORDER_GROUP_ACTUAL_ID)
SELECT * FROM ORDER_GROUP_ACTUAL WHERE ORDER_GROUP_ACTUAL_ID = {0}
--#1@CProjects.RemoveOrderDefects GetOrderDefects: the snags, issues and NCRs of a project ({0} ORDER_ID), each with its OBJECT_TYPE (SNAG, ISSUE, NCR) and OBJECT_ID
SELECT 'SNAG' AS OBJECT_TYPE, SNAG_ID AS OBJECT_ID FROM SNAG_HDR WHERE ORDER_ID = {0}
UNION ALL SELECT 'ISSUE', ISSUE_ID FROM ISSUE_HDR WHERE ORDER_ID = {0}
UNION ALL SELECT 'NCR', NCR_ID FROM NCR_HDR WHERE ORDER_ID = {0}
--#301 the roles (user groups) the users of a project hold there, to copy to another project ({0} ORDER_ID)
SELECT LOGIN_NAME, USER_GROUP_ID, BUDGETED_DURATION FROM ORDER_RES_GROUP WHERE ORDER_ID = {0}
--#302 the roles of a project whose user is no longer in the role's user group, which a copy of the project does not keep ({0} ORDER_ID)
SELECT R.LOGIN_NAME, R.USER_GROUP_ID FROM ORDER_RES_GROUP R WHERE R.ORDER_ID = {0}
AND NOT EXISTS (SELECT 1 FROM USERS_IN_GROUP G WHERE G.GROUP_CODE = R.USER_GROUP_ID AND upper(G.LOGIN_NAME) = upper(R.LOGIN_NAME))
--#139 the resources of an area of a project ({0} ORDER_ID, {1} AREA_CODE)
SELECT R.* FROM ORDER_AREA_RESOURCES R JOIN ORDER_AREA A ON A.ORD_AREA_ID = R.ORD_AREA_ID AND A.ORDER_ID = R.ORDER_ID WHERE A.ORDER_ID = {0} AND A.AREA_CODE = '{1}'
--#140 the resources of a system of a project ({0} ORDER_ID, {1} SYSTEM_CODE)
SELECT R.* FROM ORDER_SYSTEM_RESOURCES R JOIN ORDER_SYSTEM S ON S.ORD_SYS_ID = R.ORD_SYS_ID AND S.ORDER_ID = R.ORDER_ID WHERE S.ORDER_ID = {0} AND S.SYSTEM_CODE = '{1}'
--#141 the vendors of a system of a project ({0} ORDER_ID, {1} SYSTEM_CODE)
SELECT V.* FROM ORDER_SYSTEM_VENDORS V JOIN ORDER_SYSTEM S ON S.ORD_SYS_ID = V.ORD_SYS_ID AND S.ORDER_ID = V.ORDER_ID WHERE S.ORDER_ID = {0} AND S.SYSTEM_CODE = '{1}'
--#92 the forecast dates of the tasks of a project, which its start and end dates must cover ({0} ORDER_ID)
SELECT MIN(FORECAST_START_DATE) AS "FORECAST_START_DATE", MAX(FORECAST_FINISH_DATE) AS "FORECAST_FINISH_DATE" FROM WBS_DETAILS WHERE ORDER_ID = {0}
--#93 how many other projects have the number given ({0} ORDER_NO, quotes doubled, {1} ORDER_ID of the project changed)
SELECT COUNT(*) AS "COUNT" FROM ORDER_MASTER WHERE ORDER_NO = '{0}' AND ORDER_ID <> {1}
--#162 the project types (order items) of a project ({0} ORDER_ID); the names as the caller reads them, ORDER_TYPE_ID numeric as the ADD_ORDER_TYPE rows merged into them for the duplicate check
SELECT ORD_ITEM_ID AS "ORD_ITEM_ID", ORDER_TYPE_ID::numeric AS "ORDER_TYPE_ID", ITEM_NAME AS "ITEM_NAME", SITE_NAME AS "SITE_NAME" FROM ORDER_TYPE WHERE ORDER_ID = {0}
--#50 how many of the given project type items a project has ({0} ORD_ITEM_IDs, comma separated, {1} ORDER_ID)
SELECT COUNT(*) AS "COUNT" FROM ORDER_TYPE WHERE ORD_ITEM_ID IN ({0}) AND ORDER_ID = {1}
--#9@CProjects.ValidateManageArea GET_ORDER_STATUS: the project row, of which ValidateManageArea keeps PROJECT_ENQUIRY and ORDER_STATUS ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#4@CProjects.ValidateManageArea GET_AREA_COUNT_BY_CODE: how many areas of a project have the code given ({0} ORDER_ID, {1} the quoted code)
SELECT COUNT(*) AS "COUNT" FROM ORDER_AREA WHERE ORDER_ID = {0} AND AREA_CODE = {1}
--#5@CProjects.ValidateManageArea GET_AREA_COUNT_BY_ID: how many of the given areas are areas of the project ({0} ORDER_ID, {1} ORD_AREA_IDs, comma separated)
SELECT COUNT(*) AS "COUNT" FROM ORDER_AREA WHERE ORDER_ID = {0} AND ORD_AREA_ID IN ({1})
--#6@CProjects.ValidateManageArea GET_AREA_COUNT_BY_ORDERID: how many other areas of the project already have a code given to a changed area ({0} ORDER_ID, {1} the bracketed OR of (AREA_CODE = .. AND ORD_AREA_ID != ..))
SELECT COUNT(*) AS "COUNT" FROM ORDER_AREA WHERE ORDER_ID = {0} AND {1}
--#13@CProjects.ValidateManageArea SELECT_SUB_AREA: the areas below the areas to remove ({0} ORDER_ID, {1} ORD_AREA_IDs, comma separated)
SELECT ORD_AREA_ID, PARENT_ORD_AREA_ID FROM ORDER_AREA WHERE ORDER_ID = {0} AND PARENT_ORD_AREA_ID IN ({1})
--#7@CProjects.ValidateManageArea GET_AREAS_WEIGHTAGE_SUM_CREATE: 1 (CNT) where the area given sits below an area with no weightage, so may not take a weightage of its own ({0} ORD_AREA_ID)
SELECT COUNT(*) AS "CNT" FROM ORDER_AREA A INNER JOIN ORDER_AREA P ON P.ORD_AREA_ID = A.PARENT_ORD_AREA_ID WHERE A.ORD_AREA_ID = {0} AND coalesce(P.WEIGHTAGE, 0) <= 0
--#8@CProjects.ValidateManageArea GET_AREAS_WEIGHTAGE_SUM_UPDATE: 1 (CNT) where the area given has areas below it that carry a weightage, so its own weightage cannot be dropped ({0} ORD_AREA_ID)
SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END AS "CNT" FROM ORDER_AREA WHERE PARENT_ORD_AREA_ID = {0} AND coalesce(WEIGHTAGE, 0) > 0
--#111 the deepest area level a project area can take: the highest n of the LEVEL_n columns ORDER_AREA has, -1 when none (ManageAreaLevel adds LEVEL_n/LEVEL_DESC_n for a deeper level)
SELECT coalesce(max(substring(column_name from 7)::int), -1) AS "MAX_LEVEL" FROM information_schema.columns WHERE table_name = 'order_area' AND column_name ~ '^level_[0-9]+$'
--#112 a project area with the codes of its levels ({0} ORD_AREA_ID, the parent of the area being added)
SELECT * FROM ORDER_AREA WHERE ORD_AREA_ID = {0}
--#1027 changes the level codes of a project area ({0} the SET list, {1} ORD_AREA_ID)
UPDATE ORDER_AREA SET {0} WHERE ORD_AREA_ID = {1}
--#99@CProjects.ValidateManageRuleCriteria the rule set whose date criteria are set: its project and name ({0} RULE_SET_ID)
SELECT RULE_SET_ID, ORDER_ID, RULE_SET_NAME FROM ORDER_RULE_SET_MSTR WHERE RULE_SET_ID = {0}
--#104@CProjects.ValidateManageRuleCriteria a rule of the rule set whose date criteria are set ({0} RULE_SET_ID, {1} RULE_ID; RULE_DESCRIPTION is read)
SELECT RULE_ID, RULE_DESCRIPTION FROM ORDER_RULE WHERE RULE_SET_ID = {0} AND RULE_ID = {1}
--#24@CProjects.ValidateManageTranstype ValidateManageTranstype: how many of the transmittal type codes {0} (a quoted comma list) project {1} already has, as COUNT
SELECT count(*) AS COUNT FROM ORDER_TRANSMITTAL_TYPES WHERE TRANS_TYPE_CODE IN ({0}) AND ORDER_ID = {1}
--#37@CProjects.ManageInternalStatusCode ValidateManageInternalStatusCode: how many of the internal status codes given ({0}, quoted) project {1} has, as COUNT
SELECT count(DISTINCT INT_STATUS_CODE) AS "COUNT" FROM ORDER_INT_STATUS_CODES WHERE INT_STATUS_CODE IN ({0}) AND ORDER_ID = {1}
--#163@CProjects.ManageInternalStatusCode ValidateManageInternalStatusCode: 1 when a document of project {1} holds one of the internal status codes given ({0}, quoted) as its latest status, else 0
SELECT CASE WHEN EXISTS (SELECT 1 FROM DOC_INFO WHERE ORDER_ID = {1} AND INT_APPR_STATUS_CODE IN ({0})) THEN 1 ELSE 0 END AS "COUNT"
--#2037@CProjects.ManageInternalStatusCode ManageInternalStatusCode: takes internal status code {1} from project {0}
DELETE FROM ORDER_INT_STATUS_CODES WHERE ORDER_ID = {0} AND INT_STATUS_CODE = '{1}'
--#1008@CProjects.ManageInternalStatusCode ManageInternalStatusCode: changes internal status code {1} of project {2} ({0} the SET list)
UPDATE ORDER_INT_STATUS_CODES SET {0} WHERE INT_STATUS_CODE = '{1}' AND ORDER_ID = {2}
--#3@CProjects.ValidateManageArea ValidateManageArea, usage in the timeline (the name DELETE_AREA_RESOURCE is the caller's): a row (CNT) when a WBS task is set to one of the areas to remove ({0} ORD_AREA_IDs, comma separated)
SELECT count(*) AS CNT FROM WBS_DETAILS WHERE AREACODE_ID IN ({0}) HAVING count(*) > 0
--#2@CProjects.ValidateManageArea ValidateManageArea, usage in revisions (the name DELETE_AREA is the caller's): a row (CNT) when a document's current or an earlier revision is set to one of the areas to remove ({0} ORD_AREA_IDs)
SELECT count(*) AS CNT FROM (SELECT 1 FROM DOC_INFO WHERE AREACODE_ID IN ({0}) UNION ALL SELECT 1 FROM DOC_INFO_REV WHERE AREACODE_ID IN ({0})) R HAVING count(*) > 0
--#1@CProjects.ValidateManageArea ValidateManageArea, usage in the responsibility logs (AREA_USAGE_CHECK): how many snag, issue and NCR groups are set to one of the areas to remove, as CNT ({0} ORD_AREA_IDs)
SELECT (SELECT count(*) FROM SNAG_GROUP_HDR WHERE ORD_AREA_ID IN ({0})) + (SELECT count(*) FROM ISSUE_GROUP_HDR WHERE ORD_AREA_ID IN ({0})) + (SELECT count(*) FROM NCR_GROUP_HDR WHERE ORD_AREA_ID IN ({0})) AS CNT
--#66@CProjects.ManageDocument ValidateManageDocument: how many of the documents given ({1}, a comma list of IDOC_IDs) are attached to project {0}, as COUNT
SELECT count(DISTINCT IDOC_ID) AS "COUNT" FROM ORDER_DOCUMENTS WHERE ORDER_ID = {0} AND IDOC_ID IN ({1})
--#2052@CProjects.ManageDocument ManageDocument: detaches document {1} from project {0}
DELETE FROM ORDER_DOCUMENTS WHERE ORDER_ID = {0} AND IDOC_ID = {1}
--#89@CProjects.ManageCorrespondence ValidateManageCorrespondence: how many of the correspondences given ({0}, "CORR_ID= n OR ...") are attached to project {1}, as COUNT
SELECT count(*) AS "COUNT" FROM ORDER_CORRESPONDENCE WHERE ({0}) AND ORDER_ID = {1}
--#2062@CProjects.ManageCorrespondence ManageCorrespondence: detaches correspondence {1}, attached under no group caption, from project {0}
DELETE FROM ORDER_CORRESPONDENCE WHERE ORDER_ID = {0} AND CORR_ID = {1} AND GROUP_CAPTION IS NULL
--#2054@CProjects.ManageCorrespondence ManageCorrespondence: detaches correspondence {1}, attached under group caption {2} (quotes doubled), from project {0}
DELETE FROM ORDER_CORRESPONDENCE WHERE ORDER_ID = {0} AND CORR_ID = {1} AND GROUP_CAPTION = '{2}'
--#1019@CProjects.ManageCorrespondence ManageCorrespondence: renames group caption {2} (quotes doubled) of the correspondence of project {1} ({0} the SET list)
UPDATE ORDER_CORRESPONDENCE SET {0} WHERE ORDER_ID = {1} AND GROUP_CAPTION = '{2}'
--#1020@CProjects.ManageCorrespondence ManageCorrespondence: gives the correspondence of project {1} attached under no group caption a caption ({0} the SET list)
UPDATE ORDER_CORRESPONDENCE SET {0} WHERE ORDER_ID = {1} AND GROUP_CAPTION IS NULL
--#29@CProjects.RefreshWorkflow_ToUsers RefreshWorkflow_ToUsers: the team stage's users (WF_TEAM_RES_DET) not yet resources (RESOURCE_TYPE 2, ADD_UPDATE_DELETE_REOPEN 0, a new resource of the stage) of the open stage of the workflow runs of project {0}'s documents; process = open routing; {1} an extra condition on WRSS2 (an earlier entry into the same stage)
SELECT WRSS.ROUTING_ID::bigint AS PROCESS_ID, R.RUN_ID, WRSS.STAGE_ID, 'Workflow refreshed.'::text AS ROUTING_COMMENTS, (SELECT MIN(H.ROUTING_SUB_ID) FROM WF_RUN_ROUTING_HISTORY H WHERE H.ROUTING_ID = WRSS.ROUTING_ID) AS ROUTING_SUB_ID,
U.LOGIN_NAME::text AS LOGIN_NAME, 2 AS RESOURCE_TYPE, 0 AS ADD_UPDATE_DELETE_REOPEN, D.DOC_NO::text AS OBJECT_DESC, 0 AS OBJECT_TYPE, T.WF_TEAM_NAME::text AS PROCESS_DESC
FROM WF_RUN R JOIN DOC_INFO D ON D.IDOC_ID = R.OBJECT_ID AND D.DOC_WF_TEAM_ID = R.WF_TEAM_ID JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID
JOIN WF_RUN_STAGE_STATUS WRSS ON WRSS.RUN_ID = R.RUN_ID AND WRSS.STATUS = 0
LEFT JOIN WF_RUN_STAGE_STATUS WRSS2 ON WRSS2.RUN_ID = R.RUN_ID AND WRSS2.STAGE_ID = WRSS.STAGE_ID AND WRSS2.ROUTING_ID < WRSS.ROUTING_ID
JOIN WF_TEAM_RES_DET TR ON TR.WF_TEAM_ID = R.WF_TEAM_ID AND TR.STAGE_ID = WRSS.STAGE_ID JOIN USER_MSTR U ON U.USER_ID = TR.USER_ID OR U.LOGIN_NAME = TR.LOGIN_NAME
WHERE D.ORDER_ID = {0} AND NOT EXISTS (SELECT 1 FROM WF_RUN_STAGE_RES_LIST L WHERE L.RUN_ID = R.RUN_ID AND L.STAGE_ID = WRSS.STAGE_ID AND L.LOGIN_NAME = U.LOGIN_NAME) {1}
--#30@CProjects.RefreshWorkflow_ToUsers RefreshWorkflow_ToUsers: the users of the team stage's roles (WF_TEAM_STAGE_RES_GROUP) not yet resources of the open stage of the runs of project {0}'s documents, as #29
SELECT WRSS.ROUTING_ID::bigint AS PROCESS_ID, R.RUN_ID, WRSS.STAGE_ID, 'Workflow refreshed.'::text AS ROUTING_COMMENTS, (SELECT MIN(H.ROUTING_SUB_ID) FROM WF_RUN_ROUTING_HISTORY H WHERE H.ROUTING_ID = WRSS.ROUTING_ID) AS ROUTING_SUB_ID,
U.LOGIN_NAME::text AS LOGIN_NAME, 2 AS RESOURCE_TYPE, 0 AS ADD_UPDATE_DELETE_REOPEN, D.DOC_NO::text AS OBJECT_DESC, 0 AS OBJECT_TYPE, T.WF_TEAM_NAME::text AS PROCESS_DESC
FROM WF_RUN R JOIN DOC_INFO D ON D.IDOC_ID = R.OBJECT_ID AND D.DOC_WF_TEAM_ID = R.WF_TEAM_ID JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID
JOIN WF_RUN_STAGE_STATUS WRSS ON WRSS.RUN_ID = R.RUN_ID AND WRSS.STATUS = 0
LEFT JOIN WF_RUN_STAGE_STATUS WRSS2 ON WRSS2.RUN_ID = R.RUN_ID AND WRSS2.STAGE_ID = WRSS.STAGE_ID AND WRSS2.ROUTING_ID < WRSS.ROUTING_ID
JOIN WF_TEAM_STAGE_RES_GROUP TG ON TG.WF_TEAM_ID = R.WF_TEAM_ID AND TG.STAGE_ID = WRSS.STAGE_ID JOIN USER_GROUP UG ON UG.GROUP_CODE = TG.GROUP_CODE JOIN USER_MSTR U ON U.USER_ID = UG.USER_ID
WHERE D.ORDER_ID = {0} AND NOT EXISTS (SELECT 1 FROM WF_RUN_STAGE_RES_LIST L WHERE L.RUN_ID = R.RUN_ID AND L.STAGE_ID = WRSS.STAGE_ID AND L.LOGIN_NAME = U.LOGIN_NAME) {1}
--#31@CProjects.RefreshWorkflow_ToUsers RefreshWorkflow_ToUsers: the resources of the open stage of the runs of project {0}'s documents that the team stage no longer names (directly or through its roles), to be removed (ADD_UPDATE_DELETE_REOPEN 2), as #29
SELECT WRSS.ROUTING_ID::bigint AS PROCESS_ID, R.RUN_ID, WRSS.STAGE_ID, 'Workflow refreshed.'::text AS ROUTING_COMMENTS, (SELECT MIN(H.ROUTING_SUB_ID) FROM WF_RUN_ROUTING_HISTORY H WHERE H.ROUTING_ID = WRSS.ROUTING_ID AND H.SENT_TO = U.LOGIN_NAME) AS ROUTING_SUB_ID,
U.LOGIN_NAME::text AS LOGIN_NAME, 2 AS RESOURCE_TYPE, 2 AS ADD_UPDATE_DELETE_REOPEN, D.DOC_NO::text AS OBJECT_DESC, 0 AS OBJECT_TYPE, T.WF_TEAM_NAME::text AS PROCESS_DESC
FROM WF_RUN R JOIN DOC_INFO D ON D.IDOC_ID = R.OBJECT_ID AND D.DOC_WF_TEAM_ID = R.WF_TEAM_ID JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID
JOIN WF_RUN_STAGE_STATUS WRSS ON WRSS.RUN_ID = R.RUN_ID AND WRSS.STATUS = 0
LEFT JOIN WF_RUN_STAGE_STATUS WRSS2 ON WRSS2.RUN_ID = R.RUN_ID AND WRSS2.STAGE_ID = WRSS.STAGE_ID AND WRSS2.ROUTING_ID < WRSS.ROUTING_ID
JOIN WF_RUN_STAGE_RES_LIST L ON L.RUN_ID = R.RUN_ID AND L.STAGE_ID = WRSS.STAGE_ID AND L.MANUALLY_ADDED = 0 JOIN USER_MSTR U ON U.LOGIN_NAME = L.LOGIN_NAME
WHERE D.ORDER_ID = {0} AND U.LOGIN_NAME NOT IN (SELECT coalesce(TU.LOGIN_NAME, TM.LOGIN_NAME) FROM WF_TEAM_RES_DET TU LEFT JOIN USER_MSTR TM ON TM.USER_ID = TU.USER_ID WHERE TU.WF_TEAM_ID = R.WF_TEAM_ID AND TU.STAGE_ID = WRSS.STAGE_ID UNION SELECT GM.LOGIN_NAME FROM WF_TEAM_STAGE_RES_GROUP TG JOIN USER_GROUP UG ON UG.GROUP_CODE = TG.GROUP_CODE JOIN USER_MSTR GM ON GM.USER_ID = UG.USER_ID WHERE TG.WF_TEAM_ID = R.WF_TEAM_ID AND TG.STAGE_ID = WRSS.STAGE_ID) {1}
--#32@CProjects.RefreshWorkflow_ToUsers RefreshWorkflow_ToUsers: of #31, the resources that are members of a role, as #29
SELECT WRSS.ROUTING_ID::bigint AS PROCESS_ID, R.RUN_ID, WRSS.STAGE_ID, 'Workflow refreshed.'::text AS ROUTING_COMMENTS, (SELECT MIN(H.ROUTING_SUB_ID) FROM WF_RUN_ROUTING_HISTORY H WHERE H.ROUTING_ID = WRSS.ROUTING_ID AND H.SENT_TO = U.LOGIN_NAME) AS ROUTING_SUB_ID,
U.LOGIN_NAME::text AS LOGIN_NAME, 2 AS RESOURCE_TYPE, 2 AS ADD_UPDATE_DELETE_REOPEN, D.DOC_NO::text AS OBJECT_DESC, 0 AS OBJECT_TYPE, T.WF_TEAM_NAME::text AS PROCESS_DESC
FROM WF_RUN R JOIN DOC_INFO D ON D.IDOC_ID = R.OBJECT_ID AND D.DOC_WF_TEAM_ID = R.WF_TEAM_ID JOIN WF_TEAM_MST T ON T.WF_TEAM_ID = R.WF_TEAM_ID
JOIN WF_RUN_STAGE_STATUS WRSS ON WRSS.RUN_ID = R.RUN_ID AND WRSS.STATUS = 0
LEFT JOIN WF_RUN_STAGE_STATUS WRSS2 ON WRSS2.RUN_ID = R.RUN_ID AND WRSS2.STAGE_ID = WRSS.STAGE_ID AND WRSS2.ROUTING_ID < WRSS.ROUTING_ID
JOIN WF_RUN_STAGE_RES_LIST L ON L.RUN_ID = R.RUN_ID AND L.STAGE_ID = WRSS.STAGE_ID AND L.MANUALLY_ADDED = 0 JOIN USER_MSTR U ON U.LOGIN_NAME = L.LOGIN_NAME
WHERE D.ORDER_ID = {0} AND U.LOGIN_NAME NOT IN (SELECT coalesce(TU.LOGIN_NAME, TM.LOGIN_NAME) FROM WF_TEAM_RES_DET TU LEFT JOIN USER_MSTR TM ON TM.USER_ID = TU.USER_ID WHERE TU.WF_TEAM_ID = R.WF_TEAM_ID AND TU.STAGE_ID = WRSS.STAGE_ID UNION SELECT GM.LOGIN_NAME FROM WF_TEAM_STAGE_RES_GROUP TG JOIN USER_GROUP UG ON UG.GROUP_CODE = TG.GROUP_CODE JOIN USER_MSTR GM ON GM.USER_ID = UG.USER_ID WHERE TG.WF_TEAM_ID = R.WF_TEAM_ID AND TG.STAGE_ID = WRSS.STAGE_ID) AND EXISTS (SELECT 1 FROM USER_GROUP RG WHERE RG.USER_ID = U.USER_ID) {1}
--#33@CProjects.RefreshWorkflow_ToUsers RefreshWorkflow_ToUsers: the rows of refresh query {0} for the login names {1} (N'...' literals) only
SELECT Q.* FROM ({0}) Q WHERE Q.LOGIN_NAME IN ({1})
--#334@CProjects.ValidateManageTranstype ValidateManageTranstype: a row for each of the codes {0} (a quoted comma list) to change on project {1} (the caller reads row i for input row i), XCHANGE_INCOMING_TRANS_TYPE_CODE the code when it is the project's Xchange incoming type (ORDER_MASTER), else NULL
SELECT CASE WHEN T.TRANS_TYPE_CODE = M.XCHANGE_INCOMING_TRANS_TYPE_CODE THEN T.TRANS_TYPE_CODE END AS XCHANGE_INCOMING_TRANS_TYPE_CODE
FROM ORDER_TRANSMITTAL_TYPES T JOIN ORDER_MASTER M ON M.ORDER_ID = T.ORDER_ID WHERE T.ORDER_ID = {1} AND T.TRANS_TYPE_CODE IN ({0}) ORDER BY T.TRANS_TYPE_CODE
--#333 ValidateUpdateProject: the settings of transmittal type {0} of project {1}, the Xchange incoming type given (one the type may not take is refused, Projects 432-435)
SELECT REV_REQ_EXT_AGENCY_DOCS, USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE, ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS, TRANS_CATEGORY FROM ORDER_TRANSMITTAL_TYPES WHERE TRANS_TYPE_CODE = '{0}' AND ORDER_ID = {1}
--#220@CProjects.ValidateManageTranstype ValidateManageTranstype: the mail templates set on the transmittal types of project {0}
SELECT ORDER_TRANS_TYPE_MAIL_TMPL_ID, TRANS_TYPE_CODE, OPERATION_ID, MAIL_TMPL_ID FROM ORDER_TRANS_TYPE_MAIL_TMPL WHERE ORDER_ID = {0}
--#9@CProjects.ValidateManageTranstype ValidateManageTranstype: the transmittal types set up for project {0}
SELECT TRANS_TYPE_CODE FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0}
--#28@CProjects.ValidateManageLineItems ValidateManageLineItems: how many of the line items {0} (a comma list) project {1} has, as COUNT
SELECT COUNT(DISTINCT ORD_LINE_ITEM_ID) AS COUNT FROM ORDER_LINE_ITEMS WHERE ORD_LINE_ITEM_ID IN ({0}) AND ORDER_ID = {1}
--#49@CProjects.ValidateManageLineItems ValidateManageLineItems: how many of the documents {0} (a comma list) exist, as COUNT
SELECT COUNT(DISTINCT IDOC_ID) AS COUNT FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#11@CProjects.ValidateManageArea GET_USER_COUNT_BY_LOGIN: how many of the given (user, role) pairs are roles held on the project, so may be area resources ({0} ORDER_ID, {1} the pairs as an OR of (LOGIN_NAME = .. AND USER_GROUP_ID = ..)); COUNT is compared with the number of pairs
SELECT COUNT(*) AS "COUNT" FROM ORDER_RES_GROUP WHERE ORDER_ID = {0} AND ({1})
--#12@CProjects.ValidateManageArea GET_USER_COUNT_RESOURCE: the area resources the project already has among the given (user, role) pairs ({0} ORDER_ID, {1} the pairs as in #11); a row sends the caller to #10
SELECT ORD_AREA_ID, USER_GROUP_ID, LOGIN_NAME, RESOURCE_TYPE FROM ORDER_AREA_RESOURCES WHERE ORDER_ID = {0} AND ({1})
--#10@CProjects.ValidateManageArea GET_ROLE_COUNT: the (user, role, resource type) rows an area already holds among the given pairs, which the caller drops from the additions ({0} ORDER_ID, {1} ORD_AREA_ID, {2} the pairs as in #11)
SELECT USER_GROUP_ID, LOGIN_NAME, RESOURCE_TYPE FROM ORDER_AREA_RESOURCES WHERE ORDER_ID = {0} AND ORD_AREA_ID = {1} AND ({2})
--#6@CProjects.RemoveNonProjectResources GET_NON_VALID_ORDER_RES_AS_RECP_ON_DOC_SHARING (IsProjectResource): a recipient who is no valid user (unknown, disabled or out of date) found among the resources of the project, as #11@CProjects.RemoveNonProjectResources counts them; no row refuses him ({0} the quoted login name, {1} ORDER_ID)
SELECT LOGIN_NAME FROM ORDER_RESOURCES WHERE LOGIN_NAME = {0} AND ORDER_ID = {1}
--#14@CTimeSheet.ApproveTimeRequest ApproveTimeRequest (WF_RUNID_DETAILS): the open workflow step of time request {0} (object type code {1}, "TRQ") held by login {2}, as WORKFLOW #149: its run, routing, sub entry and the stage it was sent to
SELECT RUN_ID, ROUTING_ID, ROUTING_SUB_ID, SENT_TO_STAGE_ID FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = '{1}' AND upper(LOGIN_NAME) = upper('{2}') AND IS_ACTIVE = 1 ORDER BY ROUTING_ID DESC, ROUTING_SUB_ID DESC
--#219@CProjects.ValidateUpdateProject ValidateUpdateProject, to booking at task level (1): the time project {0} books on itself, which task level reads nowhere (CTimeSheet.ValidateBasedOnBooking level 1 reads by task, CProjects.ValidateManageResourceLoading refuses project bookings): its role and resource bookings and its time logs on no task, as COUNT
SELECT (SELECT COUNT(*) FROM ORDER_RESOURCE_BOOKING WHERE ORDER_ID = {0}) + (SELECT COUNT(*) FROM ORDER_GROUP_BOOKING WHERE ORDER_ID = {0})
    + (SELECT COUNT(*) FROM TSHT_TIME_LOGS WHERE ORDER_ID = {0} AND COALESCE(TASK_ID, 0) = 0) AS "COUNT"
--#218@CProjects.ValidateUpdateProject ValidateUpdateProject, from booking at task level (1) to project level (0) or both (2): the role and resource bookings on the tasks of project {0}, which level 0 reads nowhere and level 2 checks against project bookings that level 1 never made (CWorkBreakdownStructure.ValidateManageResourceLoading, .ManageResourceActualDuration), as COUNT
SELECT (SELECT COUNT(*) FROM WBS_TASK_RESOURCE_BOOKING B JOIN WBS_DETAILS D ON D.TASK_ID = B.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE H.ORDER_ID = {0})
    + (SELECT COUNT(*) FROM WBS_TASK_GROUP_BOOKING B JOIN WBS_DETAILS D ON D.TASK_ID = B.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE H.ORDER_ID = {0}) AS "COUNT"
