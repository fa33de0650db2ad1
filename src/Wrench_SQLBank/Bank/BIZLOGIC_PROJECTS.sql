--#1 sFillOrder: the project (order) row ({0} order id)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#5 sUpdateProjectGroupWiseTransmittalTypeForSingleOrder: gives transmittal type {2} of project {0} to user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = {1} WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{2}'
--#3 sRemoveProjectGroupWiseTransmittalTypeForSingleOrder: takes transmittal type {2} of project {0} from user group {1}
UPDATE ORDER_TRANSMITTAL_TYPES SET GROUP_CODE = NULL WHERE ORDER_ID = {0} AND GROUP_CODE = {1} AND TRANS_TYPE_CODE = '{2}'
--#2 sOrderDocLinkTypes: sets how project {0} allows links to document link type {1} ({2} allow linking, {3} cross-reference mandatory, {4} processed automatically)
WITH OLD AS (DELETE FROM ORDER_DOC_LINK_TYPES WHERE ORDER_ID = {0} AND LINK_TYPE_ID = {1})
INSERT INTO ORDER_DOC_LINK_TYPES (ORDER_ID, LINK_TYPE_ID, ALLOW_LINKING, IS_XREF_MANDATORY, PROCESS_XREF_AUTOMATICALLY) VALUES ({0}, {1}, nullif('{2}', '')::integer, nullif('{3}', '')::integer, nullif('{4}', '')::integer)
--#4 sRemoveXRefs: project {0} turns cross-referencing off: the drawing references of its documents (links with no LINK_TYPE) and those kept by file names until the files are stored are removed, as DeleteXrefFiles removes one
WITH PRESERVED AS (DELETE FROM DOC_INFO_LINKS_PRESERV WHERE ORDER_ID = {0})
DELETE FROM DOC_INFO_LINKS WHERE LINK_TYPE IS NULL AND IDOC_ID IN (SELECT IDOC_ID FROM DOC_INFO WHERE ORDER_ID = {0})
