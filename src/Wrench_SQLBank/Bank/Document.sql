--#9001 GET_NOTIFICATION_RESOURCES: the notification resources of a document's genealogy node ({0} document, {1} operation type or 0 for all, {2} user or -1 for all),
--  with each user's login first (LOGIN_NAME; the pool's own LOGIN_NAME column, which the genealogy settings save writes, comes back as LOGIN_NAME1)
SELECT U.LOGIN_NAME, NRP.* FROM DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL NRP
INNER JOIN DOC_INFO D ON D.GENO_KEY = NRP.GENO_KEY
INNER JOIN USER_MSTR U ON U.USER_ID = NRP.USER_ID
WHERE D.IDOC_ID = {0} AND ({1} = 0 OR NRP.OPERATION_TYPE = {1}) AND ({2} = -1 OR NRP.USER_ID = {2})
--#9002 LIST_LINK_DOCUMENTS: the documents linked to document {0} by links of kind {1}, with their document type
SELECT L.X_IDOC_ID AS LINK_OBJECT_ID, L.X_INT_REV_NO AS LINK_OBJECT_INT_REV_NO, D.DOC_TYPE AS LINK_DOC_TYPE
FROM DOC_INFO_LINKS L INNER JOIN DOC_INFO D ON D.IDOC_ID = L.X_IDOC_ID
WHERE L.IDOC_ID = {0} AND L.LINK_TYPE = {1}
--#9003 COUNT_RELEASED_DOC: whether document {0} is in status {1} (the caller adds its association criteria)
SELECT COUNT(*) AS DOC_COUNT FROM DOC_INFO WHERE IDOC_ID = {0} AND DOC_STATUS = {1}
--#9301 GetObjectInfo: the genealogy node and creator of a document ({0} document id)
SELECT IDOC_ID, GENO_KEY, CREATED_BY FROM DOC_INFO WHERE IDOC_ID = {0}
--#431 the origin of a user ({0} user id): its code and its origin type, the number ORIGIN.ORIGIN (DOC_ORG_MSTR.ID, as CMaster.ManageOrigin writes it;
--   ORIGIN.ORIGIN_TYPE is the type's description), which AddDocument compares with DP_LEVEL_DOC.DOC_ORIGIN_CODE and writes as DOC_ORIGIN_TYPE
--   (a number column: a user with no origin has no row, so nothing is written)
SELECT U.ORIGIN_ID, O.ORIGIN AS ORIGIN_TYPE, O.ORIGIN_CODE FROM USER_MSTR U JOIN ORIGIN O ON O.ORIGIN_ID = U.ORIGIN_ID WHERE U.USER_ID = {0}
--#113@CDocument.ValidateDocumentProperties ValidateDocumentProperties: the origin of code {0} and origin type {1} (the number ORIGIN.ORIGIN, as #431 gives it); no row refuses the document's origin
SELECT ORIGIN_CODE FROM ORIGIN WHERE ORIGIN_CODE = '{0}' AND ORIGIN::varchar = '{1}'
--#1001 updates a document ({0} set statement, {1} document id)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
--#1007 updates a file ({0} set statement, {1} file id)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#1031 marks a registered file ({0} set statement, {1} file id)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#20 the document that already has a number and sheet ({0} document id to leave out or -1, {1} document number, {2} sheet number)
SELECT IDOC_ID, REV_NO_VALUE, USER_REV_NO_VALUE FROM DOC_INFO WHERE DOC_NO = '{1}' AND SHEET_NO = '{2}' AND IDOC_ID <> {0}
--#400@CDocument.ValidateDocumentProperties ValidateDocumentProperties (REVISION_STATUS: an older revision or a promoted one): the older revision of number {0}, sheet {1} that
--   carries user revision {2} (DOC_INFO_REV; the current one is compared before), which refuses the user revision as used
SELECT R.IDOC_ID FROM DOC_INFO_REV R WHERE R.DOC_NO = '{0}' AND R.SHEET_NO = '{1}' AND R.USER_REV_NO_VALUE = '{2}' AND R.IS_DELETED = 0
--#109@CDocument.AddDocument AddDocument of an older revision (REVISION_STATUS 1): the lowest internal revision document {0} holds, the current one or one kept in DOC_INFO_REV
SELECT min(R.INT_REV_NO) AS LEAST_REV_NO FROM (SELECT INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0} UNION ALL SELECT INT_REV_NO FROM DOC_INFO_REV WHERE IDOC_ID = {0}) R
--#47@CDocument.AddDocument AddDocument of an older revision: the life-cycle revision counter document {0} has reached in user revision series {1} (none: NULL)
SELECT max(INT_LCS_REV_NO) AS INT_LCS_REV_NO FROM DOC_LCS_HISTORY WHERE IDOC_ID = {0} AND USER_REV_SERIES_ID = {1}
--#209@CDocument.AddDocument AddDocument of an older revision: the user revision counter of document {0}, which the history entry takes plus one and the document plus two
SELECT INT_USER_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#317 a correspondence that holds a document number ({0} number, {1} document id to leave out)
SELECT IDOC_ID FROM DOC_INFO WHERE DOC_NO = '{0}' AND IDOC_ID <> {1} AND DOC_TYPE = 28
--#257 the external addresses of a correspondence not yet in the address book of a user ({0} correspondence id, {1} login name)
SELECT R.RECIPIENTS AS EMAIL_ADDRESS FROM CORRESPONDENCE_EXT_RECIPIENTS R WHERE R.CORR_ID = {0}
AND NOT EXISTS (SELECT 1 FROM EMAIL_ADDRESS_BOOK_MST B WHERE B.OBJECT_TYPE = 20 AND B.OBJECT_ID = '{1}' AND upper(B.EMAIL_ADDRESS) = upper(R.RECIPIENTS))
--#296 ValidateManageOrigin: the documents of origin type {0} and origin code {1}
SELECT COUNT(*) AS COUNT FROM DOC_INFO WHERE DOC_ORIGIN_TYPE = '{0}' AND DOC_ORIGIN = '{1}'
--#185 the project of the document that has a number and sheet ({0} document number, {1} sheet number)
SELECT IDOC_ID, ORDER_ID FROM DOC_INFO WHERE DOC_NO = '{0}' AND SHEET_NO = '{1}'
--#7@CDocument.GetFileProperties GET_FILE_PROPERTIES: a file record with its server's vault and the name of who has it checked out ({0} FILE_ID); GetFileProperties adds the document columns
SELECT F.FILE_ID, F.VAULT_PATH, F.PDF_CREATION_STATUS, F.LOGIN_NAME, F.TN_STATUS, F.SERVER_ID, F.DOC_TYPE, F.UPLOAD_STATUS, F.FILE_TYPE, F.ORIGINAL_F_NAME, F.STATUS,
       F.REGISTERED_ON, F.REGISTERED_BY, F.VAULT_TYPE, F.IS_CHECKEDOUT, F.COUT_BY, F.COUT_ON, F.COUT_MCID, F.COUT_PATH, F.CIN_COMMENT, F.IS_ENCRYPTED, F.SOURCE_LOCATION,
       F.CACHE_FILE_ID, F.IS_DELETED, F.FILE_UPLOADED_ON, F.UPLOADED_BY, F.FILE_SIZE_B, F.FILE_SIZE_KB, F.CREATED_ON,
       S.SERVER_URL, S.SERVER_VAULT_PATH, S.IS_VAULT_IN_DIFF_DOMAIN, S.VAULT_USER_NAME, S.VAULT_PASSWORD, S.WRENCH_DRIVE_SHARED_PATH, S.WRENCH_DRIVE_LETTER,
       U.USER_NAME AS COUT_BY_USER_NAME
