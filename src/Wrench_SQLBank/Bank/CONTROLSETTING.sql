--#246 the user whose control settings are saved
SELECT USER_ID, LOGIN_NAME, ORIGIN_ID FROM USER_MSTR WHERE USER_ID = {0}
