--#32 GetVendorList: only vendors that can sign in (a certified registration gave them a sign-in of object type VENDOR, 667)
 AND VENDOR_ID IN (SELECT G.OBJECT_ID FROM GUEST_USER_AUTHENTICATION G WHERE G.OBJECT_TYPE = 667)
--#110 GetVendorList: with a project given ({0}; -1 for none), the vendors of its systems
 AND ({0} < 1 OR VENDOR_CODE IN (SELECT S.VENDOR_CODE FROM ORDER_SYSTEM_VENDORS S WHERE S.ORDER_ID = {0}))
