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
--#1 GET_ALL_MASTER_QUERIES: the masters of the master engine
SELECT MASTER_ID, MASTER_NAME, TABLE_NAME, IS_READ_ONLY, NEXT_ID FROM MASTER_HEADER ORDER BY MASTER_ID
--#3 GET_SPECIFIC_MASTER_QUERIES: master {0} of the master engine
SELECT MASTER_ID, MASTER_NAME, TABLE_NAME, IS_READ_ONLY, NEXT_ID FROM MASTER_HEADER WHERE MASTER_ID = {0}
--#2 GET_DETAILS: the properties of master {0}, their names from column {1}
SELECT PROPERTY_ID, MASTER_ID, FIELD_NAME, {1} AS PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, REFERENCE_PROPERTY_ID,
    DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO FROM MASTER_DTL WHERE MASTER_ID = {0} ORDER BY SL_NO
--#1@CMaster.CreateRiskConsequence sqlQueryRiskConsequenceById: risk consequence {0}
SELECT RISK_CONSEQUENCE_ID, RISK_CONSEQUENCE_PARENT_ID, CONSEQUENCE_LEVEL_NUMBER, RISK_CONSEQUENCE_CODE, RISK_CONSEQUENCE_DESC, RISK_CONSEQUENCE_TYPE, SL_NO,
    IS_LEAF_LEVEL, FINANCIAL_VALUE, CONSEQUENCE_VALUE FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID = {0}
--#7@CMasters.CreateDefectCategory DefectCategoryCodeDoesNotExists: the defect categories of code {0} (quotes doubled) under parent {1} (0: the top) of defect type {2}
SELECT COUNT(*) AS COUNT FROM DEFECT_CATEGORY_MASTER
WHERE CATEGORY_CODE = '{0}' AND coalesce(PARENT_CATEGORY_ID, 0) = {1} AND ({1} > 0 OR DEFECT_TYPE = {2})
--#9@CMasters.CreateDefectCategory DecideSerialNumberBasedOnParentCategoryID: the last serial number under defect category {0}
SELECT coalesce(max(SL_NO), 0) AS SL_NO FROM DEFECT_CATEGORY_MASTER WHERE PARENT_CATEGORY_ID = {0}
--#10@CMasters.CreateDefectCategory DecideSerialNumberWhenNthereIsNoParentCategoryID: the last serial number of the top defect categories
SELECT coalesce(max(SL_NO), 0) AS SL_NO FROM DEFECT_CATEGORY_MASTER WHERE PARENT_CATEGORY_ID IS NULL
--#231 defect category {0} with the codes and descriptions of its path
SELECT DEFECT_CATEGORY_ID, PARENT_CATEGORY_ID, CATEGORY_CODE, CATEGORY_DESCRIPTION, CATEGORY_LEVEL, DEFECT_TYPE, SL_NO,
    LEVEL_CODE_0, LEVEL_DESC_0, LEVEL_CODE_1, LEVEL_DESC_1, LEVEL_CODE_2, LEVEL_DESC_2, LEVEL_CODE_3, LEVEL_DESC_3,
    LEVEL_CODE_4, LEVEL_DESC_4, LEVEL_CODE_5, LEVEL_DESC_5
