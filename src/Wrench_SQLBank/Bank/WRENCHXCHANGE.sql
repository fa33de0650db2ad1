--#11@CWrenchXchange.7 ValidateXchangeEnabled: this system's id, the organisation's e-mail address and the state of Xchange on it
SELECT SYSTEM_ID, ORG_EMAIL, WRENCH_XCHANGE_ENABLED FROM SYS_CONFIG
--#1@CWrenchXchange.8 EnrollWrenchXchange: this system's id and the organisation's name it enrols under
SELECT SYSTEM_ID, ORGANISATION_NAME FROM SYS_CONFIG
--#1001@CWrenchXchange.8 EnrollWrenchXchange/GetWrenchXchangeDetails: sets the Xchange state of this system ({0}: COL = value)
UPDATE SYS_CONFIG SET {0}
--#2@CWrenchXchange.8 GetWrenchXchangeDetails WRENCH_XCHANGE_DETAILS: this system's Xchange settings and state
SELECT SYSTEM_ID, ORGANISATION_NAME, ORG_EMAIL, WRENCH_XCHANGE_ENABLED FROM SYS_CONFIG
--#4@CWrenchXchange.6 GetXchangeConfigData: this system's id and the organisation name it sends under
SELECT SYSTEM_ID, ORGANISATION_NAME FROM SYS_CONFIG
