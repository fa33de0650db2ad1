--#2 COMPLETETASK_CHILDTASK_STARTED: once task {0} is completed by login {1}, its child tasks not yet started (STATUS 5) are in progress (STATUS 4)
UPDATE WBS_DETAILS SET STATUS = 4, ACT_START_DATE = coalesce(ACT_START_DATE, getdate()), LAST_EDITED_BY = {1}, LAST_EDITED_ON = getdate() WHERE PARENT_ID = {0} AND STATUS = 5
