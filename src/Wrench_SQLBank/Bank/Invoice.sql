--#8 GET_DOC_NUM_TEMPLATE_COUNT: how many of the numbering templates given ({0}, a comma list of TEMPLATE_IDs) exist, as COUNT
SELECT count(DISTINCT TEMPLATE_ID) AS "COUNT" FROM NGEN_TEMPLATE_MASTER WHERE TEMPLATE_ID IN ({0})
