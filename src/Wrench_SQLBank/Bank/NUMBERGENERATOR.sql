--#6 MarkNumbersAsDeleted: marks a generated number of an object type as deleted, so it may be used again ({0} the SET list, {1} the number, {2} object type)
UPDATE AUTO_GEN_STATUS SET {0} WHERE GENERATED_NO = '{1}' AND OBJECT_TYPE = {2}
--#1035 GetNextId of CNumberGenerator: takes the next {2} ids of counter column {1} of table {0}; returns the counter after the take
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#7@CNumberGenerator.5 UpdateNumberingTemplate: numbering template {1} takes the SET list {0}
UPDATE NGEN_TEMPLATE_MASTER SET {0} WHERE TEMPLATE_ID = {1}
--#2@CNumberGenerator.5 UpdateNumberingTemplate: the blocks of numbering template {0}, before they are written again
DELETE FROM NGEN_TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0}
--#1@CNumberGenerator.5 UpdateNumberingTemplate: the block links of numbering template {0}, before they are written again
DELETE FROM NGEN_BLOCK_LINKS WHERE TEMPLATE_ID = {0}
