--#7 doc_by_file_id: the document, revision and version that hold a file, with its name ({0} FILE_ID)
SELECT * FROM (SELECT D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, D.FILE_ID, F.ORIGINAL_F_NAME FROM (SELECT IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID FROM DOC_INFO UNION
SELECT IDOC_ID, INT_REV_NO, VERSION_NO, FILE_ID FROM DOC_INFO_REV) D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.FILE_ID = {0}) FILE_DOCUMENT
--#67 xref_doc_by_doc_id_rev_id: removes the xref of a drawing revision to a document revision ({0} parent IDOC_ID, {1} parent INT_REV_NO, {2} referenced IDOC_ID, {3} referenced INT_REV_NO)
DELETE FROM DOC_INFO_LINKS WHERE IDOC_ID = {0} AND INT_REV_NO = {1} AND X_IDOC_ID = {2} AND X_INT_REV_NO = {3}
--#68 xref_doc_by_ext_file_name: removes an xref kept by file names until the files are stored ({0} parent file name, {1} referenced file name, {2} ORDER_ID or -2)
DELETE FROM DOC_INFO_LINKS_PRESERV WHERE PARENT_FILE_NAME = '{0}' AND LINK_FILE_NAME = '{1}' AND ORDER_ID = {2}
--#69 xref_doc_by_ext_file_name_order_id: the current documents whose file has a name, in a project or in any (0 or less) ({0} file name, {1} ORDER_ID)
SELECT * FROM (SELECT D.FILE_ID, D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, F.ORIGINAL_F_NAME FROM DOC_INFO D JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID
WHERE upper(F.ORIGINAL_F_NAME) = upper('{0}') AND ({1} <= 0 OR D.ORDER_ID = {1}) ORDER BY D.IDOC_ID DESC) FILE_DOCUMENT
--#46 get_workspace: the document workspace of user {1}: the documents it registered and those routed to it (with the latest routing sent to it), with their project; {0} the row limit as T-SQL writes it ("TOP n") is not PostgreSQL and is left out, {2} the custom field columns are not held here, {4} the user's origin is not read; {3} the order; the caller narrows it to its fields and appends its filter
SELECT * FROM (SELECT DOC_INFO.*, O.ORDER_NO, O.ORDER_DESCRIPTION, WR.ROUTING_ID, WR.ROUTING_SUB_ID, WR.RUN_ID, WR.SENT_BY, WR.SENT_DATE, WR.SENT_TO, WR.SENT_TO_STAGE_ID,
    WR.FROM_STAGE_ID, WR.ROUTE_SUB_TYPE, WR.USR_ACCESS, WR.REQUEST, WR.PLAN_DATE AS DUE_DATE, WR.ACTION_TAKEN, coalesce(WR.IS_READ, 1) AS IS_READ
    FROM DOC_INFO LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = DOC_INFO.ORDER_ID
    LEFT JOIN (SELECT DISTINCT ON (R.OBJECT_ID) H.*, R.OBJECT_ID FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
        WHERE R.OBJECT_TYPE = 'DOC' AND H.SENT_TO = '{1}' ORDER BY R.OBJECT_ID, H.SENT_DATE DESC) WR ON WR.OBJECT_ID = DOC_INFO.IDOC_ID
    WHERE isnull(DOC_INFO.IS_DELETED, 0) = 0 AND (DOC_INFO.CREATED_BY = '{1}' OR WR.ROUTING_ID IS NOT NULL) {3}) DOC_WORKSPACE
--#56 unread_count: the routings sent to user {0} on documents that it has not read ({1} not read); the caller counts them and appends its filter
SELECT * FROM (SELECT R.OBJECT_ID AS IDOC_ID, H.* FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
    WHERE R.OBJECT_TYPE = 'DOC' AND H.SENT_TO = '{0}' AND H.IS_READ = 0) UNREAD_ROUTINGS
--#54 sent_messages_count: the routings user {0} sent on documents ({1} not read); the caller counts them and appends its filter
SELECT * FROM (SELECT R.OBJECT_ID AS IDOC_ID, H.* FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
    WHERE R.OBJECT_TYPE = 'DOC' AND H.SENT_BY = '{0}') SENT_ROUTINGS