FROM DEFECT_CATEGORY_MASTER WHERE DEFECT_CATEGORY_ID = {0}
--#1054 the path of a new defect category: {0} the SET list, {1} its id
UPDATE DEFECT_CATEGORY_MASTER SET {0} WHERE DEFECT_CATEGORY_ID = {1}
--#1055 the path of a changed defect category: {0} the SET list, {1} its id
UPDATE DEFECT_CATEGORY_MASTER SET {0} WHERE DEFECT_CATEGORY_ID = {1}
--#6@CMaster.RemoveMeetingType Masters_GetMeetingTypeDetails: meeting type {0}
SELECT M.MEETING_TYPE_ID, M.MEETING_TYPE_PARENT_ID, P.MEETING_TYPE_NAME AS MEETING_TYPE_PARENT_NAME, M.LEVEL_NUMBER, M.MEETING_TYPE_NAME, M.SL_NO, M.CREATED_USER_ID, M.CREATED_ON, M.LAST_EDITED_USER_ID, M.LAST_EDITED_ON
FROM MEETING_TYPE_MASTER M LEFT JOIN MEETING_TYPE_MASTER P ON P.MEETING_TYPE_ID = M.MEETING_TYPE_PARENT_ID WHERE M.MEETING_TYPE_ID = {0}
--#7@CMaster.RemoveMeetingType Masters_GetMeetingTypeList: the meeting types, {0} the caller's " AND (<condition>)"
SELECT M.MEETING_TYPE_ID, M.MEETING_TYPE_PARENT_ID, P.MEETING_TYPE_NAME AS MEETING_TYPE_PARENT_NAME, M.LEVEL_NUMBER, M.MEETING_TYPE_NAME, M.SL_NO FROM MEETING_TYPE_MASTER M LEFT JOIN MEETING_TYPE_MASTER P ON P.MEETING_TYPE_ID = M.MEETING_TYPE_PARENT_ID
WHERE 1 = 1 {0} ORDER BY coalesce(M.MEETING_TYPE_PARENT_ID, M.MEETING_TYPE_ID), M.LEVEL_NUMBER, M.SL_NO
--#8@CMaster.RemoveMeetingType Masters_RemoveMeetingType_DELETE_MEETING_TYPE: meeting type {0}
DELETE FROM MEETING_TYPE_MASTER WHERE MEETING_TYPE_ID = {0}
--#2146 UpdateRFIType: user group {1} no longer handles RFI type {0}
DELETE FROM RFI_TYPE_USER_GROUPS WHERE RFI_TYPE_ID = {0} AND USER_GROUP_CODE = {1}
--#293@CMaster.UpdateRFIType GetSubOriginDetails: the origins under origin {0} ({1}: the customer origin type, 3, whose sub-origins are kept under -1)
SELECT S.ORIGIN_ID, S.SUB_ORIGIN_ID, O.ORIGIN AS SUB_ORIGIN_TYPE, O.ORIGIN_CODE, O.ORIGIN_NAME
FROM ORIGIN_SUB_ORIGIN S JOIN ORIGIN O ON O.ORIGIN_ID = S.SUB_ORIGIN_ID WHERE S.ORIGIN_ID = {0} ORDER BY O.ORIGIN_NAME
--#4@CMaster.UpdateCustomCharClassMaster CLASS_CUSTOM_MSTR_UPDATE: {0} the SET list of class {1}
UPDATE CUSTOM_CLASS_MSTR SET {0} WHERE CLASS_ID = {1}
--#3@CMaster.UpdateCustomCharClassMaster CLASS_CUSTOM_MSTR_SEL: class {0}
SELECT CLASS_ID, CLASS_NAME, INHERIT_ON_REVISE FROM CUSTOM_CLASS_MSTR WHERE CLASS_ID = {0}
--#5@CMaster.UpdateCustomCharClassMaster CLASS_REVISE_INHERIT_CUSTOM_SEL: the object types class {0} is linked with (its values are kept on revision for them)
SELECT O_C_LINK_ID, OBJ_TYPE, OBJ_TYPE_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK WHERE CLASS_ID = {0}
--#1@CMaster.UpdateCustomCharClassMaster CLASS_CHAR_QUALIFIER_DEL: the characteristics of class {0}
DELETE FROM CUSTOM_CLASS_CHAR_MSTR WHERE CLASS_ID = {0}
--#2@CMaster.UpdateCustomCharClassMaster CLASS_CUSTOM_MSTR_DELETE: class {0}
DELETE FROM CUSTOM_CLASS_MSTR WHERE CLASS_ID = {0}
--#10@CMaster.ManageRevisionSeriesList SQL_MASTERS_LOV_TABLE_SELECT: the values of characteristic {0} in class {1}
SELECT L.LOV_ID, L.CHAR_ID, L.CLASS_ID, L.LOV_VALUE, L.LOV_DESCRIPTION, L.LOV_DISPLAY FROM CUSTOM_LOV_MSTR L
WHERE L.CHAR_ID = {0} AND L.CLASS_ID = {1} ORDER BY L.LOV_VALUE
--#11@CMaster.ManageRevisionSeriesList SQL_MASTERS_LOV_TABLE_SELECT_ORDER: the values of characteristic {0} in class {1} for project {2}: those kept for it and those kept for no project
SELECT L.LOV_ID, L.CHAR_ID, L.CLASS_ID, L.LOV_VALUE, L.LOV_DESCRIPTION, L.LOV_DISPLAY FROM CUSTOM_LOV_MSTR L
WHERE L.CHAR_ID = {0} AND L.CLASS_ID = {1}
    AND (EXISTS (SELECT 1 FROM CUSTOM_PROJECT_LOV P WHERE P.LOV_ID = L.LOV_ID AND P.ORDER_ID = {2}) OR NOT EXISTS (SELECT 1 FROM CUSTOM_PROJECT_LOV P WHERE P.LOV_ID = L.LOV_ID))
