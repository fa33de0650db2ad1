--#1 GET_APP_REQ_CODE_TOT_COUNT: how many of the approval requirement codes given ({0}, a list of quoted codes) the code master holds
SELECT count(DISTINCT APR_REQ_CODE) AS "COUNT" FROM APR_REQ_MSTR WHERE APR_REQ_CODE IN ({0})
