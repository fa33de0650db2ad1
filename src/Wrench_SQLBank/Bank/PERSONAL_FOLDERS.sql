--#2025 DeleteCopyFoldersBulk: the mark of a copy in progress of a folder ({1}) under a parent ({0}) by a user ({2})
DELETE FROM PERSONAL_FOLDER_COPY_LOG WHERE PARENT_FOLDER_ID = {0} AND FOLDER_ID = {1} AND USER_ID = {2}
--#2026 DeleteCopyFoldersBulk: the rule criteria of the folders a failed copy (bulk operation {0}) made
DELETE FROM PERSONAL_FOLDER_CRITERIA WHERE FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0})
--#2027 DeleteCopyFoldersBulk: the objects linked to the folders a failed copy (bulk operation {0}) made
DELETE FROM PERSONAL_FOLDER_OBJECTS WHERE FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0})
--#2028 DeleteCopyFoldersBulk: the custom value lists of the folders a failed copy (bulk operation {0}) made
DELETE FROM PERSONAL_FOLDER_CUSTOM_CHAR_LOV WHERE FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0})
--#2029 DeleteCopyFoldersBulk: the users the folders a failed copy (bulk operation {0}) made are published to
DELETE FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0})
--#2030 DeleteCopyFoldersBulk: the groups the folders a failed copy (bulk operation {0}) made are published to
DELETE FROM PERSONAL_FOLDER_PUBLISHED_GROUP WHERE FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0})
--#2031 DeleteCopyFoldersBulk: the projects the folders a failed copy (bulk operation {0}) made are published to
DELETE FROM PERSONAL_FOLDER_PUBLISHED_ORDER WHERE FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0})
--#2032 DeleteCopyFoldersBulk: the project origins the folders a failed copy (bulk operation {0}) made are published to
DELETE FROM PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN WHERE FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0})
--#2033 DeleteCopyFoldersBulk: the cached structures holding the folders a failed copy (bulk operation {0}) made
DELETE FROM PERSONAL_FOLDER_USER_CACHE WHERE FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0})
--#2034 DeleteCopyFoldersBulk: the folders a failed copy (bulk operation {0}) made
DELETE FROM PERSONAL_FOLDER WHERE BULK_OPERATION_ID = {0}
--#1 DELETE_PF_CRITERIA: a rule criterion ({0}) of a personal folder
DELETE FROM PERSONAL_FOLDER_CRITERIA WHERE PF_CRITERIA_ID = {0}
--#9 GET_LAST_SERIAL_NUMBER_PF_CRITERIA: the highest serial number of the rule criteria of a folder ({0})
SELECT coalesce(max(SL_NO), 0) AS SL_NO FROM PERSONAL_FOLDER_CRITERIA WHERE FOLDER_ID = {0}
--#18 UPDATE_PF_CRITERIA: sets the columns given ({1}: COL = value, ...) of a rule criterion ({0})
UPDATE PERSONAL_FOLDER_CRITERIA SET {1} WHERE PF_CRITERIA_ID = {0}
--#19 UPDATE_PF_INTERNAL: sets the internal rule ({1}: RULE_INTERNAL = value) of a folder ({0})
UPDATE PERSONAL_FOLDER SET {1} WHERE FOLDER_ID = {0}
