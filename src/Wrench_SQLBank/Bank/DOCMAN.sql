--#15@CTransmittal.UpdateTransmittalDocs UpdateTransmittalDocs: the older revision {1} of document {0} (DOC_INFO_REV, as the revision writes it), its status, number, version and description
SELECT IDOC_ID, INT_REV_NO, DOC_STATUS, DOC_NO, VERSION_NO, DOC_DESCRIPTION FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#1@CDocument.ObsoleteRevision ObsoleteRevision GetDLPatterns: the transmittals that carry revision {1} (user revision {2}) of document {0}, named in the obsolete remarks
SELECT DISTINCT M.TRANS_REF_NO FROM TRANS_DOC_DET D JOIN TRANSMITTAL_MST M ON M.TRANS_ID = D.TRANS_ID WHERE D.IDOC_ID = {0} AND D.INT_REV_NO = {1} AND isnull(D.USER_REV_NO_VALUE, '') = '{2}'
