--#3 ValidateRemoveGenealogy: the genealogy level ({0}) with its parent (0 for a root level), object and level number
SELECT GENO_KEY, coalesce(PARENT_GENO_KEY, 0) AS PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER FROM GENEALOGY WHERE GENO_KEY = {0}
--#20 ValidateRemoveGenealogy: what still stands under a genealogy level ({0}): its child levels and the documents, parts, projects and tasks on it
SELECT GENO_KEY AS CHILD_KEY, 'GENEALOGY' AS CHILD_KIND FROM GENEALOGY WHERE PARENT_GENO_KEY = {0}
UNION ALL SELECT IDOC_ID, 'DOC_INFO' FROM DOC_INFO WHERE GENO_KEY = {0}
UNION ALL SELECT PART_ID, 'PART_MASTER' FROM PART_MASTER WHERE GENO_KEY = {0}
UNION ALL SELECT ORDER_ID, 'ORDER_MASTER' FROM ORDER_MASTER WHERE GENO_KEY = {0}
UNION ALL SELECT TASK_ID, 'WBS_DETAILS' FROM WBS_DETAILS WHERE GENO_KEY = {0}
