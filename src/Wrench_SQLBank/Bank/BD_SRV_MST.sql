--#15 a server with its address, vault and drive paths, whether it is disabled, its type and its parent server ({0} SERVER_ID); each caller keeps the columns it reads
SELECT * FROM (SELECT S.SERVER_ID, S.SERVER_URL, S.SERVER_VAULT_PATH, S.WRENCH_DRIVE_SHARED_PATH, S.WRENCH_DRIVE_LETTER, S.DISABLED, S.SERVER_TYPE, S.PARENT_SERVER_ID FROM SERVER_MST S WHERE S.SERVER_ID = {0}) R
