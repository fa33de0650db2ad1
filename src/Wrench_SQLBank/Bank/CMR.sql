--#1 DeleteCMRContexts (RemoveProject): drops the rights users hold on an object ({0} object type, {1} object id)
DELETE FROM OBJECT_USER_SECURITY WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
