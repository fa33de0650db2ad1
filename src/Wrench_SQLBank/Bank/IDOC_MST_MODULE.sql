--#24 ValidateAttachTransmittalDocs: the documents {0} (comma separated ids) with their projects
SELECT IDOC_ID, DOC_NO, ORDER_ID FROM DOC_INFO WHERE IDOC_ID IN ({0})
