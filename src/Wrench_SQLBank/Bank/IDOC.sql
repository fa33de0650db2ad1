--#1 AttachPackageDocs (CPackage.GetSchemaUpdatePackage): document {0} as DOC_INFO keeps it, narrowed by the caller to INT_REV_NO, VERSION_NO
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
