--#1 GET_TRANSMITTAL_DATA: the header of transmittal {0}
SELECT * FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#4 the distribution option files of transmittal {0}
SELECT DOC_TYPE, IDOC_ID, FILE_ID, IS_CHECKED, REMARKS FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES WHERE TRANS_ID = {0}
--#6 the distribution options (document types) of transmittal {0}
SELECT DOC_TYPE, NEED_REF_DOC FROM DISTRIBUTION_OPTION_TRANSMITTAL WHERE TRANS_ID = {0}
--#7 ValidateTransmittalProperties (ZENDAVO_SQL_GET_TRANSMITTALS_USER_COUNT): how many of the recipients named ({0}, a list of quoted login names) are recipients of transmittal {1}, whose rows an update changes or removes
SELECT COUNT(*) AS USER_COUNT FROM TRANS_TO_CC_DL_DET WHERE TRANS_ID = {1} AND USER_ID IN ({0})
--#3 ValidateTransmittalProperties (ZENDAVO_SQL_GET_FILES_COUNT_REMOVE): how many of the files to take off ({0}, a list of file ids) are attached to transmittal {1}
SELECT COUNT(*) AS FILE_COUNT FROM TRANSMITTAL_ATTACHMENT WHERE TRANS_ID = {1} AND FILE_ID IN ({0})
