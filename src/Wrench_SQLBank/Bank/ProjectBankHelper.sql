--#8 ValidateRemoveOrderTransTypeDistributionList: how many of the logins {0} (a quoted comma list) are users
SELECT COUNT(*) AS COUNT FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#54 ValidateRemoveOrderTransTypeDistributionList: how many of the user groups {0} (a comma list of GROUP_CODEs) exist
SELECT COUNT(*) AS COUNT FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#74 ValidateRemoveOrderTransTypeDistributionList: how many of the distribution lists {0} (a comma list of DIST_LIST_IDs) exist
SELECT COUNT(*) AS COUNT FROM DISTRIBUTION_LIST_MSTR WHERE DIST_LIST_ID IN ({0})