ORDER BY L.LOV_VALUE
--#1023 UpdateBlockMaster: {0} the SET list of number block {1}
UPDATE NGEN_BLOCK_MASTER SET {0} WHERE BLOCK_ID = {1}
--#17@CMaster.ManageRevisionSeriesList SQL_MASTERS_REVSERIES_MASTER_SELECT: revision series {0}
SELECT REV_SERIES_ID, REV_SERIES_NAME, REV_SERIES_NAME AS DESCR, USE_MINOR, MAX_INTERNAL_REV_NO FROM REV_SERIES_HDR_MST WHERE REV_SERIES_ID = {0}
--#14@CMaster.ManageRevisionSeriesList SQL_MASTERS_REVISONSERIESDETAIL_SELECTBYID_ORDERED: the revisions of series {0} whose internal number is {1} {2}
SELECT REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO, EXTERNAL_REV_NO_MINOR FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = {0} AND INTERNAL_REV_NO {1} {2} ORDER BY INTERNAL_REV_NO
--#15@CMaster.ManageRevisionSeriesList SQL_MASTERS_REVISONSERIESDETAIL_USAGE_ALL: per module, how many of its items stand at revision {1} of series {0}
SELECT 'Documents' AS "Module", COUNT(*)::int AS ICOUNT FROM DOC_INFO WHERE REV_SERIES_ID = {0} AND REV_NO_INDEX = {1}
UNION ALL SELECT 'Documents (user revision)', COUNT(*)::int FROM DOC_INFO WHERE USER_REV_SERIES_ID = {0} AND USER_REV_NO_INDEX = {1}
UNION ALL SELECT 'Projects', COUNT(*)::int FROM ORDER_MASTER WHERE REV_SERIES_ID = {0} AND INT_REV_NO = {1}
--#13@CMaster.ManageRevisionSeriesList SQL_MASTERS_REVISIONSERIES_DTL_DELETE: revision {1} of series {0}
DELETE FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = {0} AND INTERNAL_REV_NO = {1}
--#16@CMaster.ManageRevisionSeriesList SQL_MASTERS_REVSERIESMASTER_UPDATE: series {0} keeps {1} as its highest internal revision number
UPDATE REV_SERIES_HDR_MST SET MAX_INTERNAL_REV_NO = {1} WHERE REV_SERIES_ID = {0}
--#12@CMaster.ManageRevisionSeriesList SQL_MASTERS_REVISIONSERIESSETMODULE: the documents of series {0} show the external revision their internal revision now has
UPDATE DOC_INFO SET REV_NO_VALUE = D.EXTERNAL_REV_NO FROM REV_SERIES_DTL_MSTR D WHERE DOC_INFO.REV_SERIES_ID = {0} AND D.REV_SERIES_ID = {0} AND D.INTERNAL_REV_NO = DOC_INFO.REV_NO_INDEX
--#1@CMaster.UpdateTypeMaster SchemeMasters_UpdateTypeMasters: sets {0} (a SET list) on type {1}
UPDATE TYPE_MSTR SET {0} WHERE TYPE_ID = {1}
--#25@CMaster.ManageTemplateMaster UpdateTemplateHeader: sets {0} (a SET list) on template {1}
UPDATE TEMPLATE_HEADER SET {0} WHERE TEMPLATE_ID = {1}
--#6@CMaster.ManageTemplateMaster DeleteTemplateDetails: the mapped properties of template {0}
DELETE FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0}
--#10@CMaster.ManageTemplateMaster DeleteTemplateMoreInfo: the settings of the mapped properties of template {0}
DELETE FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0})
--#9@CMaster.ManageTemplateMaster DeleteTemplateHeader: template {0} with the properties and value lists of its own
DELETE FROM TEMPLATE_PROPERTY_LOV WHERE TEMPLATE_ID = {0};
DELETE FROM TEMPLATE_PROPERTIES WHERE TEMPLATE_ID = {0};
DELETE FROM TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}
--#22@CMaster.ManageTemplateMaster ReadPlaceHoldersXML: the properties a template can map, named in column {0}
SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID, FIELD_NAME, {0} AS DISPLAY_FIELD_NAME FROM PROPERTY_MASTER
--#23@CMaster.ManageTemplateMaster UpdateTemplateDetails1: sets {0} on the mapped property {2} of template {1}
UPDATE TEMPLATE_DETAILS SET {0} WHERE TEMPLATE_ID = {1} AND TEMPLATE_DETAILS_ID = {2}
--#24@CMaster.ManageTemplateMaster UpdateTemplateDetails2: sets {3} on the mappings of property {1} of type {2} in template {0}
UPDATE TEMPLATE_DETAILS SET {3} WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}
--#26@CMaster.ManageTemplateMaster UpdateTemplateMoreInfo1: sets {0} on the settings of the mapped property {1}
UPDATE TEMPLATE_DETAIL_MORE_INFO SET {0} WHERE TEMPLATE_DETAILS_ID = {1}
--#27@CMaster.ManageTemplateMaster UpdateTemplateMoreInfo2: sets {3} on the settings of the mappings of property {1} of type {2} in template {0}
UPDATE TEMPLATE_DETAIL_MORE_INFO SET {3} WHERE TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2})
--#11@CMaster.ManageTemplateMaster DeleteTemplateMoreInfo2: the settings of property {1} of type {2} in template {0} that match {3} (" AND GROUP_CODE = ..." conditions)
DELETE FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}) {3}
--#12@CMaster.ManageTemplateMaster DeleteTemplateMoreInfo3: the settings of the mapped property {1} of template {0}
DELETE FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID = {1} AND TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0})
--#7@CMaster.ManageTemplateMaster DeleteTemplateDetails1: the mapped property {1} of template {0}
DELETE FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND TEMPLATE_DETAILS_ID = {1}
--#13@CMaster.ManageTemplateMaster DeleteTemplateMoreInfo4: the settings of the mappings of property {1} of type {2} in template {0}
DELETE FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID IN (SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2})
--#8@CMaster.ManageTemplateMaster DeleteTemplateDetails2: the mappings of property {1} of type {2} in template {0}
DELETE FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0} AND PROPERTY_ID = {1} AND PROPERTY_TYPE = {2}
--#16@CMaster.ManageTemplateMaster DeleteWorkflowTemplateHeader: the workflow of business-process template {0}
DELETE FROM WORKFLOW_TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}
--#15@CMaster.ManageTemplateMaster DeleteWorkflowTemplateDetails: the stages of the workflow of template {0}
DELETE FROM WORKFLOW_TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0}
--#14@CMaster.ManageTemplateMaster DeleteWorkflowActivityAlone: the activities of the workflow of template {0}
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
--#1@CMaster.ValidateUpdateWFDesignMaster WorkflowStatus: the status of workflow design {0} (0 draft, 1 released, 2 obsolete) and its word
SELECT WF_ID, STATUS, CASE STATUS WHEN 0 THEN 'in draft' WHEN 1 THEN 'released' WHEN 2 THEN 'obsolete' ELSE 'in status ' || STATUS END AS STATUS_DESC FROM WF_MST WHERE WF_ID = {0}
--#4@CMaster.RemoveWFDesignMaster GET_WORKFLOW_DESIGN_BASE_ITEMS_FOR_DELETION: workflow design {0} with who holds it open
SELECT WF_ID, WF_NAME, STATUS, LOCKED_BY, LOCKED_ON FROM WF_MST WHERE WF_ID = {0}
--#3@CMaster.RemoveWFDesignMaster DELETE_WORKFLOW_STATES_MASTER: the links and stages of workflow design {0}
DELETE FROM WF_LINK_DET WHERE WF_ID = {0};
DELETE FROM WF_STAGE_DET WHERE WF_ID = {0}
--#2@CMaster.RemoveWFDesignMaster DELETE_WORKFLOW_OWNERS: the rights given on the stages of workflow design {0}
DELETE FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 32 AND RELATED_ID = {0}
--#1@CMaster.RemoveWFDesignMaster DELETE_WORKFLOW_MASTER: workflow design {0}
DELETE FROM WF_MST WHERE WF_ID = {0}
--#146@CMaster.CreateUnGuidedWorkflowStage the next stage id of the un-guided workflow 1
SELECT coalesce(max(STAGE_ID), 1) + 1 AS STAGE_ID FROM (SELECT STAGE_ID FROM WF_STAGE_DET WHERE WF_ID = 1 UNION ALL SELECT STAGE_ID FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = 1) S
--#147@CMaster.CreateUnGuidedWorkflowStage the next link id of the un-guided workflow 1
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
--#1@CMaster.GetMailTemplateMasterList MailTemplate: the mail templates whose id is {0} {1}
SELECT TRANS_MAIL_TMPL_ID AS MAIL_TEMPLATE_ID, CODE AS TEMPLATE_CODE, DESCRIPTION AS TEMPLATE_DESCRIPTION, OBJECT_TYPE, SUBJECT, HEADER_MESSAGE
FROM TRANS_MAIL_TMPL_MSTR WHERE TRANS_MAIL_TMPL_ID {0} {1} ORDER BY TRANS_MAIL_TMPL_ID
--#4@CMaster.GetMailTemplateMasterList MailTemplateWithDetails: the properties mail template {0} shows, named in column {1}
SELECT D.TRANS_MAIL_TMPL_ID AS MAIL_TEMPLATE_ID, D.SLNO, D.PROPERTY_ID, D.PROPERTY_TYPE,
    CASE WHEN D.PROPERTY_TYPE = 2 THEN C.CHAR_NAME ELSE P.{1} END AS DISPLAY_FIELD_NAME, CASE WHEN D.PROPERTY_TYPE = 2 THEN C.FIELD_NAME ELSE P.FIELD_NAME END AS FIELD_NAME
