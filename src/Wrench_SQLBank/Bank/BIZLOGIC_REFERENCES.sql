--#56 ValidateRemoveDefectCategory: 1 when defect category {0} has categories under it
SELECT CASE WHEN EXISTS (SELECT 1 FROM DEFECT_CATEGORY_MASTER WHERE PARENT_CATEGORY_ID = {0}) THEN 1 ELSE 0 END AS EXIST
