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
--#1@CCost.16 GetCommitments of CCost (CCostQuerySnip.Base): the commitments of order {0}; {1} {2} {3} {4} the summary snippets #3, #5, #4, #2 of the report (ADVANCED 1) or empty, {5} the category (-1: every category), {6} " AND CC.BUDGET_LINEITEM_ID IS NOT NULL" or empty
SELECT CC.COMMITMENT_ID, CC.COMMITMENT_REF_NO, CC.COMMITMENT_DESCRIPTION, CC.ORDER_ID, CC.CATEGORY_ID, CC.COMMITMENT_TYPE, CC.COMMITMENT_STATUS, CC.BUDGET_LINEITEM_ID, CC.COST_CODE_ID, C.COST_CODE, CC.TOTAL_AMOUNT, CC.CURRENCY_ID, CC.COMMITMENT_DATE, CC.PAYMENT_DAYS {2} FROM COST_COMMITMENT CC LEFT JOIN COST_CODE_MASTER C ON C.COST_CODE_ID = CC.COST_CODE_ID {4} WHERE CC.ORDER_ID = {0} AND ({5} = -1 OR CC.CATEGORY_ID = {5}) {6} {1} {3}
--#2@CCost.16 GetCommitments of CCost (CCostQuerySnip.SummaryBaseJoin): the invoices of each commitment, for the report
LEFT JOIN COST_COMMITMENT_INVOICE_REGISTER I ON I.COMMITMENT_ID = CC.COMMITMENT_ID
--#3@CCost.16 GetCommitments of CCost (CCostQuerySnip.SummaryGroup): one report row per commitment
GROUP BY CC.COMMITMENT_ID, C.COST_CODE_ID
--#4@CCost.16 GetCommitments of CCost (CCostQuerySnip.SummaryOrderBy): the report in the order of the reference numbers
ORDER BY CC.COMMITMENT_REF_NO
--#5@CCost.16 GetCommitments of CCost (CCostQuerySnip.SummaryPrime): the invoiced, paid and open amounts of each commitment, for the report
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
--#1@CCost.45 ValidateUpdateChangeRequest of CCost (CHECK_UNIQUE_CHANGE_REQUEST_REF_NO_A): how many other change requests than {1} carry reference number {0} (quotes doubled by the caller)
SELECT count(*) AS "COUNT" FROM COST_CHANGE_REQUEST_HDR WHERE CHANGE_REQUEST_REF_NO = '{0}' AND CHANGE_REQUEST_ID <> {1}
--#2@CCost.45 UpdateChangeRequest of CCost (UPDATE_CHANGE_REQUEST_HEADER): the SET statement {0} on change request {1}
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
--#1@CCost.18 ValidateCreatePaymentTerms of CCost (GET_COMMITMENT_ID_FOR_PAYMENT_TERM): the object of payment term {0}
SELECT OBJECT_ID, OBJECT_TYPE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}
--#2@CCost.18 ValidateCreatePaymentTerms of CCost (GET_HEADER_LINEITEM_DATES): the start and end dates of the project of commitment {0}
SELECT O.START_DATE, O.END_DATE FROM COST_COMMITMENT C JOIN ORDER_MASTER O ON O.ORDER_ID = C.ORDER_ID WHERE C.COMMITMENT_ID = {0}
--#3@CCost.18 ValidateCreatePaymentTerms of CCost (GET_LINEITEM_COMMITMENT_CONTENTS): the commitment {0} on budget line item {1} (or with a BOQ item on it)
SELECT C.COMMITMENT_ID FROM COST_COMMITMENT C WHERE C.COMMITMENT_ID = {0} AND (C.BUDGET_LINEITEM_ID = {1} OR EXISTS (SELECT 1 FROM COST_COMMITMENT_BOQ B WHERE B.COMMITMENT_ID = C.COMMITMENT_ID AND B.BUDGET_LINEITEM_ID = {1}))
--#4@CCost.18 ValidateCreatePaymentTerms of CCost (GET_SUM_PAYMENTS_FOR_OBJECT): the percentage already given by the payment terms of object {0} under parent term {1} (0: the top level)
SELECT coalesce(sum(PAYMENT_PERCENTAGE), 0) AS PAYMENT_PERCENTAGE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND coalesce(PARENT_PAYMENT_TERM_ID, 0) = {1}
--#5@CCost.18 ValidateCreatePaymentTerms of CCost (GET_SUM_PAYMENT_TERM_DATES): the certification dates of parent payment term {0}
SELECT CERT_PLAN_START_DATE, CERT_PLAN_FINISH_DATE, CERT_FORECAST_START_DATE, CERT_FORECAST_FINISH_DATE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}
--#20 CreatePaymentTerms of CCost: the highest serial number of the payment terms of object {0} under parent term {1} (object type {2})
SELECT coalesce(max(SL_NO), 0) AS MAX_SL_NO FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND PARENT_PAYMENT_TERM_ID = {1} AND OBJECT_TYPE = {2}
--#21 CreatePaymentTerms of CCost: the highest serial number of the top-level payment terms of object {0} (object type {1})
SELECT coalesce(max(SL_NO), 0) AS MAX_SL_NO FROM COST_COMMITMENT_PAYMENT_TERMS WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND PARENT_PAYMENT_TERM_ID IS NULL
--#73 CreatePaymentTerms of CCost: level, object and id of the parent payment term {0}
SELECT PAYMENT_TERM_LEVEL, OBJECT_ID, PAYMENT_TERM_ID, OBJECT_TYPE FROM COST_COMMITMENT_PAYMENT_TERMS WHERE PAYMENT_TERM_ID = {0}
