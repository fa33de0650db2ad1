--#1@CPart.AttachDocument AttachDocument: the latest revision of a document ({0}) attached to a part
SELECT IDOC_ID, INT_REV_NO, DOC_NO, SHEET_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#2@CDocument_AddAssoDocument C28127_GetDocumentInfoForRefLinkOrAtt: the main document of the associations, with its correspondence source ({0} IDOC_ID; ORDER_ID, DOC_TYPE, CORR_SOURCE are kept)
SELECT * FROM (SELECT D.IDOC_ID, D.ORDER_ID, D.DOC_TYPE, C.CORR_SOURCE FROM DOC_INFO D LEFT JOIN DOC_CORRESPONDENCE C ON C.IDOC_ID = D.IDOC_ID WHERE D.IDOC_ID = {0}) R
--#5@CDocument_AddAssoDocument C28468_GetDocumentAssociationDefaultList: the default associations of a document's revision and version ({0} IDOC_ID, {1} INT_REV_NO, {2} VERSION_NO)
SELECT ASSO_ID, DOC_ID_ASSO, FILE_ID FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = {0} AND LINK_OBJECT_INT_REV_NO = {1} AND LINK_OBJECT_VER_NO = {2} AND IS_DEFAULT = 1
--#1@CDocument_AddAssoDocument C28126_GetDocumentInfoForAssociatedDocuments: the document whose file is associated ({0} FILE_ID; IDOC_ID, INT_REV_NO, VERSION_NO are kept)
SELECT * FROM (SELECT IDOC_ID, INT_REV_NO, VERSION_NO, DOC_NO FROM DOC_INFO WHERE FILE_ID = {0}) R
--#3@CDocument_AddAssoDocument C28138_GetDocumentInfoDetailsForSameRevision: the version of a document's revision ({0} IDOC_ID, {1} INT_REV_NO; VERSION_NO is read)
SELECT IDOC_ID, INT_REV_NO, VERSION_NO FROM DOC_INFO WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#1@CWorkBreakdownStructure.AttachRelatedItem AttachRelatedItem GetDoc: a document related to a task ({0} IDOC_ID, bound; the caller keeps its revision, completion and genealogy node, and whether its genealogy level needs a transmittal, TRANSMITTAL_NEEDED of DP_LEVEL_DOC)
SELECT * FROM (SELECT D.*, isnull(P.TRANSMITTAL_NEEDED, 0) AS TRANSMITTAL_NEEDED FROM DOC_INFO D LEFT JOIN DP_LEVEL_DOC P ON P.GENO_KEY = D.GENO_KEY WHERE D.IDOC_ID = {0}::int) R
