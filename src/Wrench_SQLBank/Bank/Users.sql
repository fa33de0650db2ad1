--#1 ValidateManageTimeSheetLockExceptions (GetUserIdsFromList): the users among the ids {0} (a comma list of quoted ids)
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE CAST(USER_ID AS varchar) IN ({0})
