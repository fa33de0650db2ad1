--#1 GET_CONTACTS_BY_IDS (CWorkBreakdownStructure ValidateManageNotification): how many of the logins {0} (a quoted comma list) are users, as COUNT
SELECT COUNT(*) AS COUNT FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