FROM TRANS_MAIL_TMPL_DTLS D LEFT JOIN PROPERTY_MASTER P ON P.PROPERTY_ID = D.PROPERTY_ID LEFT JOIN CUSTOM_CHAR_MSTR C ON C.CHAR_ID = D.PROPERTY_ID
WHERE D.TRANS_MAIL_TMPL_ID = {0} ORDER BY D.SLNO
--#3@CMaster.GetMailTemplateMasterList MailTemplateProperties: the system properties a mail template can show, named in column {0}
SELECT PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID, FIELD_NAME, {0} AS DISPLAY_FIELD_NAME FROM PROPERTY_MASTER
--#2@CMaster.GetMailTemplateMasterList MailTemplateCustomProperties: the custom properties a mail template can show
SELECT CHAR_ID, CHAR_NAME, FIELD_NAME FROM CUSTOM_CHAR_MSTR
--#121 the users of {0} (a list of user ids) with their login names
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#129 UpdateDLMaster (ApplyChangesToAllProjects): each project and transmittal type whose distribution carries list {0} (the users, groups and contacts AddOrderTransTypeDistributionList gave it under its DIST_LIST_ID), once
SELECT DISTINCT D.ORDER_ID, D.TRANS_TYPE_CODE FROM (SELECT ORDER_ID, TRANS_TYPE_CODE FROM ORDER_TRANS_DISTRIBUTION WHERE DIST_LIST_ID = {0}
UNION SELECT ORDER_ID, TRANS_TYPE_CODE FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE DIST_LIST_ID = {0}
UNION SELECT ORDER_ID, TRANS_TYPE_CODE FROM ORDER_TRANS_DISTRIBUTION_EXT WHERE DIST_LIST_ID = {0}) D
INNER JOIN ORDER_MASTER O ON O.ORDER_ID = D.ORDER_ID ORDER BY D.ORDER_ID, D.TRANS_TYPE_CODE
--#1017 Create/UpdateDLMaster: sets {0} (a SET list: DIST_LIST_ID) on type {1} (TRANS_TYPE_ID, the TYPE_ID CreateTypeMaster gave it)
UPDATE TYPE_MSTR SET {0} WHERE TYPE_ID = {1}
--#1018 sets {0} (a SET list) on distribution list master {1}
UPDATE DISTRIBUTION_LIST_MSTR SET {0} WHERE DIST_LIST_ID = {1}
--#2024 takes user {1} off distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_USERS WHERE DIST_LIST_ID = {0} AND USER_ID = {1}
--#2026 takes user group {1} off distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_GROUP WHERE DIST_LIST_ID = {0} AND GROUP_CODE = {1}
--#1@CMaster.CreateTypeMaster Masters_DistributionList_Fetch: the projects whose transmittal distribution uses distribution list master {0} (the list cannot be removed while there are any)
SELECT ORDER_ID FROM ORDER_TRANS_DISTRIBUTION WHERE DIST_LIST_ID = {0} UNION SELECT ORDER_ID FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE DIST_LIST_ID = {0}
--#3@CMaster.CreateTypeMaster Masters_DLMaster_RemoveCriteria: the user groups of distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_GROUP WHERE DIST_LIST_ID = {0}
--#4@CMaster.CreateTypeMaster Masters_DLMaster_RemoveUserMapDrive: the users of distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_USERS WHERE DIST_LIST_ID = {0}
--#2@CMaster.CreateTypeMaster Masters_DLMaster_RemoveandDelete: distribution list master {0}
DELETE FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_ID = {0}
--#5 Masters_GetDocCorrTypeDetails: the user of an id ({0}) with the code of its origin
SELECT U.USER_ID, U.LOGIN_NAME, U.USER_NAME, U.EXT_MAIL_ID, U.ORIGIN_ID, O.ORIGIN_CODE FROM USER_MSTR U LEFT JOIN ORIGIN O ON O.ORIGIN_ID = U.ORIGIN_ID WHERE U.USER_ID = {0}
--#20421 OldUserNames: the stored name, login and disabled flag of user {0}
SELECT USER_NAME, LOGIN_NAME, USERDISABLED AS IS_USER_DISABLED FROM USER_MSTR WHERE USER_ID = {0}
--#20403 NationalityId: the name and code of origin {0}, which the user takes as origin and discipline codes
SELECT ORIGIN_NAME AS ORIGIN_STR, ORIGIN_CODE FROM ORIGIN WHERE ORIGIN_ID = {0}
--#20405 UpdateUser: sets ({0} the SET list) user {1}
UPDATE USER_MSTR SET {0} WHERE USER_ID = {1}
--#20406 UpdateExtUserAccounts: the external mail account of user {1} takes the user's external e-mail address ({0} the SET list)
UPDATE EXT_USER_ACCOUNTS SET {0} WHERE USER_ID = {1}
--#20407 SetDefaultPlantForUser: no plant of user {0} stays the default ({1} the SET list)
UPDATE USER_PLANTS SET {1} WHERE USER_ID = {0}
--#20408 UpdateUserPlants: sets ({2} the SET list) plant {1} of user {0}
UPDATE USER_PLANTS SET {2} WHERE USER_ID = {0} AND PLANT_ID = {1}
--#20409 RemoveUserPlants: takes plant {1} from user {0}
DELETE FROM USER_PLANTS WHERE USER_ID = {0} AND PLANT_ID = {1}
--#20410 UpdateUserAuthentication: sets ({0} the SET list) Windows account {1} of a user
UPDATE USER_AUTHENTICATION_DETAILS SET {0} WHERE USER_AUTHENTICATION_ID = {1}
--#20411 RemoveUserAuthentication: removes Windows account {0} of a user
DELETE FROM USER_AUTHENTICATION_DETAILS WHERE USER_AUTHENTICATION_ID = {0}
--#20412 UpdateUserCostDetails: sets ({0} the SET list) cost row {1} of a user
UPDATE USER_COST_DETAILS SET {0} WHERE USER_COST_ID = {1}
--#20413 RemoveUserCostDetails: removes cost row {0} of a user
DELETE FROM USER_COST_DETAILS WHERE USER_COST_ID = {0}
--#20414 UpdateUSER_MSTR: user {0} takes the internal cost of its cost row in effect
UPDATE USER_MSTR SET COST_PER_HR = (SELECT C.COST_INTERNAL FROM USER_COST_DETAILS C WHERE C.USER_ID = {0} AND C.WITH_EFFECT_FROM <= getdate() ORDER BY C.WITH_EFFECT_FROM DESC LIMIT 1) WHERE USER_ID = {0}
--#20415 GetUserGroupDesc: the names of user groups ({0} group codes, comma separated)
SELECT GROUP_CODE, GROUP_DESC FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#20417 UpdatePrimaryUserGroup: sets ({0} the SET list) every group membership of user {1}
UPDATE USERS_IN_GROUP SET {0} WHERE USER_ID = {1}
--#20418 UpdateUserGroup: sets ({0} the SET list) the membership of user {2} in group {1}
UPDATE USERS_IN_GROUP SET {0} WHERE GROUP_CODE = {1} AND USER_ID = {2}
--#54 ManagePublishView: how many of the user groups {0} (codes, comma separated) exist
SELECT COUNT(*) AS COUNT FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#1@CMaster.ManageTimeSheetApprovers ManageTimeSheetApprovers (GetTimeSheetApproversNames): the users {0} (a comma list of user ids)
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#2@CMaster.ManageTimeSheetApprovers ValidateManageTimeSheetApprovers (GetTimeSheetExistingUsers): the users of {0} who are timesheet approvers themselves
SELECT DISTINCT U.USER_ID, U.USER_NAME FROM USER_MSTR U JOIN TSHT_APROVERS_MST M ON M.APPROVER_USER_ID = U.USER_ID WHERE U.USER_ID IN ({0})
--#3@CMaster.ManageTimeSheetApprovers GetTimeSheetApprovers (TimesheetApprovers): the approvers whose user id is {0} {1}, with their users, that match {2}
SELECT * FROM (SELECT M.APPROVER_USER_ID, A.LOGIN_NAME AS APPROVER_LOGIN_NAME, A.USER_NAME AS APPROVER_NAME, M.USER_ID, U.LOGIN_NAME, U.USER_NAME
    FROM TSHT_APROVERS_MST M JOIN USER_MSTR A ON A.USER_ID = M.APPROVER_USER_ID JOIN USER_MSTR U ON U.USER_ID = M.USER_ID) TA
