--#4 UpdateVendorRegisterIndex (ManageVendorRegisterIndex): register index {1} takes the SET list {0}
UPDATE VENDOR_REGISTER_INDEX SET {0} WHERE VENDOR_REGISTER_INDEX_ID = {1}
--#1 DeleteVendorRegisterIndex (ManageVendorRegisterIndex): removes register index {0}
DELETE FROM VENDOR_REGISTER_INDEX WHERE VENDOR_REGISTER_INDEX_ID = {0}
