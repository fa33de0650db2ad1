--#4 ValidateTransmittalDocs: the category, project, lifecycle state and type of transmittal {0}
SELECT TRANS_CATEGORY, PROJECT_ID, LCS_CODE, TRANS_TYPE_CODE FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#17 ValidateTransmittalDocs: whether transmittal type {0} of project {1} takes only documents in the transmittal's lifecycle state, or in one state together
SELECT ALLOW_DOC_WITH_TRANS_LCS, ALLOW_DOC_WITH_SAME_LCS FROM ORDER_TRANSMITTAL_TYPES WHERE TRANS_TYPE_CODE = '{0}' AND ORDER_ID = {1}
--#29 ValidateTransmittalDocs: the documents already on transmittal {0}
SELECT IDOC_ID FROM TRANS_DOC_DET WHERE TRANS_ID = {0}
