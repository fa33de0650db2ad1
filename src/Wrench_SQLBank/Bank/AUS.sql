--#5 ValidateFetchMails: the system's mail server settings
SELECT MAIL_SERVER_TYPE, MAIL_SERVER_NAME, MAIL_PORT, MAIL_FETCH_SERVER_NAME, MAIL_FETCH_PORT, FETCH_MAIL_AUTHENTICATION_TYPE FROM CONFIG_MAIL LIMIT 1
--#1016 RetryFailedExternalMail: the external recipients of failed mail {0} wait for the send again (the failure that UpdateRecepientStatus recorded, MAIL_STATUS 0 with the error as REMARKS, is cleared)
UPDATE MAIL_RECIPIENTS_EXTERNAL SET MAIL_STATUS = 0, REMARKS = NULL, EXT_MAIL_PENDING = 1 WHERE MAIL_ID = {0}
--#1017 RetryFailedExternalMail: mail {0} is pending for its external send again (the flag MAIL #9503 clears once it is sent)
UPDATE MAIL_BOX SET EXT_MAIL_PENDING = 1 WHERE MAIL_ID = {0}
