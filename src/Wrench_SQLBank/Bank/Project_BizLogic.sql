--#27 ValidateManageLifecycle: how many of the lifecycle status codes given ({0}, quoted) project {1} has, as COUNT
SELECT count(DISTINCT STATUS_CODE) AS "COUNT" FROM ORDER_LCS WHERE STATUS_CODE IN ({0}) AND ORDER_ID = {1}
--#85 ValidateManageLifecycle: the lifecycle of project {0} with each status's revision series (FilterFields keeps REV_SERIES_ID, USE_EXT_REV_SERIES, STATUS_CODE)
SELECT * FROM (SELECT L.*, L.USE_EXISTING_REV_SERIES AS USE_EXT_REV_SERIES FROM ORDER_LCS L WHERE L.ORDER_ID = {0}) L ORDER BY ORD_LCS_ID
