--#1 a project ({0} ORDER_ID): its record, as the callers read its number, description, rates and settings
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#276 DraftTender: the tender internal distribution list of project {0}, which a new tender of it takes over
SELECT L.ORDER_ID, L.USER_ID FROM ORDER_TENDER_INT_DISTRIBUTION_LIST L WHERE L.ORDER_ID = {0}
--#2@CDocument.89 GetRevisionInfo S_REV_SERIES_BY_ORDER_ID: the documents' revision series of project {0} (as DOC_REV_SERIES_ID and REV_SERIES_ID)
SELECT * FROM (SELECT ORDER_ID, DOC_REV_SERIES_ID, DOC_REV_SERIES_ID AS REV_SERIES_ID FROM ORDER_MASTER) X WHERE ORDER_ID = {0}
--#1@CDocument.89 GetRevisionInfo S_LCS_ORDER_BY_LCS_ID_ORDER_ID: the revision series project {1} gives life-cycle status {0}
SELECT * FROM (SELECT O.ORDER_ID, L.STATUS_ID, O.REV_SERIES_ID, O.USE_EXISTING_REV_SERIES AS USE_EXT_REV_SERIES FROM ORDER_LCS O JOIN LIFECYCLE_STATUS_MASTER L ON L.STATUS_CODE = O.STATUS_CODE) X WHERE STATUS_ID = {0} AND ORDER_ID = {1}
