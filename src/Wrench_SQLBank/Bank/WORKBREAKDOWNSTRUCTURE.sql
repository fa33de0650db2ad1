--#1 WBSName_Ascending: the task name of the WBS row prefix {0}
{0}TASK_NAME
--#2 WBSName_HM_Ascending: the task name of the WBS row prefix {0} after the name of its parent
coalesce((SELECT P.TASK_NAME || ' / ' FROM WBS_DETAILS P WHERE P.TASK_ID = {0}PARENT_ID), '') || {0}TASK_NAME
