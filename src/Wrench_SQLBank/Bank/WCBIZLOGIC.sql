--#2010 DetachPackageDocs: document {1} taken off package {0} (PACKAGE_DOC_DET), after #2011
DELETE FROM PACKAGE_DOC_DET WHERE PACKAGE_ID = {0} AND IDOC_ID = {1}
--#2011 DetachPackageDocs: the rows that name document {1} in package {0} beyond PACKAGE_DOC_DET: no further table keeps them, removes nothing
SELECT {0}::integer AS PACKAGE_ID, {1}::integer AS IDOC_ID WHERE false
