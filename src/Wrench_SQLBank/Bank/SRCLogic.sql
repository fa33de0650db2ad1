--#30 ValidateManageDocTemplates: how many of the document templates given ({0}, a comma list of TEMPLATE_IDs) exist, as COUNT
SELECT count(DISTINCT TEMPLATE_ID) AS "COUNT" FROM TEMPLATE_HEADER WHERE TEMPLATE_ID IN ({0})
