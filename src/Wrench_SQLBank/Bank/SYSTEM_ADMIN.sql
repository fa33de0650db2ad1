--#224 ValidateSaveGenealogySettings: the setting definitions of an object kind ({0}: 10, genealogy levels) for levels of an object type ({1}) whose kind compares {2} {3}
SELECT * FROM CONFIG_MSTR WHERE OBJECT_TYPE = {0} AND (OBJECT_SUB_TYPE = {1} OR OBJECT_SUB_TYPE = -1) AND CONFIG_TYPE {2} {3} ORDER BY CONFIG_ID
--#235 ValidateSaveGenealogySettings: the values of a setting's value list ({0} CONFIG_ID; 312, the object properties a document number is taken from)
SELECT LOV_VALUE, LOV_DESCRIPTION FROM CONFIG_LOV WHERE CONFIG_ID = {0} ORDER BY LOV_VALUE