FROM FILE_INDEX F LEFT JOIN SERVER_MST S ON S.SERVER_ID = F.SERVER_ID LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = F.COUT_BY
WHERE F.FILE_ID = {0}
--#3@CDocument.GetFileProperties GET_DOC_FOR_CHECK_LATEST_VER_REV: the document whose current file is the file ({0} FILE_ID)
SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO WHERE FILE_ID = {0}
--#2@CDocument.GetFileProperties GET_DOC_FOR_CHECK_LATEST_REV: the version of a document's current revision that the file holds ({0} FILE_ID)
SELECT * FROM (SELECT V.IDOC_ID, V.INT_REV_NO, V.VERSION_NO FROM DOC_INFO_VER V INNER JOIN DOC_INFO D ON D.IDOC_ID = V.IDOC_ID AND D.INT_REV_NO = V.INT_REV_NO WHERE V.FILE_ID = {0}) R
--#1@CDocument.GetFileProperties GET_DOC_FOR_CHECK_IMPLICIT_MAJ_VER: the current version of a revision of a document ({0} IDOC_ID, {1} INT_REV_NO), held by the document itself
SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#4@CDocument.GetFileProperties GET_DOC_FOR_CHECK_MAJ_VER: the older revision or version of a document that the file holds ({0} FILE_ID)
SELECT * FROM (SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO_REV WHERE FILE_ID = {0}
UNION SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO_VER WHERE FILE_ID = {0}) R
--#11@CDocument.CopyFromVault DocumentServerData: a file with the server and vault it is kept on ({0} FILE_ID)
SELECT * FROM (SELECT F.FILE_ID, F.SERVER_ID, F.VAULT_PATH, F.UPLOAD_STATUS, F.ORIGINAL_F_NAME, F.DOC_TYPE, F.VAULT_TYPE, S.SERVER_URL, S.IS_VAULT_IN_DIFF_DOMAIN,
       S.VAULT_USER_NAME, S.VAULT_PASSWORD, S.WRENCH_DRIVE_SHARED_PATH, S.WRENCH_DRIVE_LETTER
FROM FILE_INDEX F LEFT JOIN SERVER_MST S ON S.SERVER_ID = F.SERVER_ID WHERE F.FILE_ID = {0}) R
--#6@CDocument.CopyFromVault DocumentExists: the copy of a file kept on a server ({0} FILE_ID, {1} SERVER_ID; STATUS 2 when it is there)
SELECT FILE_ID, SERVER_ID, VAULT_PATH, STATUS FROM FILE_REPLICA WHERE FILE_ID = {0} AND SERVER_ID = {1}
--#8@CDocument.CopyFromVault DocumentOrder: the project of the document of a file ({0} FILE_ID)
SELECT IDOC_ID, ORDER_ID FROM DOC_INFO WHERE FILE_ID = {0}
--#12@CDocument.CopyFromVault GetParentDeatails: the server above a server ({0} SERVER_ID)
SELECT * FROM (SELECT S.SERVER_ID, S.PARENT_SERVER_ID, P.SERVER_URL AS PARENT_SERVER_URL FROM SERVER_MST S LEFT JOIN SERVER_MST P ON P.SERVER_ID = S.PARENT_SERVER_ID WHERE S.SERVER_ID = {0}) R
--#379 the files of a list that are in an open live comment session, whose files may not be edited ({0} FILE_IDs, comma separated)
SELECT F.SESSION_ID, F.FILE_ID FROM LIVE_COMMENT_SESSION_FILES F INNER JOIN LIVE_COMMENT_SESSION S ON S.SESSION_ID = F.SESSION_ID WHERE F.FILE_ID IN ({0}) AND S.SESSION_STATUS = 1
--#16@CDocument.ExtractPdfComment ReadDocumentHeaderInfo: a document's record ({0} IDOC_ID)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#1@CDocument.ExtractPdfComment GetMaxVersionForName: the highest version kept of the current revision of a document ({0} IDOC_ID)
SELECT MAX(V.VERSION_NO) AS VERSION_NO FROM DOC_INFO_VER V INNER JOIN DOC_INFO D ON D.IDOC_ID = V.IDOC_ID AND D.INT_REV_NO = V.INT_REV_NO WHERE V.IDOC_ID = {0}
--#17@CDocument.ExtractPdfComment UpdateDocument: updates a document ({0} set statement, {1} IDOC_ID)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
--#1@CDocument.ValidateCheckin GET_DOCNO_FROM_DTL_ID: the document a file is the current file of, as the object its file types are restricted for ({0} FILE_ID)
SELECT IDOC_ID AS OBJECT_ID, 0 AS OBJECT_TYPE, 0 AS OBJECT_SUB_TYPE, ORDER_ID, DOC_NO FROM DOC_INFO WHERE FILE_ID = {0}
--#1063 renames a file ({0} FILE_ID, {1} new name)
UPDATE FILE_INDEX SET ORIGINAL_F_NAME = '{1}' WHERE FILE_ID = {0}
--#385 the type of a file and the project of its document ({0} FILE_ID)
SELECT F.FILE_ID, F.FILE_TYPE, D.ORDER_ID FROM FILE_INDEX F LEFT JOIN DOC_INFO D ON D.FILE_ID = F.FILE_ID WHERE F.FILE_ID = {0}
--#384 whether files of a type are linked in a project, so that renaming one would break its links ({0} ORDER_ID, {1} file type)
SELECT EXTENSION FROM DOC_LINK_TYPES WHERE ALLOW_LINKING = 1 AND upper(EXTENSION) = upper('{1}') AND (ORDER_ID = {0} OR ORDER_ID IS NULL)
--#2@CDocument.BulkFileRegister IS_OLD_REVISION: a revision of a document, its file, genealogy node and project, and whether it is an older revision than the current one ({0} IDOC_ID, {1} INT_REV_NO)
SELECT 0 AS IS_OLD_REVISION, IDOC_ID, INT_REV_NO, FILE_ID, GENO_KEY, ORDER_ID FROM DOC_INFO WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
UNION ALL SELECT 1, R.IDOC_ID, R.INT_REV_NO, R.FILE_ID, R.GENO_KEY, R.ORDER_ID FROM DOC_INFO_REV R WHERE R.IDOC_ID = {0} AND R.INT_REV_NO = {1}
AND NOT EXISTS (SELECT 1 FROM DOC_INFO D WHERE D.IDOC_ID = {0} AND D.INT_REV_NO = {1})
--#5@CDocument.BulkFileRegister UPDATE_UPLOAD_STATUS: the current revision of a document takes an uploaded file ({0} new FILE_ID, {1} IDOC_ID, {2} INT_REV_NO)
UPDATE DOC_INFO SET FILE_ID = {0} WHERE IDOC_ID = {1} AND INT_REV_NO = {2}
--#6@CDocument.BulkFileRegister UPDATE_UPLOAD_STATUS_FOR_OLD_REVISION: an older revision of a document takes an uploaded file ({0} new FILE_ID, {1} IDOC_ID, {2} INT_REV_NO)
UPDATE DOC_INFO_REV SET FILE_ID = {0} WHERE IDOC_ID = {1} AND INT_REV_NO = {2}
--#3@CDocument.BulkFileRegister UPDATE_FILE_INDEX_FOR_NEW_FILE_ID: the uploaded file is registered ({0} FILE_ID)
UPDATE FILE_INDEX SET UPLOAD_STATUS = 2, STATUS = 4, REGISTERED_ON = getdate() WHERE FILE_ID = {0}
--#4@CDocument.BulkFileRegister UPDATE_FILE_INDEX_FOR_OLD_FILE_ID: the uploaded file takes the type of the revision's placeholder file ({0} new FILE_ID, {1} old FILE_ID)
UPDATE FILE_INDEX N SET DOC_TYPE = O.DOC_TYPE FROM FILE_INDEX O WHERE N.FILE_ID = {0} AND O.FILE_ID = {1}
--#1@CDocument.BulkFileRegister DELETE_FILE_INDEX_FOR_OLD_FILE_ID: drops the revision's placeholder file ({0} old FILE_ID)
DELETE FROM FILE_INDEX WHERE FILE_ID = {0}
--#26 SelMasterData: a document's current record ({0} IDOC_ID)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#7 GET_FILE_PROPERTIES: the stored properties of file {0}
SELECT * FROM FILE_INDEX WHERE FILE_ID = {0}
--#1@CUtility.ValidateUpdateLink ValidateUpdateLink: the documents {0} (ids, comma separated) of a link with their current revision, version and file
SELECT IDOC_ID, DOC_NO, INT_REV_NO, VERSION_NO, FILE_ID FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#13@CWorkflow.ProcessAssign the document a workflow starts on ({0} IDOC_ID; its revision and version are read)
SELECT IDOC_ID, DOC_NO, INT_REV_NO, INT_USER_REV_NO, VERSION_NO, ORDER_ID, GENO_KEY FROM DOC_INFO WHERE IDOC_ID = {0}
--#7@CDocument.ValidateUpdateAssoFile DeleteAssoFile: removes a file association ({0} FILE_ASSO_ID)
DELETE FROM FILE_INFO_ASSO WHERE FILE_ASSO_ID = {0}
--#295 GetAssoFileDetails: the associations of a file, with the name of an associated file ({0} FILE_ID)
SELECT A.FILE_ASSO_ID, A.PARENT_FILE_ASSO_ID, A.FILE_ID, A.ASSO_FILE_ID, A.FILE_ASSO_TYPE, A.FILE_ASSO_INFO, A.REMARKS, A.CREATED_BY, A.CREATED_ON, F.ORIGINAL_F_NAME AS ASSO_FILE_NAME FROM FILE_INFO_ASSO A LEFT JOIN FILE_INDEX F ON F.FILE_ID = A.ASSO_FILE_ID WHERE A.FILE_ID = {0} ORDER BY A.FILE_ASSO_ID
--#1061 UpdateLiveCommentConfiguration: changes the configuration of a viewer type ({0} set statement, {1} VIEWER_TYPE_ID)
UPDATE CONFIG_LIVE_COMMENT_SESSION SET {0} WHERE VIEWER_TYPE_ID = {1}
--#2076 RemoveLiveCommentConfiguration: drops the configuration of a viewer type ({0} VIEWER_TYPE_ID)
DELETE FROM CONFIG_LIVE_COMMENT_SESSION WHERE VIEWER_TYPE_ID = {0}
--#356 GetLiveCommentSessionConfigList: the configurations of the live comment viewer types, with the viewer's name
SELECT C.VIEWER_TYPE_ID, V.VIEWER_TYPE_NAME, C.NUMBERING_TEMPLATE_ID, C.IS_DEFAULT_VIEWER, C.USE_SPECTOR_BY_DEFAULT, C.DENY_FILE_EDIT,
    C.INVITE_WF_STAGE_CC_RESOURCES, C.INVITE_TRANSMITTAL_CC_RESOURCES
