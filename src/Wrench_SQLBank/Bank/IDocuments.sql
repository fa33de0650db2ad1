--#3 qFetchDocTypeBlockorsuspendrepld: the type of a file and the server it is kept on ({0} FILE_ID)
SELECT FILE_ID, DOC_TYPE, SERVER_ID FROM FILE_INDEX WHERE FILE_ID = {0}
--#5 qFetchManualReplcnstausForRevFile: whether the project of the document that a file is a revision of blocks manual replication, and the server the file is kept on ({0} FILE_ID)
SELECT O.BLOCK_MANUAL_REPLICATION, F.SERVER_ID FROM FILE_INDEX F JOIN (SELECT IDOC_ID, FILE_ID FROM DOC_INFO UNION SELECT IDOC_ID, FILE_ID FROM DOC_INFO_REV) D ON D.FILE_ID = F.FILE_ID JOIN DOC_INFO I ON I.IDOC_ID = D.IDOC_ID JOIN ORDER_MASTER O ON O.ORDER_ID = I.ORDER_ID WHERE F.FILE_ID = {0}
--#1 qGetFileNameReqLogic: how a document registered from a template ({0} TEMPLATE_ID) names its file (FILE_NAMING_LOGIC: 1 template name and file id, 2 number, sheet and revision, 3 number)
SELECT TEMPLATE_ID, FILE_NAMING_LOGIC FROM TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}
--#2 qfetchFileName: the name of a template ({0} TEMPLATE_ID) and the original name of its file
SELECT T.TEMPLATE_ID, T.TEMPLATE_NAME, F.ORIGINAL_F_NAME FROM TEMPLATE_HEADER T JOIN FILE_INDEX F ON F.FILE_ID = T.FILE_ID WHERE T.TEMPLATE_ID = {0}
