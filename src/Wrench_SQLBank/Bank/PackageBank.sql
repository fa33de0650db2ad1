--#1 MARK_DELETED_SUPERSEDED_BY: a deleted revision taken out of the packages that hold it ({0} IDOC_ID, {1} INT_REV_NO)
DELETE FROM PACKAGE_DOC_DET WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
