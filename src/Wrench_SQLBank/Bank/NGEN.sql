--#7 GenerateNumber: the blocks of numbering template {0} with their block masters (BLOCK_DETAILS)
SELECT D.TEMPLATE_ID, D.BLOCK_ID, D.POSITION, D.DISPLAY_ORDER, D.SEPERATOR, D.START_NO, D.END_NO, D.NEXT_NO, D.IS_INDEPENDENT, D.MAPPING_FIELD,
       D.REVERSE_MAPPING_FIELD, D.DEPENDENT_QUERY, B.BLOCK_CODE, B.BLOCK_DESC, B.BLOCK_TYPE, B.DATA_TYPE, B.LENGTH, B.DEFAULT_VALUE, B.QUERY, B.DATE_FORMAT
FROM NGEN_TEMPLATE_DETAILS D JOIN NGEN_BLOCK_MASTER B ON B.BLOCK_ID = D.BLOCK_ID WHERE D.TEMPLATE_ID = {0} ORDER BY D.POSITION
--#8 GenerateNumber: the links of the blocks of numbering template {0} to the blocks they depend on (BLOCK_LINKS)
SELECT TEMPLATE_ID, BLOCK_ID, DEPENDENT_BLOCK_ID FROM NGEN_BLOCK_LINKS WHERE TEMPLATE_ID = {0}
--#13 GenerateNumber: number {1} as numbering template {0} generated it before, with whether it is used
SELECT TEMPLATE_ID, GEN_NO, IS_USED FROM NGEN_NUMBER_DETAILS WHERE TEMPLATE_ID = {0} AND GEN_NO = '{1}'
--#1012 GenerateNumber: marks the reserved value of block {2} of template {1} (reservation {3}) with {0}; {4} the caller's further " AND ..." conditions
UPDATE NGEN_AUTO_VALUE SET {0} WHERE TEMPLATE_ID = {1} AND BLOCK_ID = {2} AND isnull(BLOCK_RESERVE_ID, 0) = {3} {4}
--#1013 GenerateNumber: marks number {2} of numbering template {1} with {0} (the SET list)
UPDATE NGEN_NUMBER_DETAILS SET {0} WHERE TEMPLATE_ID = {1} AND GEN_NO = '{2}'
--#1011 UpdateSubmittal: records the reference number as the last one generated for the submittal type in the project ({0} the SET list, {1} ORDER_ID, {2} the type code, {3} the number's template)
UPDATE ORDER_TRANSMITTAL_TYPES SET {0} WHERE ORDER_ID = {1} AND TRANS_TYPE_CODE = '{2}' AND coalesce(NUM_TEMPLATE_ID, -1) = {3}
