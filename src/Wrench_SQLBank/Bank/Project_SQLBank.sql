--#40 ValidateManageLifecycle: how many of the lifecycle status codes given ({0}, a list of quoted codes) the lifecycle status master holds, as COUNT
SELECT count(DISTINCT STATUS_CODE) AS "COUNT" FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_CODE IN ({0})
--#42 ValidateManageLifecycle: how many of the revision series given ({0}, a comma list of REV_SERIES_IDs) exist, as COUNT
SELECT count(DISTINCT REV_SERIES_ID) AS "COUNT" FROM REV_SERIES_HDR_MST WHERE REV_SERIES_ID IN ({0})
