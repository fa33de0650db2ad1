--#306 how many of a list of origins exist ({0} ORIGIN_IDs, comma separated)
SELECT COUNT(*) AS CNT FROM ORIGIN WHERE ORIGIN_ID IN ({0})
