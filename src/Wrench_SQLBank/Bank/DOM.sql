--#12 GetDocDataByIdocIds: documents of a list ({0} IDOC_IDs, comma separated)
SELECT D.*, O.ORDER_NO, O.ORDER_DESCRIPTION FROM DOC_INFO D LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = D.ORDER_ID WHERE D.IDOC_ID IN ({0})
--#12@CDocument.76 CollectInfoForDocumentModificationMailBulk (GetDocDataByIdocIds): the documents {0} at their latest revision (no revision change is kept, REVISION_CHANGE 0)
SELECT IDOC_ID, INT_REV_NO, DOC_NO, 0 AS REVISION_CHANGE FROM DOC_INFO WHERE IDOC_ID IN ({0})
