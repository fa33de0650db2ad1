--#1@CMaster.UpdateRiskConsequence GetRiskConsequenceDetails: risk consequence {0}
SELECT RISK_CONSEQUENCE_ID, RISK_CONSEQUENCE_PARENT_ID, CONSEQUENCE_LEVEL_NUMBER, RISK_CONSEQUENCE_CODE, RISK_CONSEQUENCE_DESC, RISK_CONSEQUENCE_TYPE, SL_NO,
    IS_LEAF_LEVEL, FINANCIAL_VALUE, CONSEQUENCE_VALUE FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID = {0}
--#2@CMaster.UpdateRiskConsequence UpdateRiskConsequence: {0} the SET list of GetSetStatement, {1} the consequence id
UPDATE RISK_CONSEQUENCE_MASTER SET {0} WHERE RISK_CONSEQUENCE_ID = {1}
--#3@CMaster.UpdateRiskConsequence CheckExistsRiskConsequenceInLibRiskDetails: the risks analysed with risk consequence {0}
SELECT COUNT(*) AS CNT FROM RISK_CONSEQUENCE_ANALYSIS WHERE RISK_CONSEQUENCE_ID = {0}
--#4@CMaster.UpdateRiskConsequence CheckExistsRiskConsequenceInRefValTab: the consequences under risk consequence {0}
SELECT COUNT(*) AS CNT FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_PARENT_ID = {0}
--#5@CMaster.UpdateRiskConsequence RemoveRiskConsequenceFromLnkCompRisk: the analyses that name risk consequence {0}
DELETE FROM RISK_CONSEQUENCE_ANALYSIS WHERE RISK_CONSEQUENCE_ID = {0}
--#6@CMaster.UpdateRiskConsequence RemoveRiskConsequence: risk consequence {0}
DELETE FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID = {0}
--#44 GET_USER_DETAILS_COUNT (ValidateManageModuleSecurity): how many of the listed logins are users ({0} quoted login names, comma separated)
SELECT COUNT(DISTINCT upper(LOGIN_NAME)) FROM USER_MSTR WHERE upper(LOGIN_NAME) IN (SELECT upper(L) FROM unnest(ARRAY[{0}]::text[]) AS L) AND isnull(IS_DELETED, 0) = 0
--#15 GET_GROUPS_DETAILS_COUNT (ValidateManageModuleSecurity): how many of the listed group ids are groups ({0} ids, comma separated)
SELECT COUNT(*) FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#6@CMail.ValidateFetchMails ValidateFetchMails: the mail account of genealogy node {0} and whether the node takes in correspondence
SELECT GENO_KEY, IN_MAIL_ID, PASSWORD, GENO_CORRES, REVISION_SERIES_ID FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
--#258@CMail.ValidateFetchMails ManageFromEmailAddress: the mail account the genealogy node of object {0} sends external mails from
SELECT D.USE_GENO_EMAIL_ID_FOR_EXT_MAILS, D.IN_MAIL_ID, D.PASSWORD FROM DP_LEVEL_DOC D WHERE D.GENO_KEY = {0}
