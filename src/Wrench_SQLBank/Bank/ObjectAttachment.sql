--#30 the objects a document is attached to (parts), which keep it from being deleted ({0} IDOC_ID)
SELECT PART_ID AS OBJECT_ID, IDOC_ID, INT_REV_NO_DOC FROM PART_DOCUMENTS WHERE IDOC_ID = {0}
