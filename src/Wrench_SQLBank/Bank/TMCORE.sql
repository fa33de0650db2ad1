--#2 ManageCorrespondence DETACH_CORRESPONDENCE: detach correspondence {1} from task {0} (its TASK_CORRESPONDENCE row, which GetTaskDetails lists)
DELETE FROM TASK_CORRESPONDENCE WHERE TASK_ID = {0} AND CORR_ID = {1}
--#8 ManageCorrespondence UPDATE_CORRESPONDENCE with no EXT_GROUP_CAPTION: the caption ({0}, the SET clause) of all correspondence of task {1}
UPDATE TASK_CORRESPONDENCE SET {0} WHERE TASK_ID = {1}
--#9 ManageCorrespondence UPDATE_CORRESPONDENCE: the caption ({0}, the SET clause) of the correspondence of task {1} under caption {2}
UPDATE TASK_CORRESPONDENCE SET {0} WHERE TASK_ID = {1} AND GROUP_CAPTION = '{2}'
