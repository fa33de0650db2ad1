--#3009 ManageMasterSecurity: the master-level rights row of a login on a master item (an object type for the object-type checks), when it has none ({0} master item, {1} login, {2} granted by, {3} on, {4} IS_MODIFIED: the item)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, LOGIN_NAME, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 9, {0}, '{1}', '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND upper(LOGIN_NAME) = upper('{1}'))
--#1009 ManageMasterSecurity: sets the rights {0} (a SET list) of login {1} on master item {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {2} AND upper(LOGIN_NAME) = upper('{1}')
--#3010 ManageMasterSecurity: the master-level rights row of a group on a master item, when it has none ({0} master item, {1} group id, {2} granted by, {3} on, {4} IS_MODIFIED)
INSERT INTO SECURITY_RIGHTS (SECURITY_LEVEL, RELATED_ID, GROUP_ID, CREATED_BY, CREATED_ON, IS_MODIFIED)
SELECT 9, {0}, {1}, '{2}', '{3}', {4} WHERE NOT EXISTS (SELECT 1 FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND GROUP_ID = {1})
--#1010 ManageMasterSecurity: sets the rights {0} of group {1} on master item {2}
UPDATE SECURITY_RIGHTS SET {0} WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {2} AND GROUP_ID = {1}
--#1 GET_ALL_MASTER_QUERIES: the masters of the master engine
SELECT MASTER_ID, MASTER_NAME, TABLE_NAME, IS_READ_ONLY, NEXT_ID FROM MASTER_HEADER ORDER BY MASTER_ID
--#3 GET_SPECIFIC_MASTER_QUERIES: master {0} of the master engine
SELECT MASTER_ID, MASTER_NAME, TABLE_NAME, IS_READ_ONLY, NEXT_ID FROM MASTER_HEADER WHERE MASTER_ID = {0}
--#2 GET_DETAILS: the properties of master {0}, their names from column {1}
SELECT PROPERTY_ID, MASTER_ID, FIELD_NAME, {1} AS PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, REFERENCE_PROPERTY_ID,
    DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO FROM MASTER_DTL WHERE MASTER_ID = {0} ORDER BY SL_NO
--#1@CMaster.93 sqlQueryRiskConsequenceById: risk consequence {0}
SELECT RISK_CONSEQUENCE_ID, RISK_CONSEQUENCE_PARENT_ID, CONSEQUENCE_LEVEL_NUMBER, RISK_CONSEQUENCE_CODE, RISK_CONSEQUENCE_DESC, RISK_CONSEQUENCE_TYPE, SL_NO,
    IS_LEAF_LEVEL, FINANCIAL_VALUE, CONSEQUENCE_VALUE FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID = {0}
--#7@CMasters.2 DefectCategoryCodeDoesNotExists: the defect categories of code {0} (quotes doubled) under parent {1} (0: the top) of defect type {2}
SELECT COUNT(*) AS COUNT FROM DEFECT_CATEGORY_MASTER
WHERE CATEGORY_CODE = '{0}' AND coalesce(PARENT_CATEGORY_ID, 0) = {1} AND ({1} > 0 OR DEFECT_TYPE = {2})
--#9@CMasters.2 DecideSerialNumberBasedOnParentCategoryID: the last serial number under defect category {0}
SELECT coalesce(max(SL_NO), 0) AS SL_NO FROM DEFECT_CATEGORY_MASTER WHERE PARENT_CATEGORY_ID = {0}
--#10@CMasters.2 DecideSerialNumberWhenNthereIsNoParentCategoryID: the last serial number of the top defect categories
SELECT coalesce(max(SL_NO), 0) AS SL_NO FROM DEFECT_CATEGORY_MASTER WHERE PARENT_CATEGORY_ID IS NULL
--#231 defect category {0} with the codes and descriptions of its path
SELECT DEFECT_CATEGORY_ID, PARENT_CATEGORY_ID, CATEGORY_CODE, CATEGORY_DESCRIPTION, CATEGORY_LEVEL, DEFECT_TYPE, SL_NO,
    LEVEL_CODE_0, LEVEL_DESC_0, LEVEL_CODE_1, LEVEL_DESC_1, LEVEL_CODE_2, LEVEL_DESC_2, LEVEL_CODE_3, LEVEL_DESC_3,
    LEVEL_CODE_4, LEVEL_DESC_4, LEVEL_CODE_5, LEVEL_DESC_5
FROM DEFECT_CATEGORY_MASTER WHERE DEFECT_CATEGORY_ID = {0}
--#1054 the path of a new defect category: {0} the SET list, {1} its id
UPDATE DEFECT_CATEGORY_MASTER SET {0} WHERE DEFECT_CATEGORY_ID = {1}
--#1055 the path of a changed defect category: {0} the SET list, {1} its id
UPDATE DEFECT_CATEGORY_MASTER SET {0} WHERE DEFECT_CATEGORY_ID = {1}
