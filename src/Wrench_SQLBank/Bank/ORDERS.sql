--#292@CProjects.8 how many tasks of the project are planned on the roles already ({0} GROUP_ID list, {1} ORDER_ID; COUNT is read)
SELECT count(*) AS "COUNT" FROM WBS_TASK_GROUP_BOOKING B JOIN WBS_DETAILS D ON D.TASK_ID = B.TASK_ID JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE B.GROUP_ID IN ({0}) AND H.ORDER_ID = {1}
--#293@CProjects.8 the role costs of a project ({0} ORDER_GROUP_ID list)
SELECT * FROM ORDER_GROUP WHERE ORDER_GROUP_ID IN ({0})
--#2167@CProjects.8 removes a role cost of a project ({0} ORDER_GROUP_ID)
DELETE FROM ORDER_GROUP WHERE ORDER_GROUP_ID = {0}
--#1052@CProjects.8 changes a role cost of a project ({0} SET list, {1} ORDER_GROUP_ID)
UPDATE ORDER_GROUP SET {0} WHERE ORDER_GROUP_ID = {1}
