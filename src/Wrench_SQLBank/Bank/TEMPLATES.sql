--#101 GetVendorRegistration (UpdateVendorRegistration): registration {0} with the template of its register index ({1}, the pending status, is not compared: the validation passes the id alone)
SELECT R.*, I.TEMPLATE_ID FROM VENDOR_REGISTRATION R LEFT JOIN VENDOR_REGISTER_INDEX I ON I.VENDOR_REGISTER_INDEX_ID = R.VENDOR_REGISTER_INDEX_ID WHERE R.VENDOR_REGISTRATION_ID = {0}
--#102 UpdateVendorRegistration: registration {1} takes the SET list {0}
UPDATE VENDOR_REGISTRATION SET {0} WHERE VENDOR_REGISTRATION_ID = {1}
