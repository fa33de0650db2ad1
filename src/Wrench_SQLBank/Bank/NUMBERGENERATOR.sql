--#6 MarkNumbersAsDeleted: marks a generated number of an object type as deleted, so it may be used again ({0} the SET list, {1} the number, {2} object type)
UPDATE AUTO_GEN_STATUS SET {0} WHERE GENERATED_NO = '{1}' AND OBJECT_TYPE = {2}
--#1035 GetNextId of CNumberGenerator: takes the next {2} ids of counter column {1} of table {0}; returns the counter after the take
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#7@CNumberGenerator.UpdateNumberingTemplate UpdateNumberingTemplate: numbering template {1} takes the SET list {0}
UPDATE NGEN_TEMPLATE_MASTER SET {0} WHERE TEMPLATE_ID = {1}
--#2@CNumberGenerator.UpdateNumberingTemplate UpdateNumberingTemplate: the blocks of numbering template {0}, before they are written again
DELETE FROM NGEN_TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0}
--#1@CNumberGenerator.UpdateNumberingTemplate UpdateNumberingTemplate: the block links of numbering template {0}, before they are written again
DELETE FROM NGEN_BLOCK_LINKS WHERE TEMPLATE_ID = {0}
--#4 GetLovDetails: block {1} of numbering template {0} with its block master (BLOCK_DETAILS)
SELECT D.TEMPLATE_ID, D.BLOCK_ID, B.BLOCK_CODE, B.BLOCK_TYPE, B.DATA_TYPE, B.LENGTH, D.IS_INDEPENDENT FROM NGEN_TEMPLATE_DETAILS D JOIN NGEN_BLOCK_MASTER B ON B.BLOCK_ID = D.BLOCK_ID
WHERE D.TEMPLATE_ID = {0} AND D.BLOCK_ID = {1}
--#3 GetLovDetails: the blocks block {1} of template {0} depends on, in block order (BLOCK_LINKS)
SELECT TEMPLATE_ID, BLOCK_ID, DEPENDENT_BLOCK_ID FROM NGEN_BLOCK_LINKS WHERE TEMPLATE_ID = {0} AND BLOCK_ID = {1} ORDER BY DEPENDENT_BLOCK_ID
--#5 GetLovDetails: the list values of block {1} of template {0}; {2} the caller's "AND DEPENDENT_BLOCK_VALUE_n=..." conditions
SELECT NGEN_LIST_ID, TEMPLATE_ID, BLOCK_ID, VALUE, DESCRIPTION FROM NGEN_LIST_VALUE WHERE TEMPLATE_ID = {0} AND BLOCK_ID = {1} {2} ORDER BY VALUE
--#2009 RemoveLOV: list value {0}
DELETE FROM NGEN_LIST_VALUE WHERE NGEN_LIST_ID = {0}
--#16 ValidateGeneratedNumber: the generated number {0} of object type {1} with its template, use and blocks (bound parameters)
SELECT TEMPLATE_ID, IS_USED, IS_DELETED, WRENCH_GEN_NO, WRENCH_BLOCK_ID FROM NGEN_NUMBER_DETAILS WHERE GEN_NO = {0} AND OBJECT_TYPE = CAST({1} AS integer)
