--#182 GenerateWebLink: the documents of the ids given ({0}, comma separated) with their number, revision, version and transmittal (documents kept here come from no correspondence)
SELECT IDOC_ID, DOC_NO, INT_REV_NO, VERSION_NO, TRANS_ID, 0 AS CORR_SOURCE, NULL AS CORR_ID FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#110@CProjects.ManageDocument ValidateManageDocument: how many of the documents given ({0}, a comma list of IDOC_IDs) exist, as COUNT
SELECT count(DISTINCT IDOC_ID) AS "COUNT" FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#1@CProjects.ManageDocument ManageDocument: a document ({0} IDOC_ID; ORDER_ID and INT_REV_NO are kept)
SELECT * FROM DOC_INFO WHERE IDOC_ID = {0}
--#201 GenerateWebLink: the correspondences of the ids given ({0}, comma separated CORR_IDs) with the number, version and node of the document behind each
SELECT C.CORR_ID, D.IDOC_ID, D.DOC_NO, D.VERSION_NO, D.GENO_KEY FROM DOC_CORRESPONDENCE C INNER JOIN DOC_INFO D ON D.IDOC_ID = C.IDOC_ID WHERE C.CORR_ID IN ({0})
--#183 GenerateWebLink: the tasks of the ids given ({0}, comma separated TASK_IDs) with their name and revision; a task keeps no transmittal here (TRANS_ID empty)
SELECT TASK_ID, TASK_NAME, TASK_REVNO, NULL::integer AS TRANS_ID FROM WBS_DETAILS WHERE TASK_ID IN ({0})
