--#1 BT_CMN_EN_164: 1 when a document of project {1} holds one of the approval status codes given ({0}, quoted) as its latest status, else 0
SELECT CASE WHEN EXISTS (SELECT 1 FROM DOC_INFO WHERE ORDER_ID = {1} AND APP_STAT_CODE IN ({0})) THEN 1 ELSE 0 END AS "COUNT"
--#3 BT_CMN_IN_35: how many of the approval status codes given ({0}, quoted) project {1} has
SELECT count(DISTINCT APP_STAT_CODE) AS "COUNT" FROM ORDER_APP_STATUS_CODES WHERE APP_STAT_CODE IN ({0}) AND ORDER_ID = {1}
--#4 BT_CMN_IN_94: how many of the approval status codes given ({0}, quoted) project {1} already has ({2} its customer)
SELECT count(*) AS "COUNT" FROM ORDER_APP_STATUS_CODES WHERE APP_STAT_CODE IN ({0}) AND ORDER_ID = {1}
