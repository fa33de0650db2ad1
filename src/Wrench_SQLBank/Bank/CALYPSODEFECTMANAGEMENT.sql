--#5 GET_SNAG_INFO (CDefectManagement.ValidateRemoveSnag, RemoveSnag table 0): the stored snag {0} (status, approver, creator, reference number, notification status)
SELECT * FROM SNAG_HDR WHERE SNAG_ID = {0}
--#2 GET_SNAG_DIST_INFO (RemoveSnag table 1, told with the creator): the resolve users (USER_ID) of snag {0}
SELECT USER_ID FROM SNAG_RESOLVE_USERS WHERE SNAG_ID = {0}
--#3 GET_SNAG_DISTNOTIFY_INFO (RemoveSnag table 2, told with the approver): the closure users (USER_ID) of snag {0}
SELECT USER_ID FROM SNAG_CLOSURE_USERS WHERE SNAG_ID = {0}
--#6 GET_SNAG_NOTIFY_INFO (RemoveSnag table 3, told with the approver): the notification users (USER_ID) of snag {0}
SELECT USER_ID FROM SNAG_NOTIFICATION_USERS WHERE SNAG_ID = {0}
--#4 GET_SNAG_FILE_INFO (RemoveSnag): the files (FILE_ID) of snag {0}, deleted from storage after the batch
SELECT FILE_ID FROM SNAG_FILES WHERE SNAG_ID = {0}
--#1 GET_SNAG_COMMENTS_DATA (RemoveSnag): the images (FILE_ID) of snag {0} and of its status changes, deleted from storage after the batch
SELECT FILE_ID FROM SNAG_IMAGES WHERE SNAG_ID = {0}
--#11 REMOVE_MAILCONTENT (RemoveSnag delete batch): the status changes of snag {0}
DELETE FROM SNAG_PROCESS_LOG WHERE SNAG_ID = {0}
--#7 REMOVE_BCCMAIL_DETAIL (RemoveSnag delete batch): the notification users of snag {0}
DELETE FROM SNAG_NOTIFICATION_USERS WHERE SNAG_ID = {0}
--#8 REMOVE_CCMAIL_DETAIL (RemoveSnag delete batch): the closure users of snag {0}
DELETE FROM SNAG_CLOSURE_USERS WHERE SNAG_ID = {0}
--#16 REMOVE_TO_MAIL_DETAIL (RemoveSnag delete batch): the resolve users of snag {0}
DELETE FROM SNAG_RESOLVE_USERS WHERE SNAG_ID = {0}
--#10 REMOVE_MAILATTACH_DETAIL (RemoveSnag delete batch): the images of snag {0}
DELETE FROM SNAG_IMAGES WHERE SNAG_ID = {0}
--#13 REMOVE_MAIL_REPORTS (RemoveSnag delete batch): the files of snag {0}
DELETE FROM SNAG_FILES WHERE SNAG_ID = {0}
--#14 REMOVE_MAIL_USER_DETAIL (RemoveSnag delete batch): the documents linked with snag {0}
DELETE FROM SNAG_DOCS WHERE SNAG_ID = {0}
--#12 REMOVE_MAIL_EXTUSER_DETAIL (RemoveSnag delete batch): the tasks linked with snag {0}
DELETE FROM SNAG_TASKS WHERE SNAG_ID = {0}
--#9 REMOVE_MAIL (RemoveSnag delete batch): the pending notifications of snag {0} of object type {1}
DELETE FROM NOTIFICATION_PROCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1}
--#15 REMOVE_SNAG (RemoveSnag delete batch, last): the snag {0}
DELETE FROM SNAG_HDR WHERE SNAG_ID = {0}
