--#3 GetSubmittalDetails (GetSubmittalHeader): the header of submittal {0} with its project (SUBMITTAL_HEADER)
SELECT S.*, O.ORDER_NO, O.ORDER_DESCRIPTION FROM SUBMITTAL_MST S LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = S.ORDER_ID WHERE S.SUBMITTAL_ID = {0}
--#1 GetSubmittalDetails (GetFileDetails): the files of submittal {0} (FILE_DETAILS)
SELECT D.*, F.ORIGINAL_F_NAME FROM SUBMITTAL_DET D LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.SUBMITTAL_ID = {0}
--#2 GetSubmittalDetails (GetRecipientDetails): the recipients of submittal {0} with their names (RECIPIENT_DETAILS)
SELECT R.SUBMITTAL_ID, R.LOGIN_NAME, R.RECIPIENT_TYPE, U.USER_NAME, U.EMAIL_ADDRESS FROM SUBMITTAL_RECIPIENTS R LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE R.SUBMITTAL_ID = {0}
--#1@CSubmittal.11 ValidateUpdateSubmittal (SelectSubmittalMTID): the stored reference number, project and type of submittal {0}
SELECT SUBMITTAL_ID, SUBMITTAL_REF_NO, ORDER_ID, SUBMITTAL_TYPE FROM SUBMITTAL_MST WHERE SUBMITTAL_ID = {0}
--#1002 UpdateSubmittal: sets {0} on submittal {1}
UPDATE SUBMITTAL_MST SET {0} WHERE SUBMITTAL_ID = {1}
--#2002 UpdateSubmittal: removes recipient {1} of type {2} from submittal {0}
DELETE FROM SUBMITTAL_RECIPIENTS WHERE SUBMITTAL_ID = {0} AND LOGIN_NAME = '{1}' AND RECIPIENT_TYPE = {2}
