--#44 GET_USER_DETAILS_COUNT (ValidateManageModuleSecurity): how many of the listed logins are users ({0} quoted login names, comma separated)
SELECT COUNT(DISTINCT upper(LOGIN_NAME)) FROM USER_MSTR WHERE upper(LOGIN_NAME) IN (SELECT upper(L) FROM unnest(ARRAY[{0}]::text[]) AS L) AND isnull(IS_DELETED, 0) = 0
--#15 GET_GROUPS_DETAILS_COUNT (ValidateManageModuleSecurity): how many of the listed group ids are groups ({0} ids, comma separated)
SELECT COUNT(*) FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#6@CMail.11 ValidateFetchMails: the mail account of genealogy node {0} and whether the node takes in correspondence
SELECT GENO_KEY, IN_MAIL_ID, PASSWORD, GENO_CORRES, REVISION_SERIES_ID FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
--#258@CMail.11 ManageFromEmailAddress: the mail account the genealogy node of object {0} sends external mails from
SELECT D.USE_GENO_EMAIL_ID_FOR_EXT_MAILS, D.IN_MAIL_ID, D.PASSWORD FROM DP_LEVEL_DOC D WHERE D.GENO_KEY = {0}
