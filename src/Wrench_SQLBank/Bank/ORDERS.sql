--#1013 changes a project system ({0} the SET list, {1} ORD_SYS_ID)
UPDATE ORDER_SYSTEM SET {0} WHERE ORD_SYS_ID = {1}
--#2045 drops the resources of a project system ({0} ORD_SYS_ID)
DELETE FROM ORDER_SYSTEM_RESOURCES WHERE ORD_SYS_ID = {0}
--#2046 drops the vendors of a project system ({0} ORD_SYS_ID)
DELETE FROM ORDER_SYSTEM_VENDORS WHERE ORD_SYS_ID = {0}
--#2042 drops a project system ({0} ORD_SYS_ID)
DELETE FROM ORDER_SYSTEM WHERE ORD_SYS_ID = {0}
--#2060 drops a resource of a project system ({0} ORD_SYS_ID, {1} USER_GROUP_ID, {2} login name, quotes doubled)
DELETE FROM ORDER_SYSTEM_RESOURCES WHERE ORD_SYS_ID = {0} AND USER_GROUP_ID = {1} AND LOGIN_NAME = '{2}'
--#2061 drops a vendor of a project system ({0} ORD_SYS_ID, {1} vendor code, quotes doubled)
DELETE FROM ORDER_SYSTEM_VENDORS WHERE ORD_SYS_ID = {0} AND VENDOR_CODE = '{1}'
--#25@CProjects.47 how many of the given project types exist ({0} ORDER_TYPE_IDs, comma separated)
SELECT COUNT(*) AS "COUNT" FROM PROJECT_TYPES WHERE ORDER_TYPE_ID IN ({0})
