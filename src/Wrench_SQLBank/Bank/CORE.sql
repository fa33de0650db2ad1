--#4 CheckCustomPropertySecurity: the custom properties of object type {0} kept for some users or groups, and whether login {2} has them (1) or not (0) on genealogy node {1} (a detail with no node or project holds everywhere; one with a project, in the project's node)
SELECT * FROM (SELECT C.CHAR_ID, C.FIELD_NAME, R.GRANTED AS CAN_ADD, R.GRANTED AS CAN_MODIFY, R.GRANTED AS CAN_VIEW
  FROM CUSTOM_CHAR_MSTR C JOIN (
    SELECT H.PROPERTY_ID, max(CASE WHEN (H.USER_ID = (SELECT M.USER_ID FROM USER_MSTR M WHERE upper(M.LOGIN_NAME) = upper({2}::text))
                                        OR H.GROUP_CODE IN (SELECT G.GROUP_CODE FROM USERS_IN_GROUP G WHERE upper(G.LOGIN_NAME) = upper({2}::text)))
                                   AND (D.HDR_ID IS NULL OR (D.GENO_KEY IS NULL AND D.ORDER_ID IS NULL) OR D.GENO_KEY = {1}::int
                                        OR D.ORDER_ID IN (SELECT O.ORDER_ID FROM ORDER_MASTER O WHERE O.GENO_KEY = {1}::int)) THEN 1 ELSE 0 END) AS GRANTED
    FROM (SELECT SEC_USER_PROPERTY_ID AS HDR_ID, 'U' AS KIND, PROPERTY_ID, CUSTOM_OBJECT_TYPE, USER_ID, NULL::int AS GROUP_CODE FROM SEC_USER_PROPERTY_HDR
          UNION ALL SELECT SEC_GROUP_PROPERTY_ID, 'G', PROPERTY_ID, CUSTOM_OBJECT_TYPE, NULL, GROUP_CODE FROM SEC_GROUP_PROPERTY_HDR) H
    LEFT JOIN (SELECT SEC_USER_PROPERTY_ID AS HDR_ID, 'U' AS KIND, ORDER_ID, GENO_KEY FROM SEC_USER_PROPERTY_OBJECT_DTL
               UNION ALL SELECT SEC_GROUP_PROPERTY_ID, 'G', ORDER_ID, GENO_KEY FROM SEC_GROUP_PROPERTY_OBJECT_DTL) D ON D.HDR_ID = H.HDR_ID AND D.KIND = H.KIND
    WHERE H.CUSTOM_OBJECT_TYPE = {0}::int GROUP BY H.PROPERTY_ID) R ON R.PROPERTY_ID = C.CHAR_ID) PROPERTY_RIGHTS
