--#1 GetUserEMailAddress (CMail.NotifyIssue, read as LOGIN_NAME): the users {0} (a comma list of USER_ID) with their login names and e-mail addresses
SELECT USER_ID, LOGIN_NAME, EMAIL_ADDRESS FROM USER_MSTR WHERE USER_ID IN ({0})
