--#277 ValidateUpdateDefectCategory: the other defect categories (not {3}) of code {0} (quotes doubled) under parent {1} (0: the top) of defect type {2}
SELECT COUNT(*) AS COUNT FROM DEFECT_CATEGORY_MASTER
WHERE CATEGORY_CODE = '{0}' AND coalesce(PARENT_CATEGORY_ID, 0) = {1} AND DEFECT_TYPE = {2} AND DEFECT_CATEGORY_ID <> {3}
--#1054 UpdateDefectCategory: {0} the SET list, {1} the category id
UPDATE DEFECT_CATEGORY_MASTER SET {0} WHERE DEFECT_CATEGORY_ID = {1}
--#2126 RemoveDefectCategory: defect category {0}
DELETE FROM DEFECT_CATEGORY_MASTER WHERE DEFECT_CATEGORY_ID = {0}
