--#3 GET_TABLENAME_FROM_COLUMNID: the tables that hold the settings of a genealogy level of an object type ({1}), the level itself last ({0}: 1, the table-name column)
SELECT CONFIG_TABLE_NAME FROM GENEALOGY_CONFIG_TABLES WHERE {0} = 1 AND (OBJECT = {1} OR OBJECT IS NULL) ORDER BY SL_NO
--#1 DELETE_FROM_CONFIG_TABLES: the rows of a settings table ({0}) that meet a condition ({1}: GENO_KEY = n)
DELETE FROM {0} WHERE {1}
--#5 UPDATE_GENO: sets the columns given ({0}: COL = value, ...) of a genealogy level ({1})
UPDATE GENEALOGY SET {0} WHERE GENO_KEY = {1}
--#4 MARK_GENO_FOR_DATA_RECALC: the level numbers and genealogy strings (the parent's string followed by the level's code) of a genealogy level ({0}) that is new, renamed or moved, and of the levels under it (a level moved under its own descendant: until the recursion comes back to it)
WITH RECURSIVE T AS (SELECT G.GENO_KEY, coalesce(P.LEVEL_NUMBER, 0) + 1 AS LVL, coalesce(P.GENEALOGY_STRING, '') || G.LEVEL_CODE AS STR
                     FROM GENEALOGY G LEFT JOIN GENEALOGY P ON P.GENO_KEY = G.PARENT_GENO_KEY WHERE G.GENO_KEY = {0}
                     UNION ALL SELECT C.GENO_KEY, T.LVL + 1, T.STR || C.LEVEL_CODE FROM GENEALOGY C JOIN T ON C.PARENT_GENO_KEY = T.GENO_KEY AND C.GENO_KEY <> {0})
UPDATE GENEALOGY SET LEVEL_NUMBER = T.LVL, GENEALOGY_STRING = T.STR FROM T WHERE GENEALOGY.GENO_KEY = T.GENO_KEY
--#1@CRequestForInformation.ValidateEditRFI MD_GET_RFI_TYPE: the RFI types open on a project, for the type an edit changes to ({0} order id; {1} filter on RTM, ORTG (the type's user groups) and ORG (their members); {2} the language's description field)
SELECT DISTINCT RTM.RFI_TYPE_ID, RTM.RFI_TYPE, RTM.DESCRIPTION, RTM.RFI_CATEGORY, COALESCE(RTM.IS_RFI_COORDINATOR_MANDATORY, 0) AS IS_RFI_COORDINATOR_MANDATORY
FROM RFI_TYPE_MASTER RTM LEFT JOIN RFI_TYPE_USER_GROUPS ORTG ON ORTG.RFI_TYPE_ID = RTM.RFI_TYPE_ID
LEFT JOIN (SELECT UG.GROUP_CODE, UM.LOGIN_NAME FROM USER_GROUP UG JOIN USER_MSTR UM ON UM.USER_ID = UG.USER_ID) ORG ON ORG.GROUP_CODE = ORTG.USER_GROUP_CODE
WHERE (NOT EXISTS (SELECT 1 FROM ORDER_RFI_TYPES OT WHERE OT.ORDER_ID = {0}) OR RTM.RFI_TYPE_ID IN (SELECT OT.RFI_TYPE_ID FROM ORDER_RFI_TYPES OT WHERE OT.ORDER_ID = {0})) {1}
