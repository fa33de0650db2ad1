--#37 the latest transmittal a document revision was sent with, and its status ({0} IDOC_ID, {1} INT_REV_NO)
SELECT M.TRANS_ID, M.TRANS_STATUS, M.TRANS_REF_NO FROM TRANSMITTAL_DETAILS D JOIN TRANSMITTAL_MST M ON M.TRANS_ID = D.TRANS_ID WHERE D.IDOC_ID = {0} AND D.INT_REV_NO = {1} ORDER BY M.TRANS_ID DESC
--#1002 updates a document revision as sent with a transmittal ({0} set statement, {1} TRANS_ID, {2} IDOC_ID, {3} INT_REV_NO)
UPDATE TRANSMITTAL_DETAILS SET {0} WHERE TRANS_ID = {1} AND IDOC_ID = {2} AND INT_REV_NO = {3}
