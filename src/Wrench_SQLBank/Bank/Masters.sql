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
--#20414 UpdateUSER_MSTR: user {1} takes the internal cost of its cost row in effect
UPDATE USER_MSTR SET COST_PER_HR = (SELECT C.COST_INTERNAL FROM USER_COST_DETAILS C WHERE C.USER_ID = {1} AND C.WITH_EFFECT_FROM <= getdate() ORDER BY C.WITH_EFFECT_FROM DESC LIMIT 1) WHERE USER_ID = {1}
--#20415 GetUserGroupDesc: the names of user groups ({0} group codes, comma separated)
SELECT GROUP_CODE, GROUP_DESC FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#20417 UpdatePrimaryUserGroup: sets ({0} the SET list) every group membership of user {1}
UPDATE USERS_IN_GROUP SET {0} WHERE USER_ID = {1}
--#20418 UpdateUserGroup: sets ({0} the SET list) the membership of user {2} in group {1}
UPDATE USERS_IN_GROUP SET {0} WHERE GROUP_CODE = {1} AND USER_ID = {2}
--#54 ManagePublishView: how many of the user groups {0} (codes, comma separated) exist
SELECT COUNT(*) AS COUNT FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
