--#1 DeleteRevisionMarkupFiles: the markup files of a deleted revision removed ({0} IDOC_ID, {1} INT_REV_NO)
DELETE FROM DOC_MARKUP_FILES WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#2 DeleteRevisionMarkups: the markups of a deleted revision removed ({0} IDOC_ID, {1} INT_REV_NO)
DELETE FROM DOC_MARKUPS WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
