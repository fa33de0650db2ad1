--#224 ValidateSaveGenealogySettings: the setting definitions of an object kind ({0}: 10, genealogy levels) for levels of an object type ({1}) whose kind compares {2} {3}
SELECT * FROM CONFIG_MSTR WHERE OBJECT_TYPE = {0} AND (OBJECT_SUB_TYPE = {1} OR OBJECT_SUB_TYPE = -1) AND CONFIG_TYPE {2} {3} ORDER BY CONFIG_ID
