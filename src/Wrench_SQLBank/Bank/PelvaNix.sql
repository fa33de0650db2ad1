--#1001 updates a document's current record ({0} set statement, {1} IDOC_ID)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
--#1017 updates an older revision of a document ({0} set statement, {1} IDOC_ID, {2} INT_REV_NO)
UPDATE DOC_INFO_REV SET {0} WHERE IDOC_ID = {1} AND INT_REV_NO = {2}
--#1007 updates a file ({0} set statement, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#1004 updates the correspondence of a document ({0} set statement, {1} IDOC_ID)
UPDATE DOC_CORRESPONDENCE SET {0} WHERE IDOC_ID = {1}
--#1033 the correspondence of a document takes the document's description as its subject ({0} IDOC_ID)
UPDATE DOC_CORRESPONDENCE C SET MAIL_SUBJECT = D.DOC_DESCRIPTION FROM DOC_INFO D WHERE D.IDOC_ID = C.IDOC_ID AND C.IDOC_ID = {0}
--#1009 the document's title where it is attached to documents and other objects ({0} set statement of DESCRIPTION, {1} IDOC_ID of the attached document)
UPDATE DOC_INFO_ASSO SET {0} WHERE DOC_ID_ASSO = {1}
--#257 the outside addresses a document's correspondence was sent to that are not yet in the login's address book ({0} CORR_ID, {1} login name)
SELECT R.RECIPIENTS AS EMAIL_ADDRESS FROM CORRESPONDENCE_EXT_RECIPIENTS R WHERE R.CORR_ID = {0}::numeric AND R.RECIPIENTS IS NOT NULL
AND NOT EXISTS (SELECT 1 FROM EMAIL_ADDRESS_BOOK_MST B WHERE upper(B.EMAIL_ADDRESS) = upper(R.RECIPIENTS) AND B.OBJECT_ID = {1}::text)
--#407 where a correspondence came from ({0} CORR_ID)
SELECT CORR_ID, IDOC_ID, CORR_SOURCE FROM DOC_CORRESPONDENCE WHERE CORR_ID = {0}
