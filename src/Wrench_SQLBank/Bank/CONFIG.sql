--#1 GET_MULTIPLE_ORGANIZATION_NAME: the organisations (ORIGIN_NAME) of Xchange systems ({0}: their system ids, quoted, comma separated)
SELECT SYSTEM_ID, ORIGIN_NAME FROM ORIGIN WHERE SYSTEM_ID IN ({0})
