--#7 (CDefectManagement.ValidateProcessSnag): the stored snag {0} (status, approver, order, target date)
SELECT * FROM SNAG_HDR WHERE SNAG_ID = {0}
