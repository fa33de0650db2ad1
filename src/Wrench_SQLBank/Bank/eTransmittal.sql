--#1 AttachTransmittalDocs: transmittal {0} with its category, lifecycle state and reference number
SELECT TRANS_ID, TRANS_CATEGORY, LCS_CODE, CREATED_ON_SYS, TRANS_REF_NO, TRANSMIT_OLD_REVISION FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#2 AttachTransmittalDocs: the next serial number of the documents of transmittal {0}
SELECT SL_NO FROM (SELECT coalesce(MAX(SL_NO), 0) + 1 AS SL_NO FROM TRANS_DOC_DET WHERE TRANS_ID = {0}) NEXT_SL_NO
--#3 AttachTransmittalDocs: the open (status 1, as ManageTransmitalQueue writes it) transmittal queue entry of document {0} for assignee kind {1}
SELECT QUEUE_ID FROM TRANS_QUEUE WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'DOC' AND QUEUE_TYPE = {1} AND STATUS = 1 ORDER BY QUEUE_ID DESC LIMIT 1
--#4 AttachTransmittalDocs: the revisions and client approval status with which document {0} was last transmitted
SELECT REV_NO_VALUE, USER_REV_NO_VALUE, CLIENT_APPROVAL_STATUS_CODE AS PREV_CLIENT_APPROVAL_STATUS_CODE FROM TRANS_DOC_DET WHERE IDOC_ID = {0} ORDER BY TRANS_ID DESC LIMIT 1
--#6 AttachTransmittalDocs: the queue entry {1} takes the SET list {0}
UPDATE TRANS_QUEUE SET {0} WHERE QUEUE_ID = {1}
