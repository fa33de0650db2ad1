--#1 FETCH_SNAG_GROUP_CLOSURE_USERS (CDefectManagement.GetSnagGroupDetails): the closure users of snag group {0}, filter {1}
SELECT * FROM (SELECT C.SNAG_GROUP_ID, C.USER_ID, U.LOGIN_NAME, U.USER_NAME FROM SNAG_GROUP_CLOSURE_USERS C LEFT JOIN USER_MSTR U ON U.USER_ID = C.USER_ID) CLOSURE_USERS
WHERE SNAG_GROUP_ID = {0} {1}
--#2 FETCH_SNAG_GROUP_DETAILS (CDefectManagement.GetSnagGroupDetails): the header of snag group {0}, filter {1}
SELECT * FROM (SELECT G.SNAG_GROUP_ID, G.ORDER_ID, G.GROUP_NAME, G.ORD_AREA_ID, G.ORIGIN_ID, O.ORIGIN_NAME, G.APPROVER, G.SPECIALISATION_ID, G.VENDOR_ID,
    G.OPERATION_ID, G.IS_PPA_ENABLED, G.CREATED_BY, G.CREATED_ON, G.LAST_EDITED_BY, G.LAST_EDITED_ON
    FROM SNAG_GROUP_HDR G LEFT JOIN ORIGIN O ON O.ORIGIN_ID = G.ORIGIN_ID) GROUP_HEADER
WHERE SNAG_GROUP_ID = {0} {1}
--#3 FETCH_SNAG_GROUP_NOTIFICATION_USERS (CDefectManagement.GetSnagGroupDetails): the notification users of snag group {0}, filter {1}
SELECT * FROM (SELECT N.SNAG_GROUP_ID, N.USER_ID, U.LOGIN_NAME, U.USER_NAME FROM SNAG_GROUP_NOTIFICATION_USERS N LEFT JOIN USER_MSTR U ON U.USER_ID = N.USER_ID) NOTIFICATION_USERS
WHERE SNAG_GROUP_ID = {0} {1}
--#4 FETCH_SNAG_GROUP_RESOLVE_USERS (CDefectManagement.GetSnagGroupDetails): the resolve users of snag group {0}, filter {1}
SELECT * FROM (SELECT R.SNAG_GROUP_ID, R.USER_ID, U.LOGIN_NAME, U.USER_NAME FROM SNAG_GROUP_RESOLVE_USERS R LEFT JOIN USER_MSTR U ON U.USER_ID = R.USER_ID) RESOLVE_USERS
WHERE SNAG_GROUP_ID = {0} {1}
--#2@CDefectManagement.GetSnagGroupDetails FETCH_SNAG_GROUP_DETAILS (CDefectManagement.RemoveSnagGroup): the header of snag group {0} (its order and name), with no filter
SELECT SNAG_GROUP_ID, ORDER_ID, GROUP_NAME FROM SNAG_GROUP_HDR WHERE SNAG_GROUP_ID = {0}
--#6@CDefectManagement.GetSnagGroupDetails LOGGING_REMOVE_SNAG_GROUP_DETAILS (CDefectManagement.RemoveSnagGroup): removes the header of snag group {0} ({1} is this server)
DELETE FROM SNAG_GROUP_HDR WHERE SNAG_GROUP_ID = {0}
--#8@CDefectManagement.GetSnagGroupDetails LOGGING_REMOVE_SNAG_GROUP_RESOLVE_USERS (CDefectManagement.RemoveSnagGroup): the resolve users of snag group {0} ({1} is this server)
DELETE FROM SNAG_GROUP_RESOLVE_USERS WHERE SNAG_GROUP_ID = {0}
--#7@CDefectManagement.GetSnagGroupDetails LOGGING_REMOVE_SNAG_GROUP_NOTIFICATION_USERS (CDefectManagement.RemoveSnagGroup): the notification users of snag group {0} ({1} is this server)
DELETE FROM SNAG_GROUP_NOTIFICATION_USERS WHERE SNAG_GROUP_ID = {0}
--#5@CDefectManagement.GetSnagGroupDetails LOGGING_REMOVE_SNAG_GROUP_CLOSURE_USERS (CDefectManagement.RemoveSnagGroup): the closure users of snag group {0} ({1} is this server)
DELETE FROM SNAG_GROUP_CLOSURE_USERS WHERE SNAG_GROUP_ID = {0}
--#30@CDefectManagement.GetIssueList (GetIssueList ISSUE_LIST, a user of an internal origin): the issues of the order {0} ("=<ORDER_ID>", or "> 0" for every order), filter {1}; {2} adds the custom property columns (",COL,...") shown in the list
SELECT * FROM (SELECT I.ISSUE_ID, I.ORDER_ID, M.ORDER_NO, I.ISSUE_REF_NO, I.ISSUE_DESCRIPTION, I.ORIGIN_ID, O.ORIGIN_NAME, I.DEFECT_CATEGORY_ID, I.ORD_AREA_ID,
    I.ISSUE_LOCATION, I.ISSUE_PRIORITY, I.TARGET_DATE, I.SEVERITY, I.APPROVER, I.SPECIALISATION_ID, I.VENDOR_ID, I.ISSUE_STATUS, I.CREATED_BY, I.CREATED_ON,
    I.LAST_EDITED_BY, I.LAST_EDITED_ON {2}
    FROM ISSUE_HDR I LEFT JOIN ORIGIN O ON O.ORIGIN_ID = I.ORIGIN_ID LEFT JOIN ORDER_MASTER M ON M.ORDER_ID = I.ORDER_ID) ISSUE_LIST
