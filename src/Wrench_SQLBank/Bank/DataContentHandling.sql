--#1 GetTransmittalCount: the transmittals other than {0} that carry reference number {1} (TRANS_COUNT)
SELECT COUNT(*) AS TRANS_COUNT FROM TRANSMITTAL_MST WHERE TRANS_ID <> {0} AND TRANS_REF_NO = '{1}'
