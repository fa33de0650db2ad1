--#3 Genealogy_POR_And_Date: the level levels are copied or moved under ({0} GENO_KEY): its object type, level number and code
SELECT GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE FROM GENEALOGY WHERE GENO_KEY = {0}
--#2 Genealogy_Nodes_For_PreValid: a level to copy or move ({0} GENO_KEY) with its parent (0 for a root level), object type and code, the lowest level number in it and under it (a root level is below 0) and how many levels stand under it (ADD_LEVEL_NUMBER)
WITH RECURSIVE T AS (SELECT GENO_KEY, LEVEL_NUMBER, 0 AS DEPTH FROM GENEALOGY WHERE GENO_KEY = {0}
    UNION ALL SELECT G.GENO_KEY, G.LEVEL_NUMBER, T.DEPTH + 1 FROM GENEALOGY G JOIN T ON G.PARENT_GENO_KEY = T.GENO_KEY)
SELECT N.GENO_KEY, coalesce(N.PARENT_GENO_KEY, 0) AS PARENT_GENO_KEY, N.OBJECT, N.LEVEL_CODE, N.LEVEL_NUMBER,
    (SELECT min(LEVEL_NUMBER) FROM T) AS MIN_LEVEL_NUMBER, (SELECT max(DEPTH) FROM T) AS ADD_LEVEL_NUMBER
FROM GENEALOGY N WHERE N.GENO_KEY = {0}
--#1 Genealogy_Count_Of_GenoKeys_On_Move: the root levels (level number below 0) in a level to move ({0} GENO_KEY) or under it; a row refuses the move
WITH RECURSIVE T AS (SELECT GENO_KEY, LEVEL_NUMBER FROM GENEALOGY WHERE GENO_KEY = {0}
    UNION ALL SELECT G.GENO_KEY, G.LEVEL_NUMBER FROM GENEALOGY G JOIN T ON G.PARENT_GENO_KEY = T.GENO_KEY)
SELECT GENO_KEY FROM T WHERE LEVEL_NUMBER < 0
