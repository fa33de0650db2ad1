--#1@CDocument.CommentConsolidation CommentConsolidation (GetServerURL): the kind and address of server {0}, where the consolidation runs
SELECT SERVER_ID, SERVER_TYPE, SERVER_URL FROM SERVER_MST WHERE SERVER_ID = {0}
