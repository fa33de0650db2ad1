--#302 the confidentiality and project of a document ({0} document id)
SELECT IDOC_ID, IS_CONFIDENTIAL, ORDER_ID FROM DOC_INFO WHERE IDOC_ID = {0}
