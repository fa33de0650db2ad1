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
