--#42 NeedConsiderDependedChilds: whether a document's genealogy node releases and revises its dependent documents with it (CONSIDER_DEPENDENT 1) ({0} IDOC_ID)
SELECT P.CONSIDER_DEPENDENT FROM DOC_INFO D JOIN DP_LEVEL_DOC P ON P.GENO_KEY = D.GENO_KEY WHERE D.IDOC_ID = {0}
