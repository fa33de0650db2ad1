--#20186 ClearPersonalFolderStructureUserCache: drops the cached folder structure of users ({0}: 5,7,9)
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE USER_ID IN ({0})
