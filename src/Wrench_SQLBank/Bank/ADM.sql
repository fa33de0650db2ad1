--#44 GET_USER_DETAILS_COUNT (ValidateManageModuleSecurity): how many of the listed logins are users ({0} quoted login names, comma separated)
SELECT COUNT(DISTINCT upper(LOGIN_NAME)) FROM USER_MSTR WHERE upper(LOGIN_NAME) IN (SELECT upper(L) FROM unnest(ARRAY[{0}]::text[]) AS L) AND isnull(IS_DELETED, 0) = 0
--#15 GET_GROUPS_DETAILS_COUNT (ValidateManageModuleSecurity): how many of the listed group ids are groups ({0} ids, comma separated)
SELECT COUNT(*) FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
