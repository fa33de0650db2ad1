--#20256 IncrementAutonumber (CSubmittal.GetNextId): advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#1 ValidateSubmittalProperties: the submittals other than {1} that carry reference number {0} (CNT)
SELECT COUNT(*) AS CNT FROM SUBMITTAL_MST WHERE SUBMITTAL_REF_NO = '{0}' AND SUBMITTAL_ID <> {1}
--#2 ValidateSubmittalProperties: the recipients of submittal {0}
SELECT SUBMITTAL_ID, LOGIN_NAME, RECIPIENT_TYPE FROM SUBMITTAL_RECIPIENTS WHERE SUBMITTAL_ID = {0}
--#1002 SubmitSubmittal/CompleteSubmittal: sets {0} (a SET list: the status, who and when) on submittal {1}
UPDATE SUBMITTAL_MST SET {0} WHERE SUBMITTAL_ID = {1}
