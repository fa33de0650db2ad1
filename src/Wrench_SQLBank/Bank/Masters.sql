--#3009 ManageMasterSecurity: the master-level rights row of a login on a master item (an object type for the object-type checks), when it has none ({0} master item, {1} login, {2} granted by, {3} on, {4} IS_MODIFIED: the item)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 9, {0}, '{1}', '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND upper(LOGIN_NAME) = upper('{1}'))
--#1009 ManageMasterSecurity: sets the rights {0} (a SET list) of login {1} on master item {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {2} AND upper(LOGIN_NAME) = upper('{1}')
--#3010 ManageMasterSecurity: the master-level rights row of a group on a master item, when it has none ({0} master item, {1} group id, {2} granted by, {3} on, {4} IS_MODIFIED)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, GROUP_ID, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 9, {0}, {1}, '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND GROUP_ID = {1})
--#1010 ManageMasterSecurity: sets the rights {0} of group {1} on master item {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {2} AND GROUP_ID = {1}
--#1@CMaster.32 SchemeMasters_UpdateTypeMasters: sets {0} (a SET list) on type {1}
UPDATE TYPE_MSTR SET {0} WHERE TYPE_ID = {1}
--#25@CMaster.51 UpdateTemplateHeader: sets {0} (a SET list) on template {1}
UPDATE TEMPLATE_HEADER SET {0} WHERE TEMPLATE_ID = {1}
--#6@CMaster.51 DeleteTemplateDetails: the mapped properties of template {0}
DELETE FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0}
--#10@CMaster.51 DeleteTemplateMoreInfo: the settings of the mapped properties of template {0}
DELETE FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0})
--#9@CMaster.51 DeleteTemplateHeader: template {0} with the properties and value lists of its own
DELETE FROM TEMPLATE_PROPERTY_LOV WHERE TEMPLATE_ID = {0};
DELETE FROM TEMPLATE_PROPERTIES WHERE TEMPLATE_ID = {0};
DELETE FROM TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}
--#22@CMaster.51 ReadPlaceHoldersXML: the properties a template can map, named in column {0}
SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID, FIELD_NAME, {0} AS DISPLAY_FIELD_NAME FROM PROPERTY_MASTER
--#23@CMaster.51 UpdateTemplateDetails1: sets {0} on the mapped property {2} of template {1}
UPDATE TEMPLATE_DETAILS SET {0} WHERE TEMPLATE_ID = {1} AND TEMPLATE_DETAILS_ID = {2}
--#24@CMaster.51 UpdateTemplateDetails2: sets {3} on the mappings of property {1} of type {2} in template {0}
UPDATE TEMPLATE_DETAILS SET {3} WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}
--#26@CMaster.51 UpdateTemplateMoreInfo1: sets {0} on the settings of the mapped property {1}
UPDATE TEMPLATE_DETAIL_MORE_INFO SET {0} WHERE TEMPLATE_DETAILS_ID = {1}
--#27@CMaster.51 UpdateTemplateMoreInfo2: sets {3} on the settings of the mappings of property {1} of type {2} in template {0}
UPDATE TEMPLATE_DETAIL_MORE_INFO SET {3} WHERE TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2})
--#11@CMaster.51 DeleteTemplateMoreInfo2: the settings of property {1} of type {2} in template {0} that match {3} (" AND GROUP_CODE = ..." conditions)
DELETE FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}) {3}
--#12@CMaster.51 DeleteTemplateMoreInfo3: the settings of the mapped property {1} of template {0}
DELETE FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID = {1} AND TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0})
--#7@CMaster.51 DeleteTemplateDetails1: the mapped property {1} of template {0}
DELETE FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND TEMPLATE_DETAILS_ID = {1}
--#13@CMaster.51 DeleteTemplateMoreInfo4: the settings of the mappings of property {1} of type {2} in template {0}
DELETE FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2})
--#8@CMaster.51 DeleteTemplateDetails2: the mappings of property {1} of type {2} in template {0}
DELETE FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}
--#16@CMaster.51 DeleteWorkflowTemplateHeader: the workflow of business-process template {0}
DELETE FROM WORKFLOW_TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}
--#15@CMaster.51 DeleteWorkflowTemplateDetails: the stages of the workflow of template {0}
DELETE FROM WORKFLOW_TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0}
--#14@CMaster.51 DeleteWorkflowActivityAlone: the activities of the workflow of template {0}
DELETE FROM WORKFLOW_TEMPLATE_ACTIVITY WHERE TEMPLATE_ID = {0}
--#7@CMasterUnGuidedWorkflow LIST_WF_DESIGN: the workflow designs with their stage counts
SELECT W.WF_ID, W.WF_NAME, W.STATUS, W.FILE_ID, W.ZOOM_PIXEL, W.SERVER_ID, W.LAST_EDITED_BY, W.LAST_EDITED_ON,
    (SELECT COUNT(*) FROM WF_STAGE_DET S WHERE S.WF_ID = W.WF_ID) AS STAGE_COUNT
