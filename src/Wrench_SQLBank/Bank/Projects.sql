--#260 GetRecentList: the user's recently opened objects, latest first ({0} row count, {1} user id)
SELECT OBJECT_ID, OBJECT_TYPE, GROUP_TYPE, ACCESSED_ON FROM USER_RECENT_LIST WHERE USER_ID = {1} ORDER BY RECENT_ID DESC LIMIT {0}
--#1@CProjects.119 ValidateManageTimeSheetLockExceptions (CheckTimelogLockExceptionStatusByExceptionId): the lock exceptions {0} and their status
SELECT EXCEPTION_ID, STATUS, DATE_FROM, DATE_TO, VALIDITY_DATE FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE EXCEPTION_ID IN ({0})
--#2@CProjects.119 ManageTimeSheetLockExceptions (DeleteTimelogLockExceptionsByExceptionId): removes lock exception {0}
DELETE FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE EXCEPTION_ID = {0}
--#3@CProjects.119 ValidateManageTimeSheetLockExceptions (GetOrderDetails): project {0}
SELECT ORDER_ID, ORDER_NO, START_DATE, END_DATE FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#11@CProjects.119 ManageTimeSheetLockExceptions (UpdateTimelogLockExceptionsDetails): sets {0} on lock exception {1}
UPDATE ORDER_TIMELOG_LOCK_EXCEPTIONS SET {0} WHERE EXCEPTION_ID = {1}
