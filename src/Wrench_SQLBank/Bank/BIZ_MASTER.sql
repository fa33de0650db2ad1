--#108 the users of an id list ({0}{1}: "IN (" and "5,7,9)")
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID {0}{1}
--#244 GetOriginTypeList: the origin types, their description from column {0}
SELECT ID, CODE, {0} AS DESCR FROM DOC_ORG_MSTR ORDER BY ID
