--#22 DisableUser: the open sessions of a user ({0} login name), which are released
SELECT LOGIN_ID FROM LOGIN_DETAILS WHERE upper(LOGIN_NAME) = upper('{0}') AND LOGOUT_TIME IS NULL
