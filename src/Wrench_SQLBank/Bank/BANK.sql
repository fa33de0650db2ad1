--#80 a master of the master engine
SELECT MASTER_ID, MASTER_NAME, TABLE_NAME, IS_READ_ONLY, NEXT_ID FROM MASTER_HEADER WHERE MASTER_ID = {0}
--#83 the columns of master {0} as a select list
SELECT string_agg(FIELD_NAME, ', ' ORDER BY SL_NO) AS FILED_LIST FROM MASTER_DTL WHERE MASTER_ID = {0} HAVING count(*) > 0
--#84 the key property of master {0}, its name from column {1}
SELECT FIELD_NAME, {1} AS PROPERTY_NAME, DATA_TYPE FROM MASTER_DTL WHERE MASTER_ID = {0} AND IS_PRIMARY_KEY = 1
