--#78 ValidateObsoleteRevision: the revisions of document {0} already obsoleted in its revision history (a document's revision is obsoleted once)
SELECT IDOC_ID, INT_REV_NO, USER_REV_NO_VALUE FROM DOC_LCS_HISTORY WHERE IDOC_ID = {0} AND OBSOLETED_ON IS NOT NULL
