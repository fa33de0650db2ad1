--#238 ValidateManageGenealogy: the genealogy nodes of project {0} (FilterFields keeps PROCESS_ID, ORDER_GENO_ID, ORDER_ID, GENO_KEY, WF_TEAM_ID, ORD_LCS_ID)
SELECT ORDER_GENO_ID, ORDER_ID, GENO_KEY, WF_TEAM_ID, ORD_LCS_ID FROM ORDER_GENEALOGY WHERE ORDER_ID = {0}
--#285 ValidateManageGenealogy: the lifecycle statuses with the ids {0} (ORD_LCS_ID, STATUS_CODE)
SELECT ORD_LCS_ID, STATUS_CODE FROM ORDER_LCS WHERE ORD_LCS_ID IN ({0})
--#239 ValidateManageGenealogy: how many genealogy nodes of a project already have a genealogy key and status given ({0}: the conditions on GENO_KEY, ORDER_ID and ORD_LCS_ID joined by OR), as COUNT
SELECT count(*) AS "COUNT" FROM ORDER_GENEALOGY WHERE {0}
--#281 ValidateManageGenealogy: how many of the lifecycle status ids {1} project {0} has, as COUNT
SELECT count(DISTINCT ORD_LCS_ID) AS "COUNT" FROM ORDER_LCS WHERE ORDER_ID = {0} AND ORD_LCS_ID IN ({1})
--#240 ValidateManageGenealogy: how many of the genealogy nodes {0} (ORDER_GENO_ID) exist, as COUNT
SELECT count(DISTINCT ORDER_GENO_ID) AS "COUNT" FROM ORDER_GENEALOGY WHERE ORDER_GENO_ID IN ({0})