FROM WF_MST W ORDER BY W.WF_NAME, W.WF_ID
--#3@CMasterUnGuidedWorkflow GET_WF_DESIGN_MST: workflow design {0}
SELECT WF_ID, WF_NAME, SERVER_ID, NEXT_OBJ_ID, STATUS, FILE_ID, ZOOM_PIXEL, LAST_EDITED_BY, LAST_EDITED_ON FROM WF_MST WHERE WF_ID = {0}
--#4@CMasterUnGuidedWorkflow GET_WF_DESIGN_STAGE_DET: the stages of workflow design {0}
SELECT WF_ID, STAGE_ID, STAGE_NAME, STAGE_TYPE, IS_COND, RECEIPT_STAGE AS IS_RECEIPT_STAGE, APPROVAL_OF_STAGE, APPROVAL_OF_PARALLEL_STAGES,
    ACCEPTED AS ACCEPTED_TEXT, REJECTED AS REJECTED_TEXT, MOREINFO AS MOREINFO_TEXT, TIME_ALLOT AS LEAD_TIME_ALLOT, PERCENT_COMP, DEF_MAIL_INTIMATE,
    TRANSMITTAL_NEEDED, SINGLE_STAGE_CLOSE AS ALLOW_SINGLE_RES_ONLY, AUTO_ROUTE, ALERT_DAYS_BEFORE_PLAN_FINISH, ALERT_DAYS_AFTER_PLAN_FINISH,
    RECURRING_ALERT_REQD_AFTER_PLAN_FINISH FROM WF_STAGE_DET WHERE WF_ID = {0} ORDER BY STAGE_ID
