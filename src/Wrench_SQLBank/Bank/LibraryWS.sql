--#86 ValidateMandatoryStageDetails: the counts a stage may demand of document {0}: the documents attached to it (ATTACHMENT_COUNT, DOC_INFO_ASSO), the documents among them it refers to (REFER_DOC_COUNT), its comment markers (COMMENT_COUNT, DOCUMENT_COMMENTING) and the files of live comment sessions on it (MARKUP_COUNT); client comments, specters, squad checks and internal approval status codes have no tables here (0)
SELECT D.IDOC_ID,
    (SELECT COUNT(*) FROM DOC_INFO_ASSO A WHERE A.LINK_OBJECT_ID = D.IDOC_ID AND A.LINK_OBJECT_TYPE = 0)::int AS ATTACHMENT_COUNT,
    0 AS CLIENT_COMMENTS_COUNT, 0 AS CLIENT_COMMENTS_TRANS_COUNT,
    (SELECT COUNT(*) FROM DOCUMENT_COMMENTING C WHERE C.IDOC_ID = D.IDOC_ID)::int AS COMMENT_COUNT,
    (SELECT COUNT(*) FROM LIVE_COMMENT_SESSION_FILES M WHERE M.RELATED_IDOC_ID = D.IDOC_ID)::int AS MARKUP_COUNT,
    0 AS SPECTER_COUNT, 0 AS SQUADCHECK_COUNT,
    (SELECT COUNT(*) FROM DOC_INFO_ASSO A WHERE A.LINK_OBJECT_ID = D.IDOC_ID AND A.LINK_OBJECT_TYPE = 0 AND A.DOC_ID_ASSO IS NOT NULL)::int AS REFER_DOC_COUNT,
    0 AS INTR_APPR_STAT_DOC_COUNT
FROM DOC_INFO D WHERE D.IDOC_ID = {0}
--#10 GetDefaultMailMessage: the document a workflow mail tells of, its number, description and revision (Object_Number, Object_Desc, Object_Revision) and its project (OrderNumber, OrderName) ({0} document id)
SELECT D.DOC_NO AS Object_Number, D.DOC_DESCRIPTION AS Object_Desc, D.REV_NO_VALUE AS Object_Revision, O.ORDER_NO AS OrderNumber, O.ORDER_DESCRIPTION AS OrderName
FROM DOC_INFO D LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = D.ORDER_ID WHERE D.IDOC_ID = {0}
