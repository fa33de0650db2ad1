--#8 ValidateAddOrderTransTypeDistributionList: how many of the transmittal type codes {0} (a quoted comma list) project {1} has set up
SELECT count(DISTINCT TRANS_TYPE_CODE) AS COUNT FROM ORDER_TRANSMITTAL_TYPES WHERE TRANS_TYPE_CODE IN ({0}) AND ORDER_ID = {1}
