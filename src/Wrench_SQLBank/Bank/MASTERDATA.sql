--#3 GET_TABLENAME_FROM_COLUMNID: the tables that hold the settings of a genealogy level of an object type ({1}), the level itself last ({0}: 1, the table-name column)
SELECT CONFIG_TABLE_NAME FROM GENEALOGY_CONFIG_TABLES WHERE {0} = 1 AND (OBJECT = {1} OR OBJECT IS NULL) ORDER BY SL_NO
--#1 DELETE_FROM_CONFIG_TABLES: the rows of a settings table ({0}) that meet a condition ({1}: GENO_KEY = n)
DELETE FROM {0} WHERE {1}
--#5 UPDATE_GENO: sets the columns given ({0}: COL = value, ...) of a genealogy level ({1})
UPDATE GENEALOGY SET {0} WHERE GENO_KEY = {1}
--#4 MARK_GENO_FOR_DATA_RECALC: the level numbers of a genealogy level ({0}) that may have moved and of the levels under it
WITH RECURSIVE T AS (SELECT G.GENO_KEY, coalesce((SELECT P.LEVEL_NUMBER FROM GENEALOGY P WHERE P.GENO_KEY = G.PARENT_GENO_KEY), 0) + 1 AS LVL
                     FROM GENEALOGY G WHERE G.GENO_KEY = {0}
                     UNION ALL SELECT C.GENO_KEY, T.LVL + 1 FROM GENEALOGY C JOIN T ON C.PARENT_GENO_KEY = T.GENO_KEY)
UPDATE GENEALOGY SET LEVEL_NUMBER = T.LVL FROM T WHERE GENEALOGY.GENO_KEY = T.GENO_KEY
