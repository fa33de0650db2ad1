--#51 ValidateSubmitTimeSheet: the calendar of login {0}
SELECT CALENDAR_ID FROM USER_MSTR WHERE LOGIN_NAME = '{0}'
--#26 CreateTransmittal: the review package that transmittal {0} is made for
SELECT PACKAGE_ID FROM PACKAGE_HDR WHERE TRANS_ID = {0}
--#1002@CTransmittal.CreateTransmittal CreateTransmittal: the review package {1} takes the SET list {0} (its transmittal)
UPDATE PACKAGE_HDR SET {0} WHERE PACKAGE_ID = {1}
--#2022@CWorkBreakdownStructure.RemoveTask RemoveTask: the files related to task {1} ({0} 1, as the caller passes, names no column; their files are deleted after the batch, as #315 read them)
DELETE FROM WBS_TASK_RELATED_FILES WHERE TASK_ID = {1}
