--#1067 stamps who last opened a task and when ({0} login, {1} date, {2} TASK_ID)
UPDATE WBS_DETAILS SET LAST_ACCESS_BY = '{0}', LAST_ACCESS_ON = '{1}' WHERE TASK_ID = {2}
--#1141 stamps who last opened a WBS and when ({0} login, {1} date, {2} WBS_ID)
UPDATE WBS_ACCESS SET LAST_ACCESS_BY = '{0}', LAST_ACCESS_ON = '{1}' WHERE WBS_ID = {2};
INSERT INTO WBS_ACCESS (WBS_ID, LAST_ACCESS_BY, LAST_ACCESS_ON) SELECT {2}, '{0}', '{1}' WHERE NOT EXISTS (SELECT 1 FROM WBS_ACCESS WHERE WBS_ID = {2})
