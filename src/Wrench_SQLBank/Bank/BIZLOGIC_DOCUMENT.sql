--#36 the document or object that holds a document as an attachment ({0} IDOC_ID of the attachment)
SELECT * FROM DOC_INFO_ASSO WHERE DOC_ID_ASSO = {0}
