--#23 ValidateAttachTransmittalDocs: the documents already on transmittal {0}
SELECT IDOC_ID FROM TRANS_DOC_DET WHERE TRANS_ID = {0}
