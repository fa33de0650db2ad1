--#1 GetCorrespondenceTasksByDocument: the tasks the document's correspondence is attached to through the document ({0} IDOC_ID)
SELECT O.TASK_ID, C.CORR_ID FROM DOC_CORRESPONDENCE C JOIN WBS_OBJECTS O ON O.OBJECT_TYPE = 0 AND O.OBJECT_ID = C.IDOC_ID WHERE C.IDOC_ID = {0}
--#2 MarkCorrespondenceDocDeleted: the document's correspondence marked deleted ({0} IDOC_ID)
UPDATE DOC_CORRESPONDENCE SET IS_DELETED = 1 WHERE IDOC_ID = {0}
--#3 UpdateCorrespondenceDocLatestInfo: the latest-revision record of a correspondence's deleted revision marked deleted ({0} IDOC_ID, {1} INT_REV_NO)
UPDATE DOC_LATEST_INFO SET IS_DELETED = 1 WHERE IDOC_ID = {0} AND INT_REV_NO = {1} AND IDOC_ID IN (SELECT IDOC_ID FROM DOC_CORRESPONDENCE)
