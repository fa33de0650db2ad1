--#6 GetVendorPrequalificationDetailsByOrderId: the vendor prequalifications of a project ({0} ORDER_ID)
SELECT * FROM VENDOR_PREQUALIFICATION_HDR WHERE ORDER_ID = {0}