WHERE ORDER_ID {0} {1} ORDER BY ISSUE_ID DESC
--#31@CDefectManagement.GetIssueList (GetIssueList ISSUE_LIST, SHOW_ONLY_MY_ISSUE {4}): the issues of the order {0} ("=<ORDER_ID>" or "> 0") that user {2} raised, approves or resolves, filter {1}; {3} the custom property columns; {5} the project-security condition (#125) or empty
SELECT * FROM (SELECT I.ISSUE_ID, I.ORDER_ID, M.ORDER_NO, I.ISSUE_REF_NO, I.ISSUE_DESCRIPTION, I.ORIGIN_ID, O.ORIGIN_NAME, I.DEFECT_CATEGORY_ID, I.ORD_AREA_ID,
    I.ISSUE_LOCATION, I.ISSUE_PRIORITY, I.TARGET_DATE, I.SEVERITY, I.APPROVER, I.SPECIALISATION_ID, I.VENDOR_ID, I.ISSUE_STATUS, I.CREATED_BY, I.CREATED_ON,
    I.LAST_EDITED_BY, I.LAST_EDITED_ON {3}
    FROM ISSUE_HDR I LEFT JOIN ORIGIN O ON O.ORIGIN_ID = I.ORIGIN_ID LEFT JOIN ORDER_MASTER M ON M.ORDER_ID = I.ORDER_ID) ISSUE_LIST
WHERE ORDER_ID {0} {1} {5}
    AND (CREATED_BY = {2} OR APPROVER = {2} OR ISSUE_ID IN (SELECT ISSUE_ID FROM ISSUE_RESOLVE_USERS WHERE USER_ID = {2})) ORDER BY ISSUE_ID DESC
--#75@CDefectManagement.GetIssueList (GetIssueList ISSUE_LIST, a user of another origin): the issues of the order {0} ("=<ORDER_ID>" or "> 0") that user {1} raised, approves, resolves, closes or is told of, filter {2}; {3} the custom property columns
SELECT * FROM (SELECT I.ISSUE_ID, I.ORDER_ID, M.ORDER_NO, I.ISSUE_REF_NO, I.ISSUE_DESCRIPTION, I.ORIGIN_ID, O.ORIGIN_NAME, I.DEFECT_CATEGORY_ID, I.ORD_AREA_ID,
    I.ISSUE_LOCATION, I.ISSUE_PRIORITY, I.TARGET_DATE, I.SEVERITY, I.APPROVER, I.SPECIALISATION_ID, I.VENDOR_ID, I.ISSUE_STATUS, I.CREATED_BY, I.CREATED_ON,
    I.LAST_EDITED_BY, I.LAST_EDITED_ON {3}
    FROM ISSUE_HDR I LEFT JOIN ORIGIN O ON O.ORIGIN_ID = I.ORIGIN_ID LEFT JOIN ORDER_MASTER M ON M.ORDER_ID = I.ORDER_ID) ISSUE_LIST
WHERE ORDER_ID {0} {2}
    AND (CREATED_BY = {1} OR APPROVER = {1} OR ISSUE_ID IN (SELECT ISSUE_ID FROM ISSUE_RESOLVE_USERS WHERE USER_ID = {1}
        UNION SELECT ISSUE_ID FROM ISSUE_CLOSURE_USERS WHERE USER_ID = {1} UNION SELECT ISSUE_ID FROM ISSUE_NOTIFICATION_USERS WHERE USER_ID = {1})) ORDER BY ISSUE_ID DESC
