--#1 UpdateXchangeStatus (CWrenchXchange.CreateXchangeRequest CreateXchangeRequest): sets the Xchange state {2} of transmittal {0}, with the exchange code {1} when one is given
UPDATE TRANSMITTAL_MST SET XCHANGE_STATUS = {2}, XCHANGE_CODE = COALESCE(NULLIF('{1}', ''), XCHANGE_CODE) WHERE TRANS_ID = {0}
