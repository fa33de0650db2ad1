--#22 ValidateUpdateNumberingTemplate: the number of other numbering templates than {0} with code {1} (quotes doubled)
SELECT COUNT(*) AS CNT FROM NGEN_TEMPLATE_MASTER WHERE TEMPLATE_ID <> {0} AND upper(TEMPLATE_CODE) = upper('{1}')
