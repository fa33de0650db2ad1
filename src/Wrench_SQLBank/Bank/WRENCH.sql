--#1 SEC_USER: the drive (Windows) access an internal user holds on an object ({0} object id, {1} object type, {2} login name, {3} permission type 2 internal)
SELECT OBJECT_ID, OBJECT_TYPE, USER_NAME, PERMISSION_TYPE FROM WINDOWS_ACCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND USER_NAME = '{2}' AND PERMISSION_TYPE = {3}
--#2 DEL_PERMISSIONS: drops the drive (Windows) access of an internal user on an object (parameters as #1)
DELETE FROM WINDOWS_ACCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND USER_NAME = '{2}' AND PERMISSION_TYPE = {3}
--#3 SEC_EXTERNAL: the drive (Windows) access an external contact holds on an object ({0} object id, {1} object type, {2} e-mail address id, {3} permission type 1 external)
SELECT OBJECT_ID, OBJECT_TYPE, USER_NAME, PERMISSION_TYPE FROM WINDOWS_ACCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND USER_NAME = '{2}' AND PERMISSION_TYPE = {3}
--#4 DEL_EXTERNAL: drops the drive (Windows) access of an external contact on an object (parameters as #3)
DELETE FROM WINDOWS_ACCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND USER_NAME = '{2}' AND PERMISSION_TYPE = {3}
