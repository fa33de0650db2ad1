--#1@CPart.7 AttachDocument: the latest revision of a document ({0}) attached to a part
SELECT IDOC_ID, INT_REV_NO, DOC_NO, SHEET_NO FROM DOC_INFO WHERE IDOC_ID = {0}
