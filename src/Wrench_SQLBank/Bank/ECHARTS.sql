--#2@CDefectManagement.ValidateCreateNCR GETCOUNTOFTASKBASEDONNCRHEADERS (ValidateCreateNCR): how many of the tasks {1} (an id, or ids comma separated) are tasks of the WBSs of order {0} (CNT); {2} the caller's mode, 1 for the NCR's parent task, 0 for its tasks, which both count so
SELECT COUNT(*) AS CNT FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE H.ORDER_ID = {0} AND D.TASK_ID IN ({1})
--#1@CDefectManagement.ValidateCreateNCR GETCOUNTOFTASKBASEDONIDS (ValidateCreateNCR): how many of the tasks {1} (ids, comma separated) are tasks under the parent task {0} (CNT)
SELECT COUNT(*) AS CNT FROM WBS_DETAILS WHERE PARENT_ID = {0} AND TASK_ID IN ({1})
