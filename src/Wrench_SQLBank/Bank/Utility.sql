--#59 fn_GetActivityLimitInfo: the time limits of activity {0}, per discipline
SELECT ACTIVITY_ID, DISPLN_CODE, MODE, TIMELOG_LIMIT_INTERVAL, TIME_SPAN_FROM, TIME_SPAN_TO FROM TSHT_ACTIVITY_LIMITS WHERE ACTIVITY_ID = {0}
--#399 CopyPasteSFMenus: the menu settings of a folder ({0} folder id), which are copied to another folder
SELECT MENU_SETTINGS_ID, LOGIN_NAME, GROUP_ID, MENU_ID, MENU_ORDER, PRIMARY_PIN, SETTINGS_TYPE, OBJECT_ID FROM MENU_SETTINGS WHERE OBJECT_ID = {0} ORDER BY MENU_ORDER
--#1@CUtility.UpdateView GET_VIEW_INFO: the stored view {0}
SELECT VIEW_ID, VIEW_NAME, FILE_ID, ACCESSIBILITY, MODULE, OBJECT_TYPE, VIEW_TYPE, IS_MODULE_DEFAULT, USAGE, OBJECT_SUB_CATEGORY, CREATED_BY FROM VIEW_HEADER WHERE VIEW_ID = {0}
--#2@CUtility.UpdateView DELETE_VIEW_USER_DEFAULTS_FOR_VIEW_ID: the users' defaults of view {0}
DELETE FROM VIEW_USER_DEFAULTS WHERE VIEW_ID = {0}
--#3@CUtility.UpdateView DELETE_VIEW_VISIBILITIES_FOR_VIEW_ID: who sees view {0}
DELETE FROM VIEW_USER_VISIBILITY WHERE VIEW_ID = {0}
--#4@CUtility.UpdateView UPDATE_VIEW_NONDEFAULT_EXCEPT_NEW_VIEW: no view of module {0} and object type {1} stays the module default (the view being saved takes it after)
UPDATE VIEW_HEADER SET IS_MODULE_DEFAULT = 0 WHERE MODULE = {0} AND OBJECT_TYPE = {1}
--#5@CUtility.UpdateView UPDATE_VIEWS: sets ({0} the SET list) view {1}
UPDATE VIEW_HEADER SET {0} WHERE VIEW_ID = {1}
--#6@CUtility.UpdateView REMOVE_VIEW_USER_DEFAULTS_IS_MODULE_DEFAULT: the default of user {3} for object {4} ("=id" or "IS NULL") leaves the views of module {0}, object type {1} and view type {2} (the data management utility's grid and table schema views, each of the pair)
DELETE FROM VIEW_USER_DEFAULTS WHERE LOGIN_NAME = '{3}' AND OBJECT_ID {4} AND VIEW_ID IN (SELECT VIEW_ID FROM VIEW_HEADER WHERE MODULE = {0} AND OBJECT_TYPE = {1} AND VIEW_TYPE = {2})
--#7@CUtility.UpdateView TRANSFER_ASC_UTILITY_VIEW_IS_MODULE_DEFAULT: the default of user {3} for object {4} ("=id" or "IS NULL") leaves the utility views of module {0} and object type {1} of view type {2} or {6} and usage {5} (a usage other than grid read as table schema, as the caller does), for the view being saved to take it
DELETE FROM VIEW_USER_DEFAULTS WHERE LOGIN_NAME = '{3}' AND OBJECT_ID {4} AND VIEW_ID IN (SELECT VIEW_ID FROM VIEW_HEADER WHERE MODULE = {0} AND OBJECT_TYPE = {1} AND VIEW_TYPE IN ({2}, {6}) AND isnull(USAGE, 2) = {5})
--#8@CUtility.UpdateView TRANSFER_ASC_UTILITY_VIEW_IS_MODULE_DEFAULT_PERSONAL: the default of user {2} for object {3} ("=id" or "IS NULL"), personal module default or not, leaves the views of module {0}, object type {1}, usage {4} (a usage other than grid read as table schema) and sub category {5} (" = n" or ">=-1"; none read as 0, as the caller does), for the view being saved to take it
DELETE FROM VIEW_USER_DEFAULTS WHERE LOGIN_NAME = '{2}' AND OBJECT_ID {3} AND VIEW_ID IN (SELECT VIEW_ID FROM VIEW_HEADER WHERE MODULE = {0} AND OBJECT_TYPE = {1} AND isnull(USAGE, 2) = {4} AND isnull(OBJECT_SUB_CATEGORY, 0) {5})
--#1@CUtility.ManageRevit UTILITY_REMOVELINK_VALIDATE: the link {0} and who made it
SELECT LINK_ID, CREATED_BY, OBJECT_TYPE FROM LINK_HDR WHERE LINK_ID = {0}
--#20179 RemoveLink: the objects link {0} shares
DELETE FROM LINK_OBJECTS WHERE LINK_ID = {0}
--#20180 RemoveLink: the files of the objects link {0} shares
DELETE FROM LINK_OBJECT_ATTACHMENTS WHERE LINK_ID = {0}
--#20181 RemoveLink: the distribution options of link {0}
DELETE FROM LINK_OBJECT_DIST_OPTIONS WHERE LINK_ID = {0}
--#20182 RemoveLink: who opened link {0}
DELETE FROM LINK_ACCESS_DTLS WHERE LINK_ID = {0}
--#20183 RemoveLink: the one-time passwords sent for link {0}
DELETE FROM LINK_OTP_DTLS WHERE LINK_ID = {0}
--#20184 RemoveLink: link {0}
DELETE FROM LINK_HDR WHERE LINK_ID = {0}
--#389@CUtility.ReadQRCode ReadQRCode: the order of the documents a code may name, the latest version first ({0} their condition, given before)
ORDER BY VERSION_NO DESC
--#386@CUtility.ReadQRCode ReadQRCode: the documents a code may name (object type 0), by object id, revision and version ({0} a WHERE of their fields or empty, {1} what follows)
SELECT 0 AS OBJECT_TYPE, D.IDOC_ID AS OBJECT_ID, isnull(D.INT_REV_NO, 0) AS REVISION_NO, isnull(D.VERSION_NO, 0) AS VERSION_NO, D.DOC_NO, D.SHEET_NO, D.DOC_DESCRIPTION, D.ORDER_ID, D.FILE_ID
FROM DOC_INFO D {0} {1}
--#387@CUtility.ReadQRCode ReadQRCode: the objects of a query ({0}) that match the fields of a code ({1})
SELECT * FROM ({0}) Q WHERE {1}
--#134 CheckViewLinkAffectivity: custom view {0} with the object type of its screen
SELECT H.CUST_UI_VIEW_ID, H.CUST_UI_VIEW_NAME, H.SYSTEM_VIEW, H.UI_ID, U.OBJECT_TYPE FROM CUSTOM_UI_VIEW_HEADER H LEFT JOIN UI_MASTER U ON U.UI_ID = H.UI_ID WHERE H.CUST_UI_VIEW_ID = {0}
--#135 CheckViewLinkAffectivity: the genealogy links custom view {0} already has
SELECT CUST_UI_VIEW_LINK_ID, GENO_KEY, CUST_UI_VIEW_ID FROM CUSTOM_UI_VIEW_LINK WHERE CUST_UI_VIEW_ID = {0}
--#133 CheckViewLinkAffectivity: the properties of custom view {1} that another view of object type {2} linked to genealogy node {0} already shows ({3} unused)
SELECT D.CUST_UI_VIEW_PROPERTY_DISPLAY_NAME AS PROPERTY_DISPLAY_NAME FROM CUSTOM_UI_VIEW_DTL D WHERE D.CUST_UI_VIEW_ID = {1} AND EXISTS (
    SELECT 1 FROM CUSTOM_UI_VIEW_LINK L JOIN CUSTOM_UI_VIEW_DTL O ON O.CUST_UI_VIEW_ID = L.CUST_UI_VIEW_ID JOIN CUSTOM_UI_VIEW_HEADER H ON H.CUST_UI_VIEW_ID = L.CUST_UI_VIEW_ID
    JOIN UI_MASTER U ON U.UI_ID = H.UI_ID WHERE L.GENO_KEY = {0} AND L.CUST_UI_VIEW_ID <> {1} AND U.OBJECT_TYPE = {2} AND O.PROPERTY_ID = D.PROPERTY_ID AND O.PROPERTY_TYPE = D.PROPERTY_TYPE)
