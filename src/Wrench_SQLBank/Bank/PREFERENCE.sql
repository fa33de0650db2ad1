--#95@CTransmittal.ValidateTransmittalDocs ValidateTransmittalDocs: the revision series set for lifecycle status {0} in project {1} (ORDER_LCS), narrowed by the caller to REV_SERIES_ID
SELECT * FROM ORDER_LCS WHERE STATUS_CODE = '{0}' AND ORDER_ID = {1}
