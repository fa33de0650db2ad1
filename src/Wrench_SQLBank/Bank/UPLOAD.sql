--#2022@CTransmittal.RemoveTransmittal RemoveTransmittal: the uploads kept for an object ({0} object type, {1} object id: a transmittal removed) are removed
DELETE FROM UPLOAD_DETAILS WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
