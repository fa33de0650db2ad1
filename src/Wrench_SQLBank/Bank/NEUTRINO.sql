--#1 ValidateNumberingTemplate: the block master of block {0} of the template (the caller keeps BLOCK_TYPE, DATA_TYPE, BLOCK_CODE)
SELECT BLOCK_TYPE, DATA_TYPE, BLOCK_CODE FROM NGEN_BLOCK_MASTER WHERE BLOCK_ID = {0}
--#2 IsValidQuery: the block master of the block named {0} in a dependent query (the caller keeps BLOCK_TYPE, DATA_TYPE, BLOCK_CODE, BLOCK_ID)
SELECT BLOCK_TYPE, DATA_TYPE, BLOCK_CODE, BLOCK_ID FROM NGEN_BLOCK_MASTER WHERE BLOCK_CODE = '{0}'
