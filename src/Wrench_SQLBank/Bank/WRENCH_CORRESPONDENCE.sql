--#6 whether a genealogy node takes correspondence ({0} genealogy key)
SELECT GENO_KEY, GENO_CORRES FROM DP_LEVEL_DOC WHERE GENO_KEY = {0}
--#111@CWorkBreakdownStructure.GetSchemaManageCorrespondence ValidateManageCorrespondence: how many of the correspondences given to a task ({0}, a comma list of CORR_IDs) exist, as COUNT
SELECT count(DISTINCT CORR_ID) AS "COUNT" FROM DOC_CORRESPONDENCE WHERE CORR_ID IN ({0})