--#125@CDefectManagement.GetIssueList (GetIssueList): the project-security condition for login {0} (project security on): only the orders the user is a resource of
AND ORDER_ID IN (SELECT ORDER_ID FROM ORDER_RESOURCES WHERE LOGIN_NAME = '{0}')
--#42 (CDefectManagement.GetNCRGroupList GROUP_HEADER): the NCR group headers of order {0}, narrowed by the filter {1} (" AND ( ... )" or empty)
SELECT * FROM (SELECT G.NCR_GROUP_ID, G.NCR_TYPE_ID, G.ORDER_ID, G.GROUP_NAME, G.ORD_AREA_ID, G.ORIGIN_ID, O.ORIGIN_NAME, G.APPROVER, G.SPECIALISATION_ID, G.VENDOR_ID,
    G.OPERATION_ID, G.CREATED_BY, G.CREATED_ON, G.LAST_EDITED_BY, G.LAST_EDITED_ON
    FROM NCR_GROUP_HDR G LEFT JOIN ORIGIN O ON O.ORIGIN_ID = G.ORIGIN_ID) GROUP_HEADER
WHERE ORDER_ID = {0} {1} ORDER BY GROUP_NAME
--#1@CDefectManagement.GetIssueListStatusCount ALL_ORIGIN_BUG_STATUS_COUNT (GetIssueListStatusCount ISSUE_STATUS, SHOW_ONLY_MY_ISSUE {3}): per status, the issues of the order {0} ("=<ORDER_ID>" or "> 0") that user {1} raised, approves or resolves, filter {2}
SELECT ISSUE_STATUS, COUNT(*) AS STATUS_COUNT FROM ISSUE_HDR
WHERE ORDER_ID {0} {2} AND (CREATED_BY = {1} OR APPROVER = {1} OR ISSUE_ID IN (SELECT ISSUE_ID FROM ISSUE_RESOLVE_USERS WHERE USER_ID = {1}))
GROUP BY ISSUE_STATUS ORDER BY ISSUE_STATUS
--#2@CDefectManagement.GetIssueListStatusCount MUL_ORIGIN_BUG_STATUS_COUNT (GetIssueListStatusCount ISSUE_STATUS, a user of another origin): per status, the issues of the order {0} that user {1} raised, approves, resolves, closes or is told of, filter {2}
SELECT ISSUE_STATUS, COUNT(*) AS STATUS_COUNT FROM ISSUE_HDR
WHERE ORDER_ID {0} {2} AND (CREATED_BY = {1} OR APPROVER = {1} OR ISSUE_ID IN (SELECT ISSUE_ID FROM ISSUE_RESOLVE_USERS WHERE USER_ID = {1}
    UNION SELECT ISSUE_ID FROM ISSUE_CLOSURE_USERS WHERE USER_ID = {1} UNION SELECT ISSUE_ID FROM ISSUE_NOTIFICATION_USERS WHERE USER_ID = {1}))
