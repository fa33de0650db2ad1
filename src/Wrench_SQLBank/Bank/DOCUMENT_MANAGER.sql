--#366 ValidateCreateLiveCommentSession: the files of a new session already in an open session ({0} FILE_IDs, {1} their IDOC_IDs, comma separated)
SELECT F.SESSION_ID, F.FILE_ID FROM LIVE_COMMENT_SESSION_FILES F INNER JOIN LIVE_COMMENT_SESSION S ON S.SESSION_ID = F.SESSION_ID
WHERE S.SESSION_STATUS = 1 AND F.FILE_ID IN ({0}) AND F.RELATED_IDOC_ID IN ({1})
--#204 CheckCommentManageSecurity: the document {0} whose comments are managed (its status, genealogy key and creator)
SELECT IDOC_ID, DOC_STATUS, GENO_KEY, CREATED_BY FROM DOC_INFO WHERE IDOC_ID = {0}
