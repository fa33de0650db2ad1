--#6 COMMON_CONFIG_SQL: the authentication settings of a user by login name
SELECT U.USER_ID, U.AUTHENTICATION_MODE, U.ORIGIN_ID, SC.MULTI_FACTOR_AUTH_OTP_SOURCE
FROM USER_MSTR U CROSS JOIN SYS_CONFIG SC WHERE upper(U.LOGIN_NAME) = upper({0})
--#21 SEL_OTP_SQL: the one-time passwords of a registration code ({1}: further AND conditions)
SELECT OTP_ID, AUTHENTICATION_TYPE, AUTHENTICATION_ID, OTP, OBJECT_TYPE, OBJECT_ID, OTP_TYPE, OTP_COUNTER, CREATED_ON, LAST_EDITED_ON
FROM WRENCH_OTP WHERE AUTHENTICATION_ID = '{0}' {1}
--#1@CGenealogy.CreateGenealogy GetGenealogyAccessType: a new genealogy level ({0}) takes the access type of its parent
UPDATE GENEALOGY SET ACCESS_TYPE = (SELECT P.ACCESS_TYPE FROM GENEALOGY P WHERE P.GENO_KEY = GENEALOGY.PARENT_GENO_KEY) WHERE GENO_KEY = {0}
--#20498 AddUserTransaction: a user's rights row on an object, once ({0} object type, {1} object id, {2} login, {3} by, {4} on, {5} object id)
INSERT INTO OBJECT_USER_SECURITY (OBJECT_TYPE, OBJECT_ID, LOGIN_NAME, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT {0}, {1}, '{2}', '{3}', '{4}', {5} WHERE NOT EXISTS (SELECT 1 FROM OBJECT_USER_SECURITY WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND LOGIN_NAME = '{2}')
--#20499 UpdateUserOnObject: sets the rights of a user on an object ({0} the SET list, {1} login, {2} object type, {3} object id)
UPDATE OBJECT_USER_SECURITY SET {0} WHERE LOGIN_NAME = '{1}' AND OBJECT_TYPE = {2} AND OBJECT_ID = {3}
--#20500 AddUserTransaction_Version: a user's rights row on every document of a genealogy level, once each ({0} GENO_KEY, {1} login, {2} object type, {3} by, {4} on, {5} object id)
INSERT INTO OBJECT_USER_SECURITY (OBJECT_TYPE, OBJECT_ID, LOGIN_NAME, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT {2}, D.IDOC_ID, '{1}', '{3}', '{4}', {5} FROM DOC_INFO D WHERE D.GENO_KEY = {0} AND NOT EXISTS (SELECT 1 FROM OBJECT_USER_SECURITY S WHERE S.OBJECT_TYPE = {2} AND S.OBJECT_ID = D.IDOC_ID AND S.LOGIN_NAME = '{1}')
--#20501 UpdateUserOnObject_Version: sets the rights of a user on every document of a genealogy level ({0} the SET list, {1} GENO_KEY, {2} login, {3} object type)
UPDATE OBJECT_USER_SECURITY SET {0} WHERE LOGIN_NAME = '{2}' AND OBJECT_TYPE = {3} AND OBJECT_ID IN (SELECT IDOC_ID FROM DOC_INFO WHERE GENO_KEY = {1})
--#20502 AddGroupToObject: a group's rights row on an object, once ({0} object type, {1} object id, {2} group id, {3} by, {4} on, {5} object id)
INSERT INTO OBJECT_GROUP_SECURITY (OBJECT_TYPE, OBJECT_ID, GROUP_ID, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT {0}, {1}, {2}, '{3}', '{4}', {5} WHERE NOT EXISTS (SELECT 1 FROM OBJECT_GROUP_SECURITY WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND GROUP_ID = {2})
--#20503 UpdateGroupOnObject: sets the rights of a group on an object ({0} the SET list, {1} group id, {2} object type, {3} object id)
UPDATE OBJECT_GROUP_SECURITY SET {0} WHERE GROUP_ID = {1} AND OBJECT_TYPE = {2} AND OBJECT_ID = {3}
--#20504 AddGroupToObject_Version: a group's rights row on every document of a genealogy level, once each ({0} GENO_KEY, {1} group id, {2} object type, {3} by, {4} on, {5} object id)
INSERT INTO OBJECT_GROUP_SECURITY (OBJECT_TYPE, OBJECT_ID, GROUP_ID, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT {2}, D.IDOC_ID, {1}, '{3}', '{4}', {5} FROM DOC_INFO D WHERE D.GENO_KEY = {0} AND NOT EXISTS (SELECT 1 FROM OBJECT_GROUP_SECURITY S WHERE S.OBJECT_TYPE = {2} AND S.OBJECT_ID = D.IDOC_ID AND S.GROUP_ID = {1})
--#20505 UpdateGroupOnObject_Version: sets the rights of a group on every document of a genealogy level ({0} the SET list, {1} GENO_KEY, {2} group id, {3} object type)
UPDATE OBJECT_GROUP_SECURITY SET {0} WHERE GROUP_ID = {2} AND OBJECT_TYPE = {3} AND OBJECT_ID IN (SELECT IDOC_ID FROM DOC_INFO WHERE GENO_KEY = {1})
--#1035 GetNextID of CTimeSheet: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#13 GetOrderFileDetailsSp: whether files of a type may be linked in a project ({0} ORDER_ID, {1} file extension)
SELECT EXTENSION, ALLOW_LINKING FROM DOC_LINK_TYPES WHERE ORDER_ID = {0} AND upper(EXTENSION) = upper('{1}')
--#3@CDocument.CheckDuplicateFileName GET_F_NAME_FROM_DOC_MASTER: the name, source, check-in comment and place of a file ({0} FILE_ID)
SELECT FILE_ID, ORIGINAL_F_NAME, SOURCE_LOCATION, IS_ENCRYPTED, CIN_COMMENT, GPS_LATITUDE, GPS_LONGITUDE, GPS_ALTITUDE, GPS_LOCATION FROM FILE_INDEX WHERE FILE_ID = {0}
--#5@CDocument.CheckDuplicateFileName UPDATE_DOC_MASTER_WITH_CIN: updates a file ({0} set statement, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#30017@CDocument.CheckDuplicateFileName DELETE_CHECK_VERSION: the current version of a document ({0} IDOC_ID)
SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#4@CDocument.CheckDuplicateFileName UPDATE_DELETED_VERSION_IN_DOC_MASTER: takes a document back to the version before its current one ({0} IDOC_ID, {1} and {2} its current VERSION_NO)
UPDATE DOC_INFO SET VERSION_NO = {1} - 1 WHERE IDOC_ID = {0} AND VERSION_NO = {2}
--#2@CDocument.CheckDuplicateFileName DELETE_DOC_MASTER_VERSION: drops the kept copy of the version a document is back at ({0} IDOC_ID)
DELETE FROM DOC_INFO_VER V USING DOC_INFO D WHERE D.IDOC_ID = {0} AND V.IDOC_ID = D.IDOC_ID AND V.INT_REV_NO = D.INT_REV_NO AND V.VERSION_NO = D.VERSION_NO
--#30064@CMail.UpdateBatchMailIdTimeSheetReject ExternalMailOperations (GET_ALL_ADMINISTRATORS): the other servers of this installation, whose mails server {0} also sweeps
SELECT SERVER_ID FROM SERVER_MST WHERE SERVER_ID <> {0}
--#31@CProjects.ValidateManageTranstype ValidateManageTranstype: how many of the transmittal type codes {0} (a quoted comma list) the master names, as COUNT
SELECT count(DISTINCT TRANS_CODE) AS COUNT FROM TRANSMITTAL_TYPE_MSTR WHERE TRANS_CODE IN ({0})
--#32@CProjects.ValidateManageTranstype ValidateManageTranstype: how many of the numbering templates {0} (a comma list of TEMPLATE_ID) exist, as COUNT
SELECT count(*) AS COUNT FROM NGEN_TEMPLATE_MASTER WHERE TEMPLATE_ID IN ({0})
--#2@CSubmittal.RegisterSubmittalFiles GetSubmittalWorkspace (GetUniqueColumnValues): the custom field columns of object type {0} as one list (CHAR_LIST)
SELECT coalesce(string_agg(DISTINCT CH.FIELD_NAME, ','), '') AS CHAR_LIST
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0}
--#2@CDefectManagement.GetSnagList COMMON_GET_CHAR_LIST (GetSnagList): the custom field columns of object type {0} (the table number of ORDER_VRSN_MSTR) as one list (CHAR_LIST)
SELECT coalesce(string_agg(DISTINCT CH.FIELD_NAME, ','), '') AS CHAR_LIST
FROM CUSTOM_CHAR_MSTR CH JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CHAR_ID = CH.CHAR_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0}
--#30063@CDocument.BulkCopyFile GetSecuritySettings: the project-security settings of login {0} (ENABLE_PROJ_SECURITY, SHOW_PROJ_INDEPENDENT_DOCS)
SELECT ENABLE_PROJ_SECURITY, SHOW_PROJ_INDEPENDENT_DOCS FROM USER_MSTR WHERE LOGIN_NAME = '{0}'
--#301@CVendorManagement.ValidateManagePrequalificationAttachments ValidateManagePrequalificationAttachments: how many of the files {0} (comma separated) are stored, as COUNT
SELECT COUNT(*) AS "COUNT" FROM FILE_INDEX WHERE FILE_ID IN ({0})
--#30068@CTender.ValidateManageBidAttachments ValidateManageBidAttachments (GetAttachmentDownloadDetails): the stored files {0} (comma separated), one row each, with their name and vault path
SELECT F.FILE_ID, F.ORIGINAL_F_NAME AS FILE_NAME, F.VAULT_PATH FROM FILE_INDEX F WHERE F.FILE_ID = ANY (string_to_array('{0}', ',')::integer[])
--#30212 ValidateLOV (ValidateLinkPersonalFolderCustomCharacteristic): the custom characteristic values among {0} (a comma list of LOV_ID) that exist
SELECT LOV_ID FROM CUSTOM_LOV_MSTR WHERE LOV_ID IN ({0})
--#8@CWorkBreakdownStructure.ValidateUpdateTaskRule COMMON_CUSTOMPROPERTYFORADD (ValidateUpdateTaskRule): the custom fields the rule template defines at a genealogy node, whose mandatory ones are then checked ({0} object type WBS_RULES, {1} GENO_KEY; FIELD_NAME, CHAR_NAME are read), as Property #18 reads an object type's fields at a node
SELECT FIELD_NAME, CHAR_NAME FROM CUSTOM_OBJECT_TYPE_CHAR_LINK WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
--#15 InheritCustomProperties (after ReviseCustomProperties): the custom fields (FIELD_NAME) of the classes linked to object {1} of type {0} whose values are not kept on revise (INHERIT_ON_REVISE 0, set per class link by CMaster.UpdateCustomCharClassMaster/CCustomProperties.ValidateManageCustomCharClassLink and read nowhere else); the caller saves them empty, so the new revision takes their defaults; a document's as BASE #2
SELECT DISTINCT CM.FIELD_NAME FROM CUSTOM_OBJ_TYPE_CLASS_LINK L JOIN CUSTOM_CLASS_CHAR_MSTR CC ON CC.CLASS_ID = L.CLASS_ID AND CC.IS_OBSOLETE = 0
JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID = CC.CHAR_ID WHERE (L.OBJ_TYPE = {0} AND L.OBJ_TYPE_ID = {1} OR {0} = 0 AND L.OBJ_TYPE = 578 AND L.OBJ_TYPE_ID::text = (SELECT D.DOC_ORIGIN_TYPE FROM DOC_INFO D WHERE D.IDOC_ID = {1})) AND coalesce(CC.INHERIT_ON_REVISE, 0) = 0
--#10@CProjects.ManageTranstype ManageTranstype (COMMON_DEL_OUTGOING_MAIL_ADDRESS): the outside e-mail addresses transmittal type {1} of project {0} sends to (ORDER_TRANS_DISTRIBUTION_EXT); the owning control tables {2} (ORDER_TRANSMITTAL_TYPES) and {3} (ORDER_TRANSMITTAL_DOCS) name no column here
DELETE FROM ORDER_TRANS_DISTRIBUTION_EXT WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}'
--#11@CProjects.ManageTranstype ManageTranstype (COMMON_DEL_OUTGOING_MAIL_ATTACH): the kinds of document transmittal type {1} of project {0} attaches to what it sends (ORDER_TRANS_DISTRIBUTION_OPTION); {2}, {3} as #10@CProjects.ManageTranstype
DELETE FROM ORDER_TRANS_DISTRIBUTION_OPTION WHERE ORDER_ID = {0} AND TRANS_TYPE_CODE = '{1}'