GROUP BY ISSUE_STATUS ORDER BY ISSUE_STATUS
--#3@CDefectManagement.GetIssueListStatusCount MY_ORIGIN_ADMIN_BUG_STATUS_COUNT (GetIssueListStatusCount ISSUE_STATUS, a user of an internal origin): per status, the issues of the order {0} ("=<ORDER_ID>" or "> 0"), filter {1}
SELECT ISSUE_STATUS, COUNT(*) AS STATUS_COUNT FROM ISSUE_HDR WHERE ORDER_ID {0} {1} GROUP BY ISSUE_STATUS ORDER BY ISSUE_STATUS
--#1@CDefectManagement.ValidateUpdateNCRGroup GET_NCR_GROUP_BY_ID (CDefectManagement.ValidateUpdateNCRGroup): the stored header of NCR group {0} (ORDER_ID, NCR_TYPE_ID)
SELECT * FROM NCR_GROUP_HDR WHERE NCR_GROUP_ID = {0}
--#2@CDefectManagement.ValidateUpdateNCRGroup GET_NCR_GROUP_CLOSURE_BY_USER_ID (ValidateUpdateNCRGroup): how many of the closure users {0} (ids) being added are closure users of NCR group {1} already
SELECT COUNT(*) AS COUNT FROM NCR_GROUP_CLOSURE_USERS WHERE USER_ID IN ({0}) AND NCR_GROUP_ID = {1}
--#3@CDefectManagement.ValidateUpdateNCRGroup GET_NCR_GROUP_NOTIFIER_BY_USER_ID (ValidateUpdateNCRGroup): how many of the notification users {0} (ids) being added are notification users of NCR group {1} already
SELECT COUNT(*) AS COUNT FROM NCR_GROUP_NOTIFICATION_USERS WHERE USER_ID IN ({0}) AND NCR_GROUP_ID = {1}
--#4@CDefectManagement.ValidateUpdateNCRGroup GET_NCR_GROUP_RESOLVER_BY_USER_ID (ValidateUpdateNCRGroup): how many of the resolve users {0} (ids) being added are resolve users of NCR group {1} already
SELECT COUNT(*) AS COUNT FROM NCR_GROUP_RESOLVE_USERS WHERE USER_ID IN ({0}) AND NCR_GROUP_ID = {1}
--#61 (CDefectManagement.UpdateNCRGroup): the stored header of NCR group {0} (ORDER_ID, NCR_TYPE_ID, GROUP_NAME)
SELECT * FROM NCR_GROUP_HDR WHERE NCR_GROUP_ID = {0}
--#1004 (CDefectManagement.UpdateNCRGroup): sets {0} (a SET list) on the header of NCR group {1}
UPDATE NCR_GROUP_HDR SET {0} WHERE NCR_GROUP_ID = {1}
--#2028 (CDefectManagement.UpdateNCRGroup): links resolve user {1} to NCR group {0}
INSERT INTO NCR_GROUP_RESOLVE_USERS (NCR_GROUP_ID, USER_ID) VALUES ({0}, {1})
--#2029 (CDefectManagement.UpdateNCRGroup): links notification user {1} to NCR group {0}
INSERT INTO NCR_GROUP_NOTIFICATION_USERS (NCR_GROUP_ID, USER_ID) VALUES ({0}, {1})
--#2030 (CDefectManagement.UpdateNCRGroup): links closure user {1} to NCR group {0}
INSERT INTO NCR_GROUP_CLOSURE_USERS (NCR_GROUP_ID, USER_ID) VALUES ({0}, {1})
--#201@CDefectManagement.RemoveIssue ValidateRemoveIssue (CDefectManagement.ValidateRemoveIssue, RemoveIssue table 0): the stored issue {0} (status, approver, creator, reference number, notification status)
SELECT ISSUE_ID, ORDER_ID, ISSUE_REF_NO, ISSUE_STATUS, APPROVER, CREATED_BY, NOTIFICATION_STATUS FROM ISSUE_HDR WHERE ISSUE_ID = {0}
--#215@CDefectManagement.RemoveIssue getAssignedToUser (RemoveIssue table 2, told with the approver): the resolve users (USER_ID) of issue {0}
SELECT USER_ID FROM ISSUE_RESOLVE_USERS WHERE ISSUE_ID = {0}
--#216@CDefectManagement.RemoveIssue getAssignedToRole (RemoveIssue table 3, told with the approver): the closure users (USER_ID) of issue {0}
SELECT USER_ID FROM ISSUE_CLOSURE_USERS WHERE ISSUE_ID = {0}
--#204@CDefectManagement.RemoveIssue getCreatedBy (RemoveIssue table 1, told with the creator): the notification users (USER_ID) of issue {0}
SELECT USER_ID FROM ISSUE_NOTIFICATION_USERS WHERE ISSUE_ID = {0}
--#205@CDefectManagement.RemoveIssue GetIssueFile (RemoveIssue): the files (FILE_ID) of issue {0}, deleted from storage after the batch
SELECT FILE_ID FROM ISSUE_FILES WHERE ISSUE_ID = {0}
--#206@CDefectManagement.RemoveIssue GetIssueFileTrans (RemoveIssue): the images (FILE_ID) of issue {0} and of its status changes, deleted from storage after the batch
SELECT FILE_ID FROM ISSUE_IMAGES WHERE ISSUE_ID = {0}
--#207@CDefectManagement.RemoveIssue GetMailList (RemoveIssue delete batch): the attachments of the mails of issue {0} (mail operation 12, DefectManagement_Issues)
DELETE FROM MAIL_ATTACHMENTS WHERE MAIL_ID IN (SELECT MAIL_ID FROM MAIL_BOX WHERE OPERATION_ID = 12 AND OBJECT_ID = {0})
--#208@CDefectManagement.RemoveIssue GetMailInternal (RemoveIssue delete batch): the internal recipients of the mails of issue {0}
DELETE FROM MAIL_RECIPIENTS WHERE MAIL_ID IN (SELECT MAIL_ID FROM MAIL_BOX WHERE OPERATION_ID = 12 AND OBJECT_ID = {0})
--#209@CDefectManagement.RemoveIssue GetMailExtenalRecipients (RemoveIssue delete batch): the external recipients of the mails of issue {0}
DELETE FROM MAIL_RECIPIENTS_EXTERNAL WHERE MAIL_ID IN (SELECT MAIL_ID FROM MAIL_BOX WHERE OPERATION_ID = 12 AND OBJECT_ID = {0})
--#210@CDefectManagement.RemoveIssue GetMailExtenalOthers (RemoveIssue delete batch): the notification users of issue {0}
DELETE FROM ISSUE_NOTIFICATION_USERS WHERE ISSUE_ID = {0}
--#211@CDefectManagement.RemoveIssue GetMailExtenalRoles (RemoveIssue delete batch): the closure users of issue {0}
DELETE FROM ISSUE_CLOSURE_USERS WHERE ISSUE_ID = {0}
--#212@CDefectManagement.RemoveIssue GetMailExtenalUsers (RemoveIssue delete batch): the documents, tasks and files linked to issue {0}
WITH DOCS AS (DELETE FROM ISSUE_DOCS WHERE ISSUE_ID = {0}), TASKS AS (DELETE FROM ISSUE_TASKS WHERE ISSUE_ID = {0}) DELETE FROM ISSUE_FILES WHERE ISSUE_ID = {0}
--#202@CDefectManagement.RemoveIssue GetAssignedToUser (RemoveIssue delete batch): the resolve users of issue {0}
DELETE FROM ISSUE_RESOLVE_USERS WHERE ISSUE_ID = {0}
--#203@CDefectManagement.RemoveIssue GetAssignedToRole (RemoveIssue delete batch): the status changes of issue {0} and their images, with the issue's images
WITH IMAGES AS (DELETE FROM ISSUE_IMAGES WHERE ISSUE_ID = {0}) DELETE FROM ISSUE_PROCESS_LOG WHERE ISSUE_ID = {0}
--#213@CDefectManagement.RemoveIssue GetNotificationStatus (RemoveIssue delete batch): the mails of issue {0} (their recipients and attachments are gone); {1}, the notification type, is not read
DELETE FROM MAIL_BOX WHERE OPERATION_ID = 12 AND OBJECT_ID = {0}
--#214@CDefectManagement.RemoveIssue GetCreatedByName (RemoveIssue delete batch, last): the issue {0}
DELETE FROM ISSUE_HDR WHERE ISSUE_ID = {0}
--#1@CDefectManagement.ValidateProcessNCR GetNCRProcessData (CDefectManagement.ValidateProcessNCR): the stored NCR {0} (status, target date, approver, order, raised on)
SELECT * FROM NCR_HDR WHERE NCR_ID = {0}
--#301@CDefectManagement.RemoveNCR GetNCRHeaderDetails (CDefectManagement.ValidateRemoveNCR, RemoveNCR table 0): the stored NCR {0} (status, creator, approver, type, description, notification status)
SELECT * FROM NCR_HDR WHERE NCR_ID = {0}
--#302@CDefectManagement.RemoveNCR GetNCRMyTaskDetails (RemoveNCR table 1, told with the creator): the closure users (USER_ID) of NCR {0}
SELECT USER_ID FROM NCR_CLOSURE_USERS WHERE NCR_ID = {0}
--#303@CDefectManagement.RemoveNCR GetNCRResponderDetails (RemoveNCR table 2, told with the approver): the resolve users (USER_ID) of NCR {0}
SELECT USER_ID FROM NCR_RESOLVE_USERS WHERE NCR_ID = {0}
--#304@CDefectManagement.RemoveNCR GetNCRWatcherDetails (RemoveNCR table 3, told with the approver): the notification users (USER_ID) of NCR {0}
SELECT USER_ID FROM NCR_NOTIFICATION_USERS WHERE NCR_ID = {0}
--#305@CDefectManagement.RemoveNCR GetNCRAttachmentDetails (RemoveNCR): the files (FILE_ID) of NCR {0}, deleted from storage after the batch
SELECT FILE_ID FROM NCR_FILES WHERE NCR_ID = {0}
--#306@CDefectManagement.RemoveNCR GetNCRResponseAttachmentDetails (RemoveNCR): the images (FILE_ID) of NCR {0} and of its status changes, deleted from storage after the batch
SELECT FILE_ID FROM NCR_IMAGES WHERE NCR_ID = {0}
--#307@CDefectManagement.RemoveNCR DeleteNCRHdrExt (RemoveNCR delete batch): the status changes of NCR {0}
DELETE FROM NCR_PROCESS_LOG WHERE NCR_ID = {0}
--#308@CDefectManagement.RemoveNCR DeleteNCRHdr (RemoveNCR delete batch): the header of NCR {0}
DELETE FROM NCR_HDR WHERE NCR_ID = {0}
--#309@CDefectManagement.RemoveNCR DeleteNCRDet (RemoveNCR delete batch): the resolve and closure users of NCR {0}
WITH RESOLVERS AS (DELETE FROM NCR_RESOLVE_USERS WHERE NCR_ID = {0}) DELETE FROM NCR_CLOSURE_USERS WHERE NCR_ID = {0}
--#310@CDefectManagement.RemoveNCR DeleteNCRAttachment (RemoveNCR delete batch): the files of NCR {0}
DELETE FROM NCR_FILES WHERE NCR_ID = {0}
--#311@CDefectManagement.RemoveNCR DeleteNCRResponseAttachment (RemoveNCR delete batch): the images of NCR {0} and of its status changes
DELETE FROM NCR_IMAGES WHERE NCR_ID = {0}
--#312@CDefectManagement.RemoveNCR DeleteNCRWatcher (RemoveNCR delete batch): the notification users of NCR {0}
DELETE FROM NCR_NOTIFICATION_USERS WHERE NCR_ID = {0}
--#313@CDefectManagement.RemoveNCR DeleteNCRExtention (RemoveNCR delete batch): the tasks linked with NCR {0}
DELETE FROM NCR_TASKS WHERE NCR_ID = {0}
--#314@CDefectManagement.RemoveNCR ClearParentNCRReference (RemoveNCR delete batch): the documents NCR {0} refers to
DELETE FROM NCR_DOCS WHERE NCR_ID = {0}
--#315@CDefectManagement.RemoveNCR DeleteMyListForDefMgmt (RemoveNCR delete batch): the users' pending notifications of NCR {0} of notification type {1} (1 quality, 2 safety)
DELETE FROM NOTIFICATION_PROCESS_RESOURCE WHERE NOTIFICATION_PROCESS_ID IN (SELECT NOTIFICATION_PROCESS_ID FROM NOTIFICATION_PROCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1})
--#316@CDefectManagement.RemoveNCR DeleteMyTaskForNotificationDefMgmt (RemoveNCR delete batch, last): the notifications of NCR {0} of notification type {1}
DELETE FROM NOTIFICATION_PROCESS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1}
--#35@CDefectManagement.UpdateSnag GET_SNAG_INFO_BY_SNAG_ID (CDefectManagement.UpdateSnag, mail): the stored snag {0} (its status and notification status)
SELECT * FROM SNAG_HDR WHERE SNAG_ID = {0}
--#60@CDefectManagement.UpdateSnag UPDATE_SNAG (CDefectManagement.UpdateSnag): sets {0} (a SET list) on the header of snag {1}
UPDATE SNAG_HDR SET {0} WHERE SNAG_ID = {1}
--#5@CDefectManagement.UpdateSnag ADD_SNAG_RESOLVE_USERS (CDefectManagement.UpdateSnag): links resolve user {1} to snag {0}
INSERT INTO SNAG_RESOLVE_USERS (SNAG_ID, USER_ID) VALUES ({0}, {1})
--#4@CDefectManagement.UpdateSnag ADD_SNAG_NOTIFICATION_USERS (CDefectManagement.UpdateSnag): links notification user {1} to snag {0}
INSERT INTO SNAG_NOTIFICATION_USERS (SNAG_ID, USER_ID) VALUES ({0}, {1})
--#1@CDefectManagement.UpdateSnag ADD_SNAG_APPROVAL_USERS (CDefectManagement.UpdateSnag): links closure user {1} to snag {0}
INSERT INTO SNAG_CLOSURE_USERS (SNAG_ID, USER_ID) VALUES ({0}, {1})
--#2@CDefectManagement.UpdateSnag ADD_SNAG_DOCS (CDefectManagement.UpdateSnag): links document {1} to snag {0}
INSERT INTO SNAG_DOCS (SNAG_ID, IDOC_ID) VALUES ({0}, {1})
--#3@CDefectManagement.UpdateSnag ADD_SNAG_FILE (CDefectManagement.UpdateSnag): links file {1} to snag {0}
INSERT INTO SNAG_FILES (SNAG_ID, FILE_ID) VALUES ({0}, {1})
--#6@CDefectManagement.UpdateSnag ADD_SNAG_TASK (CDefectManagement.UpdateSnag): links task {1} to snag {0}
INSERT INTO SNAG_TASKS (SNAG_ID, TASK_ID) VALUES ({0}, {1})
--#36@CDefectManagement.UpdateSnag GET_SNAGS_IMAGES_INFO (CDefectManagement.UpdateSnag, removed images): the images of files {0} that belong to a status change of their snag, kept as history (soft-deleted, not unlinked)
SELECT SNAG_ID, FILE_ID FROM SNAG_IMAGES WHERE FILE_ID IN ({0}) AND SNAG_PROCESS_ID IS NOT NULL
--#61@CDefectManagement.UpdateSnag UPDATE_SNAG_IMAGES (CDefectManagement.UpdateSnag, removed images kept as history): sets {0} (IS_DELETED) on image file {2} of snag {1}
UPDATE SNAG_IMAGES SET {0} WHERE SNAG_ID = {1} AND FILE_ID = {2}
--#24@CDefectManagement.UpdateSnag DELETE_SNAG_IMAGES (CDefectManagement.UpdateSnag): unlinks image file {1} from snag {0}
DELETE FROM SNAG_IMAGES WHERE SNAG_ID = {0} AND FILE_ID = {1}
--#7@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag): the stored snag {0} (its reference, status and approver; {1}, where given, a further condition or empty)
SELECT * FROM SNAG_HDR WHERE SNAG_ID = {0}
--#1023@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag, reopening): sets {0} (IS_ACTIVE) on the status changes of snag {1}
UPDATE SNAG_PROCESS_LOG SET {0} WHERE SNAG_ID = {1}
--#1020@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag, recall): sets {0} (IS_ACTIVE) on status change {1}
UPDATE SNAG_PROCESS_LOG SET {0} WHERE SNAG_PROCESS_ID = {1}
--#1017@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag): sets {0} (the status change it belongs to) on image file {2} of snag {1}
UPDATE SNAG_IMAGES SET {0} WHERE SNAG_ID = {1} AND FILE_ID = {2}
--#109@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag, closing): the closure users of snag {0} other than user {1} that have not closed it yet (COUNT); while any remain the snag keeps its status
SELECT COUNT(*) AS "COUNT" FROM SNAG_CLOSURE_USERS WHERE SNAG_ID = {0} AND USER_ID <> {1} AND IS_CLOSED = 0
--#1007@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag, closing): sets {0} (IS_CLOSED, CLOSED_ON) on closure user {2} of snag {1}
UPDATE SNAG_CLOSURE_USERS SET {0} WHERE SNAG_ID = {1} AND USER_ID = {2}
--#1008@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag, reopening): sets {0} (IS_CLOSED, CLOSED_ON) on every closure user of snag {1}
UPDATE SNAG_CLOSURE_USERS SET {0} WHERE SNAG_ID = {1}
--#1002@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag): sets {0} (a SET list) on the header of snag {1}
UPDATE SNAG_HDR SET {0} WHERE SNAG_ID = {1}
--#13@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag, mail to the thread): the user who raised snag {0} as USER_ID ({1} a further condition or empty)
SELECT * FROM (SELECT CREATED_BY AS USER_ID FROM SNAG_HDR WHERE SNAG_ID = {0} {1}) OWNER
--#11@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag, mail when the snag opens): the resolve users of snag {0} ({1} a further condition or empty)
SELECT * FROM (SELECT USER_ID FROM SNAG_RESOLVE_USERS WHERE SNAG_ID = {0} {1}) RESOLVE_USERS
--#12@CDefectManagement.ProcessSnag (CDefectManagement.ProcessSnag, mail TO): the notification users of snag {0} ({1} a further condition or empty)
SELECT * FROM (SELECT USER_ID FROM SNAG_NOTIFICATION_USERS WHERE SNAG_ID = {0} {1}) NOTIFICATION_USERS
--#32@CDefectManagement.GetSnagList GET_SNAG_LIST_FOR_INTERNAL_USER (GetSnagList SNAG_LIST, a user of an internal origin): the snags of the order {0} ("=<ORDER_ID>", or "> 0" for every order), filter {1}; {2} adds the custom property columns (",COL,...") shown in the list
SELECT * FROM (SELECT S.SNAG_ID, S.ORDER_ID, M.ORDER_NO, S.SNAG_REF_NO, S.SNAG_DESCRIPTION, S.ORIGIN_ID, O.ORIGIN_NAME, S.DEFECT_CATEGORY_ID, S.ORD_AREA_ID,
    S.SNAG_LOCATION, S.SNAG_PRIORITY, S.TARGET_DATE, S.SEVERITY, S.APPROVER, S.SPECIALISATION_ID, S.VENDOR_ID, S.BOQ_ITEM_ID, S.SNAG_STATUS, S.CREATED_BY, S.CREATED_ON,
    S.LAST_EDITED_BY, S.LAST_EDITED_ON {2}
    FROM SNAG_HDR S LEFT JOIN ORIGIN O ON O.ORIGIN_ID = S.ORIGIN_ID LEFT JOIN ORDER_MASTER M ON M.ORDER_ID = S.ORDER_ID) SNAG_LIST
