--#2001 DeletePackage: the header of package {0} (PACKAGE_HDR), taken last, after the rows that name it
DELETE FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}::integer
--#2002 DeletePackage: a package's rows in no table the code shows beyond those of #2003-#2007 ({0} PACKAGE_ID): removes nothing
SELECT {0}::integer AS PACKAGE_ID WHERE false
--#2003 DeletePackage: the users and reviewers of package {0}, every version (PACKAGE_USERS_HISTORY)
DELETE FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0}::integer
--#2004 DeletePackage: the documents of package {0}, every version (PACKAGE_DOC_DET)
DELETE FROM PACKAGE_DOC_DET WHERE PACKAGE_ID = {0}::integer
--#2005 DeletePackage: as #2002, no further table names a package ({0} PACKAGE_ID): removes nothing
SELECT {0}::integer AS PACKAGE_ID WHERE false
--#2006 DeletePackage: the operation log of package {0} (PACKAGE_OPERATION_LOG)
DELETE FROM PACKAGE_OPERATION_LOG WHERE PACKAGE_ID = {0}::integer
--#2007 DeletePackage: the transmittal users of package {0} (PACKAGE_TRANS_USERS)
DELETE FROM PACKAGE_TRANS_USERS WHERE PACKAGE_ID = {0}::integer
