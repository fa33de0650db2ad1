--#3 qFetchDocTypeBlockorsuspendrepld: the type of a file and the server it is kept on ({0} FILE_ID)
SELECT FILE_ID, DOC_TYPE, SERVER_ID FROM FILE_INDEX WHERE FILE_ID = {0}
