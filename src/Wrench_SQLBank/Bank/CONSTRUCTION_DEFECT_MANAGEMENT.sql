--#1 NCR_GET_NCRHDR (CDefectManagement.UpdateNCR, mail): the header of NCR {0} (its status and notification status)
SELECT * FROM NCR_HDR WHERE NCR_ID = {0}
--#2 NCR_GET_NCR_IMAGE_BULK (CDefectManagement.UpdateNCR, removed images): the images of files {0} that belong to a status change of their NCR, kept as history (soft-deleted, not unlinked)
SELECT NCR_ID, FILE_ID FROM NCR_IMAGES WHERE FILE_ID IN ({0}) AND NCR_PROCESS_ID IS NOT NULL
--#3 NCR_REMOVE_NCR_CLOSUREUSERS (CDefectManagement.UpdateNCR): unlinks closure user {1} from NCR {0}
DELETE FROM NCR_CLOSURE_USERS WHERE NCR_ID = {0} AND USER_ID = {1}
--#4 NCR_REMOVE_NCRDOCUMENT (CDefectManagement.UpdateNCR): unlinks document {1} from NCR {0}
DELETE FROM NCR_DOCS WHERE NCR_ID = {0} AND IDOC_ID = {1}
--#5 NCR_REMOVE_NCRFIL (CDefectManagement.UpdateNCR): unlinks file {1} from NCR {0}
DELETE FROM NCR_FILES WHERE NCR_ID = {0} AND FILE_ID = {1}
--#6 NCR_REMOVE_NCRIMAGE (CDefectManagement.UpdateNCR): unlinks image file {1} from NCR {0}
DELETE FROM NCR_IMAGES WHERE NCR_ID = {0} AND FILE_ID = {1}
--#7 NCR_REMOVE_NCR_NOTIFICATIONUSERS (CDefectManagement.UpdateNCR): unlinks notification user {1} from NCR {0}
DELETE FROM NCR_NOTIFICATION_USERS WHERE NCR_ID = {0} AND USER_ID = {1}
--#8 NCR_REMOVE_NCR_RESUSERS (CDefectManagement.UpdateNCR): unlinks resolve user {1} from NCR {0}
DELETE FROM NCR_RESOLVE_USERS WHERE NCR_ID = {0} AND USER_ID = {1}
--#9 NCR_REMOVE_TASK (CDefectManagement.UpdateNCR): unlinks task {1} from NCR {0}
DELETE FROM NCR_TASKS WHERE NCR_ID = {0} AND TASK_ID = {1}
--#10 NCR_UPDATE_NCRHDR (CDefectManagement.UpdateNCR): sets {0} (a SET list) on the header of NCR {1}
UPDATE NCR_HDR SET {0} WHERE NCR_ID = {1}
--#11 NCR_UPDATE_NCRIMAGE (CDefectManagement.UpdateNCR, removed images kept as history): sets {0} (IS_DELETED) on image file {2} of NCR {1}
UPDATE NCR_IMAGES SET {0} WHERE NCR_ID = {1} AND FILE_ID = {2}
