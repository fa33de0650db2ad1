--#2041@CWorkBreakdownStructure.RemoveTask RemoveTask: the kept revisions of task {0} up to its revision {2} ({1} 1, as the caller passes, names no column)
DELETE FROM WBS_OBJECTS_REV WHERE TASK_ID = {0} AND TASK_REV_NO <= {2}
--#2042@CWorkBreakdownStructure.RemoveTask RemoveTask: the kept links of task {0} up to its revision {2}
DELETE FROM TASK_LINKED_WBS_DTL_REV WHERE TASK_ID = {0} AND TASK_REVNO <= {2}
--#2043@CWorkBreakdownStructure.RemoveTask RemoveTask: the kept revisions of task {0} itself up to its revision {2}
DELETE FROM WBS_DETAILS_REV WHERE TASK_ID = {0} AND TASK_REVNO <= {2}
