--#33 the mail operations among a list of ids ({0}: comma-separated ids)
SELECT MAIL_OPERATION_ID FROM MAIL_OPERATIONS WHERE MAIL_OPERATION_ID IN ({0})
