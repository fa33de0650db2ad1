--#1 SELMASTER_RESOURCE: the project (order) whose resources are managed ({0}: order id); callers filter the fields
SELECT ORDER_ID, PROJECT_ENQUIRY, PROJECT_MANAGER, ORDER_STATUS FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#2 SEL_EMAIL_MAP_DETAIL: the mail map rows of an external contact ({0}: e-mail address id)
SELECT EMAIL_ADDRESS_ID FROM EMAIL_MAP_DTL WHERE EMAIL_ADDRESS_ID = {0}
--#11 DEL_ORDER_RESOURCES_TIMELOG: the time-log rights of a user on an order ({0}: order id, {1}: login name)
DELETE FROM ORDER_RESOURCES_TIMELOG WHERE ORDER_ID = {0} AND LOGIN_NAME = '{1}'
--#12 DEL_ORDERRESOURCES_TS: the timesheet rows of a user's resource row on an order ({0}: order id, {1}: login name)
DELETE FROM ORDER_RESOURCES_TS WHERE ORDER_ID = {0} AND LOGIN_NAME = '{1}'
--#13 DEL_ORDERRESOURCE: a user's resource row on an order ({0}: order id, {1}: login name)
DELETE FROM ORDER_RESOURCES WHERE ORDER_ID = {0} AND LOGIN_NAME = '{1}'
--#14 DEL_CONFIG_ORDERS_USERS: the user roles a user holds on an order ({0}: order id, {1}: login name)
DELETE FROM ORDER_RES_GROUP WHERE ORDER_ID = {0} AND LOGIN_NAME = '{1}'
--#15 DEL_EMAIL_MAP_DTL: the mail map rows of an external contact ({0}: e-mail address id)
DELETE FROM EMAIL_MAP_DTL WHERE EMAIL_ADDRESS_ID = {0}
--#16 DEL_EMAIL_MAP: the mail map of an external contact ({0}: e-mail address id)
DELETE FROM EMAIL_MAP WHERE EMAIL_ADDRESS_ID = {0}
--#17 DEL_ORDER_EXTERNAL_RESOURCE: an external contact of an order ({0}: e-mail address id)
DELETE FROM ORDER_RESOURCES_EXT WHERE EMAIL_ADDRESS_ID = {0}
--#21 INS_ORDERS_USERS: gives a user attached to an order its user role there ({0}: order id, {1}: login name)
INSERT INTO CONFIG_ORDERS_USERS (ORDER_ID, LOGIN_NAME) VALUES ({0}, '{1}')
--#31 UPD_ORDERRESOURCES: changes a user's resource row on an order ({0}: SET list, {1}: login name, {2}: order id)
UPDATE ORDER_RESOURCES SET {0} WHERE LOGIN_NAME = '{1}' AND ORDER_ID = {2}
--#54@CProjects.ValidateManageRoleActualDuration whether the role (user group) exists ({0} GROUP_CODE; COUNT is read)
SELECT count(*) AS "COUNT" FROM USER_GROUP_MSTR WHERE GROUP_CODE = {0}
--#88@CProjects.ValidateManageRoleActualDuration the activity of a time booking ({0} ACTIVITY_ID; a row when it exists)
SELECT ACTIVITY_ID, ACTIVITY_DESCRIPTION FROM TSHT_ACTIVITY_MASTER WHERE ACTIVITY_ID = {0}
--#89@CProjects.ValidateManageRoleActualDuration the discipline of a time booking ({0} DISCIPLINE_CODE; a row when it exists)
SELECT DISCPLINE_ID, DISCPLINE_CODE FROM DISCIPLINE_MSTR WHERE DISCPLINE_CODE = '{0}'