--#2@CMasterUnGuidedWorkflow GET_WF_DESIGN_LINK_DET: the links between the stages of workflow design {0}
SELECT WF_ID, LINK_ID, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, LINK_TYPE, LINK_TEXT, DROP_PCNT AS DROP_PERCENTAGE FROM WF_LINK_DET WHERE WF_ID = {0} ORDER BY LINK_ID
--#1@CMaster.79 WorkflowStatus: the status of workflow design {0} (0 draft, 1 released, 2 obsolete) and its word
SELECT WF_ID, STATUS, CASE STATUS WHEN 0 THEN 'in draft' WHEN 1 THEN 'released' WHEN 2 THEN 'obsolete' ELSE 'in status ' || STATUS END AS STATUS_DESC FROM WF_MST WHERE WF_ID = {0}
--#4@CMaster.80 GET_WORKFLOW_DESIGN_BASE_ITEMS_FOR_DELETION: workflow design {0} with who holds it open
SELECT WF_ID, WF_NAME, STATUS, LOCKED_BY, LOCKED_ON FROM WF_MST WHERE WF_ID = {0}
--#3@CMaster.80 DELETE_WORKFLOW_STATES_MASTER: the links and stages of workflow design {0}
DELETE FROM WF_LINK_DET WHERE WF_ID = {0};
DELETE FROM WF_STAGE_DET WHERE WF_ID = {0}
--#2@CMaster.80 DELETE_WORKFLOW_OWNERS: the rights given on the stages of workflow design {0}
DELETE FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 32 AND RELATED_ID = {0}
--#1@CMaster.80 DELETE_WORKFLOW_MASTER: workflow design {0}
DELETE FROM WF_MST WHERE WF_ID = {0}
--#146@CMaster.75 the next stage id of the un-guided workflow 1
SELECT coalesce(max(STAGE_ID), 1) + 1 AS STAGE_ID FROM (SELECT STAGE_ID FROM WF_STAGE_DET WHERE WF_ID = 1 UNION ALL SELECT STAGE_ID FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = 1) S
--#147@CMaster.75 the next link id of the un-guided workflow 1
SELECT coalesce(max(LINK_ID), 0) + 1 AS LINK_ID FROM (SELECT LINK_ID FROM WF_LINK_DET WHERE WF_ID = 1 UNION ALL SELECT LINK_ID FROM WF_TEAM_LINK_DET WHERE WF_TEAM_ID = 1) L
--#6@CMasterUnGuidedWorkflow LIST_UNGUIDED_WORKFLOW_STAGES: the un-guided workflow stages (team 1), its start stage aside
SELECT STAGE_ID, STAGE_NAME, STAGE_TYPE, LAST_EDITED_BY, LAST_EDITED_ON FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = 1 AND STAGE_ID > 1 ORDER BY STAGE_NAME, STAGE_ID
--#12@CMasterUnGuidedWorkflow UPDATE_UNGUIDED_WORKFLOW_STAGE: sets {0} on un-guided stage {1} of team 1
UPDATE WF_TEAM_STAGE_DET SET {0} WHERE WF_TEAM_ID = 1 AND STAGE_ID = {1}
--#11@CMasterUnGuidedWorkflow UPDATE_PROCESS_OR_STAGE: sets {0} on un-guided stage {1} of workflow 1
UPDATE WF_STAGE_DET SET {0} WHERE WF_ID = 1 AND STAGE_ID = {1}
--#5@CMasterUnGuidedWorkflow GET_WORKFLOW_STAGE_SIZE_BY_ID: the workflow runs sent to un-guided stage {0}
SELECT RUN_ID FROM WF_RUN_STAGES WHERE WF_TEAM_ID = 1 AND SENT_TO_STAGE_ID = {0}
--#8@CMasterUnGuidedWorkflow REMOVE_WF_TEAM_LINK_DET_BY_STAGE: the links of un-guided stage {0}
DELETE FROM WF_TEAM_LINK_DET WHERE WF_TEAM_ID = 1 AND (SOURCE_STAGE_ID = {0} OR DESTINATION_STAGE_ID = {0});
DELETE FROM WF_LINK_DET WHERE WF_ID = 1 AND (SOURCE_STAGE_ID = {0} OR DESTINATION_STAGE_ID = {0})
--#9@CMasterUnGuidedWorkflow REMOVE_WF_WOW_STAGE_RULE_DET_BY_STAGE
DELETE FROM WF_WOW_STAGE_RULE_DET WHERE STAGE_ID = {0}
--#10@CMasterUnGuidedWorkflow REMOVE_WF_WOW_USER_RULE_DET_BY_STAGE
DELETE FROM WF_WOW_USER_RULE_DET WHERE STAGE_ID = {0}
--#1@CMasterUnGuidedWorkflow DELETE_UNGUIDED_WORKFLOW_STAGE: un-guided stage {0}
DELETE FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = 1 AND STAGE_ID = {0};
DELETE FROM WF_STAGE_DET WHERE WF_ID = 1 AND STAGE_ID = {0}
--#1@CMasters M_MAIL_TMPL_HDR_DELS: mail template {0}
DELETE FROM TRANS_MAIL_TMPL_MSTR WHERE TRANS_MAIL_TMPL_ID = {0}
--#2@CMasters M_MAIL_TMPL_HDR_UPDATE: sets {0} (a SET list) on mail template {1}
UPDATE TRANS_MAIL_TMPL_MSTR SET {0} WHERE TRANS_MAIL_TMPL_ID = {1}
--#3@CMasters M_MAIL_TMPL_PROPERTY_SELECT: the system properties a mail template can show, named in column {0}
SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID, FIELD_NAME, {0} AS DISPLAY_FIELD_NAME FROM PROPERTY_MASTER
--#4@CMasters M_MAIL_TMPL_PROPS_SETUP_DELETE: property {1} of type {2} from mail template {0} ({3} is not needed)
DELETE FROM TRANS_MAIL_TMPL_DTLS WHERE TRANS_MAIL_TMPL_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}
--#5@CMasters M_MAIL_TMPL_PROPS_SETUP_DELS: the properties of mail template {0}
DELETE FROM TRANS_MAIL_TMPL_DTLS WHERE TRANS_MAIL_TMPL_ID = {0}
--#6@CMasters M_MAIL_TMPL_PROPS_SETUP_UPDATE: sets {3} on property {1} of type {2} of mail template {0}
UPDATE TRANS_MAIL_TMPL_DTLS SET {3} WHERE TRANS_MAIL_TMPL_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}
--#1@CMaster.55 MailTemplate: the mail templates whose id is {0} {1}
SELECT TRANS_MAIL_TMPL_ID AS MAIL_TEMPLATE_ID, CODE AS TEMPLATE_CODE, DESCRIPTION AS TEMPLATE_DESCRIPTION, OBJECT_TYPE, SUBJECT, HEADER_MESSAGE
FROM TRANS_MAIL_TMPL_MSTR WHERE TRANS_MAIL_TMPL_ID {0} {1} ORDER BY TRANS_MAIL_TMPL_ID
--#4@CMaster.55 MailTemplateWithDetails: the properties mail template {0} shows, named in column {1}
SELECT D.TRANS_MAIL_TMPL_ID AS MAIL_TEMPLATE_ID, D.SLNO, D.PROPERTY_ID, D.PROPERTY_TYPE,
    CASE WHEN D.PROPERTY_TYPE = 2 THEN C.CHAR_NAME ELSE P.{1} END AS DISPLAY_FIELD_NAME, CASE WHEN D.PROPERTY_TYPE = 2 THEN C.FIELD_NAME ELSE P.FIELD_NAME END AS FIELD_NAME
