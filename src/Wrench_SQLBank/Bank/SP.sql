--#1 GET_PARENT_SERVER_INFO: the server above a satellite server, whose address a replication to the satellite goes through ({0} SERVER_ID)
SELECT S.SERVER_ID, S.PARENT_SERVER_ID, P.SERVER_URL AS PARENT_SERVER_URL FROM SERVER_MST S LEFT JOIN SERVER_MST P ON P.SERVER_ID = S.PARENT_SERVER_ID
WHERE S.SERVER_ID = {0}
--#8 ValidateDetachTransmittalDocs (GetTransmittalData): the category, status and creator of transmittal {0}
SELECT TRANS_ID, TRANS_CATEGORY, TRANS_STATUS, CREATED_BY FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#9 ValidateDetachTransmittalDocs (GetTransDocDetails_DetachTran): the documents {0} (an id list) as transmittal {1} holds them, with the revisions it sent
SELECT IDOC_ID, INT_REV_NO, USER_REV_NO_VALUE FROM TRANS_DOC_DET WHERE IDOC_ID IN ({0}) AND TRANS_ID = {1}
--#10 ValidateDetachTransmittalDocs (GetAddTransDocDetails): the other documents of transmittal {2} that share a queue entry with documents {1} (an id list), as input rows of process {0}
SELECT {0} AS PROCESS_ID, D.IDOC_ID FROM TRANS_DOC_DET D WHERE D.TRANS_ID = {2} AND D.IDOC_ID NOT IN ({1})
AND D.QUEUE_ID IN (SELECT Q.QUEUE_ID FROM TRANS_DOC_DET Q WHERE Q.TRANS_ID = {2} AND Q.IDOC_ID IN ({1}) AND Q.QUEUE_ID > 0)
--#12 ValidateDetachTransmittalDocs (GetTransmittalDataForMyTransToDoList): the transmittals that hold documents {0} (an id list), the latest first
SELECT IDOC_ID, TRANS_ID FROM TRANS_DOC_DET WHERE IDOC_ID IN ({0}) ORDER BY TRANS_ID DESC