WHERE TA.APPROVER_USER_ID {0} {1} {2} ORDER BY TA.APPROVER_NAME, TA.USER_NAME
--#4@CMaster.ManageTimeSheetApprovers ValidateManageTimeSheetApprovers (ValidateUserApprovers; "the Operator is Add but not assigned approver's"): the users to add, {0}, who are assigned an approver already ({1} or another; a user has one approver)
SELECT U.USER_ID, U.USER_NAME FROM USER_MSTR U JOIN TSHT_APROVERS_MST M ON M.USER_ID = U.USER_ID WHERE U.USER_ID IN ({0})
--#5@CMaster.ManageTimeSheetApprovers ManageTimeSheetApprovers (DeleteTimesheetApprover): takes user {1} from approver {0}
DELETE FROM TSHT_APROVERS_MST WHERE APPROVER_USER_ID = {0} AND USER_ID = {1}
--#162 GetTimeSheetApproverUserList: the users of the approvers whose user id is {0} {1}, that match {2}
SELECT * FROM (SELECT M.APPROVER_USER_ID, A.LOGIN_NAME AS APPROVER_LOGIN_NAME, A.USER_NAME AS APPROVER_NAME, M.USER_ID, U.LOGIN_NAME, U.USER_NAME
    FROM TSHT_APROVERS_MST M JOIN USER_MSTR A ON A.USER_ID = M.APPROVER_USER_ID JOIN USER_MSTR U ON U.USER_ID = M.USER_ID) TA
