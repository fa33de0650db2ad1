--#1035 GetNextId of CRiskManagement: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#35@CRiskManagement.ManageRiskConsequenceAnalysis (CRiskManagement.ManageRiskConsequenceAnalysis): the consequence analysis rows {0} (a list of ids) with their consequence codes
SELECT A.RISK_CONSEQUENCE_ANALYSIS_ID, A.RISK_CONSEQUENCE_ID, M.RISK_CONSEQUENCE_CODE FROM RISK_CONSEQUENCE_ANALYSIS A
    LEFT JOIN RISK_CONSEQUENCE_MASTER M ON M.RISK_CONSEQUENCE_ID = A.RISK_CONSEQUENCE_ID WHERE A.RISK_CONSEQUENCE_ANALYSIS_ID IN ({0})
--#42@CRiskManagement.ManageRiskConsequenceAnalysis (CRiskManagement.ManageRiskConsequenceAnalysis): the consequences {0} (a list of ids) with their codes
SELECT RISK_CONSEQUENCE_ID, RISK_CONSEQUENCE_CODE FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID IN ({0})
--#2003@CRiskManagement.ManageRiskConsequenceAnalysis (CRiskManagement.ManageRiskConsequenceAnalysis): removes consequence analysis row {0}
DELETE FROM RISK_CONSEQUENCE_ANALYSIS WHERE RISK_CONSEQUENCE_ANALYSIS_ID = {0}
--#1003@CRiskManagement.ManageRiskConsequenceAnalysis (CRiskManagement.ManageRiskConsequenceAnalysis): sets {0} (a SET list) on consequence analysis row {1}
UPDATE RISK_CONSEQUENCE_ANALYSIS SET {0} WHERE RISK_CONSEQUENCE_ANALYSIS_ID = {1}
--#2@CRiskManagement.ManageRiskCauseAnalysis GetRiskCause (CRiskManagement.ManageRiskCauseAnalysis): the risk causes {0} (a list of ids) with their codes
SELECT RISK_CAUSE_ID, RISK_CAUSE_CODE FROM RISK_CAUSE_MASTER WHERE RISK_CAUSE_ID IN ({0})
--#3@CRiskManagement.ManageRiskCauseAnalysis GetRiskCauseAnalysis (CRiskManagement.ManageRiskCauseAnalysis): the cause analysis rows {0} (a list of ids) with their cause codes
SELECT A.RISK_CAUSE_ANALYSIS_ID, A.RISK_CAUSE_ID, M.RISK_CAUSE_CODE FROM RISK_CAUSE_ANALYSIS A
    LEFT JOIN RISK_CAUSE_MASTER M ON M.RISK_CAUSE_ID = A.RISK_CAUSE_ID WHERE A.RISK_CAUSE_ANALYSIS_ID IN ({0})
--#1@CRiskManagement.ManageRiskCauseAnalysis DeleteRiskCauseAnalysis (CRiskManagement.ManageRiskCauseAnalysis): removes cause analysis row {0}
DELETE FROM RISK_CAUSE_ANALYSIS WHERE RISK_CAUSE_ANALYSIS_ID = {0}
--#4@CRiskManagement.ManageRiskCauseAnalysis UpdateRiskCauseAnalysis (CRiskManagement.ManageRiskCauseAnalysis): sets {0} (a SET list) on cause analysis row {1}
UPDATE RISK_CAUSE_ANALYSIS SET {0} WHERE RISK_CAUSE_ANALYSIS_ID = {1}
