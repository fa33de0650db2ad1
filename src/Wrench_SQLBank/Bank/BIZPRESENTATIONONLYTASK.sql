--#5 ValidateUpdateTaskResource, ValidateRemoveTaskResource: a task with its WBS, project and status ({0} TASK_ID; WBS_ID, ORDER_ID and TASK_STATUS read; a task in no WBS is refused with 88)
SELECT * FROM (SELECT D.TASK_ID, D.WBS_ID, H.ORDER_ID, D.STATUS AS TASK_STATUS FROM WBS_DETAILS D LEFT JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID) T WHERE T.TASK_ID = {0}::int
