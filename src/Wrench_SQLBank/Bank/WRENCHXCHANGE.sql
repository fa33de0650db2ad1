--#11@CWrenchXchange.ValidateCreateXchangeRequest ValidateXchangeEnabled: this system's id, the organisation's e-mail address and the state of Xchange on it
SELECT SYSTEM_ID, ORG_EMAIL, WRENCH_XCHANGE_ENABLED FROM SYS_CONFIG
--#1@CWrenchXchange.EnrollWrenchXchange EnrollWrenchXchange: this system's id and the organisation's name it enrols under
SELECT SYSTEM_ID, ORGANISATION_NAME FROM SYS_CONFIG
--#1001@CWrenchXchange.EnrollWrenchXchange EnrollWrenchXchange/GetWrenchXchangeDetails: sets the Xchange state of this system ({0}: COL = value)
UPDATE SYS_CONFIG SET {0}
--#2@CWrenchXchange.EnrollWrenchXchange GetWrenchXchangeDetails WRENCH_XCHANGE_DETAILS: this system's Xchange settings and state
SELECT SYSTEM_ID, ORGANISATION_NAME, ORG_EMAIL, WRENCH_XCHANGE_ENABLED FROM SYS_CONFIG
--#4@CWrenchXchange.CreateXchangeRequest GetXchangeConfigData: this system's id and the organisation name it sends under
SELECT SYSTEM_ID, ORGANISATION_NAME FROM SYS_CONFIG
--#64 WRENCH_XCHANGE_DELETE_PROPERTY_MAP_BY_ID: removes a property mapping ({0} PROPERTY_MAP_ID) with its value pairs
DELETE FROM WRENCH_XCHANGE_PROPERTY_MAP WHERE PROPERTY_MAP_ID = {0}
--#65 WRENCH_XCHANGE_DELETE_PROPERTY_MAP_DTL_BY_ID: removes a value pair of a property mapping ({0} MAP_DTL_ID)
DELETE FROM WRENCH_XCHANGE_PROPERTY_MAP WHERE MAP_DTL_ID = {0}
--#66 WRENCH_XCHANGE_UPDATE_PROPERTY_MAP_BY_ID: sets the columns given ({0}: COL = value, ...) of a property mapping or of a value pair ({1}: its PROPERTY_MAP_ID or MAP_DTL_ID; one counter numbers both)
UPDATE WRENCH_XCHANGE_PROPERTY_MAP SET {0} WHERE coalesce(MAP_DTL_ID, PROPERTY_MAP_ID) = {1}
--#10@CWrenchXchange.UpdateXChangeReceiptDetails GetXChangeHistory WRENCH_XCHANGE_HISTORY_DETAILS: the requests this system has received, newest first, with the organisation of the sending system
SELECT H.XCHANGE_CODE, H.SOURCE_SYSTEM_ID, O.ORIGIN_NAME, H.CREATED_ON, H.STATUS, H.REMARKS
FROM WRENCH_XCHANGE_HISTORY H LEFT JOIN WRENCH_XCHANGE_ORIGIN_DETAILS X ON X.SYSTEM_ID = H.SOURCE_SYSTEM_ID LEFT JOIN ORIGIN O ON O.ORIGIN_ID = X.ORIGIN_ID ORDER BY H.CREATED_ON DESC, H.XCHANGE_CODE
--#11@CWrenchXchange.GetXChangeHistoryItemDetails GetXChangeHistoryItemDetails WRENCH_XCHANGE_DETAILS: a received request ({0} XCHANGE_CODE) with the organisation of the sending system
SELECT H.XCHANGE_CODE, H.SOURCE_SYSTEM_ID, O.ORIGIN_NAME, H.CREATED_ON, H.STATUS, H.REMARKS
FROM WRENCH_XCHANGE_HISTORY H LEFT JOIN WRENCH_XCHANGE_ORIGIN_DETAILS X ON X.SYSTEM_ID = H.SOURCE_SYSTEM_ID LEFT JOIN ORIGIN O ON O.ORIGIN_ID = X.ORIGIN_ID WHERE H.XCHANGE_CODE = '{0}'
--#2001 UpdateXChangeReceiptDetails: removes a receipt link ({0} XCHANGE_OBJECT_LINK_ID)
DELETE FROM WRENCH_XCHANGE_OBJECT_LINK WHERE XCHANGE_OBJECT_LINK_ID = {0}
--#5@CWrenchXchange.UpdateXChangeReceiptDetails GetXChangeReceiptDetails WRENCH_XCHANGE_OBJECT_LINK: the receipt links the filter selects ({0}: the condition MakeFilterCondition builds)
SELECT * FROM WRENCH_XCHANGE_OBJECT_LINK WHERE {0} ORDER BY XCHANGE_OBJECT_LINK_ID
--#7@CWrenchXchange.UpdateXChangeReceiptDetails GetXChangeOutbox WRENCH_XCHANGE_DETAILS: the requests this system sent, newest first, one row per receiving system with its answer (STATUS 0: none yet), its organisation and the sender's name
SELECT I.XCHANGE_ID, I.XCHANGE_CODE, I.OBJECT_ID, I.OBJECT_TYPE, I.CREATED_ON, I.CREATED_BY, U.USER_NAME AS CREATED_BY_NAME,
    S.SYSTEM_ID, O.ORIGIN_NAME, S.STATUS, S.XCHANGED_ON
