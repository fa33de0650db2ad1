--#55 ValidateRemoveRelatedItem: the related items of task {0} (WBS_OBJECTS; LINK_TYPE, OBJECT_ID and OBJECT_TYPE read; none is refused with 550), as BASE_BIZ_WORK_BREAKDOWN_STRUCTURE #55
SELECT * FROM WBS_OBJECTS WHERE TASK_ID = {0}
