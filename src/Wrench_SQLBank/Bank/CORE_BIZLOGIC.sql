--#118 AutoLinkDocument: the document that already has number {0} and sheet {1} (the task is linked to it)
SELECT IDOC_ID, INT_REV_NO, DOC_NO, SHEET_NO, ORDER_ID, GENO_KEY FROM DOC_INFO WHERE DOC_NO = '{0}' AND SHEET_NO = '{1}'
--#396 AutoLinkDocument: the document templates set for task genealogy node {0} and for project {1} (a template set for both carries both keys)
SELECT G.GENO_KEY, O.ORDER_ID, COALESCE(G.TEMPLATE_ID, O.TEMPLATE_ID) AS TEMPLATE_ID FROM (SELECT GENO_KEY, TEMPLATE_ID FROM DOC_GENO_TEMPLATES WHERE GENO_KEY = {0}) G FULL JOIN (SELECT ORDER_ID, TEMPLATE_ID FROM ORDER_DOC_TEMPLATES WHERE ORDER_ID = {1}) O ON O.TEMPLATE_ID = G.TEMPLATE_ID
--#391 AutoLinkDocument: the template file of document template {0}
SELECT TEMPLATE_ID, FILE_ID FROM TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}
--#117 AutoLinkDocument: the registered sheets of document number {0}, with their sheet number and number of sheets
SELECT IDOC_ID, DOC_NO, SHEET_NO, NO_OF_SHEETS FROM DOC_INFO WHERE DOC_NO = '{0}' ORDER BY IDOC_ID
--#6 AutoLinkDocument: the workflow team and document origin set on document genealogy node {0}
SELECT GENO_KEY, WORK_FLOW_TEAM_ID, DOC_ORIGIN_CODE FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
--#114 GetRevisionSeriesDetailsDocument: the first revision of revision series {0} (the project's)
SELECT REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = {0} ORDER BY INTERNAL_REV_NO LIMIT 1
--#115 GetRevisionSeriesDetailsDocument: the first revision of the revision series of document genealogy node {0}
SELECT R.REV_SERIES_ID, R.INTERNAL_REV_NO, R.EXTERNAL_REV_NO FROM DP_LEVEL_DOC D JOIN REV_SERIES_DTL_MSTR R ON R.REV_SERIES_ID = D.REVISION_SERIES_ID WHERE D.GENO_KEY = {0} ORDER BY R.INTERNAL_REV_NO LIMIT 1
--#116 GetRevisionSeriesDetailsDocument: the first revision of the system's default revision series (CONFIG_DOC)
SELECT R.REV_SERIES_ID, R.INTERNAL_REV_NO, R.EXTERNAL_REV_NO FROM CONFIG_DOC C JOIN REV_SERIES_DTL_MSTR R ON R.REV_SERIES_ID = C.REV_SERIES_ID ORDER BY R.INTERNAL_REV_NO LIMIT 1