--#20@CSecurity.GetSecurityDetails GET_TABLE_DEF_INFO: the rights fields kept at genealogy level, as one list (FIELD_LIST) for an object type ({0}); which of them apply to the object type GetSecurityAccessFieldID decides
SELECT string_agg(FIELD_NAME, ',' ORDER BY SECURITY_ID) AS FIELD_LIST FROM SECURITY_ATTRIBUTES_MASTER
--#4@CSecurity.GetSecurityDetails GET_GENO_USER_SECURITY_DETAILS: the rights a user ({1}, the login name as given) holds on a genealogy level ({0} GENO_KEY), its rights fields as columns
SELECT * FROM (SELECT R.*, R.RELATED_ID AS GENO_KEY FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = {0} AND upper(R.LOGIN_NAME) = upper('{1}')) GENO_RIGHTS
--#3@CSecurity.GetSecurityDetails GET_GENO_GROUP_SECURITY_DETAILS: the rights a user group ({1} GROUP_CODE) holds on a genealogy level ({0} GENO_KEY), its rights fields as columns with the group's code and description
SELECT * FROM (SELECT R.*, R.RELATED_ID AS GENO_KEY, R.GROUP_ID AS GROUP_CODE, G.GROUP_DESC FROM SECURITY_RIGHTS R LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = R.GROUP_ID WHERE R.SECURITY_LEVEL = 5 AND R.RELATED_ID = {0} AND R.GROUP_ID = {1}) GENO_RIGHTS
--#5@CSecurity.GetSecurityDetails GET_GROUP_OBJECT_SECURITY_DETAILS: the rights a user group ({2} GROUP_ID) holds on an object ({0} object type, {1} object id), as ManageObjectSecurity keeps them per group
SELECT * FROM (SELECT S.*, S.GROUP_ID AS USER_GROUP_ID FROM OBJECT_GROUP_SECURITY S WHERE S.OBJECT_TYPE = {0} AND S.OBJECT_ID = {1} AND S.GROUP_ID = {2}) OBJECT_RIGHTS
--#7@CSecurity.GetSecurityDetails GET_MI_GROUP_SECURITY_DETAILS: the rights a user group ({1} GROUP_ID) holds on a master item ({0} MASTER_ITEM_ID), as ManageMasterSecurity keeps them, its rights fields as columns
SELECT * FROM (SELECT R.*, R.RELATED_ID AS MASTER_ITEM_ID, R.GROUP_ID AS USER_GROUP_ID FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 9 AND R.RELATED_ID = {0} AND R.GROUP_ID = {1}) MASTER_RIGHTS
--#11@CSecurity.GetSecurityDetails GET_MI_USER_SECURITY_DETAILS: the rights a user ({1}, the login name as given) holds on a master item ({0} MASTER_ITEM_ID), its rights fields as columns
SELECT * FROM (SELECT R.*, R.RELATED_ID AS MASTER_ITEM_ID FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 9 AND R.RELATED_ID = {0} AND upper(R.LOGIN_NAME) = upper('{1}')) MASTER_RIGHTS
--#12@CSecurity.GetSecurityDetails GET_MODULE_GROUP_SECURITY_DETAILS: the rights a user group ({1} GROUP_ID) holds in a module ({0} MODULE_ID), as ManageModuleSecurity keeps them, its rights fields as columns
SELECT * FROM (SELECT R.*, R.RELATED_ID AS MODULE_ID, R.GROUP_ID AS USER_GROUP_ID FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 10 AND R.RELATED_ID = {0} AND R.GROUP_ID = {1}) MODULE_RIGHTS
--#13@CSecurity.GetSecurityDetails GET_MODULE_USER_SECURITY_DETAILS: the rights a user ({1}, the login name as given) holds in a module ({0} MODULE_ID), its rights fields as columns
SELECT * FROM (SELECT R.*, R.RELATED_ID AS MODULE_ID FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 10 AND R.RELATED_ID = {0} AND upper(R.LOGIN_NAME) = upper('{1}')) MODULE_RIGHTS
--#21@CSecurity.GetSecurityDetails GET_USER_OBJECT_SECURITY_DETAILS: the rights a user ({2}, the login name as given) holds on an object ({0} object type, {1} object id), as ManageObjectSecurity keeps them
SELECT * FROM (SELECT S.* FROM OBJECT_USER_SECURITY S WHERE S.OBJECT_TYPE = {0} AND S.OBJECT_ID = {1} AND upper(S.LOGIN_NAME) = upper('{2}')) OBJECT_RIGHTS
--#32@CWorkflow.GetWFCommentLogList GetWFCommentLogList: the origin type (ORIGIN) and origin code of user {0}
SELECT O.ORIGIN, U.ORIGIN_CODE FROM USER_MSTR U LEFT JOIN ORIGIN O ON O.ORIGIN_CODE = U.ORIGIN_CODE WHERE U.USER_ID = {0}
--#2@CChangeManagement.RejectCR DELETE_CR_IMPACT (RemoveCR): the objects of CR id {0} with their requests and approvers
WITH R AS (DELETE FROM CR_REQUESTS WHERE CR_ID = {0}), S AS (DELETE FROM CR_OBJECT_RESOURCES WHERE CR_ID = {0}) DELETE FROM CR_OBJECTS WHERE CR_ID = {0}
--#1@CChangeManagement.RejectCR DELETE_CR_HEADER (RemoveCR): the header of CR id {0}
DELETE FROM CR_MST WHERE CR_ID = {0}
--#3@CChangeManagement.RejectCR UPDATE_CR_STATUS (RejectCR): sets the columns of SET list {0} on CR id {1}
UPDATE CR_MST SET {0} WHERE CR_ID = {1}
--#8@CChangeManagement.RejectCR GET_PART_STATUS (CanObjectCreateCR): the status of part {0} and the run of the part's workflow (RUN_ID, empty when none)
SELECT P.PART_STATUS, (SELECT max(R.RUN_ID) FROM WF_RUN R WHERE R.OBJECT_ID = P.PART_ID AND R.OBJECT_TYPE = 'PART') AS RUN_ID FROM PART_MASTER P WHERE P.PART_ID = {0}::int
--#5@CChangeManagement.RejectCR GET_AUTO_CN_ALLOWED (CanObjectCreateCR): the change note settings (AUTO_CN, CN_REL_TYPE) and the active workflow stages (CNT) of object {0} of type {1} (the workflow codes of documents, BOMs and parts)
SELECT C.AUTO_CN, C.CN_REL_TYPE, (SELECT count(*) FROM WF_RUN_STAGES S WHERE S.OBJECT_ID = {0}::int AND S.IS_ACTIVE = 1
    AND S.OBJECT_TYPE = CASE {1}::int WHEN 0 THEN 'DOC' WHEN 56 THEN 'BOM' WHEN 449 THEN 'PART' END) AS CNT FROM CONFIG_CR C
--#4@CChangeManagement.RejectCR GET_ACTIVE_CR_FOR_OBJECT (CanObjectCreateCR): the change requests other than CR id {2} that hold object {0} of type {1} and are not closed, completed or rejected (ChangeProposal.Status 6, 4, 18)
SELECT M.CR_ID, M.CR_REF_NO FROM CR_OBJECTS O JOIN CR_MST M ON M.CR_ID = O.CR_ID WHERE O.OBJECT_ID = {0}::int AND O.OBJECT_TYPE = {1}::int AND M.CR_ID <> {2}::int AND coalesce(M.STATUS, 0) NOT IN (6, 4, 18)