FROM WRENCH_XCHANGE_INFO I LEFT JOIN WRENCH_XCHANGE_SYSTEMS S ON S.XCHANGE_ID = I.XCHANGE_ID LEFT JOIN WRENCH_XCHANGE_ORIGIN_DETAILS X ON X.SYSTEM_ID = S.SYSTEM_ID LEFT JOIN ORIGIN O ON O.ORIGIN_ID = X.ORIGIN_ID
LEFT JOIN USER_MSTR U ON U.USER_ID = I.CREATED_BY ORDER BY I.CREATED_ON DESC, I.XCHANGE_ID DESC
--#2@CWrenchXchange.CreateXchangeRequest CreateXchangeRequest (GetRadarTransmittalQueryDtls): the reference and description of transmittal {0}
SELECT TRANS_ID, TRANS_REF_NO, TRANS_DESC, TRANS_TYPE_CODE, PROJECT_ID FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#1@CWrenchXchange.CreateXchangeRequest CreateXchangeRequest (GetRadarQueryXchngDtls): the Xchange systems of the organisations transmittal {0} goes to (its origins and its recipients' origins, with the exchange details ManageOrigin keeps for them; {1} is this system)
SELECT DISTINCT O.SYSTEM_ID FROM WRENCH_XCHANGE_ORIGIN_DETAILS O WHERE COALESCE(O.SYSTEM_ID, '') NOT IN ('', '{1}')
    AND (O.ORIGIN_ID IN (SELECT T.ORIGIN_ID FROM TRANS_ORIGIN T WHERE T.TRANS_ID = {0})
    OR O.ORIGIN_ID IN (SELECT U.ORIGIN_ID FROM TRANS_TO_CC_DL_DET R JOIN USER_MSTR U ON U.LOGIN_NAME = R.USER_ID WHERE R.TRANS_ID = {0}))
--#3@CWrenchXchange.CreateXchangeRequest CreateXchangeRequest (GetTransmittalRadarDetails, CUSTOM_MAPPING): the custom characteristic values of transmittal {2} ({0} the normal transmittal type, {1} the Radar object type)
SELECT OBJECT_ID, CHAR_ID, LOV_ID, CHAR_VALUE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES WHERE OBJECT_TYPE = 641 AND OBJECT_ID = {2}
--#5@CWrenchXchange.CreateXchangeRequest CreateXchangeRequest (RetrieveCustomRadarDetails, XCHANGE_OBJECT_LINK): the receipt links that took a request in as transmittal {0}
SELECT * FROM WRENCH_XCHANGE_OBJECT_LINK WHERE DESTINATION_OBJECT_ID = {0} AND DESTINATION_OBJECT_TYPE = 641
--#6@CWrenchXchange.CreateXchangeRequest CreateXchangeRequest (UpdateXchangeFileInfo): the address {0}, state {1} and remark {2} of file {4} of request {3}
UPDATE WRENCH_XCHANGE_FILE_INFO SET FILE_URL = '{0}', STATUS = {1}, REMARKS = '{2}' WHERE XCHANGE_ID = {3} AND FILE_ID = {4}
--#4@CWrenchXchange.ManageXChangeFiles ManageXChangeFiles (GetWrenchIdToUploadFolder): this system's id, the folder of the file share it uploads to, and the state of Xchange on it
SELECT SYSTEM_ID, WRENCH_XCHANGE_ENABLED FROM SYS_CONFIG
--#2@CWrenchXchange.ManageXChangeFiles ValidateManageXChangeFiles (GetMatchingIdCount): how many of the files {1} belong to request {0}
SELECT COUNT(*) AS CNT FROM WRENCH_XCHANGE_FILE_INFO WHERE XCHANGE_ID = {0} AND FILE_ID IN ({1})
--#5@CWrenchXchange.ManageXChangeFiles ManageXChangeFiles (GetWrenchXchangeInfo): the object request {0} sent
SELECT XCHANGE_ID, XCHANGE_CODE, OBJECT_ID, OBJECT_TYPE FROM WRENCH_XCHANGE_INFO WHERE XCHANGE_ID = {0}
--#1@CWrenchXchange.ManageXChangeFiles ManageXChangeFiles (GetFileDetailsToBeUploaded): the files {0} with their kind and name
SELECT FILE_ID, DOC_TYPE, ORIGINAL_F_NAME FROM FILE_INDEX WHERE FILE_ID IN ({0}) ORDER BY FILE_ID
--#6@CWrenchXchange.ManageXChangeFiles ManageXChangeFiles (GetXchangeId): the files of request {0}
SELECT FILE_ID FROM WRENCH_XCHANGE_FILE_INFO WHERE XCHANGE_ID = {0}
--#7@CWrenchXchange.ManageXChangeFiles ManageXChangeFiles (UpdateFileURLInWXChange): the address {0}, state {1} and remark {2} of file {4} of request {3}
UPDATE WRENCH_XCHANGE_FILE_INFO SET FILE_URL = '{0}', STATUS = {1}, REMARKS = '{2}' WHERE XCHANGE_ID = {3} AND FILE_ID = {4}
--#3@CWrenchXchange.ManageXChangeFiles ManageXChangeFiles (GetSystemId): the systems request {0} went to, with its exchange code
SELECT S.SYSTEM_ID, I.XCHANGE_CODE FROM WRENCH_XCHANGE_SYSTEMS S JOIN WRENCH_XCHANGE_INFO I ON I.XCHANGE_ID = S.XCHANGE_ID WHERE S.XCHANGE_ID = {0}
