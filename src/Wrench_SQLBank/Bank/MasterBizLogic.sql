--#2 GetMasterDataMST: the record of a master engine table ({0}) before its update or removal, {1} the key condition
SELECT * FROM {0} WHERE {1}
