--#229 ValidateDeleteAssoDocument: the association row {0} (DOC_INFO_ASSO by ASSO_ID); the caller keeps DOC_ID_ASSO, ASSOCIATION_TYPE, LINK_OBJECT_ID, FILE_ID, CREATED_BY, LINK_OBJECT_INT_REV_NO, LINK_OBJECT_VER_NO and IS_DEFAULT, and no row means the association does not exist
SELECT A.DOC_ID_ASSO, A.ASSOCIATION_TYPE, A.LINK_OBJECT_ID, A.FILE_ID, A.CREATED_BY, A.LINK_OBJECT_INT_REV_NO, A.LINK_OBJECT_VER_NO, A.IS_DEFAULT FROM DOC_INFO_ASSO A WHERE A.ASSO_ID = {0}
--#77 ValidateDeleteAssoDocument: the file ids of association {0} (its DOC_INFO_ASSO row's file), FILE_ID and ASSOCIATION_TYPE kept; no row (no file) makes the association not deletable
SELECT A.FILE_ID, A.ASSOCIATION_TYPE FROM DOC_INFO_ASSO A WHERE A.ASSO_ID = {0} AND A.FILE_ID IS NOT NULL
