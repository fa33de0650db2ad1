--#1035 GetNextId of CCost: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#1 GetBudgetLineItemDetails of CCost: the budget line item {0} with its cost code
SELECT L.BUDGET_LINEITEM_ID, L.BUDGET_LINEITEM_NO, L.BUDGET_LINEITEM_DESC, L.ORDER_ID, L.COST_CODE_ID, C.COST_CODE, C.COST_CODE_DESCRIPTION, L.BUDGET_REVISION, L.BUDGET_QUANTITY, L.BUDGET_RATE, L.BUDGET_AMOUNT, L.PR_VALUE, L.RULE_SET_ID, L.CREATED_USER_ID, L.CREATED_ON, L.LAST_EDITED_USER_ID, L.LAST_EDITED_ON FROM COST_BUDGET_LINEITEM L LEFT JOIN COST_CODE_MASTER C ON C.COST_CODE_ID = L.COST_CODE_ID WHERE L.BUDGET_LINEITEM_ID = {0}
--#2 GetBudgetLineItemList of CCost: the budget line items of order {0}, {1} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT L.BUDGET_LINEITEM_ID, L.BUDGET_LINEITEM_NO, L.BUDGET_LINEITEM_DESC, L.ORDER_ID, L.COST_CODE_ID, C.COST_CODE, C.COST_CODE_DESCRIPTION, L.BUDGET_REVISION, L.BUDGET_QUANTITY, L.BUDGET_RATE, L.BUDGET_AMOUNT, L.PR_VALUE, L.RULE_SET_ID FROM COST_BUDGET_LINEITEM L LEFT JOIN COST_CODE_MASTER C ON C.COST_CODE_ID = L.COST_CODE_ID) LINEITEM_LIST WHERE ORDER_ID = {0} {1} ORDER BY BUDGET_LINEITEM_NO
--#3 UpdateBudgetLineItem of CCost: the SET statement {0} on budget line item {1}
UPDATE COST_BUDGET_LINEITEM SET {0} WHERE BUDGET_LINEITEM_ID = {1}
--#19 GetCommitmentList of CCost: the commitments of order {0}, of category {1} (-1: every category), {2} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT M.COMMITMENT_ID, M.COMMITMENT_REF_NO, M.COMMITMENT_DESCRIPTION, M.ORDER_ID, M.CATEGORY_ID, M.COMMITMENT_TYPE, M.COMMITMENT_STATUS, M.BUDGET_LINEITEM_ID, L.BUDGET_LINEITEM_NO, M.COST_CODE_ID, C.COST_CODE, C.COST_CODE_DESCRIPTION, M.TOTAL_AMOUNT, M.CURRENCY_ID, M.COMMITMENT_DATE, M.PAYMENT_DAYS, M.ORIGIN_ID, M.PO_NO, M.PR_NO, M.TENDER_ID, M.CREATED_ON FROM COST_COMMITMENT M LEFT JOIN COST_BUDGET_LINEITEM L ON L.BUDGET_LINEITEM_ID = M.BUDGET_LINEITEM_ID LEFT JOIN COST_CODE_MASTER C ON C.COST_CODE_ID = M.COST_CODE_ID) COMMITMENT_LISTS WHERE ORDER_ID = {0} AND ({1} = -1 OR CATEGORY_ID = {1}) {2} ORDER BY COMMITMENT_REF_NO
--#1@CCost.GetCommitments GetCommitments of CCost (CCostQuerySnip.Base): the commitments of order {0}; {1} {2} {3} {4} the summary snippets #3, #5, #4, #2 of the report (ADVANCED 1) or empty, {5} the category (-1: every category), {6} " AND CC.BUDGET_LINEITEM_ID IS NOT NULL" or empty
SELECT CC.COMMITMENT_ID, CC.COMMITMENT_REF_NO, CC.COMMITMENT_DESCRIPTION, CC.ORDER_ID, CC.CATEGORY_ID, CC.COMMITMENT_TYPE, CC.COMMITMENT_STATUS, CC.BUDGET_LINEITEM_ID, CC.COST_CODE_ID, C.COST_CODE, CC.TOTAL_AMOUNT, CC.CURRENCY_ID, CC.COMMITMENT_DATE, CC.PAYMENT_DAYS {2} FROM COST_COMMITMENT CC LEFT JOIN COST_CODE_MASTER C ON C.COST_CODE_ID = CC.COST_CODE_ID {4} WHERE CC.ORDER_ID = {0} AND ({5} = -1 OR CC.CATEGORY_ID = {5}) {6} {1} {3}
--#2@CCost.GetCommitments GetCommitments of CCost (CCostQuerySnip.SummaryBaseJoin): the invoices of each commitment, for the report
LEFT JOIN COST_COMMITMENT_INVOICE_REGISTER I ON I.COMMITMENT_ID = CC.COMMITMENT_ID
--#3@CCost.GetCommitments GetCommitments of CCost (CCostQuerySnip.SummaryGroup): one report row per commitment
GROUP BY CC.COMMITMENT_ID, C.COST_CODE_ID
--#4@CCost.GetCommitments GetCommitments of CCost (CCostQuerySnip.SummaryOrderBy): the report in the order of the reference numbers
ORDER BY CC.COMMITMENT_REF_NO
--#5@CCost.GetCommitments GetCommitments of CCost (CCostQuerySnip.SummaryPrime): the invoiced, paid and open amounts of each commitment, for the report
, coalesce(sum(I.INVOICE_AMOUNT), 0) AS INVOICED_AMOUNT, coalesce(sum(I.PAID_AMOUNT), 0) AS PAID_AMOUNT, CC.TOTAL_AMOUNT - coalesce(sum(I.INVOICE_AMOUNT), 0) AS BALANCE_AMOUNT
--#13 ValidateUpdateCommitment of CCost: how many other commitments than {0} carry the reference number {1} (quotes doubled by the caller)
SELECT count(*) AS CNT FROM COST_COMMITMENT WHERE COMMITMENT_ID <> {0} AND COMMITMENT_REF_NO = '{1}'
--#79 ValidateUpdateCommitment of CCost: how many BOQ items of commitment {0}, other than those updated or removed ({1}), carry a budget line item of their own
SELECT count(*) AS CNT FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_ID = {0} AND COMMITMENT_BOQ_ID NOT IN ({1}) AND BUDGET_LINEITEM_ID > 0
--#80 ValidateUpdateCommitment of CCost: how many BOQ items of commitment {0}, other than those updated or removed ({1}), carry no budget line item
SELECT count(*) AS CNT FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_ID = {0} AND COMMITMENT_BOQ_ID NOT IN ({1}) AND coalesce(BUDGET_LINEITEM_ID, 0) <= 0
--#1004 UpdateCommitment of CCost: the SET statement {0} on commitment {1}
UPDATE COST_COMMITMENT SET {0} WHERE COMMITMENT_ID = {1}
--#2028 UpdateCommitment of CCost: removes the commitment BOQ item {0}
DELETE FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_BOQ_ID = {0}
--#66 UpdateCommitment of CCost: the BOQ items of commitment {0} (bound)
SELECT BOQ_ITEM_ID FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_ID = {0}::int AND BOQ_ITEM_ID IS NOT NULL
--#45 GetChangeRequestList of CCost: the change requests of order {0} with the amount of their items, {1} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT H.CHANGE_REQUEST_ID, H.CHANGE_REQUEST_REF_NO, H.CHANGE_REQUEST_TYPE, H.CHANGE_REQUEST_STATUS, H.CHANGE_REQUEST_REMARKS, H.ORDER_ID, H.CATEGORY_ID, H.CREATED_ON AS CHANGE_REQUEST_DATE, H.CREATED_USER_ID, (SELECT coalesce(sum(D.AMOUNT), 0) FROM COST_CHANGE_REQUEST_DTL D WHERE D.CHANGE_REQUEST_ID = H.CHANGE_REQUEST_ID) AS AMOUNT FROM COST_CHANGE_REQUEST_HDR H) CHANGE_REQUEST_ITEM_DTL WHERE ORDER_ID = {0} {1} ORDER BY CHANGE_REQUEST_REF_NO
--#1@CCostBudget GetChangeRequestDetails of CCost (QRYGetChangeRequestHeader): the header of change request {0}
SELECT H.CHANGE_REQUEST_ID, H.CHANGE_REQUEST_REF_NO, H.CHANGE_REQUEST_TYPE, H.CHANGE_REQUEST_STATUS, H.CHANGE_REQUEST_REMARKS, H.ORDER_ID, O.ORDER_NO, H.CATEGORY_ID, H.CREATED_ON AS CHANGE_REQUEST_DATE, H.CREATED_USER_ID, H.LAST_EDITED_USER_ID, H.LAST_EDITED_ON FROM COST_CHANGE_REQUEST_HDR H LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID WHERE H.CHANGE_REQUEST_ID = {0}
--#2@CCostBudget GetChangeRequestDetails of CCost (QRYGetChangeRequestItemDetail): the items of change request {0} with their budget line items
SELECT D.CHANGE_REQUEST_DTL_ID, D.CHANGE_REQUEST_ID, D.OBJECT_ID, L.BUDGET_LINEITEM_NO, L.BUDGET_LINEITEM_DESC, D.QUANTITY, D.RATE, D.AMOUNT, D.CHANGE_REQUEST_DTL_REMARKS FROM COST_CHANGE_REQUEST_DTL D LEFT JOIN COST_BUDGET_LINEITEM L ON L.BUDGET_LINEITEM_ID = D.OBJECT_ID WHERE D.CHANGE_REQUEST_ID = {0} ORDER BY D.CHANGE_REQUEST_DTL_ID
--#3@CCostBudget RemoveChangeRequest of CCost (QRYRemoveChangeRequestActivitiesDetail): removes the items of change request {0}
DELETE FROM COST_CHANGE_REQUEST_DTL WHERE CHANGE_REQUEST_ID = {0}
--#4@CCostBudget RemoveChangeRequest of CCost (QRYRemoveChangeRequestHeader): removes change request {0}
DELETE FROM COST_CHANGE_REQUEST_HDR WHERE CHANGE_REQUEST_ID = {0}
--#1@CCost.UpdateChangeRequest ValidateUpdateChangeRequest of CCost (CHECK_UNIQUE_CHANGE_REQUEST_REF_NO_A): how many other change requests than {1} carry reference number {0} (quotes doubled by the caller)
SELECT count(*) AS "COUNT" FROM COST_CHANGE_REQUEST_HDR WHERE CHANGE_REQUEST_REF_NO = '{0}' AND CHANGE_REQUEST_ID <> {1}
--#2@CCost.UpdateChangeRequest UpdateChangeRequest of CCost (UPDATE_CHANGE_REQUEST_HEADER): the SET statement {0} on change request {1}
UPDATE COST_CHANGE_REQUEST_HDR SET {0} WHERE CHANGE_REQUEST_ID = {1}
--#33 ValidateUpdateChangeOrder of CCost: change order {0} with its status and project
SELECT CHANGE_ORDER_ID, CHANGE_ORDER_STATUS, ORDER_ID FROM COST_CHANGE_ORDER_HDR WHERE CHANGE_ORDER_ID = {0}
--#51 ValidateUpdateChangeOrder of CCost: how many other change orders than {1} carry reference number {0}
SELECT count(*) AS "COUNT" FROM COST_CHANGE_ORDER_HDR WHERE CHANGE_ORDER_REF_NO = '{0}' AND CHANGE_ORDER_ID <> {1}
--#1010 UpdateChangeOrder of CCost: the SET statement {0} on change order {1}
UPDATE COST_CHANGE_ORDER_HDR SET {0} WHERE CHANGE_ORDER_ID = {1}
--#2016 RemoveChangeOrder of CCost: removes the items of change order {0}
DELETE FROM COST_CHANGE_ORDER_DTL WHERE CHANGE_ORDER_ID = {0}
--#2014 RemoveChangeOrder of CCost: removes change order {0}
DELETE FROM COST_CHANGE_ORDER_HDR WHERE CHANGE_ORDER_ID = {0}
--#1@CCost.ValidateCreatePaymentTerms ValidateCreatePaymentTerms of CCost (GET_COMMITMENT_ID_FOR_PAYMENT_TERM): the object of payment term {0}
SELECT OBJECT_ID, OBJECT_TYPE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}
--#2@CCost.ValidateCreatePaymentTerms ValidateCreatePaymentTerms of CCost (GET_HEADER_LINEITEM_DATES): the start and end dates of the project of commitment {0}
SELECT O.START_DATE, O.END_DATE FROM COST_COMMITMENT C JOIN ORDER_MASTER O ON O.ORDER_ID = C.ORDER_ID WHERE C.COMMITMENT_ID = {0}
--#3@CCost.ValidateCreatePaymentTerms ValidateCreatePaymentTerms of CCost (GET_LINEITEM_COMMITMENT_CONTENTS): the commitment {0} on budget line item {1} (or with a BOQ item on it)
SELECT C.COMMITMENT_ID FROM COST_COMMITMENT C WHERE C.COMMITMENT_ID = {0} AND (C.BUDGET_LINEITEM_ID = {1} OR EXISTS (SELECT 1 FROM COST_COMMITMENT_BOQ B WHERE B.COMMITMENT_ID = C.COMMITMENT_ID AND B.BUDGET_LINEITEM_ID = {1}))
--#4@CCost.ValidateCreatePaymentTerms ValidateCreatePaymentTerms of CCost (GET_SUM_PAYMENTS_FOR_OBJECT): the percentage already given by the payment terms of object {0} under parent term {1} (0: the top level)
SELECT coalesce(sum(PAYMENT_PERCENTAGE), 0) AS PAYMENT_PERCENTAGE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND coalesce(PARENT_PAYMENT_TERM_ID, 0) = {1}
--#5@CCost.ValidateCreatePaymentTerms ValidateCreatePaymentTerms of CCost (GET_SUM_PAYMENT_TERM_DATES): the certification dates of parent payment term {0}
SELECT CERT_PLAN_START_DATE, CERT_PLAN_FINISH_DATE, CERT_FORECAST_START_DATE, CERT_FORECAST_FINISH_DATE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}
--#20 CreatePaymentTerms of CCost: the highest serial number of the payment terms of object {0} under parent term {1} (object type {2})
SELECT coalesce(max(SL_NO), 0) AS MAX_SL_NO FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND PARENT_PAYMENT_TERM_ID = {1} AND OBJECT_TYPE = {2}
--#21 CreatePaymentTerms of CCost: the highest serial number of the top-level payment terms of object {0} (object type {1})
SELECT coalesce(max(SL_NO), 0) AS MAX_SL_NO FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND PARENT_PAYMENT_TERM_ID IS NULL
--#73 CreatePaymentTerms of CCost: level, object and id of the parent payment term {0}
SELECT PAYMENT_TERM_LEVEL, OBJECT_ID, PAYMENT_TERM_ID, OBJECT_TYPE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}
--#10@CCost.ValidateCreateCommitmentInvoice ValidateCreateCommitmentInvoice of CCost (spGetCommitmentOrderId): the project of commitment {0}
SELECT ORDER_ID FROM COST_COMMITMENT WHERE COMMITMENT_ID = {0}
--#56@CCost.GetCommitmentInvoiceDetails GetCommitmentInvoiceDetails of CCost: invoice {0} with its commitment
SELECT I.INVOICE_ID, I.INVOICE_REF_NO, I.INVOICE_DESC, I.INVOICE_DATE, I.COMMITMENT_ID, C.COMMITMENT_REF_NO, C.ORDER_ID, I.PAYMENT_TERM_ID, I.PAYMENT_STATUS, I.INVOICE_AMOUNT, I.PAID_AMOUNT, I.CONVERSION_RATE, I.EXPECTED_PAYMENT_DATE, I.CREATED_USER_ID, I.CREATED_ON, I.LAST_EDITED_USER_ID, I.LAST_EDITED_ON FROM COST_COMMITMENT_INVOICE_REGISTER I LEFT JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = I.COMMITMENT_ID WHERE I.INVOICE_ID = {0}
--#57@CCost.GetCommitmentInvoiceDetails GetCommitmentInvoiceDetails of CCost: the attachments of invoice {0}
SELECT INVOICE_ATTACHMENT_ID, INVOICE_ID, OBJECT_ID, OBJECT_TYPE, OBJECT_REV_NO, FILE_NAME, FILE_URL, INVOICE_ATTACHMENTS_REMARKS, ATTACHED_BY, ATTACHED_ON FROM COST_COMMITMENT_INVOICE_ATTACHMENTS WHERE INVOICE_ID = {0} ORDER BY INVOICE_ATTACHMENT_ID
--#58@CCost.BulkImportCommitmentInvoice GetCommitmentInvoiceList of CCost: the invoices of the commitments of order {0}, of commitment category {1} (-1: every category), {2} the caller's filter (" AND (...)" or empty)
SELECT * FROM (SELECT I.INVOICE_ID, I.INVOICE_REF_NO, I.INVOICE_DESC, I.INVOICE_DATE, I.COMMITMENT_ID, C.COMMITMENT_REF_NO, C.ORDER_ID, C.CATEGORY_ID, I.PAYMENT_TERM_ID, I.PAYMENT_STATUS, I.INVOICE_AMOUNT, I.PAID_AMOUNT, I.EXPECTED_PAYMENT_DATE FROM COST_COMMITMENT_INVOICE_REGISTER I JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = I.COMMITMENT_ID) COMMITMENT_INVOICE_LIST WHERE ORDER_ID = {0} AND ({1} = -1 OR CATEGORY_ID = {1}) {2} ORDER BY INVOICE_REF_NO
--#1@CCost.GetBaselineDetails GetBaselineDetails of CCost: baseline {0}, its header with each line item frozen under it
SELECT H.BASELINE_ID, H.BASELINE_NO, H.BASELINE_DESC, H.BASELINE_REMARKS, H.ORDER_ID, H.BASELINE_USER_ID, H.BASELINE_DATE, D.BUDGET_LINEITEM_ID, D.BUDGET_LINEITEM_NO, D.BUDGET_LINEITEM_DESC, D.COST_CODE_ID, C.COST_CODE, D.BUDGET_QUANTITY, D.BUDGET_RATE, D.BUDGET_AMOUNT, D.COMMITTED_AMOUNT, D.INVOICED_AMOUNT, D.PAID_AMOUNT, D.CHANGE_REQUEST_AMOUNT, D.CHANGE_ORDER_AMOUNT
FROM COST_BASELINE_HDR H LEFT JOIN COST_BASELINE_DTL D ON D.BASELINE_ID = H.BASELINE_ID LEFT JOIN COST_CODE_MASTER C ON C.COST_CODE_ID = D.COST_CODE_ID WHERE H.BASELINE_ID = {0} ORDER BY D.BUDGET_LINEITEM_NO
--#2@CCost.GetBaselineDetails GetSummary of CCost: the budget summary of order {0}: its budget, committed, invoiced and paid amounts, and change orders
SELECT O.ORDER_ID, (SELECT count(*) FROM COST_BUDGET_LINEITEM L WHERE L.ORDER_ID = O.ORDER_ID) AS LINEITEM_COUNT,
(SELECT coalesce(sum(L.BUDGET_AMOUNT), 0) FROM COST_BUDGET_LINEITEM L WHERE L.ORDER_ID = O.ORDER_ID) AS BUDGET_AMOUNT,
(SELECT coalesce(sum(CC.TOTAL_AMOUNT), 0) FROM COST_COMMITMENT CC JOIN COST_BUDGET_LINEITEM L ON L.BUDGET_LINEITEM_ID = CC.BUDGET_LINEITEM_ID WHERE L.ORDER_ID = O.ORDER_ID) AS COMMITTED_AMOUNT,
(SELECT coalesce(sum(R.INVOICE_AMOUNT), 0) FROM COST_COMMITMENT_INVOICE_REGISTER R JOIN COST_COMMITMENT CC ON CC.COMMITMENT_ID = R.COMMITMENT_ID JOIN COST_BUDGET_LINEITEM L ON L.BUDGET_LINEITEM_ID = CC.BUDGET_LINEITEM_ID WHERE L.ORDER_ID = O.ORDER_ID) AS INVOICED_AMOUNT,
(SELECT coalesce(sum(R.PAID_AMOUNT), 0) FROM COST_COMMITMENT_INVOICE_REGISTER R JOIN COST_COMMITMENT CC ON CC.COMMITMENT_ID = R.COMMITMENT_ID JOIN COST_BUDGET_LINEITEM L ON L.BUDGET_LINEITEM_ID = CC.BUDGET_LINEITEM_ID WHERE L.ORDER_ID = O.ORDER_ID) AS PAID_AMOUNT,
(SELECT coalesce(sum(T.AMOUNT), 0) FROM COST_CHANGE_ORDER_DTL T JOIN COST_CHANGE_ORDER_HDR H ON H.CHANGE_ORDER_ID = T.CHANGE_ORDER_ID WHERE H.ORDER_ID = O.ORDER_ID) AS CHANGE_ORDER_AMOUNT
FROM ORDER_MASTER O WHERE O.ORDER_ID = {0}
--#6@CCost.BetaDistributeBudgetLineItem ValidateBetaDistributeBudgetLineItem of CCost: budget line item {0} with its project, amount and distribution header
SELECT L.BUDGET_LINEITEM_ID, L.ORDER_ID, L.BUDGET_QUANTITY, L.BUDGET_RATE, L.BUDGET_AMOUNT, H.BUDGET_ALPHA_VALUE, H.BUDGET_BETA_VALUE, H.BUDGET_DIST_FROM, H.BUDGET_DIST_TO, H.BUDGET_DISTRIBUTION_DATE, H.BUDGET_DISTRIBUTION_INTERVAL, H.BUDGET_WEEK_START, H.BUDGET_MONTH_MODE
FROM COST_BUDGET_LINEITEM L LEFT JOIN COST_BUDGET_DISTRIBUTION_HDR H ON H.BUDGET_LINEITEM_ID = L.BUDGET_LINEITEM_ID WHERE L.BUDGET_LINEITEM_ID = {0}
--#1@CCost.BetaDistributeBudgetLineItem BetaDistributeBudgetLineItem of CCost (SQL.BUDGETLINEITEM): budget line item {0} with its quantity, rate, amount and rule set, and its distribution header (alpha, beta, range, interval, week start, month mode, distribution date, rule)
SELECT L.BUDGET_LINEITEM_ID, L.ORDER_ID, L.BUDGET_QUANTITY, L.BUDGET_RATE, L.BUDGET_AMOUNT, L.RULE_SET_ID, H.BUDGET_ALPHA_VALUE, H.BUDGET_BETA_VALUE, H.BUDGET_DIST_FROM, H.BUDGET_DIST_TO, H.BUDGET_DISTRIBUTION_DATE, H.BUDGET_DISTRIBUTION_INTERVAL, H.BUDGET_WEEK_START, H.BUDGET_MONTH_MODE, H.RULE_ID
FROM COST_BUDGET_LINEITEM L LEFT JOIN COST_BUDGET_DISTRIBUTION_HDR H ON H.BUDGET_LINEITEM_ID = L.BUDGET_LINEITEM_ID WHERE L.BUDGET_LINEITEM_ID = {0}
--#1@CCosts ValidateRemoveCommitment/RemoveCommitment of CCost (CHANGE_ORDER_BY_COMMITMENT): the change orders made on commitment {0}: work orders (63) with an item on it
SELECT H.CHANGE_ORDER_ID, H.CHANGE_ORDER_REF_NO, H.CHANGE_ORDER_STATUS FROM COST_CHANGE_ORDER_HDR H WHERE H.CHANGE_ORDER_TYPE = 63 AND EXISTS (SELECT 1 FROM COST_CHANGE_ORDER_DTL D WHERE D.CHANGE_ORDER_ID = H.CHANGE_ORDER_ID AND D.OBJECT_ID = {0}) ORDER BY H.CHANGE_ORDER_REF_NO
--#2@CCosts ValidateRemoveCommitment/RemoveCommitment of CCost (CHANGE_REQUEST_BY_COMMITMENT): the change requests made on commitment {0}: work-order requests (63) with an item on it
SELECT H.CHANGE_REQUEST_ID, H.CHANGE_REQUEST_REF_NO, H.CHANGE_REQUEST_STATUS FROM COST_CHANGE_REQUEST_HDR H WHERE H.CHANGE_REQUEST_TYPE = 63 AND EXISTS (SELECT 1 FROM COST_CHANGE_REQUEST_DTL D WHERE D.CHANGE_REQUEST_ID = H.CHANGE_REQUEST_ID AND D.OBJECT_ID = {0}) ORDER BY H.CHANGE_REQUEST_REF_NO
--#3@CCosts RemoveCommitment of CCost (DELETE_COMMITMENT): commitment {0}
DELETE FROM COST_COMMITMENT WHERE COMMITMENT_ID = {0}
--#4@CCosts RemoveCommitment of CCost (DELETE_COP_COMMITMENT_DETAIL): the certificate-of-payment items on the BOQ rows of commitment {0}
DELETE FROM COP_ITEMS WHERE COMMITMENT_BOQ_ID IN (SELECT COMMITMENT_BOQ_ID FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_ID = {0})
--#5@CCosts RemoveCommitment of CCost (DELETE_COST_COMMITMENT_DETAIL): the BOQ rows, attachments, payment terms (its object, type 152, with their distribution) and invoices (with their attachments) of commitment {0}
DELETE FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_ID = {0};
DELETE FROM COST_COMMITMENT_ATTACHMENTS WHERE COMMITMENT_ID = {0};
DELETE FROM COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR WHERE PAYMENT_TERM_ID IN (SELECT PAYMENT_TERM_ID FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 152);
DELETE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 152;
DELETE FROM COST_COMMITMENT_INVOICE_ATTACHMENTS WHERE INVOICE_ID IN (SELECT INVOICE_ID FROM COST_COMMITMENT_INVOICE_REGISTER WHERE COMMITMENT_ID = {0});
DELETE FROM COST_COMMITMENT_INVOICE_REGISTER WHERE COMMITMENT_ID = {0}
--#6@CCosts RemoveCommitment of CCost (DELETE_COST_NOTE): the cost notes of commitment {0}
DELETE FROM COST_COMMITMENT_NOTES WHERE COMMITMENT_ID = {0}
--#7@CCosts RemoveCommitment of CCost (DELETE_TEMP_COMM_DETAIL): the temporary (not yet saved) detail rows of commitment {0}
DELETE FROM COST_COMMITMENT_TEMP_DTL WHERE COMMITMENT_ID = {0}
--#9@CCosts RemoveCommitment of CCost (RESET_JMS_COMMITMENT_DETAIL_INSER_TEMP): the BOQ items of commitment {0}, whose committed sums are made again after it goes
SELECT DISTINCT BOQ_ITEM_ID FROM COST_COMMITMENT_BOQ WHERE COMMITMENT_ID = {0} AND BOQ_ITEM_ID IS NOT NULL
--#10@CCosts RemoveCommitment of CCost (RESET_JMS_COST_UPDATE): the joint measurement sheets of commitment {0} lose it
UPDATE JMS_HDR SET COMMITMENT_ID = NULL WHERE COMMITMENT_ID = {0}
--#11@CCosts RemoveCommitment of CCost (RESET_JMS_TENDER_REQUEST): the tender request of the joint measurement sheets of commitment {0} is reset
UPDATE JMS_HDR SET TENDER_ID = NULL WHERE COMMITMENT_ID = {0}
--#1005 CreatePaymentTerms, UpdatePaymentTerms, RemovePaymentTerms of CCost: the SET statement {0} on payment term {1}
UPDATE COST_COMMITMENT_PAYMENT_TERMS SET {0} WHERE PAYMENT_TERM_ID = {1}
--#2026@CCost.RemovePaymentTerms RemovePaymentTerms of CCost: the distribution header of payment term {0}
DELETE FROM COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR WHERE PAYMENT_TERM_ID = {0}
--#2027@CCost.RemovePaymentTerms RemovePaymentTerms of CCost: invoices booked against payment term {0} lose it
UPDATE COST_COMMITMENT_INVOICE_REGISTER SET PAYMENT_TERM_ID = NULL WHERE PAYMENT_TERM_ID = {0}
--#2019@CCost.RemovePaymentTerms RemovePaymentTerms of CCost: the child terms of payment term {0}
DELETE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PARENT_PAYMENT_TERM_ID = {0}
--#2020@CCost.RemovePaymentTerms RemovePaymentTerms of CCost: payment term {0}
DELETE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}
--#22@CCost.RemovePaymentTerms RemovePaymentTerms of CCost: how many child terms payment term {0} has
SELECT count(*) AS CHILD_COUNT FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PARENT_PAYMENT_TERM_ID = {0}
--#3@CCost.ValidateUpdatePaymentTerms ValidateUpdatePaymentTerms of CCost (GetParentPaymentTerm): payment term {0} with its level, object, parent and type
SELECT * FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}
--#4@CCost.ValidateUpdatePaymentTerms ValidateUpdatePaymentTerms of CCost (GetSumTermPercent): the share already given to the other terms than {2} under parent {1} (0: top level) of object {0}
SELECT coalesce(sum(PAYMENT_PERCENTAGE), 0) AS PAYMENT_PERCENTAGE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND coalesce(PARENT_PAYMENT_TERM_ID, 0) = {1} AND PAYMENT_TERM_ID <> {2}
--#25@CCost.GetChangeRequestList ValidateCreateChangeRequestItem of CCost: the type of change request {0}
SELECT CHANGE_REQUEST_ID, CHANGE_REQUEST_TYPE, CHANGE_REQUEST_STATUS FROM COST_CHANGE_REQUEST_HDR WHERE CHANGE_REQUEST_ID = {0}
--#26@CCost.GetChangeRequestList ValidateCreateChangeRequestItem of CCost: the project of change request {0}
SELECT CHANGE_REQUEST_ID, ORDER_ID FROM COST_CHANGE_REQUEST_HDR WHERE CHANGE_REQUEST_ID = {0}
--#26@PelvaNix.CCost ValidateChangeRequestItem of CCost: the items change request {0} already has; ValidateUpdateChangeRequestItem: its project (ORDER_ID)
SELECT D.CHANGE_REQUEST_DTL_ID, H.CHANGE_REQUEST_ID, D.OBJECT_ID, H.ORDER_ID FROM COST_CHANGE_REQUEST_HDR H LEFT JOIN COST_CHANGE_REQUEST_DTL D ON D.CHANGE_REQUEST_ID = H.CHANGE_REQUEST_ID WHERE H.CHANGE_REQUEST_ID = {0}
--#4@CCost.CreateChangeOrderItem ValidateCreateChangeOrderItem of CCost (Enm_GET_CHANGE_ORDER_HDR_PARENT_INFO_BY_ID): change order {0} with its type and project
SELECT CHANGE_ORDER_ID, CHANGE_ORDER_TYPE, ORDER_ID, COMMITMENT_ID FROM COST_CHANGE_ORDER_HDR WHERE CHANGE_ORDER_ID = {0}
--#5@CCost.CreateChangeOrderItem ValidateCreateChangeOrderItem/ValidateChangeOrderItem of CCost (Enm_GET_CHANGE_ORDER_TYPE_BY_ID): change order {0} with its project, one row per item it already has (OBJECT_ID)
SELECT H.CHANGE_ORDER_ID, H.CHANGE_ORDER_TYPE, H.ORDER_ID, D.CHANGE_ORDER_DTL_ID, D.OBJECT_ID FROM COST_CHANGE_ORDER_HDR H LEFT JOIN COST_CHANGE_ORDER_DTL D ON D.CHANGE_ORDER_ID = H.CHANGE_ORDER_ID WHERE H.CHANGE_ORDER_ID = {0}
--#36@PelvaNix.CCost ValidateUpdateChangeRequestItem of CCost: the items change request {0} has
SELECT CHANGE_REQUEST_DTL_ID, CHANGE_REQUEST_ID, OBJECT_ID, QUANTITY, RATE, AMOUNT, CHANGE_REQUEST_DTL_REMARKS FROM COST_CHANGE_REQUEST_DTL WHERE CHANGE_REQUEST_ID = {0}
--#25@PelvaNix.CCost ValidateUpdateChangeRequestItem of CCost: the type of change request {0}
SELECT CHANGE_REQUEST_ID, CHANGE_REQUEST_TYPE, CHANGE_REQUEST_STATUS FROM COST_CHANGE_REQUEST_HDR WHERE CHANGE_REQUEST_ID = {0}
--#28@PelvaNix.CCost ValidateChangeRequestItem of CCost (type 64, a transfer between budget line items): the project of budget line item {0} (empty for an item not stored: no row)
SELECT BUDGET_LINEITEM_ID, ORDER_ID FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_ID = NULLIF('{0}', '')::integer
--#1007@PelvaNix.CCost UpdateChangeRequestItem of CCost: the SET statement {0} on item {2} of change request {1}
UPDATE COST_CHANGE_REQUEST_DTL SET {0} WHERE CHANGE_REQUEST_ID = {1} AND CHANGE_REQUEST_DTL_ID = {2}
--#10@CCost.ManageCommitmentPaymentTermDistribution ManageCommitmentPaymentTermDistribution of CCost (SQLId.S_GET_PARENT_PAYMENT_TERM): payment term {0} with its level and the distribution of its header
SELECT T.PAYMENT_TERM_ID, T.PAYMENT_TERM_LEVEL, T.PAYMENT_TERM_DESC, T.OBJECT_ID, T.OBJECT_TYPE, H.PAYMENT_DISTRIBUTION, H.PAYMENT_DISTRIBUTION_MODE FROM COST_COMMITMENT_PAYMENT_TERMS T LEFT JOIN COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR H ON H.PAYMENT_TERM_ID = T.PAYMENT_TERM_ID WHERE T.PAYMENT_TERM_ID = {0}
--#8@CCost.ManageCommitmentPaymentTermDistribution ManageCommitmentPaymentTermDistribution of CCost (SQLId.S_GET_BETA_DISTRIBUTION_PAYMENT_TERM): the beta-distributed child terms of payment term {0}, each not yet matched (EDIT_STATUS 0)
SELECT PAYMENT_TERM_ID, PARENT_PAYMENT_TERM_ID, PAYMENT_TERM_DESC, CERT_PLAN_FINISH_DATE, CERT_PLAN_AMOUNT, CERT_FORECAST_FINISH_DATE, CERT_FORECAST_AMOUNT, CERT_ACTUAL_AMOUNT, CERT_ACTUAL_DATE, 0 AS EDIT_STATUS, NULL::integer AS PROCESS_ID FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PARENT_PAYMENT_TERM_ID = {0} AND IS_BETA_DISTRIBUTED = 1 ORDER BY PAYMENT_TERM_ID
--#32@CCost.GetVOWDConvertedCashFlow GetVOWDConvertedCashFlow of CCost: the value of work done on the commitments of order {0} converted at each commitment's rate (CONVERSION_RATE, 1 when none): the planned ({1}: the caller's range on CERT_PLAN_FINISH_DATE), forecast ({2}: on CERT_FORECAST_FINISH_DATE) and done ({3}: on CERT_ACTUAL_DATE) values, per period (a week where {4} is 2, else a month); {5} the week start and {6} the day of the month the caller gives (null: the calendar's)
SELECT PERIOD_START, sum(PLANNED_AMOUNT) AS PLANNED_AMOUNT, sum(FORECAST_AMOUNT) AS FORECAST_AMOUNT, sum(ACTUAL_AMOUNT) AS ACTUAL_AMOUNT FROM (
SELECT CASE WHEN {4} = 2 THEN date_trunc('week', CERT_PLAN_FINISH_DATE) ELSE date_trunc('month', CERT_PLAN_FINISH_DATE) END AS PERIOD_START, coalesce(P.CERT_PLAN_AMOUNT, 0) * coalesce(C.CONVERSION_RATE, 1) AS PLANNED_AMOUNT, 0 AS FORECAST_AMOUNT, 0 AS ACTUAL_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS P JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = P.OBJECT_ID WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND C.ORDER_ID = {0} {1}
UNION ALL SELECT CASE WHEN {4} = 2 THEN date_trunc('week', CERT_FORECAST_FINISH_DATE) ELSE date_trunc('month', CERT_FORECAST_FINISH_DATE) END, 0, coalesce(P.CERT_FORECAST_AMOUNT, P.CERT_PLAN_AMOUNT, 0) * coalesce(C.CONVERSION_RATE, 1), 0 FROM COST_COMMITMENT_PAYMENT_TERMS P JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = P.OBJECT_ID WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND C.ORDER_ID = {0} {2}
UNION ALL SELECT CASE WHEN {4} = 2 THEN date_trunc('week', CERT_ACTUAL_DATE) ELSE date_trunc('month', CERT_ACTUAL_DATE) END, 0, 0, coalesce(P.CERT_VOWD_AMOUNT, P.CERT_ACTUAL_AMOUNT, 0) * coalesce(C.CONVERSION_RATE, 1) FROM COST_COMMITMENT_PAYMENT_TERMS P JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = P.OBJECT_ID WHERE coalesce(P.IS_SUMMARY, 0) = 0 AND C.ORDER_ID = {0} {3}
) CASHFLOW_VOWD_CONVERTED GROUP BY PERIOD_START ORDER BY PERIOD_START
--#1@CCost.GetVOWDCashFlowDetails GetVOWDCashFlowDetails of CCost (CostSQLStatements.GetVOWDCashFlowDetails): the payment terms of the commitments behind one period of the VOWD cash flow: {0} the cost code, {1} the order, {2} a day (yyyy/MM/dd) of the period (a week where {3} is 2, else a month), {4} {5} the week start and day the caller gives
SELECT C.COMMITMENT_ID, C.COMMITMENT_REF_NO, P.PAYMENT_TERM_ID, P.PAYMENT_TERM_DESC, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_PLAN_FINISH_DATE) ELSE date_trunc('month', P.CERT_PLAN_FINISH_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN coalesce(P.CERT_PLAN_AMOUNT, 0) ELSE 0 END AS PLANNED_AMOUNT, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_FORECAST_FINISH_DATE) ELSE date_trunc('month', P.CERT_FORECAST_FINISH_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN coalesce(P.CERT_FORECAST_AMOUNT, P.CERT_PLAN_AMOUNT, 0) ELSE 0 END AS FORECAST_AMOUNT, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_ACTUAL_DATE) ELSE date_trunc('month', P.CERT_ACTUAL_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN coalesce(P.CERT_VOWD_AMOUNT, P.CERT_ACTUAL_AMOUNT, 0) ELSE 0 END AS ACTUAL_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS P JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = P.OBJECT_ID LEFT JOIN COST_BUDGET_LINEITEM L ON L.BUDGET_LINEITEM_ID = C.BUDGET_LINEITEM_ID WHERE C.ORDER_ID = {1} AND coalesce(C.COST_CODE_ID, L.COST_CODE_ID) = {0} AND coalesce(P.IS_SUMMARY, 0) = 0 AND (CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_PLAN_FINISH_DATE) ELSE date_trunc('month', P.CERT_PLAN_FINISH_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END OR CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_FORECAST_FINISH_DATE) ELSE date_trunc('month', P.CERT_FORECAST_FINISH_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END OR CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_ACTUAL_DATE) ELSE date_trunc('month', P.CERT_ACTUAL_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END) ORDER BY P.PAYMENT_TERM_ID
--#45@CCost.GetVOWDReceivableCashFlowDetails GetVOWDReceivableCashFlowDetails of CCost (SQL.GET_VOWD_RECEIVABLE_CASH_FLOW_DETAILS): the payment terms of the commitments behind one period of the receivable cash flow (each less the invoices booked on it): {0} the cost code, {1} the order, {2} a day (yyyy/MM/dd) of the period (a week where {3} is 2, else a month), {4} {5} the week start and day the caller gives
SELECT C.COMMITMENT_ID, C.COMMITMENT_REF_NO, P.PAYMENT_TERM_ID, P.PAYMENT_TERM_DESC, P.INVOICED_AMOUNT, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_PLAN_FINISH_DATE) ELSE date_trunc('month', P.CERT_PLAN_FINISH_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN greatest(coalesce(P.CERT_PLAN_AMOUNT, 0) - P.INVOICED_AMOUNT, 0) ELSE 0 END AS PLANNED_AMOUNT, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_FORECAST_FINISH_DATE) ELSE date_trunc('month', P.CERT_FORECAST_FINISH_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN greatest(coalesce(P.CERT_FORECAST_AMOUNT, P.CERT_PLAN_AMOUNT, 0) - P.INVOICED_AMOUNT, 0) ELSE 0 END AS FORECAST_AMOUNT, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_ACTUAL_DATE) ELSE date_trunc('month', P.CERT_ACTUAL_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN greatest(coalesce(P.CERT_VOWD_AMOUNT, P.CERT_ACTUAL_AMOUNT, 0) - P.INVOICED_AMOUNT, 0) ELSE 0 END AS ACTUAL_AMOUNT FROM (SELECT T.*, coalesce((SELECT sum(I.INVOICE_AMOUNT) FROM COST_COMMITMENT_INVOICE_REGISTER I WHERE I.PAYMENT_TERM_ID = T.PAYMENT_TERM_ID), 0) AS INVOICED_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS T) P JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = P.OBJECT_ID LEFT JOIN COST_BUDGET_LINEITEM L ON L.BUDGET_LINEITEM_ID = C.BUDGET_LINEITEM_ID WHERE C.ORDER_ID = {1} AND coalesce(C.COST_CODE_ID, L.COST_CODE_ID) = {0} AND coalesce(P.IS_SUMMARY, 0) = 0 AND (CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_PLAN_FINISH_DATE) ELSE date_trunc('month', P.CERT_PLAN_FINISH_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END OR CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_FORECAST_FINISH_DATE) ELSE date_trunc('month', P.CERT_FORECAST_FINISH_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END OR CASE WHEN {3} = 2 THEN date_trunc('week', P.CERT_ACTUAL_DATE) ELSE date_trunc('month', P.CERT_ACTUAL_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END) ORDER BY P.PAYMENT_TERM_ID
--#23@CCost.RemovePaymentTerms GetPaymentTermsDetails of CCost (a contract's term): payment term {0} and its child terms, each with its distribution header
SELECT T.PAYMENT_TERM_ID, T.PARENT_PAYMENT_TERM_ID, T.OBJECT_ID, T.OBJECT_TYPE, T.PAYMENT_TERM_LEVEL, T.SL_NO, T.PAYMENT_TERM_DESC, T.PAYMENT_TERM_TYPE, T.PAYMENT_PERCENTAGE, T.CERT_PLAN_START_DATE, T.CERT_PLAN_FINISH_DATE, T.CERT_FORECAST_START_DATE, T.CERT_FORECAST_FINISH_DATE, T.CERT_ACTUAL_DATE, T.CERT_PLAN_AMOUNT, T.CERT_FORECAST_AMOUNT, T.CERT_ACTUAL_AMOUNT, T.CERT_VOWD_AMOUNT, T.VOWD_PERCENTAGE, T.SPENT_PLAN_DATE, T.SPENT_FORECAST_DATE, T.SPENT_ACTUAL_DATE, T.SPENT_AMOUNT, T.IS_BETA_DISTRIBUTED, H.PAYMENT_DISTRIBUTION, H.PAYMENT_DISTRIBUTION_MODE, H.PAYMENT_DISTRIBUTION_TYPE, H.PAYMENT_ALPHA_VALUE, H.PAYMENT_BETA_VALUE, H.PAYMENT_DIST_FROM, H.PAYMENT_DIST_TO, H.PAYMENT_DISTRIBUTION_INTERVAL FROM COST_COMMITMENT_PAYMENT_TERMS T LEFT JOIN COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR H ON H.PAYMENT_TERM_ID = T.PAYMENT_TERM_ID WHERE T.PAYMENT_TERM_ID = {0} OR T.PARENT_PAYMENT_TERM_ID = {0} ORDER BY T.PAYMENT_TERM_LEVEL, T.SL_NO
--#71@CCost.RemovePaymentTerms GetPaymentTermsDetails of CCost (a job's term): payment term {0} and its child terms, each with its distribution header
SELECT T.PAYMENT_TERM_ID, T.PARENT_PAYMENT_TERM_ID, T.OBJECT_ID, T.OBJECT_TYPE, T.PAYMENT_TERM_LEVEL, T.SL_NO, T.PAYMENT_TERM_DESC, T.PAYMENT_TERM_TYPE, T.PAYMENT_PERCENTAGE, T.CERT_PLAN_START_DATE, T.CERT_PLAN_FINISH_DATE, T.CERT_FORECAST_START_DATE, T.CERT_FORECAST_FINISH_DATE, T.CERT_ACTUAL_DATE, T.CERT_PLAN_AMOUNT, T.CERT_FORECAST_AMOUNT, T.CERT_ACTUAL_AMOUNT, T.CERT_VOWD_AMOUNT, T.VOWD_PERCENTAGE, T.SPENT_PLAN_DATE, T.SPENT_FORECAST_DATE, T.SPENT_ACTUAL_DATE, T.SPENT_AMOUNT, T.IS_BETA_DISTRIBUTED, H.PAYMENT_DISTRIBUTION, H.PAYMENT_DISTRIBUTION_MODE, H.PAYMENT_DISTRIBUTION_TYPE, H.PAYMENT_ALPHA_VALUE, H.PAYMENT_BETA_VALUE, H.PAYMENT_DIST_FROM, H.PAYMENT_DIST_TO, H.PAYMENT_DISTRIBUTION_INTERVAL FROM COST_COMMITMENT_PAYMENT_TERMS T LEFT JOIN COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR H ON H.PAYMENT_TERM_ID = T.PAYMENT_TERM_ID WHERE T.PAYMENT_TERM_ID = {0} OR T.PARENT_PAYMENT_TERM_ID = {0} ORDER BY T.PAYMENT_TERM_LEVEL, T.SL_NO
--#8@CCosts ValidateRemoveCommitment of CCost (GET_JMS_NCR_BY_COMMITMENT): the joint measurement sheets on the BOQ items {0} (ids "a,b,...") whose lines carry a non-conformance (a JMS reference of object type 383, NCR), one rank (RNK) per BOQ item
SELECT DENSE_RANK() OVER (ORDER BY CB.BOQ_ITEM_ID) AS RNK, JH.JMS_ID, JH.JMS_REF_NO, CB.BOQ_ITEM_ID, BI.BOQ_ITEM_CODE
FROM JMS_HDR JH JOIN JMS_DTL JD ON JD.JMS_ID = JH.JMS_ID JOIN COST_COMMITMENT_BOQ CB ON CB.COMMITMENT_BOQ_ID = JD.COMMITMENT_BOQ_ID LEFT JOIN BOQ_ITEM_DTL BI ON BI.BOQ_ITEM_ID = CB.BOQ_ITEM_ID
WHERE CB.BOQ_ITEM_ID IN ({0}) AND EXISTS (SELECT 1 FROM JMS_REFFERENCES R JOIN NCR_HDR N ON N.NCR_ID = R.OBJECT_ID WHERE R.JMS_ITEM_ID = JD.JMS_ITEM_ID AND R.OBJECT_TYPE = 383)
GROUP BY CB.BOQ_ITEM_ID, BI.BOQ_ITEM_CODE, JH.JMS_ID, JH.JMS_REF_NO ORDER BY CB.BOQ_ITEM_ID, JH.JMS_REF_NO
--#12@CCosts RemoveCommitment of CCost (SUM_UPDATE_BOQ_ITEM): the BOQ items {0} (ids "a,b,...") of a removed commitment stay committed (status 2, as CreateCommitment marks them, iCost #1) while another commitment holds them, else go back to added (0)
UPDATE BOQ_ITEM_DTL SET BOQ_ITEM_STATUS = CASE WHEN EXISTS (SELECT 1 FROM COST_COMMITMENT_BOQ CB WHERE CB.BOQ_ITEM_ID = BOQ_ITEM_DTL.BOQ_ITEM_ID) THEN 2 ELSE 0 END WHERE BOQ_ITEM_ID IN ({0})
--#13@CCosts RemoveCommitment of CCost (UPDATE_CHANGE_ORDER_STATUS): change order {0}, made on the commitment being removed, is rejected (4, ChangeOrderStatus.REJECTED)
UPDATE COST_CHANGE_ORDER_HDR SET CHANGE_ORDER_STATUS = 4 WHERE CHANGE_ORDER_ID = {0}
--#14@CCosts RemoveCommitment of CCost (UPDATE_CHANGE_REQUEST_STATUS): change request {0}, made on the commitment being removed, is rejected
UPDATE COST_CHANGE_REQUEST_HDR SET CHANGE_REQUEST_STATUS = 3 WHERE CHANGE_REQUEST_ID = {0}
--#27@PelvaNix.CCost ValidateChangeRequestItem of CCost (type 63, an item on a work order): the commitment {0} with its project (empty for an item not stored: no row)
SELECT COMMITMENT_ID, ORDER_ID FROM COST_COMMITMENT WHERE COMMITMENT_ID = NULLIF('{0}', '')::integer
--#6@CCost.CreateChangeOrderItem ValidateChangeOrderItem of CCost (Enm_GET_COST_PARENT_ORDER_ID_BY_SEVERAL_ID): the change request item {1} that an order item refers to, with the type and project of its request ({0}: the item's object or the change order, not needed to find it)
SELECT D.CHANGE_REQUEST_DTL_ID, D.CHANGE_REQUEST_ID, D.OBJECT_ID, H.CHANGE_REQUEST_TYPE, H.ORDER_ID FROM COST_CHANGE_REQUEST_DTL D JOIN COST_CHANGE_REQUEST_HDR H ON H.CHANGE_REQUEST_ID = D.CHANGE_REQUEST_ID WHERE D.CHANGE_REQUEST_DTL_ID = {1}
--#7@CCost.CreateChangeOrderItem ValidateChangeOrderItem of CCost (Enm_GET_COST_PAY_ITEM_ORDER_ID_BY_ID_MANAGE_CALC_QTY, a work order (63)): the commitment {0} an order item is on, with its project
SELECT COMMITMENT_ID, ORDER_ID FROM COST_COMMITMENT WHERE COMMITMENT_ID = {0}
--#8@CCost.CreateChangeOrderItem ValidateChangeOrderItem of CCost (Enm_GET_COST_TENDER_ADD_ITEM_ORDER_ID_BY_ID, a transfer (64)): the budget line item {0} an order item is on, with its project
SELECT BUDGET_LINEITEM_ID, ORDER_ID FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_ID = {0}
--#27@CCost.CreateChangeRequest ValidateCreateChangeRequest of CCost (a NewVessel (63, work order) request without ORDER_ID): the commitment {0} of its first item with its project
SELECT COMMITMENT_ID, ORDER_ID FROM COST_COMMITMENT WHERE COMMITMENT_ID = {0}
--#28@CCost.CreateChangeRequest ValidateCreateChangeRequest of CCost (an EditCost (64, transfer) request without ORDER_ID): the budget line item {0} of its first item with its project
SELECT BUDGET_LINEITEM_ID, ORDER_ID FROM COST_BUDGET_LINEITEM WHERE BUDGET_LINEITEM_ID = {0}
--#65 ValidateUpdateCommitment of CCost: the joint measurement sheets that measure the commitment BOQ rows {0} (ids "a,b,...") being updated or removed, one rank (RNK) per BOQ item
SELECT DENSE_RANK() OVER (ORDER BY CB.BOQ_ITEM_ID) AS RNK, JH.JMS_ID, JH.JMS_REF_NO, CB.BOQ_ITEM_ID, BI.BOQ_ITEM_CODE
FROM JMS_HDR JH JOIN JMS_DTL JD ON JD.JMS_ID = JH.JMS_ID JOIN COST_COMMITMENT_BOQ CB ON CB.COMMITMENT_BOQ_ID = JD.COMMITMENT_BOQ_ID LEFT JOIN BOQ_ITEM_DTL BI ON BI.BOQ_ITEM_ID = CB.BOQ_ITEM_ID
WHERE JD.COMMITMENT_BOQ_ID IN ({0})
GROUP BY CB.BOQ_ITEM_ID, BI.BOQ_ITEM_CODE, JH.JMS_ID, JH.JMS_REF_NO ORDER BY CB.BOQ_ITEM_ID, JH.JMS_REF_NO
--#1013 UpdateCommitment of CCost: the SET statement {0} on the commitment BOQ row {1}
UPDATE COST_COMMITMENT_BOQ SET {0} WHERE COMMITMENT_BOQ_ID = {1}
--#1014 UpdateCommitment of CCost: the BOQ items {0} (ids "a,b,...") of the saved commitment and of its removed rows stay committed (status 2, iCost #1) while a commitment holds them, else go back to added (0)
UPDATE BOQ_ITEM_DTL SET BOQ_ITEM_STATUS = CASE WHEN EXISTS (SELECT 1 FROM COST_COMMITMENT_BOQ CB WHERE CB.BOQ_ITEM_ID = BOQ_ITEM_DTL.BOQ_ITEM_ID) THEN 2 ELSE 0 END WHERE BOQ_ITEM_ID IN ({0})
--#1015 UpdateCommitment of CCost: the SET statement {0} on the commitment attachment {1}
UPDATE COST_COMMITMENT_ATTACHMENTS SET {0} WHERE COMMITMENT_ATTACHMENT_ID = {1}
--#2030 UpdateCommitment of CCost: removes the commitment attachment {0}
DELETE FROM COST_COMMITMENT_ATTACHMENTS WHERE COMMITMENT_ATTACHMENT_ID = {0}
--#1006 UpdatePaymentTerms of CCost: the SET statement {0} on the distribution header of payment term {1}
UPDATE COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR SET {0} WHERE PAYMENT_TERM_ID = {1}
--#1@CCost.GetSpentCashFlowDetails GetSpentCashFlowDetails of CCost (GET_SPENT_CASH_FLOW_DETAILS): the payment terms of the commitments behind one period of the spent cash flow (on their SPENT dates): {0} the cost code, {1} the order, {2} a day (yyyy/MM/dd) of the period (a week where {3} is 2, else a month), {4} {5} the week start and day the caller gives
SELECT C.COMMITMENT_ID, C.COMMITMENT_REF_NO, P.PAYMENT_TERM_ID, P.PAYMENT_TERM_DESC, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.SPENT_PLAN_DATE) ELSE date_trunc('month', P.SPENT_PLAN_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN coalesce(P.CERT_PLAN_AMOUNT, 0) ELSE 0 END AS PLANNED_AMOUNT, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.SPENT_FORECAST_DATE) ELSE date_trunc('month', P.SPENT_FORECAST_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN coalesce(P.CERT_FORECAST_AMOUNT, P.CERT_PLAN_AMOUNT, 0) ELSE 0 END AS FORECAST_AMOUNT, CASE WHEN CASE WHEN {3} = 2 THEN date_trunc('week', P.SPENT_ACTUAL_DATE) ELSE date_trunc('month', P.SPENT_ACTUAL_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END THEN coalesce(P.SPENT_AMOUNT, 0) ELSE 0 END AS ACTUAL_AMOUNT FROM COST_COMMITMENT_PAYMENT_TERMS P JOIN COST_COMMITMENT C ON C.COMMITMENT_ID = P.OBJECT_ID LEFT JOIN COST_BUDGET_LINEITEM L ON L.BUDGET_LINEITEM_ID = C.BUDGET_LINEITEM_ID WHERE C.ORDER_ID = {1} AND coalesce(C.COST_CODE_ID, L.COST_CODE_ID) = {0} AND coalesce(P.IS_SUMMARY, 0) = 0 AND (CASE WHEN {3} = 2 THEN date_trunc('week', P.SPENT_PLAN_DATE) ELSE date_trunc('month', P.SPENT_PLAN_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END OR CASE WHEN {3} = 2 THEN date_trunc('week', P.SPENT_FORECAST_DATE) ELSE date_trunc('month', P.SPENT_FORECAST_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END OR CASE WHEN {3} = 2 THEN date_trunc('week', P.SPENT_ACTUAL_DATE) ELSE date_trunc('month', P.SPENT_ACTUAL_DATE) END = CASE WHEN {3} = 2 THEN date_trunc('week', '{2}'::timestamp) ELSE date_trunc('month', '{2}'::timestamp) END) ORDER BY P.PAYMENT_TERM_ID
