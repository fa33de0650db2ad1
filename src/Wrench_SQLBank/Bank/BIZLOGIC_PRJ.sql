--#1 GetIDOCDetailsByID (ValidateAttachPackageDocs, as DocProfile): document {0} with its status, project and number (DOC_STATUS, ORDER_ID, OBJECT_NUMBER)
SELECT * FROM (SELECT IDOC_ID, DOC_STATUS, ORDER_ID, DOC_NO AS OBJECT_NUMBER FROM DOC_INFO) D WHERE D.IDOC_ID = {0}
