--#2022 removes the exchange impacts recorded for an object ({0} object type, {1} object id)
DELETE FROM X_IMPACTS WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1}
