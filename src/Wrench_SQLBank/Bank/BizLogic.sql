--#3 GetLoginDetailsQry: the open session of a login id
SELECT LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, LOGIN_TIME, LAST_ACCESS_TIME
FROM LOGIN_DETAILS
WHERE LOGIN_ID = {0} AND LOGOUT_TIME IS NULL
--#6 GetUpdateLoginDetailLogoutQry: closes a session
UPDATE LOGIN_DETAILS SET LOGOUT_TIME = getdate(), LOGIN_STATUS = 0 WHERE LOGIN_ID = {0}
--#7 GetUserCodeFromLoginName: the user of a login name
SELECT USER_ID, USER_NAME, LANGUAGE FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper({0}) AND isnull(IS_DELETED, 0) = 0
--#10 ReleaseUsedLicenceQry: frees the licence seat of a session
DELETE FROM USED_LICENSE WHERE LOGIN_ID = {0}
--#168 the date formats a date block can take
SELECT F.DATE_FORMAT FROM (VALUES (1, 'MM/YY'), (2, 'MMM/YY'), (3, 'MM/YYYY'), (4, 'MMM/YYYY'), (5, 'DD/MM/YY'), (6, 'DD/MM/YYYY'), (7, 'DD/MMM/YYYY')) AS F (SL_NO, DATE_FORMAT) ORDER BY F.SL_NO
--#169 the blocks of the id list {0} (all blocks when it is empty)
SELECT BLOCK_ID, BLOCK_CODE, BLOCK_DESC, BLOCK_TYPE, LENGTH, DATA_TYPE, DEFAULT_VALUE, QUERY, DATE_FORMAT, LAST_EDITED_BY, LAST_EDITED_ON
FROM NGEN_BLOCK_MASTER WHERE '{0}' = '' OR BLOCK_ID::text = ANY (string_to_array(replace('{0}', ' ', ''), ',')) ORDER BY BLOCK_ID
--#170 the number templates that use the blocks of the id list {0} (all blocks when it is empty)
SELECT D.BLOCK_ID, T.TEMPLATE_ID, T.TEMPLATE_CODE, T.TEMPLATE_DESC, D.POSITION
FROM NGEN_TEMPLATE_DETAILS D JOIN NGEN_TEMPLATE_MASTER T ON T.TEMPLATE_ID = D.TEMPLATE_ID
WHERE '{0}' = '' OR D.BLOCK_ID::text = ANY (string_to_array(replace('{0}', ' ', ''), ',')) ORDER BY D.BLOCK_ID, T.TEMPLATE_ID
