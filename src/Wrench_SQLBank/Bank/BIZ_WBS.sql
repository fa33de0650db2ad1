--#74 the tasks of a WBS ({0} WBS_ID; ReviseWBS keeps TASK_ID)
SELECT * FROM WBS_DETAILS WHERE WBS_ID = {0} ORDER BY SLNO
--#75 a WBS ({0} WBS_ID; ReviseWBS keeps WBS_REVNO)
SELECT * FROM WBS_HEADER WHERE WBS_ID = {0}
--#3010 records who revised a WBS, when and why ({0} login, {1} date, {2} WBS_ID, {3} reason with its quotes doubled)
UPDATE WBS_HEADER SET REVISED_BY = '{0}', REVISED_ON = '{1}', REVISED_REASON = '{3}' WHERE WBS_ID = {2}
--#1001 updates a WBS ({0} SET list, {1} WBS_ID)
UPDATE WBS_HEADER SET {0} WHERE WBS_ID = {1}
