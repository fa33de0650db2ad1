--#1001 UpdateDocPercentage (CWorkflow.CollectInfoForRouting1): updates a document ({0} set statement, {1} document id)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
