--#254 ValidateTransmittalDocs: the documents {0} (comma separated ids) with their numbers and lifecycle states
SELECT IDOC_ID, DOC_NO, LCS_CODE FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#1 ValidateTransmittalDocs: the status, project, number, check-out, version and revisions of document {0}
SELECT * FROM (SELECT D.IDOC_ID, D.DOC_STATUS, D.ORDER_ID, D.DOC_NO, F.IS_CHECKEDOUT, D.VERSION_NO, D.REV_NO_VALUE, D.USER_REV_NO_VALUE FROM DOC_INFO D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID) DOC WHERE IDOC_ID = {0}
--#80@CTransmittal.ValidateTransmittalDocs ValidateTransmittalDocs: lifecycle status {0} of the transmittal, narrowed by the caller to its revision series and type (REV_SERIES_ID, STATUS_TYPE)
SELECT * FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_CODE = '{0}'
