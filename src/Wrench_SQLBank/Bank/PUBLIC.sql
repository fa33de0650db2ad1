--#2057@CTransmittal.RemoveTransmittal RemoveTransmittal: the header of transmittal {0} is removed, after the rows that name it
DELETE FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
