--#4 AutoLinkDocument: the document details kept on task {0} for the document registered for it
SELECT TASK_ID, AREACODE_ID, SYSTEM_ID, CLIENT_DOC_NO, VENDOR_DOC_NO, APR_REQ_CODE, ORGIN_NAME_CODE, DOC_ORGIN_CODE FROM WBS_DETAILS WHERE TASK_ID = {0}
