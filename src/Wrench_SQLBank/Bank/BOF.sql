--#189 IsAlreadyPublished: how often view {0} is published to group {1} for an object ({2} the condition on OBJECT_ID)
SELECT COUNT(*) AS COUNT FROM VIEW_PUBLISH WHERE VIEW_ID = {0} AND GROUP_CODE = {1} AND OBJECT_ID {2}
--#2005 UnPublishView: view {0} is no longer published to group {1} for an object ({2} the condition on OBJECT_ID)
DELETE FROM VIEW_PUBLISH WHERE VIEW_ID = {0} AND GROUP_CODE = {1} AND OBJECT_ID {2}
--#2050 UnPublishView: folder {0} loses view {1} as its first view when no group but {2} keeps it published there
UPDATE PERSONAL_FOLDER SET FIRST_VIEW_ID = NULL WHERE FOLDER_ID = {0} AND FIRST_VIEW_ID = {1}
AND NOT EXISTS (SELECT 1 FROM VIEW_PUBLISH WHERE OBJECT_ID = {0} AND VIEW_ID = {1} AND GROUP_CODE <> {2})
--#2054 UnPublishView, extended to the child folders: the child folders of folder {0} no longer publish view {1} to group {2}
DELETE FROM VIEW_PUBLISH WHERE VIEW_ID = {1} AND GROUP_CODE = {2} AND OBJECT_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE PARENT_FOLDER_ID = {0})
--#2053 UnPublishView, extended to the child folders: a child folder of folder {0} loses view {1} as its first view when no group but {2} keeps it published there
UPDATE PERSONAL_FOLDER C SET FIRST_VIEW_ID = NULL WHERE C.PARENT_FOLDER_ID = {0} AND C.FIRST_VIEW_ID = {1}
AND NOT EXISTS (SELECT 1 FROM VIEW_PUBLISH P WHERE P.OBJECT_ID = C.FOLDER_ID AND P.VIEW_ID = {1} AND P.GROUP_CODE <> {2})
--#195 GetViewUsageInfo (DEFAULT_USER_VIEW_INFO): the users whose default view {0} is, for an object (OBJECT_ID) or none
SELECT D.VIEW_USER_DEFAULTS_ID, D.VIEW_ID, D.LOGIN_NAME, U.USER_NAME, D.OBJECT_ID, D.IS_MODULE_DEFAULT_PERSONAL FROM VIEW_USER_DEFAULTS D
LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = D.LOGIN_NAME WHERE D.VIEW_ID = {0} ORDER BY D.LOGIN_NAME
--#196 GetViewUsageInfo (DEFAULT_USER_GROUP_VIEW_INFO): the user groups view {0} is published to as their default, for an object (a folder) or none ({1} the view name's column in the session's language)
SELECT P.VIEW_PUBLISH_ID, P.VIEW_ID, H.{1} AS VIEW_NAME, P.GROUP_CODE, G.GROUP_DESC, P.OBJECT_ID FROM VIEW_PUBLISH P JOIN VIEW_HEADER H ON H.VIEW_ID = P.VIEW_ID
LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = P.GROUP_CODE WHERE P.VIEW_ID = {0} AND P.IS_DEFAULT = 1 ORDER BY P.GROUP_CODE, P.OBJECT_ID
--#194 GetViewUsageInfo (DEFAULT_PERSONAL_PREFERENCE_VIEW_INFO and DEFAULT_CONTROL_PANEL_VIEW_INFO, read alike): view {0} as a module's default,
--   the module default itself (VIEW_HEADER.IS_MODULE_DEFAULT, no LOGIN_NAME) and the personal module defaults of users (VIEW_USER_DEFAULTS.IS_MODULE_DEFAULT_PERSONAL)
SELECT H.VIEW_ID, H.VIEW_NAME, H.MODULE, H.OBJECT_TYPE, NULL AS LOGIN_NAME, NULL AS OBJECT_ID FROM VIEW_HEADER H WHERE H.VIEW_ID = {0} AND H.IS_MODULE_DEFAULT = 1
UNION ALL SELECT H.VIEW_ID, H.VIEW_NAME, H.MODULE, H.OBJECT_TYPE, D.LOGIN_NAME, D.OBJECT_ID FROM VIEW_USER_DEFAULTS D JOIN VIEW_HEADER H ON H.VIEW_ID = D.VIEW_ID
WHERE D.VIEW_ID = {0} AND D.IS_MODULE_DEFAULT_PERSONAL = 1
