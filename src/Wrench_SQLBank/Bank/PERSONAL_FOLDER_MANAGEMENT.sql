--#4 ValidatePersonalFolderHide: a folder ({1}) the user ({0}) sees: his own, or published to him or a group of his
SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {1} AND (CREATED_USER_ID = {0}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {0})
    OR FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {0}))
--#1 ValidatePersonalFolderID (ValidateLink/DeLinkPersonalFolderCustomCharacteristic): the folder ({0}) when the user ({1}) may manage it: his own, or published to him or a group of his for managing
SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE FOLDER_ID = {0} AND (CREATED_USER_ID = {1}
    OR FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {1} AND CAN_MANAGE = 1)
    OR FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {1} AND PG.CAN_MANAGE = 1))
--#2 ValidateDefaultFolder (ValidateLinkPersonalFolderCustomCharacteristic): the custom characteristic values (LOV_ID) already linked to a folder ({0})
SELECT FOLDER_ID, LOV_ID FROM PERSONAL_FOLDER_CUSTOM_CHAR_LOV WHERE FOLDER_ID = {0}
--#3 DeLink_PersonalFolder_LOV: takes a custom characteristic value ({1}) off a folder ({0})
DELETE FROM PERSONAL_FOLDER_CUSTOM_CHAR_LOV WHERE FOLDER_ID = {0} AND LOV_ID = {1}
