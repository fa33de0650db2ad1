--#1035 GetNextId of CMaster: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#1 LookupConfigFields: the field list of configuration parameter {0}
SELECT FIELDS_LIST FROM CONFIG_LOOKUP_FIELDS WHERE CONFIG_PARAMETER = {0}
