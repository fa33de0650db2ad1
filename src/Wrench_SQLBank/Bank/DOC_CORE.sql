--#1 CorrespondenceGroupDetails: the thread rows of correspondence {0} with its document and source
SELECT * FROM (SELECT T.CORR_ID, T.PARENT_CORR_ID, T.GROUP_CORR_ID, T.GROUP_CAPTION, T.OBJECT_TYPE, T.OBJECT_ID, C.IDOC_ID, C.CORR_SOURCE FROM DOC_CORRESPONDENCE_DET T JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = T.CORR_ID) X WHERE CORR_ID = {0}
--#3 ParentGroupCorrespondenceDetails: the row of correspondence {0} in thread {1}, with its document
SELECT * FROM (SELECT T.CORR_ID, T.GROUP_CORR_ID, T.GROUP_CAPTION, T.OBJECT_TYPE, T.OBJECT_ID, C.IDOC_ID FROM DOC_CORRESPONDENCE_DET T JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = T.CORR_ID) X WHERE CORR_ID = {0} AND GROUP_CORR_ID = {1}
--#6 ValidateCorrespondenceLink: the links correspondence {0} already has (its parent in each thread)
SELECT CORR_ID, PARENT_CORR_ID, GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET WHERE CORR_ID = {0}
--#5 UpdateRevCorrespondence: correspondence {0} already in thread {2} now replies to {1}
UPDATE DOC_CORRESPONDENCE_DET SET PARENT_CORR_ID = {1} WHERE CORR_ID = {0} AND GROUP_CORR_ID = {2}
--#2 DeleteGroupCorrespondence: correspondence {0}, now a reply in thread {1}, leaves the thread it started alone
DELETE FROM DOC_CORRESPONDENCE_DET WHERE CORR_ID = {0} AND GROUP_CORR_ID <> {1} AND PARENT_CORR_ID = -1 AND GROUP_CORR_ID = {0}
--#4 UpdateParentCorrespondenceReferenceNumber: correspondence {0} refers to the number of the document of correspondence {1} it replies to
UPDATE DOC_CORRESPONDENCE SET PARENT_CORRESPONDENCE_REF_NUMBERS = (SELECT D.DOC_NO FROM DOC_CORRESPONDENCE P JOIN DOC_INFO D ON D.IDOC_ID = P.IDOC_ID WHERE P.CORR_ID = {1}) WHERE CORR_ID = {0}
--#7 DocumentInfo: document {0} (the caller keeps its version and revision)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
