--#1 Revoke: document {0} as DOC_INFO keeps it (the caller keeps the status it had when made obsolete, its revision, version and number)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#1001 Revoke: document {1} updated as the caller's SET statement says ({0} set statement, {1} document id)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
