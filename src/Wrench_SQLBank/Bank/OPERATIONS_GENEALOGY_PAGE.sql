--#102 ValidateManageGenealogy: how many of the genealogy keys {0} exist, as COUNT
SELECT count(DISTINCT GENO_KEY) AS "COUNT" FROM GENEALOGY WHERE GENO_KEY IN ({0})
--#161 ValidateManageGenealogy: how many of the workflow teams {0} exist, as COUNT
SELECT count(DISTINCT WF_TEAM_ID) AS "COUNT" FROM WF_TEAM_MST WHERE WF_TEAM_ID IN ({0})
