--#39 how many of the internal status codes given ({0}, a list of quoted codes) the code master holds
SELECT count(DISTINCT INTR_STAT_CODE) AS "COUNT" FROM INT_STAT_MSTR WHERE INTR_STAT_CODE IN ({0})