WHERE TA.APPROVER_USER_ID {0} {1} {2} ORDER BY TA.APPROVER_NAME, TA.USER_NAME
--#8@CProjects.ValidateManageLineItems ValidateManageLineItems: how many of the users {0} (a comma list of quoted login names, the line items' COMPLETED_BY) exist, as COUNT
SELECT count(DISTINCT LOGIN_NAME) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#1@CMaster.ManagePredefinedLov ManagePredefinedLov MasterDelete_PredefinedLov_Old_Delete: the value-list rows {0} (a comma list of BLOCK_LOV_IDs) of a block
DELETE FROM BLOCK_PREDEFINED_LOV WHERE BLOCK_LOV_ID IN ({0})
--#2@CMaster.ManagePredefinedLov ManagePredefinedLov MasterDelete_PredefinedLov_Old_Edit: value-list row {1} of a block takes the value {0}
UPDATE BLOCK_PREDEFINED_LOV SET LOV_VALUE = '{0}' WHERE BLOCK_LOV_ID = {1}
--#3@CMaster.ManagePredefinedLov ValidateManagePredefinedLov MasterValidateUpdate_LOVSetting: the value-list rows of block {0} other than those being edited ({1}, a comma list of BLOCK_LOV_IDs, -1 for none), with BLOCK_LOV_ID and LOV_VALUE
SELECT BLOCK_LOV_ID, LOV_VALUE FROM BLOCK_PREDEFINED_LOV WHERE BLOCK_ID = {0} AND BLOCK_LOV_ID NOT IN ({1})
