--#83@CDocument.ValidateRelease ValidateRelease: the transmittals not yet released (TRANS_STATUS 0) that carry document {0}; any row holds its release back
SELECT M.TRANS_ID, M.TRANS_REF_NO FROM TRANS_DOC_DET D JOIN TRANSMITTAL_MST M ON M.TRANS_ID = D.TRANS_ID WHERE D.IDOC_ID = {0} AND M.TRANS_STATUS = 0
