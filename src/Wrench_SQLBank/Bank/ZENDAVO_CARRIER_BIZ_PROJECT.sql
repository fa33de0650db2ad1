--#1 ValidateTransmittalProperties: the transmittal types set up for project {0}, all of them when {1} is 0, else those of group {1}
SELECT TRANS_TYPE_CODE, NUM_TEMPLATE_ID, IS_OVERRIDE_DISTRIBUTION_OPTION, IS_LCS_MANDATORY FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0} AND ({1} = 0 OR GROUP_CODE = {1})
--#2 ValidateTransmittalProperties: the distribution options (document types) that transmittal type {1} has in project {0}
SELECT DOC_TYPE, NEED_REF_DOC FROM ORDER_TRANS_DISTRIBUTION_OPTION WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}'
--#3 ValidateTransmittalProperties: the transmittal types of project {0} linked to a user group ({1} the comparison, {2} the user's primary group)
SELECT TRANS_TYPE_CODE FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0} AND GROUP_CODE {1} {2}
