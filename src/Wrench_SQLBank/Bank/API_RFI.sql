--#1 GetRFIDetailsAndSend: the project and status of a request about to be sent ({0} RFI id)
SELECT RH.RFI_ID, RH.ORDER_ID, RH.RFI_STATUS, RH.RFI_COORDINATOR, RH.CREATED_BY FROM RFI_HDR RH WHERE RH.RFI_ID = {0}
--#2 Update_RFIStatus: a request's header takes the SET list ({0} the SET list, {1} RFI id)
UPDATE RFI_HDR SET {0} WHERE RFI_ID = {1}
