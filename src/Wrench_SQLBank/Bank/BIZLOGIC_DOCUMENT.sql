--#36 the document or object that holds a document as an attachment ({0} IDOC_ID of the attachment)
SELECT * FROM DOC_INFO_ASSO WHERE DOC_ID_ASSO = {0}
--#234 the internal recipients of a document's correspondence, in their order ({0} IDOC_ID)
SELECT R.RECIPIENTS_TYPE, R.RECIPIENTS, R.READ_STATUS, C.IDOC_ID FROM CORRESPONDENCE_RECIPIENTS R JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = R.CORR_ID WHERE C.IDOC_ID = {0} ORDER BY R.SL_NO
--#233 the external recipients of a document's correspondence, in their order ({0} IDOC_ID)
SELECT R.RECIPIENTS_TYPE, R.RECIPIENTS FROM CORRESPONDENCE_EXT_RECIPIENTS R JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = R.CORR_ID WHERE C.IDOC_ID = {0} ORDER BY R.SL_NO
