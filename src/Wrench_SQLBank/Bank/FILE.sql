--#1 CHECK_FOR_UPLOAD_LIMIT_EXCEEDED: a row when a file of {0} bytes is larger than the system lets a user ({1} login name) upload (MAX_UPLOAD_FILE_SIZE in bytes, 0 for no limit)
SELECT MAX_UPLOAD_FILE_SIZE FROM SYS_CONFIG WHERE MAX_UPLOAD_FILE_SIZE > 0 AND {0} > MAX_UPLOAD_FILE_SIZE AND '{1}' <> ''
--#2 GET_FILE_INFO: a file with its upload status and vault path, and how this server reaches its vault ({0} FILE_ID, {1} SERVER_ID)
SELECT F.FILE_ID, F.UPLOAD_STATUS, F.VAULT_PATH, S.IS_VAULT_IN_DIFF_DOMAIN, S.VAULT_USER_NAME, S.VAULT_PASSWORD FROM FILE_INDEX F LEFT JOIN SERVER_MST S ON S.SERVER_ID = {1} WHERE F.FILE_ID = {0}
--#3 UPDATE_FILE_INDEX: a file's row set as the caller's SET statement says ({0} the SET list, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