FROM CONFIG_LIVE_COMMENT_SESSION C INNER JOIN LIVE_COMMENT_VIEWER_TYPES V ON V.VIEWER_TYPE_ID = C.VIEWER_TYPE_ID ORDER BY C.VIEWER_TYPE_ID
--#357 GetLiveCommentSessionConfigDetails: the configuration of one viewer type ({0} VIEWER_TYPE_ID)
SELECT C.VIEWER_TYPE_ID, V.VIEWER_TYPE_NAME, C.NUMBERING_TEMPLATE_ID, C.IS_DEFAULT_VIEWER, C.USE_SPECTOR_BY_DEFAULT, C.DENY_FILE_EDIT,
    C.INVITE_WF_STAGE_CC_RESOURCES, C.INVITE_TRANSMITTAL_CC_RESOURCES
FROM CONFIG_LIVE_COMMENT_SESSION C INNER JOIN LIVE_COMMENT_VIEWER_TYPES V ON V.VIEWER_TYPE_ID = C.VIEWER_TYPE_ID WHERE C.VIEWER_TYPE_ID = {0}
--#289 ValidateManageLiveCommentSessionFiles: the files of a session that exist, one row each ({0} FILE_IDs, comma separated)
SELECT FILE_ID FROM FILE_INDEX WHERE FILE_ID IN ({0})
--#381 ValidateManageLiveCommentSessionFiles: the current files of the documents a session's files belong to ({0} IDOC_IDs, comma separated)
SELECT FILE_ID, IDOC_ID FROM DOC_INFO WHERE IDOC_ID IN ({0}) AND FILE_ID IS NOT NULL
--#110@CDocument.ValidateManageLiveCommentSessionFiles ValidateManageLiveCommentSessionFiles: how many of the documents exist ({0} IDOC_IDs, comma separated)
SELECT COUNT(*) AS "COUNT" FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#365 ValidateManageLiveCommentSessionFiles: the files already in the session, other than those being taken out ({0} SESSION_ID, {1} FILE_IDs taken out or -1)
SELECT FILE_ID FROM LIVE_COMMENT_SESSION_FILES WHERE SESSION_ID = {0} AND FILE_ID NOT IN ({1})
--#1@CDocument_LiveCommentSessions DeleteExistingLiveCommentSessionFile: a file added to a session again replaces its earlier row ({0} SESSION_ID, {1} FILE_ID)
DELETE FROM LIVE_COMMENT_SESSION_FILES WHERE SESSION_ID = {0} AND FILE_ID = {1}
--#6@CDocument_LiveCommentSessions DeleteUnNotifiedLiveUserDetailsFile: the activities of a file added to a session again ({0} SESSION_ID, {1} FILE_ID)
DELETE FROM LIVE_COMMENT_SESSION_ACTVITIES WHERE SESSION_ID = {0} AND FILE_ID = {1}
--#3@CDocument.ManageLiveCommentSessionActvites LiveCommentSessionResources_Delete: a participant taken out of a session ({0} SESSION_ID, {1} USER_ID)
DELETE FROM LIVE_COMMENT_SESSION_RESOURCES WHERE SESSION_ID = {0} AND USER_ID = {1}
--#2@CDocument.ManageLiveCommentSessionActvites LiveCommentSessionFiles_Delete_Bulk: the activities of a participant taken out of a session ({0} SESSION_ID, {1} USER_ID)
DELETE FROM LIVE_COMMENT_SESSION_ACTVITIES WHERE SESSION_ID = {0} AND USER_ID = {1}
--#4@CDocument.ManageLiveCommentSessionActvites LiveCommentSessionResources_Record_Check: a participant added to a session, once ({0} RESOURCE_TYPE, {1} SESSION_ID, {2} USER_ID)
INSERT INTO LIVE_COMMENT_SESSION_RESOURCES (SESSION_ID, USER_ID, RESOURCE_TYPE) SELECT {1}, {2}, {0}
WHERE NOT EXISTS (SELECT 1 FROM LIVE_COMMENT_SESSION_RESOURCES WHERE SESSION_ID = {1} AND USER_ID = {2} AND RESOURCE_TYPE = {0})
--#1@CDocument.ManageLiveCommentSessionActvites LiveCommentSessionActvities_Delete: an activity of a session taken out ({0} SESSION_ID, {1} USER_ID, {2} FILE_ID, {3} COMMENT_FILE_ID)
DELETE FROM LIVE_COMMENT_SESSION_ACTVITIES WHERE SESSION_ID = {0} AND USER_ID = {1} AND FILE_ID = {2} AND COALESCE(COMMENT_FILE_ID, -1) = COALESCE(NULLIF('{3}', '')::integer, -1)
--#372 ManageLiveCommentSessionResources: the documents of a session's files ({0} SESSION_ID)
SELECT DISTINCT RELATED_IDOC_ID AS IDOC_ID FROM LIVE_COMMENT_SESSION_FILES WHERE SESSION_ID = {0} AND RELATED_IDOC_ID IS NOT NULL
--#364 ValidateManageLiveCommentSessionResources: the participants of a session other than those given again ({0} SESSION_ID, {1} USER_IDs or -1)
SELECT USER_ID, RESOURCE_TYPE FROM LIVE_COMMENT_SESSION_RESOURCES WHERE SESSION_ID = {0} AND USER_ID NOT IN ({1})
--#3@CDocument_LiveCommentSessions DeleteLiveCommentSessionfiles: the files of a session removed ({0} SESSION_ID)
DELETE FROM LIVE_COMMENT_SESSION_FILES WHERE SESSION_ID = {0}
--#4@CDocument_LiveCommentSessions DeleteLiveCommentSessionMembers: the session removed ({0} SESSION_ID)
DELETE FROM LIVE_COMMENT_SESSION WHERE SESSION_ID = {0}
--#5@CDocument_LiveCommentSessions DeleteLiveCommentSessionResources: the participants of a session removed ({0} SESSION_ID)
DELETE FROM LIVE_COMMENT_SESSION_RESOURCES WHERE SESSION_ID = {0}
--#2@CDocument_LiveCommentSessions DeleteLiveCommentSessionActivities: the activities of a session removed ({0} SESSION_ID)
DELETE FROM LIVE_COMMENT_SESSION_ACTVITIES WHERE SESSION_ID = {0}
--#7@CDocument_LiveCommentSessions Modify_LiveCommentSession: closes or revises a session ({0} set statement, {1} SESSION_ID)
UPDATE LIVE_COMMENT_SESSION SET {0} WHERE SESSION_ID = {1}
--#9@CDocument_LiveCommentSessions Select_LiveCommentSessionMembers: the participants of a revised session, mailed ({0} SESSION_ID)
SELECT SESSION_ID, USER_ID, RESOURCE_TYPE FROM LIVE_COMMENT_SESSION_RESOURCES WHERE SESSION_ID = {0}
--#8@CDocument_LiveCommentSessions Select_LiveCommentSessionFiles: the files of a revised session, mailed ({0} SESSION_ID)
SELECT SESSION_ID, FILE_ID, RELATED_IDOC_ID FROM LIVE_COMMENT_SESSION_FILES WHERE SESSION_ID = {0} AND RELATED_IDOC_ID IS NOT NULL
--#402@CDocument.MergeFiles ValidateMergeFiles: the files to merge with their document, upload state, size and type ({0} FILE_IDs, comma separated)
SELECT I.FILE_ID, D.IDOC_ID, I.UPLOAD_STATUS, I.FILE_SIZE_KB, upper(I.FILE_TYPE) AS FILE_TYPE
FROM FILE_INDEX I LEFT JOIN DOC_INFO D ON D.FILE_ID = I.FILE_ID WHERE I.FILE_ID IN ({0})
--#1@CDocument.CommentConsolidation GetConsolidationData: a reviewed file with its document's revision and version and the login that keeps it ({0} FILE_ID)
SELECT * FROM (SELECT F.LOGIN_NAME, U.USER_NAME, F.FILE_ID, F.ORIGINAL_F_NAME, D.IDOC_ID, D.INT_REV_NO, D.REV_NO_VALUE, D.VERSION_NO
FROM FILE_INDEX F INNER JOIN DOC_INFO D ON D.FILE_ID = F.FILE_ID LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = F.LOGIN_NAME WHERE F.FILE_ID = {0}) R
--#3@CDocument.CommentConsolidation GetAssociatedDoc: the comments a login attached earlier to a document's revision ({0} IDOC_ID, {1} INT_REV_NO, {2} login, {3} DOC_TYPE, {4} ASSOCIATION_TYPE)
SELECT * FROM (SELECT A.DOC_ID_ASSO, A.ASSO_ID FROM DOC_INFO_ASSO A INNER JOIN DOC_INFO D ON D.IDOC_ID = A.DOC_ID_ASSO
WHERE A.LINK_OBJECT_ID = {0} AND A.LINK_OBJECT_INT_REV_NO = {1} AND A.CREATED_BY = '{2}' AND D.DOC_TYPE = {3} AND A.ASSOCIATION_TYPE = {4}) R
--#2@CDocument.CommentConsolidation GetConsolidationDataComments: a comment file to consolidate with the login that keeps it ({0} FILE_ID)
SELECT * FROM (SELECT F.LOGIN_NAME, U.USER_NAME, F.FILE_ID, F.ORIGINAL_F_NAME FROM FILE_INDEX F LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = F.LOGIN_NAME WHERE F.FILE_ID = {0}) R
--#386 the files of a list that are in an open live comment session, which keeps their document from being deleted ({0} FILE_IDs, comma separated)
SELECT F.SESSION_ID, F.FILE_ID FROM LIVE_COMMENT_SESSION_FILES F INNER JOIN LIVE_COMMENT_SESSION S ON S.SESSION_ID = F.SESSION_ID WHERE F.FILE_ID IN ({0}) AND S.SESSION_STATUS = 1
--#1@CDocument.Release Release: document {0} with its current revision, version and file (FILE_TYPE of its file) and the comments and follow-up due date of its correspondence; each caller keeps the columns it reads
SELECT * FROM (SELECT D.IDOC_ID, D.INT_REV_NO, D.VERSION_NO, D.FILE_ID, F.FILE_TYPE, C.COMMENTS, C.FOLLOWUP_DUE_DATE FROM DOC_INFO D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID LEFT JOIN DOC_CORRESPONDENCE C ON C.IDOC_ID = D.IDOC_ID) R WHERE R.IDOC_ID = {0}
--#19@CDocument.Release Release: the WBS tasks whose progress follows document {0} (WBS_OBJECTS, object type 0 a document), completed with its release
SELECT TASK_ID FROM WBS_OBJECTS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 0
--#1026 the correspondence of document {1} from source {2} takes the SET list {0}
UPDATE DOC_CORRESPONDENCE SET {0} WHERE IDOC_ID = {1} AND CORR_SOURCE = {2}
--#275@CDocument.Release Release (CONFIG_DOC.CLEAR_FOLLOW_UP_ON_REPLY): the mode and follow-up due date of the correspondence of document {0} and the
--   correspondence it replies to (its thread row, DOC_CORRESPONDENCE_DET, as LinkCorrespondence writes it)
SELECT C.CORR_MODE, C.FOLLOWUP_DUE_DATE, T.PARENT_CORR_ID FROM DOC_CORRESPONDENCE C LEFT JOIN DOC_CORRESPONDENCE_DET T ON T.CORR_ID = C.CORR_ID AND T.PARENT_CORR_ID > 0 WHERE C.IDOC_ID = {0}
--#1040@CDocument.Release Release: the correspondence {1} replied to takes the SET list {0} (its follow-up closed)
UPDATE DOC_CORRESPONDENCE SET {0} WHERE CORR_ID = {1}
--#1032 the correspondence of document {1} from source {2} takes the SET list {0} (its sender)
UPDATE DOC_CORRESPONDENCE SET {0} WHERE IDOC_ID = {1} AND CORR_SOURCE = {2}
--#1@CDocument.Obsolete Obsolete / ValidateObsoleteRevision: document {0} as DOC_INFO keeps it; each caller keeps the columns it reads (its status, revision and version; its project)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#101@CDocument_LiveCommentingNotification ManageThumbnail: the type of a file ({0} FILE_ID)
SELECT * FROM (SELECT F.FILE_ID, F.FILE_TYPE, F.ORIGINAL_F_NAME FROM FILE_INDEX F WHERE F.FILE_ID = {0}) R
--#116@CDocument_LiveCommentingNotification ManageThumbnail: the thumbnail of a file made again ({0} set statement, {1} FILE_ID)
UPDATE FILE_THUMBNAIL_INDEX SET {0} WHERE FILE_ID = {1}
--#1@CWorkflow.ValidateCustomProperties ValidateCustomProperties: document {0}'s number, genealogy node and current revision
SELECT IDOC_ID, DOC_NO, GENO_KEY, INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#1@CWorkflow.GetWorkflowTeams RoutingMessage: document {0}'s number, which the caller names OBJECT_NO in the routing message
SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#1@CTransmittal.DetachTransmittalDocs DetachTransmittalDocs: document {0}, narrowed by the caller to its revision, number and version
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#1027 DetachTransmittalDocs: document {0} is marked as sent with the latest transmittal that still holds it (none when no other does)
UPDATE DOC_INFO SET TRANS_ID = (SELECT MAX(TRANS_ID) FROM TRANS_DOC_DET WHERE IDOC_ID = {0}) WHERE IDOC_ID = {0}
--#1028 DetachTransmittalDocs: the distribution option files of document {0} in transmittals that no longer hold it are dropped
DELETE FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES WHERE IDOC_ID = {0} AND NOT EXISTS (SELECT 1 FROM TRANS_DOC_DET D WHERE D.IDOC_ID = {0} AND D.TRANS_ID = TRANSMITTAL_DISTRIBUTION_OPTION_FILES.TRANS_ID)
--#1029 DetachTransmittalDocs: the transmittal queue entries of document {0} that no transmittal holds any more are open again
UPDATE TRANS_QUEUE SET STATUS = 1 WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'DOC' AND NOT EXISTS (SELECT 1 FROM TRANS_DOC_DET D WHERE D.QUEUE_ID = TRANS_QUEUE.QUEUE_ID)
--#1066 DetachTransmittalDocs: the user revision of document {0} goes back to the one the latest transmittal still holding it sent
UPDATE DOC_INFO SET USER_REV_NO_VALUE = D.USER_REV_NO_VALUE, USER_REV_NO_INDEX = D.USER_REV_NO_INDEX FROM (SELECT USER_REV_NO_VALUE, USER_REV_NO_INDEX FROM TRANS_DOC_DET WHERE IDOC_ID = {0} AND USER_REV_NO_VALUE IS NOT NULL ORDER BY TRANS_ID DESC LIMIT 1) D WHERE DOC_INFO.IDOC_ID = {0}
--#1067 DetachTransmittalDocs: the user revision status of document {0} goes back to the one the latest transmittal still holding it sent
UPDATE DOC_INFO SET USER_REV_NO_STATUS = D.USER_REV_NO_STATUS FROM (SELECT USER_REV_NO_STATUS FROM TRANS_DOC_DET WHERE IDOC_ID = {0} AND USER_REV_NO_STATUS IS NOT NULL ORDER BY TRANS_ID DESC LIMIT 1) D WHERE DOC_INFO.IDOC_ID = {0}
--#2048 ClearCustomerWorkSpceInformation: the kept revision {1} of document {0} loses its client approval status, receive-back date and client reference, as the document does
UPDATE DOC_INFO_REV SET APP_STAT_CODE = NULL, RECIVE_BACK_ON = NULL, CLIENT_REF = NULL WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#1033 AddDocument: the correspondence of the new document {0} takes the document's description as its subject (as PelvaNix #1033 does in UpdateDocument)
UPDATE DOC_CORRESPONDENCE C SET MAIL_SUBJECT = D.DOC_DESCRIPTION FROM DOC_INFO D WHERE D.IDOC_ID = C.IDOC_ID AND C.IDOC_ID = {0}
--#6@CDocument.DeleteFile INSERT_FILE_MOVED_TO_RECYCLE_BIN: a deleted file is recorded in the recycle bin ({0} FILE_ID, {1} SERVER_ID)
INSERT INTO FILE_RECYCLE_BIN (FILE_ID, SERVER_ID, MOVED_ON) VALUES ({0}, {1}, getdate())
--#1@CDocument.DeleteFile DELETE_DOCUMENT_INDEX: a file deleted for good: its row in the file index ({0} FILE_ID)
DELETE FROM FILE_INDEX WHERE FILE_ID = {0}
--#2@CDocument.DeleteFile DELETE_DOCUMENT_INTERNAL_REVISION: a file deleted for good: the revision rows that held it ({0} FILE_ID)
DELETE FROM DOC_INFO_REV WHERE FILE_ID = {0}
--#3@CDocument.DeleteFile DELETE_DOCUMENT_VERSION: a file deleted for good: the version rows that held it ({0} FILE_ID)
DELETE FROM DOC_INFO_VER WHERE FILE_ID = {0}
--#1@CDocument.GetRevisionInfo GetRevisionInfo S_DOC_INFO_BY_DOC_ID: document {0} with its life-cycle status (STATUS_ID of its LCS_CODE), project, genealogy node and revision series and indexes
SELECT * FROM (SELECT D.IDOC_ID, L.STATUS_ID, D.ORDER_ID, D.USER_REV_SERIES_ID, D.USER_REV_NO_INDEX, D.REV_NO_INDEX, D.REV_SERIES_ID, D.GENO_KEY, D.USER_REV_NO_VALUE, D.REV_NO_VALUE FROM DOC_INFO D LEFT JOIN LIFECYCLE_STATUS_MASTER L ON L.STATUS_CODE = D.LCS_CODE WHERE D.IDOC_ID = {0}) X
--#5@CDocument.GetRevisionInfo GetRevisionInfo S_REV_SERIES_FROM_GENO_BY_LCS: the revision series of a genealogy node's documents ({0} the node the caller passes)
SELECT REVISION_SERIES_ID FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
--#4@CDocument.GetRevisionInfo GetRevisionInfo S_DOC_USER_REV_NO_INDEX: the latest user revision index document {0} took in revision series {3} ({1} life-cycle status, {2} project)
SELECT * FROM (SELECT IDOC_ID, INT_REV_NO, USER_REV_SERIES_ID, USER_REV_NO_INDEX FROM DOC_INFO UNION ALL SELECT IDOC_ID, INT_REV_NO, USER_REV_SERIES_ID, USER_REV_NO_INDEX FROM DOC_INFO_REV) X WHERE IDOC_ID = {0} AND USER_REV_SERIES_ID = {3} ORDER BY INT_REV_NO DESC LIMIT 1
--#2@CDocument.GetRevisionInfo GetRevisionInfo S_DOC_REV_NO_INDEX: the latest revision index document {0} took in revision series {3} ({1} project property, {2} project)
SELECT * FROM (SELECT IDOC_ID, INT_REV_NO, REV_SERIES_ID, REV_NO_INDEX FROM DOC_INFO UNION ALL SELECT IDOC_ID, INT_REV_NO, REV_SERIES_ID, REV_NO_INDEX FROM DOC_INFO_REV) X WHERE IDOC_ID = {0} AND REV_SERIES_ID = {3} ORDER BY INT_REV_NO DESC LIMIT 1
--#3@CDocument.GetRevisionInfo GetRevisionInfo S_DOC_REV_NO_USER_BY_INDEX: the user revision that follows document {0}'s current one in revision series {1}
SELECT R.INTERNAL_REV_NO, R.EXTERNAL_REV_NO FROM REV_SERIES_DTL_MSTR R JOIN DOC_INFO D ON R.REV_SERIES_ID = {1} AND R.INTERNAL_REV_NO = COALESCE(D.USER_REV_NO_INDEX, -1) + 1 WHERE D.IDOC_ID = {0}
--#1@CDocument.IssueDocument IssueDocument: document {0} as DOC_INFO keeps it (the caller keeps its id, number, revision and version)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#1@CDocument.ValidateIssueDocument ValidateIssueDocument: document {0} as DOC_INFO keeps it (the caller keeps its id, status, number and file)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#217 GetCorrespondenceHierarchy CORR_NORMAL: the correspondence of document {0} and every correspondence of the threads it is linked into (DOC_CORRESPONDENCE_DET: its parent and the thread's first correspondence)
SELECT DISTINCT C.CORR_ID, C.IDOC_ID, D.DOC_NO, C.MAIL_SUBJECT, C.MAIL_FROM, C.MAIL_DIRECTION, C.CORR_STATUS, T.PARENT_CORR_ID, T.GROUP_CORR_ID, T.GROUP_CAPTION FROM DOC_CORRESPONDENCE C JOIN DOC_INFO D ON D.IDOC_ID = C.IDOC_ID AND D.IS_DELETED = 0 LEFT JOIN DOC_CORRESPONDENCE_DET T ON T.CORR_ID = C.CORR_ID WHERE C.IDOC_ID = {0} OR C.CORR_ID IN (SELECT G.CORR_ID FROM DOC_CORRESPONDENCE_DET G WHERE G.GROUP_CORR_ID IN (SELECT M.GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET M JOIN DOC_CORRESPONDENCE MC ON MC.CORR_ID = M.CORR_ID WHERE MC.IDOC_ID = {0})) ORDER BY C.CORR_ID
--#432 GetCorrespondenceHierarchy CORR_CONVERSATION: the same thread as login {0} sees it, with the login's read status of each correspondence ({1} document id)
SELECT DISTINCT C.CORR_ID, C.IDOC_ID, D.DOC_NO, C.MAIL_SUBJECT, C.MAIL_FROM, C.MAIL_DIRECTION, T.PARENT_CORR_ID, T.GROUP_CORR_ID, COALESCE(R.READ_STATUS, C.IS_READ) AS READ_STATUS FROM DOC_CORRESPONDENCE C JOIN DOC_INFO D ON D.IDOC_ID = C.IDOC_ID AND D.IS_DELETED = 0 LEFT JOIN DOC_CORRESPONDENCE_DET T ON T.CORR_ID = C.CORR_ID LEFT JOIN CORRESPONDENCE_RECIPIENTS R ON R.CORR_ID = C.CORR_ID AND R.RECIPIENTS = '{0}' WHERE C.IDOC_ID = {1} OR C.CORR_ID IN (SELECT G.CORR_ID FROM DOC_CORRESPONDENCE_DET G WHERE G.GROUP_CORR_ID IN (SELECT M.GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET M JOIN DOC_CORRESPONDENCE MC ON MC.CORR_ID = M.CORR_ID WHERE MC.IDOC_ID = {1})) ORDER BY C.CORR_ID
--#298 GetCorrespondenceHierarchy: the threads login {0} is a recipient in
SELECT DISTINCT T.GROUP_CORR_ID, T.GROUP_CAPTION FROM DOC_CORRESPONDENCE_DET T JOIN CORRESPONDENCE_RECIPIENTS R ON R.CORR_ID = T.CORR_ID WHERE R.RECIPIENTS = '{0}'
--#433 GetCorrespondenceHierarchy: the links of every thread, as the deep scan (#299) reads them
SELECT T.CORR_ID, T.PARENT_CORR_ID, T.GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET T
--#434 GetCorrespondenceHierarchy: the deep scan's condition: the correspondence C has login {0} among its recipients
C.CORR_ID IN (SELECT R.CORR_ID FROM CORRESPONDENCE_RECIPIENTS R WHERE R.RECIPIENTS = '{0}')
--#299 GetCorrespondenceHierarchy: the deep scan: {3} (DISTINCT) the thread links {1} (#433) of the correspondences the condition {2} (#434, for login {0}) keeps
SELECT {3} L.CORR_ID, L.PARENT_CORR_ID, L.GROUP_CORR_ID, C.IDOC_ID, C.MAIL_SUBJECT FROM ({1}) L JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = L.CORR_ID WHERE {2}
--#44@CDocument.ValidateLinkCorrespondence ValidateLinkCorrespondence: correspondence {0}, whether its genealogy node files correspondence (GENO_CORRES) and the thread it is in
SELECT * FROM (SELECT C.CORR_ID, C.IDOC_ID, P.GENO_CORRES, T.GROUP_CORR_ID FROM DOC_CORRESPONDENCE C JOIN DOC_INFO D ON D.IDOC_ID = C.IDOC_ID LEFT JOIN DP_LEVEL_DOC P ON P.GENO_KEY = D.GENO_KEY LEFT JOIN DOC_CORRESPONDENCE_DET T ON T.CORR_ID = C.CORR_ID) X WHERE CORR_ID = {0}
--#411@CDocument.ValidateLinkCorrespondence ValidateLinkCorrespondence: how many thread rows correspondence {0} has (a fetched mail is linked only to one in a thread)
SELECT COUNT(*) AS CNT FROM DOC_CORRESPONDENCE_DET WHERE CORR_ID = {0}
--#218@CDocument.ValidateLinkCorrespondence ValidateLinkCorrespondence: correspondence {0} and those above it in its threads
WITH RECURSIVE U AS (SELECT {0}::int AS CORR_ID UNION SELECT T.PARENT_CORR_ID FROM DOC_CORRESPONDENCE_DET T JOIN U ON T.CORR_ID = U.CORR_ID WHERE T.PARENT_CORR_ID > 0) SELECT CORR_ID FROM U
--#219@CDocument.ValidateLinkCorrespondence ValidateLinkCorrespondence: the replies below correspondence {0} in its threads (linking one of them above it would make a loop)
WITH RECURSIVE L AS (SELECT T.CORR_ID FROM DOC_CORRESPONDENCE_DET T WHERE T.PARENT_CORR_ID = {0} UNION SELECT T.CORR_ID FROM DOC_CORRESPONDENCE_DET T JOIN L ON T.PARENT_CORR_ID = L.CORR_ID) SELECT CORR_ID FROM L
--#82@CDocument.ValidateLinkCorrespondence ValidateLinkCorrespondence: the threads of correspondence {0} that correspondence {1} is not yet a reply to it in
SELECT T.CORR_ID, T.GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET T WHERE T.CORR_ID = {0} AND NOT EXISTS (SELECT 1 FROM DOC_CORRESPONDENCE_DET X WHERE X.CORR_ID = {1} AND X.GROUP_CORR_ID = T.GROUP_CORR_ID AND X.PARENT_CORR_ID = {0})
--#83@CDocument.ValidateLinkCorrespondence ValidateLinkCorrespondence: the same in thread {2} only
SELECT T.CORR_ID, T.GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET T WHERE T.CORR_ID = {0} AND T.GROUP_CORR_ID = {2} AND NOT EXISTS (SELECT 1 FROM DOC_CORRESPONDENCE_DET X WHERE X.CORR_ID = {1} AND X.GROUP_CORR_ID = T.GROUP_CORR_ID AND X.PARENT_CORR_ID = {0})
--#19@CDocument.CreatePDF CreatePDF: file {0} when it was attached to its document by the system (AUTO_ATTACH 1), which is then shown as it is
SELECT FILE_ID FROM DOC_INFO_ASSO WHERE FILE_ID = {0} AND AUTO_ATTACH = 1 LIMIT 1
--#30219 ValidatePdfGenerationLicence: the PDF server licence (mode and expiry date as stored, encrypted); none ships
SELECT PDF_SERVER_LICENSE_MODE, LICENSE_EXPIRY_DATE FROM PDF_SERVER_LICENSE
--#21@CDocument.CreatePDF GetFileDetails (CreatePDF): file {0}, its original name and whether it is kept encrypted
SELECT FILE_ID, ORIGINAL_F_NAME, FILE_TYPE, SERVER_ID, VAULT_PATH, LOGIN_NAME, IS_ENCRYPTED FROM FILE_INDEX WHERE FILE_ID = {0}
--#408@CDocument.DeLinkCorrespondence DeLinkCorrespondence: how many thread rows correspondence {0} has (a fetched mail linked into several threads loses only one link)
SELECT COUNT(*) AS CNT FROM DOC_CORRESPONDENCE_DET WHERE CORR_ID = {0}
--#2009@CDocument.DeLinkCorrespondence DeLinkCorrespondence: the link of correspondence {0} as a reply to correspondence {1}
DELETE FROM DOC_CORRESPONDENCE_DET WHERE CORR_ID = {0} AND PARENT_CORR_ID = {1}
--#2010@CDocument.DeLinkCorrespondence DeLinkCorrespondence: the link of correspondence {0} as a reply to correspondence {1} in thread {2} (0: a thread not given, any thread)
DELETE FROM DOC_CORRESPONDENCE_DET WHERE CORR_ID = {0} AND PARENT_CORR_ID = {1} AND (GROUP_CORR_ID = {2} OR {2} = 0)
--#1@CDocument.DeLinkCorrespondence DeLinkCorrespondence: document {0} as DOC_INFO keeps it (the caller keeps its version, revision and number for the log)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#1@CTransmittal.ManageTransmitalQueue ManageTransmitalQueue GetPhysicalFileTask: the tasks document {0} is linked to (WBS_OBJECTS, object type 0 a document) that are document tasks of kind {1} (IS_DOCUMENTTASK), with the document's workflow team
SELECT T.TASK_ID, D.DOC_WF_TEAM_ID FROM WBS_OBJECTS O JOIN WBS_DETAILS T ON T.TASK_ID = O.TASK_ID JOIN DOC_INFO D ON D.IDOC_ID = O.OBJECT_ID WHERE O.OBJECT_ID = {0} AND O.OBJECT_TYPE = 0 AND T.IS_DOCUMENTTASK = {1}
--#2@CTransmittal.ManageTransmitalQueue ManageTransmitalQueue GetDocumentDetails: document {0} as DOC_INFO keeps it (the caller keeps its workflow team, DOC_WF_TEAM_ID)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#65 GetUsageInformation PROJECT_INFO: the project of document {0} when its revision is {1} {2} ({1} is "<=" for the current revision, else "=")
SELECT O.ORDER_ID, O.ORDER_NO, O.ORDER_DESCRIPTION, D.IDOC_ID, D.INT_REV_NO, D.REV_NO_VALUE
FROM DOC_INFO D INNER JOIN ORDER_MASTER O ON O.ORDER_ID = D.ORDER_ID WHERE D.IDOC_ID = {0} AND D.INT_REV_NO {1} {2}
--#66 GetUsageInformation TASK_INFO: the tasks document {0} (object type 0) is linked to, for its revision {1} {2}
SELECT W.TASK_ID, T.TASK_NAME, W.TASK_REV_NO AS TASK_REVNO, W.LINK_TYPE, T.WBS_ID, D.INT_REV_NO
FROM WBS_OBJECTS W INNER JOIN WBS_DETAILS T ON T.TASK_ID = W.TASK_ID INNER JOIN DOC_INFO D ON D.IDOC_ID = W.OBJECT_ID
WHERE W.OBJECT_TYPE = 0 AND W.OBJECT_ID = {0} AND D.INT_REV_NO {1} {2}
--#67 GetUsageInformation CORRESPONDENCE_INFO: the correspondences (DOC_TYPE 28) that have revision {1} {2} of document {0} associated with their file
SELECT C.IDOC_ID AS CORR_ID, C.DOC_NO, C.DOC_DESCRIPTION, A.ASSO_INT_REV_NO AS INT_REV_NO, A.ASSOCIATION_TYPE
FROM DOC_INFO_ASSO A INNER JOIN DOC_INFO C ON C.FILE_ID = A.FILE_ID AND C.DOC_TYPE = 28
WHERE A.DOC_ID_ASSO = {0} AND A.ASSO_INT_REV_NO {1} {2}
--#68 GetUsageInformation PART_INFO: the parts that hold revision {1} {2} of document {0}
SELECT P.PART_ID, M.PART_NO, M.PART_DESC, P.INT_REV_NO_DOC AS INT_REV_NO, P.LINK_TYPE
FROM PART_DOCUMENTS P INNER JOIN PART_MASTER M ON M.PART_ID = P.PART_ID WHERE P.IDOC_ID = {0} AND P.INT_REV_NO_DOC {1} {2}
--#69 GetUsageInformation LINKEDDOC_INFO: the documents that link (xref) revision {1} {2} of document {0}
SELECT L.IDOC_ID, D.DOC_NO, D.SHEET_NO, D.DOC_DESCRIPTION, L.INT_REV_NO, L.X_INT_REV_NO
FROM DOC_INFO_LINKS L INNER JOIN DOC_INFO D ON D.IDOC_ID = L.IDOC_ID WHERE L.X_IDOC_ID = {0} AND L.X_INT_REV_NO {1} {2}
--#70 GetUsageInformation BOM_INFO: the bills of material of the parts that hold revision {1} {2} of document {0}
SELECT B.BOM_ID, B.PARENT_PART_ID, M.PART_NO, B.INT_REV_NO AS BOM_INT_REV_NO, P.INT_REV_NO_DOC AS INT_REV_NO
FROM PART_DOCUMENTS P INNER JOIN BOM_HDR B ON B.PARENT_PART_ID = P.PART_ID INNER JOIN PART_MASTER M ON M.PART_ID = P.PART_ID
WHERE P.IDOC_ID = {0} AND P.INT_REV_NO_DOC {1} {2}
--#71 GetUsageInformation TRANSMITTAL_INFO: the transmittals that send revision {1} {2} of document {0}
SELECT T.TRANS_ID, M.TRANS_REF_NO, M.TRANS_STATUS, T.INT_REV_NO
FROM TRANSMITTAL_DETAILS T INNER JOIN TRANSMITTAL_MST M ON M.TRANS_ID = T.TRANS_ID WHERE T.IDOC_ID = {0} AND T.INT_REV_NO {1} {2}
--#72 GetUsageInformation MOM_INFO: the minutes of meeting that have revision {1} {2} of document {0} (object type 0) attached
SELECT A.MINUTES_ID, A.MEETING_ID, N.TITLE, A.INT_REV_NO
FROM MEETING_MINUTES_ATTACHMENTS A INNER JOIN MEETING_MINUTES N ON N.MINUTES_ID = A.MINUTES_ID
WHERE A.OBJECT_ID = '{0}' AND A.OBJECT_TYPE = '0' AND CAST(NULLIF(A.INT_REV_NO, '') AS integer) {1} {2}
--#73 GetUsageInformation REFERENCE_INFO: the documents (not correspondence) that have revision {1} {2} of document {0} associated with their file
SELECT D.IDOC_ID, D.DOC_NO, D.SHEET_NO, D.DOC_DESCRIPTION, A.ASSO_INT_REV_NO AS INT_REV_NO, A.ASSOCIATION_TYPE
FROM DOC_INFO_ASSO A INNER JOIN DOC_INFO D ON D.FILE_ID = A.FILE_ID AND D.DOC_TYPE <> 28
WHERE A.DOC_ID_ASSO = {0} AND A.ASSO_INT_REV_NO {1} {2}
--#91 GetUsageInformation CN_INFO: the change notices that take in revision {1} {2} of document {0} (object type 0)
SELECT C.DCN_ID, C.DCN_REF_NO, C.STATUS, O.INT_REV_NO
FROM DCN_OBJECTS O INNER JOIN DCN_MST C ON C.DCN_ID = O.DCN_ID WHERE O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0} AND O.INT_REV_NO {1} {2}
--#92 GetUsageInformation CR_INFO: the change requests that take in revision {1} {2} of document {0} (object type 0)
SELECT C.CR_ID, C.CR_REF_NO, C.STATUS, O.INT_REV_NO
FROM CR_OBJECTS O INNER JOIN CR_MST C ON C.CR_ID = O.CR_ID WHERE O.OBJECT_TYPE = 0 AND O.OBJECT_ID = {0} AND CAST(NULLIF(O.INT_REV_NO, '') AS integer) {1} {2}
--#255 GetUsageInformation RFI_REFERENCE_INFO: the RFIs that refer to revision {1} {2} of document {0} (object type 0)
SELECT R.RFI_ID, H.RFI_REF_NO, H.RFI_STATUS, R.OBJECT_REV_NO AS INT_REV_NO
FROM RFI_REFFERENCES R INNER JOIN RFI_HDR H ON H.RFI_ID = R.RFI_ID WHERE R.OBJECT_TYPE = 0 AND R.OBJECT_ID = {0} AND R.OBJECT_REV_NO {1} {2}
--#25@CDocument.ValidateDocumentSearch ValidateDocumentSearch: the document search criteria (SEARCH_CRITERIA of searchable object 0, a document) whose field is named by the condition {0} (WRENCH_FIELD_NAME = '...' OR ...); the caller keeps DATA_TYPE, FIELD_SIZE, FIELD_NAME, FIELD_CAPTION
SELECT DATA_TYPE, FIELD_SIZE, FIELD_NAME, FIELD_CAPTION FROM (SELECT S.CRITERIA_DATA_TYPE AS DATA_TYPE, S.CRITERIA_FIELD_SIZE AS FIELD_SIZE, S.CRITERIA_FIELD_NAME AS FIELD_NAME,
    S.CRITERIA_NAME AS FIELD_CAPTION, S.CRITERIA_FIELD_NAME AS WRENCH_FIELD_NAME FROM SEARCH_CRITERIA S WHERE S.SEARCHABLE_OBJECT = 0 AND S.BRANCH_SEARCH = 0) C WHERE {0}