WHERE ORDER_ID {0} {1} ORDER BY SNAG_ID DESC
--#33@CDefectManagement.GetSnagList GET_SNAG_LIST_FOR_NORMAL_USER (GetSnagList SNAG_LIST, SHOW_ONLY_MY_SNAG {4}): the snags of the order {0} ("=<ORDER_ID>" or "> 0") that user {2} raised, approves or resolves, filter {1}; {3} the custom property columns; {5} the project-security condition (#29) or empty
SELECT * FROM (SELECT S.SNAG_ID, S.ORDER_ID, M.ORDER_NO, S.SNAG_REF_NO, S.SNAG_DESCRIPTION, S.ORIGIN_ID, O.ORIGIN_NAME, S.DEFECT_CATEGORY_ID, S.ORD_AREA_ID,
    S.SNAG_LOCATION, S.SNAG_PRIORITY, S.TARGET_DATE, S.SEVERITY, S.APPROVER, S.SPECIALISATION_ID, S.VENDOR_ID, S.BOQ_ITEM_ID, S.SNAG_STATUS, S.CREATED_BY, S.CREATED_ON,
    S.LAST_EDITED_BY, S.LAST_EDITED_ON {3}
    FROM SNAG_HDR S LEFT JOIN ORIGIN O ON O.ORIGIN_ID = S.ORIGIN_ID LEFT JOIN ORDER_MASTER M ON M.ORDER_ID = S.ORDER_ID) SNAG_LIST