--#136 CheckViewLinkAffectivity: the custom property fields (PROPERTY_TYPE 6) of custom view {1} that object type {3} does not have ({0} node, {2} unused)
SELECT D.CUST_UI_VIEW_PROPERTY_DISPLAY_NAME AS PROPERTY_DISPLAY_NAME FROM CUSTOM_UI_VIEW_DTL D WHERE D.CUST_UI_VIEW_ID = {1} AND D.PROPERTY_TYPE = 6
AND D.PROPERTY_ID NOT IN (SELECT CC.CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR CC JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {3})
--#1024 CreatePropertySet: no property set of view link {0} is the active one
UPDATE CUSTOM_UI_VIEW_PROPERTY_SET SET ACTIVE_PROPERTY_SET = 0 WHERE CUST_UI_VIEW_LINK_ID = {0}
--#77 GetMessageMapFields: the template fields of object type {0} whose {1} is one of {2}, with their display names ({3} the user's language)
SELECT FIELD_ID, FIELD_NAME, FIELD_NAME_DISPLAY, FIELD_NAME_DISPLAY_ENGLISH FROM MAIL_MAP_FIELDS WHERE OBJECT_TYPE = {0} AND IS_ACTIVE = 1 AND {1} IN ({2})
--#8@CProjects the users among a list of login names ({0}: the quoted login names, comma separated); ValidateManageResource compares COUNT with the number it adds
SELECT COUNT(*) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#48@CProjects the calendars among a list of calendar ids ({0}: comma separated); ValidateManageResource compares COUNT with the number of distinct ids given
SELECT COUNT(*) AS "COUNT" FROM CALENDAR_MASTER WHERE CALENDAR_ID IN ({0})
--#1@CUtility.ValidateUpdateLink ValidateUpdateLink: the files of documents {1} a link gives ({0} distribution options, {2} "=": the files given, "<>": the others); main files only, as LINK #146
SELECT * FROM (SELECT D.IDOC_ID AS OBJECT_ID, D.DOC_NO AS OBJECT_DESC, D.IDOC_ID AS LINK_OBJECT_ID, D.INT_REV_NO AS LINK_OBJECT_INT_REV_NO, D.FILE_ID, 24 AS ASSOCIATION_TYPE, D.DOC_TYPE
FROM DOC_INFO D WHERE D.IDOC_ID IN ({1}) AND D.FILE_ID IS NOT NULL) LINK_FILES WHERE '{2}' = '='
--#128 ValidateUpdateCustomUIView: custom view {0}
SELECT CUST_UI_VIEW_ID, CUST_UI_VIEW_NAME, UI_ID, SYSTEM_VIEW, CREATED_BY FROM CUSTOM_UI_VIEW_HEADER WHERE CUST_UI_VIEW_ID = {0}
--#131 ValidateUpdateCustomUIView: the custom views named {0}
SELECT CUST_UI_VIEW_ID, CUST_UI_VIEW_NAME FROM CUSTOM_UI_VIEW_HEADER WHERE upper(CUST_UI_VIEW_NAME) = upper('{0}')
--#129 ValidateUpdateCustomUIView: the properties of object type {0}, mandatory or not; the caller picks the fields
SELECT PROPERTY_ID, MANDATORY FROM PROPERTY_MASTER WHERE OBJECT_TYPE_ID = {0}
--#130 ValidateUpdateCustomUIView: the property groups of object type {0}; the caller picks the fields
SELECT PROPERTY_GROUP_ID FROM PROPERTY_GROUP_MASTER WHERE OBJECT_TYPE = {0}
--#132 ValidateUpdateCustomUIView: the properties custom view {0} already shows; the caller picks the fields
SELECT * FROM (SELECT PROPERTY_ID, CUST_UI_VIEW_ID, PROPERTY_TYPE, CUST_UI_VIEW_PROPERTY_DISPLAY_NAME AS PROPERTY_DISPLAY_NAME FROM CUSTOM_UI_VIEW_DTL) VIEW_PROPERTIES WHERE CUST_UI_VIEW_ID = {0}
--#170 ValidateUpdateCustomUIView: the system properties {1} (ids) of custom view {0} that a property set of a genealogy node the view is linked to still gives
SELECT D.CUST_UI_VIEW_PROPERTY_DISPLAY_NAME AS PROPERTY_DISPLAY_NAME, G.GENEALOGY_STRING FROM CUSTOM_UI_VIEW_DTL D
INNER JOIN CUSTOM_UI_VIEW_LINK L ON L.CUST_UI_VIEW_ID = D.CUST_UI_VIEW_ID INNER JOIN CUSTOM_UI_VIEW_PROPERTY_SET S ON S.CUST_UI_VIEW_LINK_ID = L.CUST_UI_VIEW_LINK_ID
INNER JOIN CUSTOM_UI_VIEW_PROPERTY_SET_DTL P ON P.PROPERTY_SET_ID = S.PROPERTY_SET_ID AND P.PROPERTY_ID = D.PROPERTY_ID AND P.PROPERTY_TYPE = D.PROPERTY_TYPE
LEFT JOIN GENEALOGY G ON G.GENO_KEY = L.GENO_KEY WHERE D.CUST_UI_VIEW_ID = {0} AND D.PROPERTY_TYPE = 0 AND D.PROPERTY_ID IN ({1})
--#171 ValidateUpdateCustomUIView: as #170, for the custom property fields (type 1) {1} of custom view {0}
SELECT D.CUST_UI_VIEW_PROPERTY_DISPLAY_NAME AS PROPERTY_DISPLAY_NAME, G.GENEALOGY_STRING FROM CUSTOM_UI_VIEW_DTL D
INNER JOIN CUSTOM_UI_VIEW_LINK L ON L.CUST_UI_VIEW_ID = D.CUST_UI_VIEW_ID INNER JOIN CUSTOM_UI_VIEW_PROPERTY_SET S ON S.CUST_UI_VIEW_LINK_ID = L.CUST_UI_VIEW_LINK_ID
INNER JOIN CUSTOM_UI_VIEW_PROPERTY_SET_DTL P ON P.PROPERTY_SET_ID = S.PROPERTY_SET_ID AND P.PROPERTY_ID = D.PROPERTY_ID AND P.PROPERTY_TYPE = D.PROPERTY_TYPE
LEFT JOIN GENEALOGY G ON G.GENO_KEY = L.GENO_KEY WHERE D.CUST_UI_VIEW_ID = {0} AND D.PROPERTY_TYPE = 1 AND D.PROPERTY_ID IN ({1})
--#20256 UpdateCustomUIView: property {1} of type {2} leaves custom view {0}
DELETE FROM CUSTOM_UI_VIEW_DTL WHERE CUST_UI_VIEW_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}
--#20257 UpdateCustomUIView: sets ({0} the SET list) custom view {1}
UPDATE CUSTOM_UI_VIEW_HEADER SET {0} WHERE CUST_UI_VIEW_ID = {1}
--#202 ValidateCustomUIViewOrderLink: the projects {0} (ids, comma separated) that exist
SELECT ORDER_ID FROM ORDER_MASTER WHERE ORDER_ID IN ({0})
--#1020 CustomUIMakeDefault: no custom view linked to genealogy node {0} is its default any more
UPDATE CUSTOM_UI_VIEW_LINK SET IS_DEFAULT = 0 WHERE GENO_KEY = {0}
--#1021 CustomUIMakeDefault: custom view {1} is the default view of genealogy node {0}
UPDATE CUSTOM_UI_VIEW_LINK SET IS_DEFAULT = 1 WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID = {1}
--#302 the workstation address of a sign-in ({0} LOGIN_ID)
SELECT LOGIN_ID, WORKSTATION_ID FROM LOGIN_DETAILS WHERE LOGIN_ID = {0}
--#20258 RemoveCustomUIView: custom view {0} (the caller keeps CREATED_BY and CUST_UI_VIEW_NAME)
SELECT CUST_UI_VIEW_ID, CUST_UI_VIEW_NAME, UI_ID, SYSTEM_VIEW, CREATED_BY, CREATED_ON FROM CUSTOM_UI_VIEW_HEADER WHERE CUST_UI_VIEW_ID = {0}
--#20259 RemoveCustomUIView: the properties shown by custom view {0}
DELETE FROM CUSTOM_UI_VIEW_DTL WHERE CUST_UI_VIEW_ID = {0}
--#20260 RemoveCustomUIView: the property links of custom view {0}: the property sets (with their values) of its genealogy links, its project links and the genealogy links
WITH L AS (DELETE FROM CUSTOM_UI_VIEW_LINK WHERE CUST_UI_VIEW_ID = {0} RETURNING CUST_UI_VIEW_LINK_ID),
S AS (DELETE FROM CUSTOM_UI_VIEW_PROPERTY_SET WHERE CUST_UI_VIEW_LINK_ID IN (SELECT CUST_UI_VIEW_LINK_ID FROM L) RETURNING PROPERTY_SET_ID),
D AS (DELETE FROM CUSTOM_UI_VIEW_PROPERTY_SET_DTL WHERE PROPERTY_SET_ID IN (SELECT PROPERTY_SET_ID FROM S))
DELETE FROM CUSTOM_UI_GENEALOGY_VIEW_ORDER_LINK WHERE CUST_UI_VIEW_ID = {0}
--#20261 RemoveCustomUIView: the users of custom view {0}
DELETE FROM CUSTOM_UI_VIEW_USERS WHERE CUST_UI_VIEW_ID = {0}
--#20262 RemoveCustomUIView: the user groups of custom view {0}
DELETE FROM CUSTOM_UI_VIEW_GROUPS WHERE CUST_UI_VIEW_ID = {0}
--#20263 RemoveCustomUIView: the files of custom view {0}
DELETE FROM CUSTOM_UI_VIEW_FILES WHERE CUST_UI_VIEW_ID = {0}
--#20264 RemoveCustomUIView: custom view {0}, removed last
DELETE FROM CUSTOM_UI_VIEW_HEADER WHERE CUST_UI_VIEW_ID = {0}
--#2007@CUtility.IsProjectConfiguredIPAddress the mail fields of the mail mappings of team {0}, object type {1}, source stage {2}, destination stage {3} and response {4}
DELETE FROM WF_TEAM_MAIL_MAPPING_PROPERTY_DTLS WHERE WF_MAIL_MAPPING_ID IN (SELECT WF_MAIL_MAPPING_ID FROM WF_TEAM_MAIL_MAPPING_DTLS
WHERE WF_TEAM_ID = {0} AND OBJECT_TYPE = {1} AND SOURCE_STAGE_ID = {2} AND DESTINATION_STAGE_ID = {3} AND RESPONSE = {4})
--#2012@CUtility.IsProjectConfiguredIPAddress the mail mappings of team {0}, object type {1}, source stage {2}, destination stage {3} and response {4}
DELETE FROM WF_TEAM_MAIL_MAPPING_DTLS WHERE WF_TEAM_ID = {0} AND OBJECT_TYPE = {1} AND SOURCE_STAGE_ID = {2} AND DESTINATION_STAGE_ID = {3} AND RESPONSE = {4}
--#1@CWorkflow.ProcessForward ProcessForward (ObjectCheckListTriggerUsers): the open checklists triggered on routing {0} (object type {1}, the plan graph) that are with the forwarding login {2}, which the forwardee joins
SELECT DISTINCT H.CHECKLIST_TRIGGER_ID FROM CHECKLIST_TRIGGER_HDR H JOIN CHECKLIST_TRIGGER_USERS U ON U.CHECKLIST_TRIGGER_ID = H.CHECKLIST_TRIGGER_ID
    JOIN USER_MSTR M ON M.USER_ID = U.TRIGGERED_USER_ID WHERE H.OBJECT_ID = {0} AND H.OBJECT_TYPE = {1} AND upper(M.LOGIN_NAME) = upper('{2}') AND H.CHECKLIST_STATUS = 0
