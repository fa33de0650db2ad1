--#318 the file types restricted for an object type, object and sub-type ({0} object type, {1} object id, {2} sub-type), with the system-wide ones
SELECT FILE_TYPE, IS_MODULE_RESTRICTION_EXIST FROM RESTRICTED_FILE_TYPES
WHERE (OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND OBJECT_SUB_TYPE = {2}) OR OBJECT_TYPE IS NULL
--#319 the file types restricted throughout the system
SELECT FILE_TYPE, IS_MODULE_RESTRICTION_EXIST FROM RESTRICTED_FILE_TYPES WHERE OBJECT_TYPE IS NULL
