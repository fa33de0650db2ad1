--#27 ValidateManageLifecycle: how many of the lifecycle status codes given ({0}, quoted) project {1} has, as COUNT
SELECT count(DISTINCT STATUS_CODE) AS "COUNT" FROM ORDER_LCS WHERE STATUS_CODE IN ({0}) AND ORDER_ID = {1}
--#85 ValidateManageLifecycle: the lifecycle of project {0} with each status's revision series (FilterFields keeps REV_SERIES_ID, USE_EXT_REV_SERIES, STATUS_CODE)
SELECT * FROM (SELECT L.*, L.USE_EXISTING_REV_SERIES AS USE_EXT_REV_SERIES FROM ORDER_LCS L WHERE L.ORDER_ID = {0}) L ORDER BY ORD_LCS_ID
--#41 ValidateManageLifecycle: the documents of project {0} whose current revision or an earlier one holds a lifecycle status to remove ({1}, quoted)
SELECT D.IDOC_ID FROM DOC_INFO D WHERE D.ORDER_ID = {0} AND D.LCS_CODE IN ({1}) UNION SELECT R.IDOC_ID FROM DOC_INFO_REV R WHERE R.ORDER_ID = {0} AND R.LCS_CODE IN ({1})
--#42 ValidateManageLifecycle: the transmittals of project {0} issued with a lifecycle status to remove ({1}, quoted)
SELECT T.TRANS_ID FROM TRANSMITTAL_MST T WHERE T.PROJECT_ID = {0} AND T.LCS_CODE IN ({1}) AND T.IS_DELETED = 0
--#43 ValidateManageLifecycle: the transmittal types of project {0} that carry a lifecycle status to remove ({1}, quoted)
SELECT L.TRANS_TYPE_CODE FROM ORDER_TRANSMITTAL_TYPES_LCS L WHERE L.ORDER_ID = {0} AND L.STATUS_CODE IN ({1})
--#204 ValidateManageLifecycle: '1' when a document of project {0} is to move next to a lifecycle status to remove ({1}, quoted), else '0'
SELECT CASE WHEN EXISTS (SELECT 1 FROM DOC_INFO D WHERE D.ORDER_ID = {0} AND D.NEXT_LCS_CODE IN ({1})) THEN '1' ELSE '0' END AS IS_USED
--#283 ValidateManageLifecycle: 1 when a lifecycle status to remove ({1}, quoted) is given to user groups of project {0} (group-wise lifecycle), else 0
SELECT CASE WHEN EXISTS (SELECT 1 FROM ORDER_LCS_GRP_LINK G WHERE G.ORDER_ID = {0} AND G.STATUS_CODE IN ({1})) THEN 1 ELSE 0 END AS IS_USED