--#1@CChecklist.ManageManualCheckpointAssignment GET_CHECKLIST_ASSGN_DETAILS: the checklist and the object of a checklist assignment ({0} checklist assignment id)
SELECT CHECKLIST_ASSIGN_ID, CHECKLIST_ID, OBJECT_ID, OBJECT_TYPE FROM CHECKLIST_ASSIGNMENT_HDR WHERE CHECKLIST_ASSIGN_ID = {0}
--#5@CChecklist.ManageManualCheckpointAssignment REMOVE_CHECKLIST_ASSIGNMENT_CHILD_ITEMS: removes the check points under a check point of a checklist assignment ({0} checklist item id)
DELETE FROM CHECKLIST_ASSIGNMENT_DTL WHERE PARENT_ITEM_ID = {0}
--#6@CChecklist.ManageManualCheckpointAssignment REMOVE_CHECKLIST_ASSIGNMENT_ITEMS: removes a check point of a checklist assignment ({0} checklist item id)
DELETE FROM CHECKLIST_ASSIGNMENT_DTL WHERE CHECKLIST_ITEM_ID = {0}
--#4@CChecklist.ManageManualCheckpointAssignment ManageManualCheckpointAssignment GET_OBJECTID_FOR_PLAYER: the task whose checklist took a check point, triggered again ({0} the calling user's id, {1} TASK_ID, {2} the task object type; OBJECT_ID is read)
SELECT D.TASK_ID AS OBJECT_ID FROM WBS_DETAILS D WHERE D.TASK_ID = {1} AND {0} > 0 AND {2} > 0
