--#5 BT_PM_IN_38: how many of the approval status codes given ({0}, a list of quoted codes) the code master holds, active, for the customer {1}
SELECT count(DISTINCT APP_STAT_CODE) AS "COUNT" FROM APPROV_STAT_MSTR WHERE APP_STAT_CODE IN ({0}) AND CUSTOMER = '{1}' AND ACTIVE = 1
