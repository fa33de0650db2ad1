--#27 (UpdatePrequalificationDetails): prequalification {0} with its project, number and status
SELECT H.PREQUALIFICATION_ID, H.ORDER_ID, H.PREQUALIFICATION_REF_NO, H.STATUS FROM VENDOR_PREQUALIFICATION_HDR H WHERE H.PREQUALIFICATION_ID = {0}
--#1001 (UpdatePrequalificationDetails): prequalification {1} takes the SET list {0}
UPDATE VENDOR_PREQUALIFICATION_HDR SET {0} WHERE PREQUALIFICATION_ID = {1}
