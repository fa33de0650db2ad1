--#2057@CTransmittal.7 RemoveTransmittal: the header of transmittal {0} is removed, after the rows that name it
DELETE FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