WHERE ORDER_ID {0} {1} {5}
    AND (CREATED_BY = {2} OR APPROVER = {2} OR SNAG_ID IN (SELECT SNAG_ID FROM SNAG_RESOLVE_USERS WHERE USER_ID = {2})) ORDER BY SNAG_ID DESC
--#31@CDefectManagement.GetSnagList GET_SNAG_LIST_FOR_EXTERNAL_USER (GetSnagList SNAG_LIST, a user of another origin): the snags of the order {0} ("=<ORDER_ID>" or "> 0") that user {1} raised, approves, resolves, closes or is told of, filter {2}; {3} the custom property columns
SELECT * FROM (SELECT S.SNAG_ID, S.ORDER_ID, M.ORDER_NO, S.SNAG_REF_NO, S.SNAG_DESCRIPTION, S.ORIGIN_ID, O.ORIGIN_NAME, S.DEFECT_CATEGORY_ID, S.ORD_AREA_ID,
    S.SNAG_LOCATION, S.SNAG_PRIORITY, S.TARGET_DATE, S.SEVERITY, S.APPROVER, S.SPECIALISATION_ID, S.VENDOR_ID, S.BOQ_ITEM_ID, S.SNAG_STATUS, S.CREATED_BY, S.CREATED_ON,
    S.LAST_EDITED_BY, S.LAST_EDITED_ON {3}
    FROM SNAG_HDR S LEFT JOIN ORIGIN O ON O.ORIGIN_ID = S.ORIGIN_ID LEFT JOIN ORDER_MASTER M ON M.ORDER_ID = S.ORDER_ID) SNAG_LIST
