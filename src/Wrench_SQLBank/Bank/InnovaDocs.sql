--#3@CTransmittal.Release Release (GET_USER_REV_SERIES_INFORMATION): the user revision document {0} carries, its series, index and value, which the transmittal's row of it takes
SELECT USER_REV_SERIES_ID, USER_REV_NO_INDEX, USER_REV_NO_VALUE FROM DOC_INFO WHERE IDOC_ID = {0}
