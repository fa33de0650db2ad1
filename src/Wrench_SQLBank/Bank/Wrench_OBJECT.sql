--#401 ValidateManageXchangeObjectLink: whether the document a received object was taken in as exists ({0} IDOC_ID) at its internal revision ({1})
SELECT count(*) AS CNT FROM DOC_INFO WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
