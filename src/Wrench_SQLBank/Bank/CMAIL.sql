--#33 the mail operations among a list of ids ({0}: comma-separated ids)
SELECT OPERATION_ID FROM MAIL_SETTINGS_SYS WHERE OPERATION_ID IN ({0})
