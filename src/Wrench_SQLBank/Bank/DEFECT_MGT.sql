--#7 (CDefectManagement.ValidateUpdateSnag): the stored snag {0} (status, creator, approver, order)
SELECT * FROM SNAG_HDR WHERE SNAG_ID = {0}
--#91@CDefectManagement.21 ValidateUpdateSnag: how many of the resolve users {0} (ids) being added are resolve users of snag {1} already
SELECT COUNT(*) AS COUNT FROM SNAG_RESOLVE_USERS WHERE USER_ID IN ({0}) AND SNAG_ID = {1}
