--#376 GetRegistrationCodeDetails: the web extension an active registration ({0} REGISTRATION_ID) may call (class, method, module)
SELECT C.WEI_CONFIG_ID, C.WEI_SRV_CLASS_NAME, C.WEI_SRV_METHOD_NAME, C.WEI_SRV_MODULE_ID
FROM WEI_REGISTRATION R JOIN WEI_CONFIG C ON C.WEI_CONFIG_ID = R.WEI_CONFIG_ID WHERE R.REGISTRATION_ID = {0} AND R.IS_ACTIVE = 1
--#370 ManageScheduledProcess: the requests of scheduled batch {0} (BATCH_PROCESS_ID) not yet taken (STATUS 0, as ScheduledProcessRequest writes them), in the order requested
SELECT BACKGROUND_PROCESS_ID, OBJECT_ID, OBJECT_TYPE, OPERATION_ID, PARENT_PROCESS_ID FROM SCHEDULED_PROCESS_LIST WHERE BATCH_PROCESS_ID = {0} AND STATUS = 0 ORDER BY BACKGROUND_PROCESS_ID
--#1041 ManageScheduledProcess: the requests of scheduled batch {0} are marked taken before any is processed
UPDATE SCHEDULED_PROCESS_LIST SET STATUS = 1 WHERE BATCH_PROCESS_ID = {0} AND STATUS = 0
--#2094 ManageScheduledProcess: a processed request {0} (BACKGROUND_PROCESS_ID) leaves the list; its history row (SCHEDULED_PROCESS_HISTORY) follows
DELETE FROM SCHEDULED_PROCESS_LIST WHERE BACKGROUND_PROCESS_ID = {0}
