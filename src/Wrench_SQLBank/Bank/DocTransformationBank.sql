--#11 GetDocumentDetails: a document's current record with its file's name ({0} IDOC_ID)
SELECT D.*, F.ORIGINAL_F_NAME FROM DOC_INFO D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.IDOC_ID = {0} AND D.IS_DELETED = 0
--#13 GetFilesByDocumentId: every file of a document, current, revised and versioned, removed after the delete ({0} IDOC_ID)
SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0} AND FILE_ID IS NOT NULL UNION SELECT FILE_ID FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND FILE_ID IS NOT NULL UNION SELECT FILE_ID FROM DOC_INFO_VER WHERE IDOC_ID = {0} AND FILE_ID IS NOT NULL
--#36 MarkReviseDocDeleted: a document's revisions marked deleted, one ({1} INT_REV_NO) or all ({1} -1) ({0} IDOC_ID)
UPDATE DOC_INFO_REV SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND ({1} = -1 OR INT_REV_NO = {1})
--#18 MarkDocDeleted: the document marked deleted ({0} IDOC_ID)
UPDATE DOC_INFO SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#42 UpdateDocFileDeleted: the document's current file marked deleted ({0} IDOC_ID)
UPDATE FILE_INDEX SET IS_DELETED = 1 WHERE FILE_ID IN (SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0})
--#8 EditCorrespondenceDocClearFlags: the document's correspondence no longer awaits a reply nor is tracked ({0} IDOC_ID)
UPDATE DOC_CORRESPONDENCE SET REPLY_REQUIRED = 0, TRACK_MAIL = 0 WHERE IDOC_ID = {0}
--#7 EditCorrespondenceDocClearDXMLFlags: the DXML rows of the document's correspondence marked deleted ({0} IDOC_ID)
UPDATE DOC_DXML SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND IDOC_ID IN (SELECT IDOC_ID FROM DOC_CORRESPONDENCE)
--#41 UpdateDocDeletedBy: who deleted the document and when ({0} IDOC_ID, {1} user id, {2} date)
UPDATE DOC_INFO SET DELETED_BY = {1}, DELETED_ON = '{2}' WHERE IDOC_ID = {0}
--#1 DocFileMarkDeleted: the document's file versions marked deleted ({0} IDOC_ID)
UPDATE DOC_INFO_VER SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#3 DocInfoRomMarkDeleted: the document's ROM rows marked deleted ({0} IDOC_ID)
UPDATE DOC_INFO_ROM SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#6 DocMarkupFileMarkDeleted: the markup files of the document marked deleted ({0} IDOC_ID)
UPDATE DOC_MARKUP_FILES SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#32 MarkDxmlsAsDeleted: the document's DXMLs marked deleted ({0} IDOC_ID)
UPDATE DOC_DXML SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#34 MarkProcessAndLogsAsDeleted: the document's operation log marked deleted ({0} IDOC_ID)
UPDATE DOC_OPERATION_LOG SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#38 MarkTransmittalAndTransmittalDocAsDeleted: the document's rows in transmittals marked deleted ({0} IDOC_ID)
UPDATE TRANS_DOC_DET SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#27 MarkDocRelatedLinksAsDeleted: the document's links to other documents (both ways) marked deleted ({0} IDOC_ID)
UPDATE DOC_INFO_LINKS SET IS_DELETED = 1 WHERE IDOC_ID = {0} OR X_IDOC_ID = {0}
--#16 MarkDocCommentsAsDeleted: the document's comments marked deleted ({0} IDOC_ID)
UPDATE DOCUMENT_COMMENTING SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#19 MarkDocDistributionAsDeleted: the document's distribution marked deleted ({0} IDOC_ID)
UPDATE DOC_DISTRIBUTION SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#29 MarkDocReviewAsDeleted: the document's reviews marked deleted ({0} IDOC_ID)
UPDATE DOC_REVIEW SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#30 MarkDocSubscriptionAsDeleted: the subscriptions to the document marked deleted ({0} IDOC_ID)
UPDATE DOC_SUBSCRIPTIONS SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#21 MarkDocFavouritesAsDeleted: the document in users' favourites marked deleted ({0} IDOC_ID)
UPDATE DOC_FAVOURITES SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#22 MarkDocHistoryAsDeleted: the document's life-cycle history marked deleted ({0} IDOC_ID)
UPDATE DOC_LCS_HISTORY SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#15 MarkDocAttributesAsDeleted: the document's attributes marked deleted ({0} IDOC_ID)
UPDATE DOC_ATTRIBUTES SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#31 MarkDocTagsAsDeleted: the document's tags marked deleted ({0} IDOC_ID)
UPDATE DOC_TAGS SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#24 MarkDocNotesAsDeleted: the document's notes marked deleted ({0} IDOC_ID)
UPDATE DOC_NOTES SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#25 MarkDocPackageLinksAsDeleted: the document taken out of the packages that hold it ({0} IDOC_ID)
DELETE FROM PACKAGE_DOC_DET WHERE IDOC_ID = {0}
--#26 MarkDocRelatedItemsDeleted: the document taken out of the tasks that follow it (WBS_OBJECTS keeps a document as object type 0) ({0} IDOC_ID)
DELETE FROM WBS_OBJECTS WHERE OBJECT_TYPE = 0 AND OBJECT_ID = {0}
--#23 MarkDocLatestInfoDeleted: the document's latest-revision record marked deleted ({0} IDOC_ID)
UPDATE DOC_LATEST_INFO SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#12 GetDocumentLinks: the associations made on the document (LINK_OBJECT_ID is its IDOC_ID, Objects.DOCUMENT 0) ({0} IDOC_ID)
SELECT DISTINCT LINK_OBJECT_ID FROM DOC_INFO_ASSO WHERE LINK_OBJECT_TYPE = 0 AND LINK_OBJECT_ID = {0}
--#40 RemoveDocumentLinkObject: the associations made on a document removed ({0} LINK_OBJECT_ID)
DELETE FROM DOC_INFO_ASSO WHERE LINK_OBJECT_TYPE = 0 AND LINK_OBJECT_ID = {0}
--#14 GetTaskByDocumentId: the tasks that follow the document, as OBJECT_ID with Objects.TASK (605) ({0} IDOC_ID)
SELECT TASK_ID AS OBJECT_ID, 605 AS OBJECT_TYPE FROM WBS_OBJECTS WHERE OBJECT_TYPE = 0 AND OBJECT_ID = {0}
--#43 UpdateDocFileReviseDeleted: the file of a deleted old revision marked deleted, unless a record not deleted still uses it ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE FILE_INDEX SET IS_DELETED = 1 WHERE FILE_ID IN (SELECT FILE_ID FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND INT_REV_NO = {1}) AND FILE_ID NOT IN (SELECT U.FILE_ID FROM (SELECT FILE_ID FROM DOC_INFO WHERE IS_DELETED = 0 UNION SELECT FILE_ID FROM DOC_INFO_REV WHERE IS_DELETED = 0 UNION SELECT FILE_ID FROM DOC_INFO_VER WHERE IS_DELETED = 0) U WHERE U.FILE_ID IS NOT NULL)
--#10 EditCorrespondenceDocSetFlags: the correspondence's reply and tracking flags are the current revision's: cleared only when the revision deleted is the current one, an old revision leaves them ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_CORRESPONDENCE SET REPLY_REQUIRED = 0, TRACK_MAIL = 0 WHERE IDOC_ID = {0} AND {1} IN (SELECT INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0})
--#9 EditCorrespondenceDocSetDXMLFlags: the DXML rows of the correspondence's revision marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_DXML SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1} AND IDOC_ID IN (SELECT IDOC_ID FROM DOC_CORRESPONDENCE)
--#2 DocFileMarkFlags: the revision's file versions marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_INFO_VER SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#4 DocInfoRomMarkFlags: the revision's ROM rows marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_INFO_ROM SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#5 DocMarkuPfileMarkFlags: the revision's markup files marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_MARKUP_FILES SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#33 MarkDxmlsasDeleted_s: the revision's DXMLs marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_DXML SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#35 MarkProcessAndLogsAsDeleted_s: the revision's operation log marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_OPERATION_LOG SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#39 MarkTransmittalAndTransmittalDocAsDeleted_s: the revision's rows in transmittals marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE TRANS_DOC_DET SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#28 MarkDocRelatedLinksAsDeleted_s: the revision's links to other documents (both ways) marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_INFO_LINKS SET IS_DELETED = 1 WHERE (IDOC_ID = {0} AND INT_REV_NO = {1}) OR (X_IDOC_ID = {0} AND X_INT_REV_NO = {1})
--#17 MarkDocCommentsAsDeleted_s: the revision's comments marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOCUMENT_COMMENTING SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#20 MarkDocDistributionAsDeleted_s: the revision's distribution marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_DISTRIBUTION SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#37 MarkRevisionRelatedItemsDeleted_s: tasks follow the document's current revision (WBS_OBJECTS, object type 0): taken out only when the revision deleted is the current one, an old revision leaves them ({0} IDOC_ID, {1} INT_REV_NO)
DELETE FROM WBS_OBJECTS WHERE OBJECT_TYPE = 0 AND OBJECT_ID = {0} AND {1} IN (SELECT INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0})
--#44 ValidateItemInFileForDeleteDocument: how many records not deleted (current, revisions, versions) still use a file ({0} FILE_ID)
SELECT count(*) AS CNT FROM (SELECT FILE_ID FROM DOC_INFO WHERE FILE_ID = {0} AND IS_DELETED = 0 UNION ALL SELECT FILE_ID FROM DOC_INFO_REV WHERE FILE_ID = {0} AND IS_DELETED = 0 UNION ALL SELECT FILE_ID FROM DOC_INFO_VER WHERE FILE_ID = {0} AND IS_DELETED = 0) F
