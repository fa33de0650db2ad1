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
--#64 WRENCH_XCHANGE_DELETE_PROPERTY_MAP_BY_ID: removes a property mapping ({0} PROPERTY_MAP_ID) with its value pairs
DELETE FROM WRENCH_XCHANGE_PROPERTY_MAP WHERE PROPERTY_MAP_ID = {0}
--#65 WRENCH_XCHANGE_DELETE_PROPERTY_MAP_DTL_BY_ID: removes a value pair of a property mapping ({0} MAP_DTL_ID)
DELETE FROM WRENCH_XCHANGE_PROPERTY_MAP WHERE MAP_DTL_ID = {0}
--#66 WRENCH_XCHANGE_UPDATE_PROPERTY_MAP_BY_ID: sets the columns given ({0}: COL = value, ...) of a property mapping or of a value pair ({1}: its PROPERTY_MAP_ID or MAP_DTL_ID; one counter numbers both)
UPDATE WRENCH_XCHANGE_PROPERTY_MAP SET {0} WHERE coalesce(MAP_DTL_ID, PROPERTY_MAP_ID) = {1}