--#1055@CDocument.DeLinkCorrespondence DeLinkCorrespondence: the users (internal recipients) of correspondence {0} removed
DELETE FROM CORRESPONDENCE_RECIPIENTS WHERE CORR_ID = {0}
--#1057@CDocument.DeLinkCorrespondence DeLinkCorrespondence: the parties (external recipients) of correspondence {0} removed ({1} the same correspondence)
DELETE FROM CORRESPONDENCE_EXT_RECIPIENTS WHERE CORR_ID = {0} OR CORR_ID = {1}
--#2065@CDocument.DeLinkCorrespondence DeLinkCorrespondence: the address-book rows kept for correspondence {0} (object type 146, a correspondence) removed
DELETE FROM EMAIL_ADDRESS_BOOK_MST WHERE OBJECT_TYPE = 146 AND OBJECT_ID = '{0}'
--#1@CCustomProperties.ValidateSaveCustomProperties ValidateSaveCustomProperties: document {0} as DOC_INFO keeps it (the caller keeps its genealogy node, current revision and project)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#15@CDocument.CopyFromVault CopyFromVault (ReplicaUpdate): the state of a file's replica on a server ({0} set statement, {1} FILE_ID, {2} SERVER_ID)
UPDATE FILE_REPLICA SET {0} WHERE FILE_ID = {1} AND SERVER_ID = {2}
--#279@CDocument.Obsolete ValidateObsoleteRevision: the latest revision in the revision history of document {0}, which takes the place of the current one (its LCS_CODE is read)
SELECT * FROM (SELECT * FROM DOC_LCS_HISTORY WHERE IDOC_ID = {0} ORDER BY INT_USER_REV_NO DESC LIMIT 1) L
--#286@CDocument.Obsolete ValidateObsoleteRevision: the active workflow stages of document {0}, which keep its revision from being obsoleted
SELECT OBJECT_ID AS IDOC_ID, RUN_ID FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND IS_ACTIVE = 1
--#3@CDocument.ObsoleteRevision ObsoleteRevision GetDocumentOnLatestandObsoletedRevision: the latest revision in the revision history of document {0} (as #279@CDocument.Obsolete finds it), whose user revision the document takes back and which is marked obsoleted
SELECT * FROM (SELECT * FROM DOC_LCS_HISTORY WHERE IDOC_ID = {0} ORDER BY INT_USER_REV_NO DESC LIMIT 1) L
--#2@CDocument.ObsoleteRevision ObsoleteRevision GetDocumentAllInfo: document {0} as DOC_INFO keeps it (the caller keeps its revision, user revision, life-cycle status, number and version)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#4@CDocument.ObsoleteRevision ObsoleteRevision UpdateRevision: document {1} takes back the user revision of that history entry ({0} set statement)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
--#5@CDocument.ObsoleteRevision ObsoleteRevision UpdateRevisionObsoleteCondition: the history entry {2} (INT_USER_REV_NO) of document {1} is marked obsoleted ({0} set statement: its status, when, by whom, remarks)
UPDATE DOC_LCS_HISTORY SET {0} WHERE IDOC_ID = {1} AND INT_USER_REV_NO = {2}
--#304@CDocument.SendCorrespondenceInternalMail SendCorrespondenceInternalMail: the mail template a correspondence is sent with (CORR_MAIL_TEMPLATE_ID; none: the default mail) ({0} IDOC_ID)
SELECT CORR_MAIL_TEMPLATE_ID FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}
--#48@CDocument.SendCorrespondenceInternalMail SendCorrespondenceInternalMail: the mail header of a correspondence ({0} IDOC_ID)
SELECT MAIL_FROM, MAIL_TO, MAIL_CC, MAIL_SUBJECT FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}
--#305@CDocument.SendCorrespondenceInternalMail SendCorrespondenceInternalMail: the uploaded file of a correspondence, whose content goes into its mail body; none while it has only the placeholder file registered with it ({0} IDOC_ID)
SELECT D.FILE_ID FROM DOC_INFO D INNER JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.IDOC_ID = {0} AND coalesce(F.ORIGINAL_F_NAME, '') <> ''
--#308@CDocument.SendCorrespondenceInternalMail SendCorrespondenceInternalMail: the internal recipients (login names) of a correspondence with their mail mode ({0} CORR_ID)
SELECT RECIPIENTS, RECIPIENTS_TYPE FROM CORRESPONDENCE_RECIPIENTS WHERE CORR_ID = {0} ORDER BY SL_NO
--#309@CDocument.SendCorrespondenceInternalMail SendCorrespondenceInternalMail: the external recipients (addresses) of a correspondence with their mail mode ({0} CORR_ID)
SELECT RECIPIENTS, RECIPIENTS_TYPE FROM CORRESPONDENCE_EXT_RECIPIENTS WHERE CORR_ID = {0} ORDER BY SL_NO
--#326 the distribution option files of a correspondence ({0} CORR_ID)
SELECT DOC_TYPE, IDOC_ID, FILE_ID FROM CORRESPONDENCE_DISTRIBUTION_OPTION_FILES WHERE CORR_ID = {0}
--#332@CDocument.ValidateDocumentProperties ValidateDocumentProperties: how many of the distribution option files given exist ({0} FILE_IDs, comma separated; CNT is compared with their number)
SELECT count(*) AS CNT FROM FILE_INDEX WHERE FILE_ID IN ({0}) AND IS_DELETED = 0
--#333@CDocument.ValidateDocumentProperties ValidateDocumentProperties: how many of the documents of the distribution option files exist ({0} IDOC_IDs, comma separated; CNT is compared with their number)
SELECT count(*) AS CNT FROM DOC_INFO WHERE IDOC_ID IN ({0}) AND IS_DELETED = 0
--#331@CDocument.ValidateDocumentProperties ValidateDocumentProperties: 1 when file {1} is not the current file of document {0}, which refuses it (a reference may carry an older file unless CONFIG_DOC.SHOW_REF_DOC_LATEST_VER asks for the latest)
SELECT count(*) AS CNT FROM DOC_INFO WHERE IDOC_ID = {0} AND coalesce(FILE_ID, -1) <> {1}
--#26@CDocument.ValidateDocumentSearch ValidateDocumentSearch: the custom-property criteria of a document search (active custom properties of the classes linked to documents, custom field object type 0) whose field is named by the condition {0} (FIELD_NAME = '...' OR ...); the caller keeps DATA_TYPE, FIELD_SIZE, FIELD_NAME, LOV_TYPE, CHAR_ID, FIELD_CAPTION
SELECT DATA_TYPE, FIELD_SIZE, FIELD_NAME, LOV_TYPE, CHAR_ID, FIELD_CAPTION FROM (SELECT DISTINCT CH.DATA_TYPE, CH.FIELD_SIZE, CH.FIELD_NAME, CH.LOV_TYPE, CH.CHAR_ID, CH.CHAR_NAME AS FIELD_CAPTION
    FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
    JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = 0) C WHERE {0}
