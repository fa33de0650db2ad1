--#1 a project ({0} ORDER_ID): its record, as the callers read its number, description, rates and settings
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#276 DraftTender: the tender internal distribution list of project {0}, which a new tender of it takes over
SELECT L.ORDER_ID, L.USER_ID FROM ORDER_TENDER_INT_DISTRIBUTION_LIST L WHERE L.ORDER_ID = {0}
--#31@CCost.GetVOWDCashFlow GetVOWDCashFlow of CCost: the value of work done on the commitments of order {0}: the planned ({1}: the caller's range on CERT_PLAN_FINISH_DATE), forecast ({2}: on CERT_FORECAST_FINISH_DATE) and done ({3}: on CERT_ACTUAL_DATE) values of their payment terms' certification, per period (a week where {4} is 2, else a month); {5} the week start and {6} the day of the month the caller gives (null: the calendar's)
SELECT PERIOD_START, sum(PLANNED_AMOUNT) AS PLANNED_AMOUNT, sum(FORECAST_AMOUNT) AS FORECAST_AMOUNT, sum(ACTUAL_AMOUNT) AS ACTUAL_AMOUNT FROM (
SELECT CASE WHEN {4} = 2 THEN date_trunc('week', CERT_PLAN_FINISH_DATE) ELSE date_trunc('month', CERT_PLAN_FINISH_DATE) END AS PERIOD_START, coalesce(P.CERT_PLAN_AMOUNT, 0) AS PLANNED_AMOUNT, 0 AS FORECAST_AMOUNT, 0 AS ACTUAL_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS P WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND P.OBJECT_ID IN (SELECT COMMITMENT_ID FROM COST_COMMITMENT WHERE ORDER_ID = {0}) {1}
UNION ALL SELECT CASE WHEN {4} = 2 THEN date_trunc('week', CERT_FORECAST_FINISH_DATE) ELSE date_trunc('month', CERT_FORECAST_FINISH_DATE) END, 0, coalesce(P.CERT_FORECAST_AMOUNT, P.CERT_PLAN_AMOUNT, 0), 0 FROM COST_COMMITMENT_PAYMENT_TERMS P WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND P.OBJECT_ID IN (SELECT COMMITMENT_ID FROM COST_COMMITMENT WHERE ORDER_ID = {0}) {2}
UNION ALL SELECT CASE WHEN {4} = 2 THEN date_trunc('week', CERT_ACTUAL_DATE) ELSE date_trunc('month', CERT_ACTUAL_DATE) END, 0, 0, coalesce(P.CERT_VOWD_AMOUNT, P.CERT_ACTUAL_AMOUNT, 0) FROM COST_COMMITMENT_PAYMENT_TERMS P WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND P.OBJECT_ID IN (SELECT COMMITMENT_ID FROM COST_COMMITMENT WHERE ORDER_ID = {0}) {3}
) CASHFLOW_VOWD GROUP BY PERIOD_START ORDER BY PERIOD_START
--#1@CProjects.RemoveOrderLifecycleDistributionOption GET_ADDED_USER_COUNT_MULTIPLE_FOXO: how many of the users given ({0}, a list of quoted login names) exist
SELECT count(DISTINCT LOGIN_NAME) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#8@CProjects.RemoveOrderLifecycleDistributionOption VALIDATE_DISTRIBUTION_LIST: how many of the distribution lists given ({0}, a comma list of DIST_LIST_IDs) exist
SELECT count(DISTINCT DIST_LIST_ID) AS "COUNT" FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_ID IN ({0})
--#9@CProjects.RemoveOrderLifecycleDistributionOption VALIDATE_USER_GROUP: how many of the user groups given ({0}, a comma list of GROUP_CODEs) exist
SELECT count(DISTINCT GROUP_CODE) AS "COUNT" FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#2@CDocument.GetRevisionInfo GetRevisionInfo S_REV_SERIES_BY_ORDER_ID: the documents' revision series of project {0} (as DOC_REV_SERIES_ID and REV_SERIES_ID)
SELECT * FROM (SELECT ORDER_ID, DOC_REV_SERIES_ID, DOC_REV_SERIES_ID AS REV_SERIES_ID FROM ORDER_MASTER) X WHERE ORDER_ID = {0}
--#1@CDocument.GetRevisionInfo GetRevisionInfo S_LCS_ORDER_BY_LCS_ID_ORDER_ID: the revision series project {1} gives life-cycle status {0}
SELECT * FROM (SELECT O.ORDER_ID, L.STATUS_ID, O.REV_SERIES_ID, O.USE_EXISTING_REV_SERIES AS USE_EXT_REV_SERIES FROM ORDER_LCS O JOIN LIFECYCLE_STATUS_MASTER L ON L.STATUS_CODE = O.STATUS_CODE) X WHERE STATUS_ID = {0} AND ORDER_ID = {1}
