--#80 GetMasterData: the master {0} of the master engine and its table
SELECT MASTER_ID, MASTER_NAME, TABLE_NAME, IS_READ_ONLY FROM MASTER_HEADER WHERE MASTER_ID = {0}
--#83 GetMasterData: the fields of master {0} as one select list (FILED_LIST, as the caller reads it)
SELECT string_agg(FIELD_NAME, ', ' ORDER BY SL_NO) AS FILED_LIST FROM MASTER_DTL WHERE MASTER_ID = {0} HAVING count(*) > 0
--#84 GetMasterData: the key property of master {0}, its name from column {1}
SELECT FIELD_NAME, {1} AS PROPERTY_NAME, DATA_TYPE FROM MASTER_DTL WHERE MASTER_ID = {0} AND IS_PRIMARY_KEY = 1
--#280 AdditionalValidateRemoveMaster (master 56, units of measure): whether the unit's code {0} is in use, as EXIST: a task's UOM holds a UOM_CODE (ValidateCreateTask and ValidateUpdateTask check it against UOM_MSTR.UOM_CODE)
SELECT COUNT(*) AS EXIST FROM WBS_DETAILS WHERE UOM = '{0}'