FROM TRANS_MAIL_TMPL_DTLS D LEFT JOIN PROPERTY_MASTER P ON P.PROPERTY_ID = D.PROPERTY_ID LEFT JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = D.PROPERTY_ID
WHERE D.TRANS_MAIL_TMPL_ID = {0} ORDER BY D.SLNO
--#3@CMaster.55 MailTemplateProperties: the system properties a mail template can show, named in column {0}
SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID, FIELD_NAME, {0} AS DISPLAY_FIELD_NAME FROM PROPERTY_MASTER
--#2@CMaster.55 MailTemplateCustomProperties: the custom properties a mail template can show
SELECT CHAR_ID, CHAR_NAME, FIELD_NAME FROM CUSTOM_CHAR_MSTR
--#121 the users of {0} (a list of user ids) with their login names
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#1018 sets {0} (a SET list) on distribution list master {1}
UPDATE DISTRIBUTION_LIST_MSTR SET {0} WHERE DIST_LIST_ID = {1}
--#2024 takes user {1} off distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_USERS WHERE DIST_LIST_ID = {0} AND USER_ID = {1}
--#2026 takes user group {1} off distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_GROUP WHERE DIST_LIST_ID = {0} AND GROUP_CODE = {1}
--#1@CMaster.30 Masters_DistributionList_Fetch: the projects whose transmittal distribution uses distribution list master {0} (the list cannot be removed while there are any)
SELECT ORDER_ID FROM ORDER_TRANS_DISTRIBUTION WHERE DIST_LIST_ID = {0} UNION SELECT ORDER_ID FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE DIST_LIST_ID = {0}
--#3@CMaster.30 Masters_DLMaster_RemoveCriteria: the user groups of distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_GROUP WHERE DIST_LIST_ID = {0}
--#4@CMaster.30 Masters_DLMaster_RemoveUserMapDrive: the users of distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_USERS WHERE DIST_LIST_ID = {0}
--#2@CMaster.30 Masters_DLMaster_RemoveandDelete: distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_ID = {0}
