--#289 InviteTender: the vendors (origins) whose ids {0} lists, comma-separated, with the default user each invitation goes to
SELECT O.ORIGIN_ID, O.ORIGIN_CODE, O.ORIGIN_NAME, O.DEFAULT_USER_ID FROM ORIGIN O WHERE O.ORIGIN_ID IN ({0}) ORDER BY O.ORIGIN_ID
