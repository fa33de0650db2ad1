--#13 Release (UPDATE_RELEASE_ATTRIBUTE): transmittal {1} takes the SET list {0}
UPDATE TRANSMITTAL_MST SET {0} WHERE TRANS_ID = {1}
--#5 Release (GET_RELEASE_TRANS_HDR_BY_TRANS_ID): the header of transmittal {0}, narrowed by the caller to the fields it reads (TRANS_HDR)
SELECT * FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#9 Release (GET_TR_DTLS_FOR_RELEASE_LEGACY_P): the documents of transmittal {0} holding current and older revisions (TRANSMIT_OLD_REVISION 2), with the number, status, user revision and dates the transmittal keeps for each, its internal approval status as TRANS_INT_APPR_STATUS_CODE (TRANS_DOCS)
SELECT D.*, D.INT_APPR_STATUS_CODE AS TRANS_INT_APPR_STATUS_CODE FROM TRANS_DOC_DET D WHERE D.TRANS_ID = {0} ORDER BY D.DOC_NO
--#8 Release (GET_TR_DTLS_FOR_RELEASE): the documents of a transmittal of current revisions (TRANSMIT_OLD_REVISION 0), as #9 reads them ({0} TRANS_ID; TRANS_DOCS)
SELECT D.*, D.INT_APPR_STATUS_CODE AS TRANS_INT_APPR_STATUS_CODE FROM TRANS_DOC_DET D WHERE D.TRANS_ID = {0} ORDER BY D.DOC_NO
--#10 Release (GET_TR_DTLS_FOR_RELEASE_P): the documents of a transmittal of older revisions (TRANSMIT_OLD_REVISION 1), as #9 reads them ({0} TRANS_ID; TRANS_DOCS)
SELECT D.*, D.INT_APPR_STATUS_CODE AS TRANS_INT_APPR_STATUS_CODE FROM TRANS_DOC_DET D WHERE D.TRANS_ID = {0} ORDER BY D.DOC_NO
--#6 Release (GET_TRANS_DOC_USER_REV_INFO): the user revision a document carries, a row only when it has one (DOC_INFO.USER_REV_NO_VALUE); without it the release leaves the revision fields alone ({0} IDOC_ID)
SELECT IDOC_ID, INT_USER_REV_NO, USER_REV_NO_VALUE, USER_REV_NO_INDEX, USER_REV_SERIES_ID FROM DOC_INFO WHERE IDOC_ID = {0} AND USER_REV_NO_VALUE IS NOT NULL AND USER_REV_NO_VALUE <> ''
--#2 Release (GET_ALLOW_DUPLICATE_USER_REV_SETTING): whether transmittal {0} may send a user revision another transmittal has released, its type's setting in its project as TRANSMITTAL #18@CTransmittal.ValidateRelease reads it (ALLOW; no row when the transmittal has no project type)
SELECT coalesce(OT.ALLOW_MULT_TRANS_FOR_SAME_DOC_REV, 1) AS ALLOW FROM TRANSMITTAL_MST TM
JOIN ORDER_TRANSMITTAL_TYPES OT ON OT.ORDER_ID = TM.PROJECT_ID AND OT.TRANS_TYPE_CODE = TM.TRANS_TYPE_CODE WHERE TM.TRANS_ID = {0}
--#15 Release (UPDATE_TRANS_DTLS_FOR_IDOC): the row of document {2} on transmittal {1} takes the SET list {0} (the revision, status and dates the release gives it)
UPDATE TRANS_DOC_DET SET {0} WHERE TRANS_ID = {1} AND IDOC_ID = {2}
--#17 Release (UPDATE_TRANS_DTLS_RELEASED): document {1}, sent at its current revision, carries transmittal {0} as the one that released it (DOC_INFO.TRANS_ID)
UPDATE DOC_INFO SET TRANS_ID = {0} WHERE IDOC_ID = {1}
--#16 Release (UPDATE_TRANS_DTLS_OLD_REV_RELEASED): the older revision of document {1} that transmittal {0} sent carries it as the one that released it (DOC_INFO_REV.TRANS_ID)
UPDATE DOC_INFO_REV SET TRANS_ID = {0} WHERE IDOC_ID = {1} AND INT_REV_NO IN (SELECT T.INT_REV_NO FROM TRANS_DOC_DET T WHERE T.TRANS_ID = {0} AND T.IDOC_ID = {1})
--#14 Release (UPDATE_RELEASE_SYS_ATTRIBUTE): transmittal {1} takes the SET list {0} (when the system released it, RELEASED_ON_SYS)
UPDATE TRANSMITTAL_MST SET {0} WHERE TRANS_ID = {1}
--#12 Release (SET_HAS_TRANS_WF_RUN_STARTED_FLAG_TRANSMITTAL_MST): transmittal {0}, released outside legacy mode, is marked as having started its workflow runs
UPDATE TRANSMITTAL_MST SET HAS_TRANS_WF_RUN_STARTED = 1 WHERE TRANS_ID = {0}
--#7 Release (GET_TRANS_WF_RUNS_INFORMATION): the workflow runs of the documents transmittal {0} took from the transmittal queue, with the routing each is headed for (TRANS_QUEUE by TRANS_DOC_DET.QUEUE_ID)
SELECT Q.QUEUE_ID, Q.RUN_ID, Q.NEXT_ROUTING_ID, Q.NEXT_ROUTING_SUB_ID, D.IDOC_ID FROM TRANS_DOC_DET D JOIN TRANS_QUEUE Q ON Q.QUEUE_ID = D.QUEUE_ID WHERE D.TRANS_ID = {0} AND Q.RUN_ID IS NOT NULL
--#3 Release (GET_DOC_ID_FROM_TRANS): the documents of inward transmittal {0} with its type's setting in its project for handing its recipients to the documents' workflow stages (ORDER_TRANSMITTAL_TYPES.ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE, as ManageTranstype writes it)
SELECT D.IDOC_ID, OT.ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE FROM TRANS_DOC_DET D JOIN TRANSMITTAL_MST TM ON TM.TRANS_ID = D.TRANS_ID
JOIN ORDER_TRANSMITTAL_TYPES OT ON OT.ORDER_ID = TM.PROJECT_ID AND OT.TRANS_TYPE_CODE = TM.TRANS_TYPE_CODE WHERE D.TRANS_ID = {0} AND D.QUEUE_ID IS NULL
--#4 Release (GET_QUEUE_ID_FROM_TRANS): the documents of inward transmittal {0} taken from the transmittal queue, with the same setting of its type (read when no document came otherwise)
SELECT D.QUEUE_ID, OT.ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE FROM TRANS_DOC_DET D JOIN TRANSMITTAL_MST TM ON TM.TRANS_ID = D.TRANS_ID
JOIN ORDER_TRANSMITTAL_TYPES OT ON OT.ORDER_ID = TM.PROJECT_ID AND OT.TRANS_TYPE_CODE = TM.TRANS_TYPE_CODE WHERE D.TRANS_ID = {0} AND D.QUEUE_ID IS NOT NULL
--#11 Release (HAS_WF_ASSOCIATED_WITH_TRANS_FOR_UPDATE): the active workflow stages of the documents of transmittal {0} (WF_RUN_STAGES of a document, its run code DOC), whose resources take its recipients
SELECT DISTINCT S.RUN_ID, S.SENT_TO_STAGE_ID AS STAGE_ID FROM TRANS_DOC_DET D JOIN WF_RUN_STAGES S ON S.OBJECT_ID = D.IDOC_ID AND S.OBJECT_TYPE = 'DOC' AND S.IS_ACTIVE = 1 WHERE D.TRANS_ID = {0}
