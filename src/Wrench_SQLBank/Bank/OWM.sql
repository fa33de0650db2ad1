--#1 RoutedItems_UpdateDocument (CDocument.UpdateNextLCS): the object workflow run {0} routes
SELECT OBJECT_ID, OBJECT_TYPE FROM WF_RUN WHERE RUN_ID = {0}
