--#135 ValidateUpdateBlockMaster: the numbering templates that use number block {0}
SELECT TEMPLATE_ID, BLOCK_ID FROM NGEN_TEMPLATE_DETAILS WHERE BLOCK_ID = {0}
--#166 ValidateUpdateBlockMaster: the number blocks whose id is {0} {1}
SELECT BLOCK_ID, BLOCK_CODE, BLOCK_DESC, BLOCK_TYPE, LENGTH, DATA_TYPE, DEFAULT_VALUE, QUERY, DATE_FORMAT FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID {0} {1}
