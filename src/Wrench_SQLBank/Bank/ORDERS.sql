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
--#25@CProjects.ValidateManageProjectTypes how many of the given project types exist ({0} ORDER_TYPE_IDs, comma separated)
SELECT COUNT(*) AS "COUNT" FROM ORDER_TYPE_MSTR WHERE ORDER_TYPE_ID IN ({0})
--#292@CProjects.ManageRoleCost how many tasks of the project are planned on the roles already ({0} GROUP_ID list, {1} ORDER_ID; COUNT is read)
SELECT count(*) AS "COUNT" FROM WBS_TASK_GROUP_BOOKING B JOIN WBS_DETAILS D ON D.TASK_ID = B.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE B.GROUP_ID IN ({0}) AND H.ORDER_ID = {1}
--#293@CProjects.ManageRoleCost the role costs of a project ({0} ORDER_GROUP_ID list)
SELECT * FROM ORDER_GROUP WHERE ORDER_GROUP_ID IN ({0})
--#2167@CProjects.ManageRoleCost removes a role cost of a project ({0} ORDER_GROUP_ID)
DELETE FROM ORDER_GROUP WHERE ORDER_GROUP_ID = {0}
--#1052@CProjects.ManageRoleCost changes a role cost of a project ({0} SET list, {1} ORDER_GROUP_ID)
UPDATE ORDER_GROUP SET {0} WHERE ORDER_GROUP_ID = {1}
--#1 the order properties of project {0}; callers keep the fields they need with FilterFields
SELECT OM.* FROM ORDER_MASTER OM WHERE OM.ORDER_ID = {0}
--#2@CProjects.ManageProjectReference ValidateManageProjectReference (ORDER_SELECTCOUNTBYIDS): how many of the projects {0} (a comma list of ORDER_IDs) exist, as COUNT
SELECT COUNT(*) AS "COUNT" FROM ORDER_MASTER WHERE ORDER_ID IN ({0})
