--#20186 ClearPersonalFolderStructureUserCache: drops the cached folder structure of users ({0}: 5,7,9)
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN ({0})
--#1 ANCESTORS: the path, level and owner of a folder ({0}) that gets a new child folder
SELECT FOLDER_ID, FOLDER_NAME, FOLDER_STRING, LEVEL_NUMBER, CREATED_USER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0}
--#2 GET_PARENT_FOLDER_DETAILS: whether a folder ({0}) is published (EXIST: the number of users, groups and orders it is published to)
SELECT count(PFP.FOLDER_ID) AS EXIST FROM PERSONAL_FOLDER PF LEFT JOIN PERSONAL_FOLDER_PUBLISH PFP ON PFP.FOLDER_ID = PF.FOLDER_ID WHERE PF.FOLDER_ID = {0}
--#18 SQLValidateCreatePersonalFolder: the folder ({0}) a new folder is added to
SELECT FOLDER_ID, OBJECT_TYPE, OBJECT_SUB_TYPE FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0}
--#19 SQLValidateUserParentFolder: the folder ({0}) when the user ({1}) owns it or it is published to the user
SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND (CREATED_USER_ID = {1}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISH WHERE OBJECT_ID = {1} AND CAN_MANAGE = 1))
--#20188 GetParentFolderAccessUserDtls: the users who reach published folders through the user group {0} they are in
SELECT DISTINCT USER_ID FROM USERS_IN_GROUP WHERE GROUP_CODE = {0}
