--#3 qFetchDocTypeBlockorsuspendrepld: the type of a file and the server it is kept on ({0} FILE_ID)
SELECT FILE_ID, DOC_TYPE, SERVER_ID FROM FILE_INDEX WHERE FILE_ID = {0}
--#5 qFetchManualReplcnstausForRevFile: whether the project of the document that a file is a revision of blocks manual replication, and the server the file is kept on ({0} FILE_ID)
SELECT O.BLOCK_MANUAL_REPLICATION, F.SERVER_ID FROM FILE_INDEX F JOIN (SELECT IDOC_ID, FILE_ID FROM DOC_INFO UNION SELECT IDOC_ID, FILE_ID FROM DOC_INFO_REV) D ON D.FILE_ID = F.FILE_ID JOIN DOC_INFO I ON I.IDOC_ID = D.IDOC_ID JOIN ORDER_MASTER O ON O.ORDER_ID = I.ORDER_ID WHERE F.FILE_ID = {0}
