--#7 (CDefectManagement.ValidateUpdateSnag): the stored snag {0} (status, creator, approver, order)
SELECT * FROM SNAG_HDR WHERE SNAG_ID = {0}
