--#3 GetSubmittalDetails (GetSubmittalHeader): the header of submittal {0} with its project (SUBMITTAL_HEADER)
SELECT S.*, O.ORDER_NO, O.ORDER_DESCRIPTION FROM SUBMITTAL_MST S LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = S.ORDER_ID WHERE S.SUBMITTAL_ID = {0}
--#1 GetSubmittalDetails (GetFileDetails): the files of submittal {0} (FILE_DETAILS)
SELECT D.*, F.ORIGINAL_F_NAME FROM SUBMITTAL_DET D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.SUBMITTAL_FILE_ID WHERE D.SUBMITTAL_ID = {0}
--#2 GetSubmittalDetails (GetRecipientDetails): the recipients of submittal {0} with their names (RECIPIENT_DETAILS)
SELECT R.SUBMITTAL_ID, R.LOGIN_NAME, R.RECIPIENT_TYPE, U.USER_NAME, U.EMAIL_ADDRESS FROM SUBMITTAL_RECIPIENTS R LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE R.SUBMITTAL_ID = {0}
--#1@CSubmittal.ValidateUpdateSubmittal ValidateUpdateSubmittal (SelectSubmittalMTID): the stored reference number, project and type of submittal {0}
SELECT SUBMITTAL_ID, SUBMITTAL_REF_NO, ORDER_ID, SUBMITTAL_TYPE FROM SUBMITTAL_MST WHERE SUBMITTAL_ID = {0}
--#1002 UpdateSubmittal: sets {0} on submittal {1}
UPDATE SUBMITTAL_MST SET {0} WHERE SUBMITTAL_ID = {1}
--#2002 UpdateSubmittal: removes recipient {1} of type {2} from submittal {0}
DELETE FROM SUBMITTAL_RECIPIENTS WHERE SUBMITTAL_ID = {0} AND LOGIN_NAME = '{1}' AND RECIPIENT_TYPE = {2}
--#4@CSubmittal.RegisterSubmittalFiles GetSubmittalWorkspace: the submittals user {1} created or receives, with their project, type and last operation, in order {2} (inside: the caller appends its "WHERE 1=1 ..." filter to the query; {0} the row limit as T-SQL writes it, "TOP n", is not PostgreSQL and is left out; {3} the custom field columns); the caller narrows it to its fields and appends its filter
SELECT * FROM (SELECT S.SUBMITTAL_ID, S.SUBMITTAL_REF_NO, S.SUBMITTAL_DESC, O.ORDER_NO, S.ORDER_ID, S.CREATED_BY, S.CREATED_ON, S.SUBMITTED_BY, S.SUBMITTED_ON,
    S.REPORT_FILE_ID, S.EXT_AGENCY_TRN_NO, S.LAST_EDITED_BY, S.LAST_EDITED_ON, TT.TRANS_DESC,
    (SELECT L.OPERATION_TYPE FROM SUBMITTAL_OPERATION_LOG L WHERE L.SUBMITTAL_ID = S.SUBMITTAL_ID ORDER BY L.ID DESC LIMIT 1) AS OPERATION_TYPE
    FROM SUBMITTAL_MST S LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = S.ORDER_ID LEFT JOIN TRANSMITTAL_TYPE_MSTR TT ON TT.TRANS_CODE = S.SUBMITTAL_TYPE
    WHERE S.CREATED_BY = '{1}' OR S.SUBMITTAL_ID IN (SELECT R.SUBMITTAL_ID FROM SUBMITTAL_RECIPIENTS R WHERE R.LOGIN_NAME = '{1}') {2}) SUBMITTAL_WORKSPACE
--#5@CSubmittal.RegisterSubmittalFiles GetSubmittalWorkspace (GetSubmittalWorkspaceForTotalCount): the submittals user {0} created or receives, for their count; the caller appends its filter
SELECT * FROM (SELECT S.SUBMITTAL_ID, S.SUBMITTAL_REF_NO, S.SUBMITTAL_DESC, O.ORDER_NO, S.ORDER_ID, S.CREATED_BY, S.CREATED_ON, S.SUBMITTED_BY, S.SUBMITTED_ON,
    S.REPORT_FILE_ID, S.EXT_AGENCY_TRN_NO, S.LAST_EDITED_BY, S.LAST_EDITED_ON, TT.TRANS_DESC
    FROM SUBMITTAL_MST S LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = S.ORDER_ID LEFT JOIN TRANSMITTAL_TYPE_MSTR TT ON TT.TRANS_CODE = S.SUBMITTAL_TYPE
    WHERE S.CREATED_BY = '{0}' OR S.SUBMITTAL_ID IN (SELECT R.SUBMITTAL_ID FROM SUBMITTAL_RECIPIENTS R WHERE R.LOGIN_NAME = '{0}')) SUBMITTAL_WORKSPACE
--#12@CSubmittal.UpdateSubmittal RemoveSubmittal: the files of submittal {0}, which are deleted with it (SUBMITTAL_FILE_ID)
SELECT SUBMITTAL_FILE_ID FROM SUBMITTAL_DET WHERE SUBMITTAL_ID = {0}
--#6@CSubmittal.UpdateSubmittal RemoveSubmittal: submittal {0}, narrowed by the caller to its reference number (whose number is marked deleted)
SELECT * FROM SUBMITTAL_MST WHERE SUBMITTAL_ID = {0}
--#2003@CSubmittal.UpdateSubmittal RemoveSubmittal: the file rows of submittal {0}
DELETE FROM SUBMITTAL_DET WHERE SUBMITTAL_ID = {0}
--#2004@CSubmittal.UpdateSubmittal RemoveSubmittal: the recipients of submittal {0}
DELETE FROM SUBMITTAL_RECIPIENTS WHERE SUBMITTAL_ID = {0}
--#2005@CSubmittal.UpdateSubmittal RemoveSubmittal: submittal {0}
DELETE FROM SUBMITTAL_MST WHERE SUBMITTAL_ID = {0}
--#18@CSubmittal.UpdateSubmittal UpdateSubmittal: the e-mail addresses of the recipients of submittal {0} other than its editor {1}, for the editor's address book
SELECT U.EMAIL_ADDRESS FROM SUBMITTAL_RECIPIENTS R JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE R.SUBMITTAL_ID = {0} AND U.LOGIN_NAME <> '{1}' AND coalesce(U.EMAIL_ADDRESS, '') <> ''
--#6@CSubmittal.RegisterSubmittalFiles RegisterSubmittalFiles: file {2} of submittal {1} takes the SET list {0} (REGISTERED_BY/ON and the FILE_ID and IDOC_ID of the document it is registered as)
UPDATE SUBMITTAL_DET SET {0} WHERE SUBMITTAL_ID = {1} AND SUBMITTAL_FILE_ID = {2}
