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
