--#6 ManagePublishView: the module and object type of saved view {0}
SELECT VIEW_ID, MODULE, OBJECT_TYPE FROM VIEW_HEADER WHERE VIEW_ID = {0}
--#1010 ManagePublishView: the flag {0} becomes the default flag of the views of object type {3} in module {4} published to group {1} for an object ({2} the condition on OBJECT_ID)
UPDATE VIEW_PUBLISH SET IS_DEFAULT = {0} WHERE GROUP_CODE = {1} AND OBJECT_ID {2} AND VIEW_ID IN (SELECT VIEW_ID FROM VIEW_HEADER WHERE OBJECT_TYPE = {3} AND MODULE = {4})
--#1008 ManagePublishView: the default flag ({0}, empty: unchanged) of view {1} published to group {2} for an object ({3} the condition on OBJECT_ID)
UPDATE VIEW_PUBLISH SET IS_DEFAULT = COALESCE(CAST(NULLIF('{0}', '') AS integer), IS_DEFAULT) WHERE VIEW_ID = {1} AND GROUP_CODE = {2} AND OBJECT_ID {3}
--#2047 ManagePublishView: the content header of folder {0} takes its default published view
UPDATE PERSONAL_FOLDER SET DEFAULT_VIEW_ID = (SELECT MAX(VIEW_ID) FROM VIEW_PUBLISH WHERE OBJECT_ID = {0} AND IS_DEFAULT = 1) WHERE FOLDER_ID = {0}
--#2049 ManagePublishView: the views of folder {0} changed
UPDATE PERSONAL_FOLDER SET LAST_EDITED_ON = getdate() WHERE FOLDER_ID = {0}
--#2051 ManagePublishView: view {1} is the first view of folder {0} when the folder has none
UPDATE PERSONAL_FOLDER SET FIRST_VIEW_ID = {1} WHERE FOLDER_ID = {0} AND FIRST_VIEW_ID IS NULL
--#1025 ManagePublishView, extended to the child folders: the flag {0} becomes the default flag of the views of object type {3} in module {4} published to group {1} for the child folders of a folder ({2} the condition on the parent folder)
UPDATE VIEW_PUBLISH SET IS_DEFAULT = {0} WHERE GROUP_CODE = {1} AND OBJECT_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE PARENT_FOLDER_ID {2}) AND VIEW_ID IN (SELECT VIEW_ID FROM VIEW_HEADER WHERE OBJECT_TYPE = {3} AND MODULE = {4})
--#199 ManagePublishView: how many publish rows the child folders of folder {0} can take from it (its child folders times its published views)
SELECT COUNT(*) AS COUNT FROM PERSONAL_FOLDER C INNER JOIN VIEW_PUBLISH P ON P.OBJECT_ID = {0} WHERE C.PARENT_FOLDER_ID = {0}
--#2045 ManagePublishView: the child folders of folder {0} drop their own publishing of view {1} before they take the folder's
DELETE FROM VIEW_PUBLISH WHERE VIEW_ID = {1} AND OBJECT_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE PARENT_FOLDER_ID = {0})
--#3002 ManagePublishView: the child folders of folder {3} take its publishing of view {4} to each group (ids from {0} on, published by {1} on {2})
INSERT INTO VIEW_PUBLISH (VIEW_PUBLISH_ID, VIEW_ID, OBJECT_ID, GROUP_CODE, IS_DEFAULT, PUBLISHED_ON, PUBLISHED_BY)
SELECT {0} - 1 + ROW_NUMBER() OVER (ORDER BY C.FOLDER_ID, P.GROUP_CODE), P.VIEW_ID, C.FOLDER_ID, P.GROUP_CODE, P.IS_DEFAULT, CAST('{2}' AS timestamp), '{1}'
FROM PERSONAL_FOLDER C INNER JOIN VIEW_PUBLISH P ON P.OBJECT_ID = {3} AND P.VIEW_ID = {4} WHERE C.PARENT_FOLDER_ID = {3}
--#2046 ManagePublishView: folder {0} takes its default published view
UPDATE PERSONAL_FOLDER SET DEFAULT_VIEW_ID = (SELECT MAX(VIEW_ID) FROM VIEW_PUBLISH WHERE OBJECT_ID = {0} AND IS_DEFAULT = 1), LAST_EDITED_ON = getdate() WHERE FOLDER_ID = {0}
--#2048 ManagePublishView: the child folders of folder {0} take their default published views
UPDATE PERSONAL_FOLDER C SET DEFAULT_VIEW_ID = (SELECT MAX(P.VIEW_ID) FROM VIEW_PUBLISH P WHERE P.OBJECT_ID = C.FOLDER_ID AND P.IS_DEFAULT = 1), LAST_EDITED_ON = getdate() WHERE C.PARENT_FOLDER_ID = {0}
--#2052 ManagePublishView: view {1} is the first view of each child folder of folder {0} that has none
UPDATE PERSONAL_FOLDER SET FIRST_VIEW_ID = {1} WHERE PARENT_FOLDER_ID = {0} AND FIRST_VIEW_ID IS NULL
