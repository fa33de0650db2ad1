--#196 the login names of the user ids {0} (a comma list)
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
