--#5 NCR_STATUS_QUERY (CDefectManagement.ProcessNCR): the stored NCR {0} (its status, type, reference and approver; {1}, where given, a further condition or empty)
SELECT * FROM NCR_HDR WHERE NCR_ID = {0}
--#9 UPDATE_NCR_REMINDER (CDefectManagement.ProcessNCR, back to pending): sets {0} (IS_ACTIVE) on the status changes of NCR {1}
UPDATE NCR_PROCESS_LOG SET {0} WHERE NCR_ID = {1}
--#8 UPDATE_NCR_PROCESS (CDefectManagement.ProcessNCR, recall): sets {0} (IS_ACTIVE) on status change {1}
UPDATE NCR_PROCESS_LOG SET {0} WHERE NCR_PROCESS_ID = {1}
--#7 UPDATE_NCR_IMAGES_PROCESS_ID (CDefectManagement.ProcessNCR, recalled images): sets {0} (the status change it belongs to) on image file {2} of NCR {1}
UPDATE NCR_IMAGES SET {0} WHERE NCR_ID = {1} AND FILE_ID = {2}
--#1 GET_UNDER_OBSERVATION_OBSERVATION_COUNT (CDefectManagement.ProcessNCR, closing): the closure users of NCR {0} other than user {1} that have not closed it yet (COUNT); while any remain the NCR keeps its status
SELECT COUNT(*) AS "COUNT" FROM NCR_CLOSURE_USERS WHERE NCR_ID = {0} AND USER_ID <> {1} AND IS_CLOSED = 0
--#10 UPDATE_UNDER_OBSERVATION_OBSERVATION_COUNT (CDefectManagement.ProcessNCR, closing): sets {0} (IS_CLOSED, CLOSED_ON) on closure user {2} of NCR {1}
UPDATE NCR_CLOSURE_USERS SET {0} WHERE NCR_ID = {1} AND USER_ID = {2}
--#11 UPDATE_UNDER_OBSERVATION_OBSERVATION_COUNT_WITHOUT_USERID (CDefectManagement.ProcessNCR, reopening): sets {0} (IS_CLOSED, CLOSED_ON) on every closure user of NCR {1}
UPDATE NCR_CLOSURE_USERS SET {0} WHERE NCR_ID = {1}
--#6 UPDATE_NCR (CDefectManagement.ProcessNCR): sets {0} (a SET list) on the header of NCR {1}
UPDATE NCR_HDR SET {0} WHERE NCR_ID = {1}
--#4 LM_NCR_USERS (CDefectManagement.ProcessNCR, mail): the resolve users of NCR {0} ({1} a further condition or empty); the caller keeps USER_ID
SELECT * FROM (SELECT USER_ID FROM NCR_RESOLVE_USERS WHERE NCR_ID = {0} {1}) NCR_USERS
--#3 LM_NCR_QUALITY_PERSON (CDefectManagement.ProcessNCR, mail): the closure users of NCR {0}, who verify and close it ({1} a further condition or empty); the caller keeps USER_ID
SELECT * FROM (SELECT USER_ID FROM NCR_CLOSURE_USERS WHERE NCR_ID = {0} {1}) QUALITY_PERSONS
--#2 LM_NCR_APPROVER (CDefectManagement.ProcessNCR, mail): the approver of NCR {0} as USER_ID, where one is set ({1} a further condition or empty)
SELECT * FROM (SELECT APPROVER AS USER_ID FROM NCR_HDR WHERE NCR_ID = {0} AND APPROVER IS NOT NULL {1}) NCR_APPROVER
