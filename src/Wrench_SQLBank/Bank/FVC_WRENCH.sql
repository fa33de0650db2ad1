--#29 GetPersonalFolderStructure: the condition on the object type ({0}) of the folders
 OBJECT_TYPE = {0}
--#41 GetPersonalFolderStructure: the condition on the object sub-type ({0}) of the folders
 AND OBJECT_SUB_TYPE = {0}
--#33 GetPersonalFolderStructure: the condition ({0}) of a general folder structure, as a condition on the folders
 AND ({0})
--#131 GetPersonalFolderStructure: the condition ({0}: " AND ...") of a correspondence folder structure, as a condition on the folders
 AND (true {0})
--#130 GetPersonalFolderStructure: the folders of a correspondence structure: those of object type {0} and those that meet a condition ({1})
 AND (OBJECT_TYPE = {0} OR (true {1}))
--#28 GetPersonalFolderStructure PERSONAL_FOLDER_LEVEL_INFO: the folders the user ({0}) sees (his own, or published to him or a group of his; not hidden by him) that meet a condition ({1})
SELECT PF.FOLDER_ID, PF.PARENT_FOLDER_ID, PF.FOLDER_NAME, PF.FOLDER_STRING, PF.LEVEL_NUMBER, PF.OBJECT_TYPE, PF.OBJECT_SUB_TYPE, PF.VIEW_MODE,
       PF.SYS_CRITERIA_ID, PF.CUST_CRITERIA_ID, PF.COUNT_REQURIED, PF.CREATED_USER_ID,
       CASE WHEN PF.CREATED_USER_ID = {0} THEN 1 ELSE 0 END AS IS_OWNER
FROM PERSONAL_FOLDER PF
WHERE (PF.CREATED_USER_ID = {0}
       OR PF.FOLDER_ID IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_USER WHERE USER_ID = {0})
       OR PF.FOLDER_ID IN (SELECT PG.FOLDER_ID FROM PERSONAL_FOLDER_PUBLISHED_GROUP PG JOIN USER_GROUP UG ON UG.GROUP_CODE = PG.GROUP_CODE WHERE UG.USER_ID = {0}))
  AND PF.FOLDER_ID NOT IN (SELECT FOLDER_ID FROM PERSONAL_FOLDER_HIDDEN WHERE USER_ID = {0}) {1}
ORDER BY PF.LEVEL_NUMBER, PF.FOLDER_STRING
