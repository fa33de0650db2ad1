--#14 (CSecurity.CheckRequestForInformationObjectSecurity): the users tied to a request though not resources of its project, as GetRFIList's "my RFIs" reads them: its creator, its coordinator, a recipient of it and a recipient of one of its conversations (GetRFIList names the conversation type it takes, NORMAL; this caller names none) ({0} condition on RH and UM)
SELECT RH.RFI_ID, RH.ORDER_ID, UM.USER_ID, UM.LOGIN_NAME
FROM RFI_HDR RH
INNER JOIN USER_MSTR UM ON (UM.USER_ID = RH.CREATED_BY OR UM.USER_ID = RH.RFI_COORDINATOR
    OR EXISTS (SELECT 1 FROM RFI_RECIPIENTS RREC WHERE RREC.RFI_ID = RH.RFI_ID AND RREC.USER_ID = UM.USER_ID)
    OR EXISTS (SELECT 1 FROM RFI_CONVERSATIONS RFIC
        INNER JOIN RFI_CONVERSATION_RECIPIENTS RFICR ON RFICR.RFI_CONVERSATION_ID = RFIC.RFI_CONVERSATION_ID AND RFICR.USER_ID = UM.USER_ID
        WHERE RFIC.RFI_ID = RH.RFI_ID))
WHERE 1 = 1 {0}