--#49 my_actions_count: the routings sent to user {0} on documents that wait for its action ({1} not read); the caller counts them and appends its filter
SELECT * FROM (SELECT R.OBJECT_ID AS IDOC_ID, H.* FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
    WHERE R.OBJECT_TYPE = 'DOC' AND H.SENT_TO = '{0}' AND H.ACTION_TAKEN IS NULL) ACTION_ROUTINGS
--#62 workspace_count: the counts of the document workspace of user {0} (as #46) under the filter {1} ("AND ..."), grouped by the document columns {2} (", IDOC_ID, ...": one row each; none: one row): all documents, unread, waiting for its action, on which it is copied for information, that it sent on, due today and overdue
SELECT * FROM (SELECT count(*) AS TOTAL_DOCUMENTS_COUNT, count(*) FILTER (WHERE W.IS_READ = 0) AS UNREAD_COUNT,
    count(*) FILTER (WHERE W.ROUTING_ID IS NOT NULL AND W.ACTION_TAKEN IS NULL) AS ACTIONS_COUNT,
    count(*) FILTER (WHERE EXISTS (SELECT 1 FROM WF_RUN R JOIN WF_RUN_STAGE_CC_RES_LIST C ON C.RUN_ID = R.RUN_ID WHERE R.OBJECT_TYPE = 'DOC' AND R.OBJECT_ID = W.IDOC_ID AND C.LOGIN_NAME = '{0}')) AS INFORMATION_COUNT,
    count(*) FILTER (WHERE EXISTS (SELECT 1 FROM WF_RUN R JOIN WF_RUN_ROUTING_HISTORY H ON H.RUN_ID = R.RUN_ID WHERE R.OBJECT_TYPE = 'DOC' AND R.OBJECT_ID = W.IDOC_ID AND H.SENT_BY = '{0}')) AS FORWARD_COUNT,
    count(*) FILTER (WHERE W.ACTION_TAKEN IS NULL AND CAST(W.DUE_DATE AS date) = CURRENT_DATE) AS DUE_ON_TODAY,
    count(*) FILTER (WHERE W.ACTION_TAKEN IS NULL AND CAST(W.DUE_DATE AS date) < CURRENT_DATE) AS OVERDUE_DOCUMENTS{2}
    FROM (SELECT DOC_INFO.*, WR.ROUTING_ID, WR.PLAN_DATE AS DUE_DATE, WR.ACTION_TAKEN, coalesce(WR.IS_READ, 1) AS IS_READ
        FROM DOC_INFO LEFT JOIN (SELECT DISTINCT ON (R.OBJECT_ID) H.*, R.OBJECT_ID FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN R ON R.RUN_ID = H.RUN_ID
            WHERE R.OBJECT_TYPE = 'DOC' AND H.SENT_TO = '{0}' ORDER BY R.OBJECT_ID, H.SENT_DATE DESC) WR ON WR.OBJECT_ID = DOC_INFO.IDOC_ID
        WHERE isnull(DOC_INFO.IS_DELETED, 0) = 0 AND (DOC_INFO.CREATED_BY = '{0}' OR WR.ROUTING_ID IS NOT NULL)) W WHERE 1 = 1 {1} GROUP BY (){2}) WORKSPACE_COUNT
--#47 get_workspace_my: the documents user {1} registered, then {3} (the documents asked for, "AND DOC_INFO.IDOC_ID IN (...)", and the order); {0} the row limit as T-SQL writes it ("TOP n") is not PostgreSQL and is left out, {2} the custom field columns are not held here; the caller narrows it to its fields
SELECT DOC_INFO.* FROM DOC_INFO WHERE isnull(DOC_INFO.IS_DELETED, 0) = 0 AND DOC_INFO.CREATED_BY = '{1}' {3}
--#63 workspace_my_count: the documents user {0} registered; the caller counts them
SELECT * FROM DOC_INFO WHERE isnull(DOC_INFO.IS_DELETED, 0) = 0 AND DOC_INFO.CREATED_BY = '{0}'
