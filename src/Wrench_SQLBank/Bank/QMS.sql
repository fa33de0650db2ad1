--#13 Release (UPDATE_RELEASE_ATTRIBUTE): transmittal {1} takes the SET list {0}
UPDATE TRANSMITTAL_MST SET {0} WHERE TRANS_ID = {1}
--#5 Release (GET_RELEASE_TRANS_HDR_BY_TRANS_ID): the header of transmittal {0}, narrowed by the caller to the fields it reads (TRANS_HDR)
SELECT * FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#9 Release (GET_TR_DTLS_FOR_RELEASE_LEGACY_P): the documents of transmittal {0} holding current and older revisions (TRANSMIT_OLD_REVISION 2), with the number, status, user revision and dates the transmittal keeps for each, its internal approval status as TRANS_INT_APPR_STATUS_CODE (TRANS_DOCS)
SELECT D.*, D.INT_APPR_STATUS_CODE AS TRANS_INT_APPR_STATUS_CODE FROM TRANS_DOC_DET D WHERE D.TRANS_ID = {0} ORDER BY D.DOC_NO