--#391 AddDocument: the template file (FILE_ID) of the document template ({0}) a document is registered from
SELECT TEMPLATE_ID, FILE_ID FROM TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}
--#261@CDocument.UpdateAssoDocumentWithLatest ValidateUpdateAssoDocumentWithLatest: whether document {0} exists (COUNT below 1: it does not)
SELECT count(*) AS COUNT FROM DOC_INFO WHERE IDOC_ID = {0} AND IS_DELETED = 0
--#262@CDocument.UpdateAssoDocumentWithLatest ValidateUpdateAssoDocumentWithLatest: whether document {0} refers to document {1} (DOC_REF_DOC, as LinkDocument writes it; COUNT below 1: no link)
SELECT count(*) AS COUNT FROM DOC_REF_DOC WHERE IDOC_ID = {0} AND REF_IDOC_ID = {1}
--#1@CDocument.UpdateAssoDocumentWithLatest UpdateAssoDocumentWithLatest: document {0} with its current file, revision, version and user revision (the caller keeps FILE_ID, INT_REV_NO, VERSION_NO, USER_REV_NO_VALUE)
SELECT IDOC_ID, FILE_ID, INT_REV_NO, VERSION_NO, USER_REV_NO_VALUE FROM DOC_INFO WHERE IDOC_ID = {0}
--#1035@CDocument.UpdateAssoDocumentWithLatest UpdateAssoDocumentWithLatest: the link of document {2} at revision {3} to document {1} takes the referred document's latest file, revision and version ({0} the SET list of GetSetStatement)
UPDATE DOC_REF_DOC SET {0} WHERE REF_IDOC_ID = {1} AND IDOC_ID = {2} AND DOC_INT_REV_NO = {3}
--#263@CDocument.UpdateAssoDocumentWithLatest UpdateAssoDocumentWithLatest: whether referred document {0} at revision {2} already refers back to document {1} at revision {3} (EXIST 0: the link back is added)
SELECT count(*) AS EXIST FROM DOC_REF_DOC WHERE IDOC_ID = {0} AND REF_IDOC_ID = {1} AND DOC_INT_REV_NO = {2} AND REF_INT_REV_NO = {3}
--#1@CDocument.ObsoleteRevision DeLinkDocument DeleteReferenceDocRecord: the link of document {0} at revision {3} to document {1} at revision {2} (DOC_REF_DOC); called again the other way round for the link back
DELETE FROM DOC_REF_DOC WHERE IDOC_ID = {0} AND REF_IDOC_ID = {1} AND REF_INT_REV_NO = {2} AND DOC_INT_REV_NO = {3}
--#252@CMeeting.ScheduleEmail ValidateMinutesAttachment: the documents {0} (ids, comma separated) that exist, one row each
SELECT IDOC_ID, DOC_NO FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#12@CMeeting.ScheduleEmail ValidateMinutesAttachment: the action items {0} (WBS tasks, as meeting deliverables of type 1 are checked in WBS_DETAILS by CMeeting.ValidateCreateMeeting; ids, comma separated) that exist, one row each
SELECT TASK_ID, TASK_NAME FROM WBS_DETAILS WHERE TASK_ID IN ({0})
--#2@CMeeting.ManageMinutesAttachment ManageMinutesAttachment GET_DOCUMENT_DETAILS: the current revision and version of document {0}
SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#1@CMeeting.CreateMinute CreateMinute: the current revision and version of document {0}, attached to the new minute
SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#409@CDocument.ValidateDocumentProperties ValidateDocumentProperties (a web correspondence): the parents the correspondence of document {0} is linked under (DOC_CORRESPONDENCE_DET
--   rows, as LinkCorrespondence writes them), read as decimal and counted against the links the request adds and removes
SELECT T.PARENT_CORR_ID::numeric AS PARENT_CORR_ID FROM DOC_CORRESPONDENCE_DET T JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = T.CORR_ID WHERE C.IDOC_ID = {0} AND T.PARENT_CORR_ID > 0
--#1003@CDocumentDelete UpdateAssoStatusInDocument: the document takes the association status (DOC_INFO.ASSOCIATION_STATUS, the flags of what it holds) of its primary reference, the document its default association (IS_DEFAULT 1, as UpdateAssoDocument sets it) names; a document without one keeps its own ({0} IDOC_ID)
UPDATE DOC_INFO SET ASSOCIATION_STATUS = P.ASSOCIATION_STATUS FROM DOC_INFO_ASSO A JOIN DOC_INFO P ON P.IDOC_ID = A.DOC_ID_ASSO
WHERE DOC_INFO.IDOC_ID = {0} AND A.LINK_OBJECT_TYPE = 0 AND A.LINK_OBJECT_ID = {0} AND A.IS_DEFAULT = 1
--#1@CChangeManagement.ValidateApproveCR Doc_Counts_DescInName_SAME_Rev (ValidateApproveCR): document {0} with whether its genealogy node allows several documents of one revision (ALLOW_MULT_DOC_REV, as BIZ_8_DOCUMENT reads it)
SELECT D.IDOC_ID, L.ALLOW_MULT_DOC_REV FROM DOC_INFO D LEFT JOIN DP_LEVEL_DOC L ON L.GENO_KEY = D.GENO_KEY WHERE D.IDOC_ID = {0}
--#77@CDocumentDelete DeleteAssoDocument: association {0} (DOC_INFO_ASSO) with its file's name and type, and whether it is made on the current revision of its document (IS_LATEST 1)
SELECT * FROM (SELECT A.ASSO_ID, A.LINK_OBJECT_ID, A.FILE_ID, F.ORIGINAL_F_NAME, F.DOC_TYPE, A.ASSOCIATION_TYPE, A.LINK_OBJECT_TYPE, A.LINK_OBJECT_INT_REV_NO, A.LINK_OBJECT_VER_NO, A.DESCRIPTION,
    CASE WHEN D.INT_REV_NO = A.LINK_OBJECT_INT_REV_NO THEN 1 ELSE 0 END AS IS_LATEST, isnull(A.IS_DEFAULT, 0) AS IS_DEFAULT
FROM DOC_INFO_ASSO A LEFT JOIN FILE_INDEX F ON F.FILE_ID = A.FILE_ID LEFT JOIN DOC_INFO D ON D.IDOC_ID = A.LINK_OBJECT_ID AND A.LINK_OBJECT_TYPE = 0) ASSO WHERE ASSO.ASSO_ID = {0}
--#2081@CDocumentDelete DeleteAssoDocument: the origins the association's files were shared with are taken off them ({0} FILE_IDs, comma separated)
DELETE FROM FILE_ORIGIN WHERE FILE_ID IN ({0})
--#2077@CDocumentDelete DeleteAssoDocument: the replication requests of the association's files are removed ({0} FILE_IDs, comma separated)
DELETE FROM FILE_REPLICA WHERE FILE_ID IN ({0})
--#2001@CDocumentDelete DeleteAssoDocument: the file associations (FILE_INFO_ASSO, as AddAssoFile writes them) of the file of association {0} are removed
DELETE FROM FILE_INFO_ASSO WHERE FILE_ID IN (SELECT FILE_ID FROM DOC_INFO_ASSO WHERE ASSO_ID = {0} AND FILE_ID IS NOT NULL)
--#2002@CDocumentDelete DeleteAssoDocument: association {0} itself is removed, after the rows that name it
DELETE FROM DOC_INFO_ASSO WHERE ASSO_ID = {0}
--#13@CDocumentDelete DeleteAssoDocument: the document the association was made on, its revision and version
#13@CWorkflow.ProcessAssign
--#1@CWorkBreakdownStructure.ValidateAttachRelatedItem ValidateAttachRelatedItem DOCUMENT_GET_DOCUMENT_DETAILS_BY_ID: a document related to a task ({0} IDOC_ID; the caller keeps its number, sheet, genealogy node, client and vendor numbers, approval code and status)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
