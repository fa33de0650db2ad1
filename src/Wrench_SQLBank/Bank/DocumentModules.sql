--#18 CreateSubmittal: the e-mail addresses of the recipients of submittal {0} other than its creator {1}, for the creator's address book
SELECT U.EMAIL_ADDRESS FROM SUBMITTAL_RECIPIENTS R JOIN USER_MSTR U ON U.LOGIN_NAME = R.LOGIN_NAME WHERE R.SUBMITTAL_ID = {0} AND U.LOGIN_NAME <> '{1}' AND coalesce(U.EMAIL_ADDRESS, '') <> ''
