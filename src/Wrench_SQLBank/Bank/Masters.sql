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
