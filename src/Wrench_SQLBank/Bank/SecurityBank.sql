--#1 DeleteObjectSecurity: the rights given on one object to users and groups removed ({0} object type, {1} object id)
DELETE FROM OBJECT_USER_SECURITY WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1};
DELETE FROM OBJECT_GROUP_SECURITY WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
