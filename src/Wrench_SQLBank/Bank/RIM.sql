--#2023@CDocumentDelete DeleteAssoDocument: the comments kept for association {0} (DOC_ANNOT_COMMENTS, as AddAssoDocument writes them) are removed
DELETE FROM DOC_ANNOT_COMMENTS WHERE ASSO_ID = {0}
