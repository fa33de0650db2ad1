--#298 AddDocument: the users a correspondence is sent to, by login name ({0} quoted login names, comma separated)
SELECT LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#111@CProjects.43 ValidateManageCorrespondence: how many of the correspondences given ({0}, a comma list of CORR_IDs) exist, as COUNT
SELECT count(DISTINCT CORR_ID) AS "COUNT" FROM DOC_CORRESPONDENCE WHERE CORR_ID IN ({0})
--#44@CProjects.43 ManageCorrespondence: a correspondence with its document's columns ({0} CORR_ID; INT_REV_NO is kept)
SELECT C.CORR_ID, D.* FROM DOC_CORRESPONDENCE C JOIN DOC_INFO D ON D.IDOC_ID = C.IDOC_ID WHERE C.CORR_ID = {0}
