--#338 the origins a file is shared with, and the origin of the user who shared it ({0} FILE_ID)
SELECT O.FILE_ID, O.ORIGIN_ID, O.SHARE_TYPE, U.ORIGIN_ID AS SHARED_ORIGIN_ID FROM FILE_ORIGIN O LEFT JOIN USER_MSTR U ON U.USER_ID = O.SHARED_BY WHERE O.FILE_ID = {0}
--#355 the origins of the installation
SELECT ORIGIN_ID FROM ORIGIN
--#34 ValidateAddAssoDocument: the association of a file with a revision of a document ({0} IDOC_ID, {1} INT_REV_NO, {2} FILE_ID)
SELECT ASSO_ID, ASSOCIATION_TYPE FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = {0} AND LINK_OBJECT_INT_REV_NO = {1} AND FILE_ID = {2}
--#238 ValidateAddAssoDocument: the references to specters a document holds ({0} IDOC_ID, {1} the ref_to_sp association type; SPECTER_COUNT is read against CONFIG_DOC.SPECTER_COUNT)
SELECT count(*) AS SPECTER_COUNT FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = {0} AND ASSOCIATION_TYPE = {1}
