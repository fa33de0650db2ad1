--#5 GetServerTypeDetails: type and parent of a server
SELECT SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID FROM SERVER_MST WHERE SERVER_ID = {0}
--#101 USER_SEC_OBJECT_DTL_DELETE: removes one user property security detail ({0} detail id)
DELETE FROM SEC_USER_PROPERTY_OBJECT_DTL WHERE SEC_OBJECT_DTL_ID = {0}
--#1 GetNextId: advances a counter ({0} table, {1} column) by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
