--#118 AutoLinkDocument: the document that already has number {0} and sheet {1} (the task is linked to it)
SELECT IDOC_ID, INT_REV_NO, DOC_NO, SHEET_NO, ORDER_ID, GENO_KEY FROM DOC_INFO WHERE DOC_NO = '{0}' AND SHEET_NO = '{1}'
