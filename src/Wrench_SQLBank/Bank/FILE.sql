--#1 CHECK_FOR_UPLOAD_LIMIT_EXCEEDED: a row when a file of {0} bytes is larger than the system lets a user ({1} login name) upload (MAX_UPLOAD_FILE_SIZE in bytes, 0 for no limit)
SELECT MAX_UPLOAD_FILE_SIZE FROM SYS_CONFIG WHERE MAX_UPLOAD_FILE_SIZE > 0 AND {0} > MAX_UPLOAD_FILE_SIZE AND '{1}' <> ''
