--#1 MarkBundleDocDeleted: the document's rows in bundles marked deleted ({0} IDOC_ID)
UPDATE BUNDLE_DOC_DET SET IS_DELETED = 1 WHERE IDOC_ID = {0}