WHERE ORDER_ID {0} {2}
    AND (CREATED_BY = {1} OR APPROVER = {1} OR SNAG_ID IN (SELECT SNAG_ID FROM SNAG_RESOLVE_USERS WHERE USER_ID = {1}
        UNION SELECT SNAG_ID FROM SNAG_CLOSURE_USERS WHERE USER_ID = {1} UNION SELECT SNAG_ID FROM SNAG_NOTIFICATION_USERS WHERE USER_ID = {1})) ORDER BY SNAG_ID DESC
--#29@CDefectManagement.GetSnagList GET_PROJ_SECURITY_CONDITION_BASED_ON_USER (GetSnagList): the project-security condition for login {0} (project security on): only the orders the user is a resource of
AND ORDER_ID IN (SELECT ORDER_ID FROM ORDER_RESOURCES WHERE LOGIN_NAME = '{0}')
--#1@CDefectManagement.ValidateProcessIssue SQL_DEFECTMGMT_GET_ISSUE_DETAILS_FOR_BYID (CDefectManagement.ValidateProcessIssue): the stored issue {0} (status, target date, approver, order, raised on)
SELECT ISSUE_ID, ISSUE_STATUS, TARGET_DATE, APPROVER, ORDER_ID, CREATED_ON FROM ISSUE_HDR WHERE ISSUE_ID = {0}
--#118@CDefectManagement.GetDefectDashboardDetails (CDefectManagement.GetDefectDashboardDetails, DEFECT_DASHBOARD_ACTION_COUNT): the open defects (neither closed 5 nor cancelled 6) on which user {0} acts, as approver (ValidateProcessSnag) or as a resolve or closure user
SELECT COUNT(*) AS "ACTION_COUNT" FROM SNAG_HDR S WHERE S.SNAG_STATUS NOT IN (5, 6)
    AND (S.APPROVER = {0} OR S.SNAG_ID IN (SELECT SNAG_ID FROM SNAG_RESOLVE_USERS WHERE USER_ID = {0}) OR S.SNAG_ID IN (SELECT SNAG_ID FROM SNAG_CLOSURE_USERS WHERE USER_ID = {0}))
--#2@CDefectManagement.ValidateCreateIssue GetIssueTaskCountByParentTaskID (ValidateCreateIssue): how many of the tasks {1} (an id, or ids comma separated) are tasks of the WBSs of order {0} (CNT); {2} the caller's mode, 1 for the issue's parent task, 0 for its related tasks, which both count so
SELECT COUNT(*) AS CNT FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID WHERE H.ORDER_ID = {0} AND D.TASK_ID IN ({1})
--#1@CDefectManagement.ValidateCreateIssue GetIssueTaskCountByID (ValidateCreateIssue): how many of the tasks {1} (ids, comma separated) are tasks under the parent task {0} (CNT)
SELECT COUNT(*) AS CNT FROM WBS_DETAILS WHERE PARENT_ID = {0} AND TASK_ID IN ({1})
