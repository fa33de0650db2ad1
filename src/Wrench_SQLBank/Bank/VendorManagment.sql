--#1 CHECK_DUPLICATE_VENDOR_REGISTER_INDEX (ValidateManageVendorRegisterIndex): the register indexes on template {0} (the caller looks for the new name among them)
SELECT VENDOR_REGISTER_INDEX_ID, REGISTER_NAME, TEMPLATE_ID FROM VENDOR_REGISTER_INDEX WHERE TEMPLATE_ID = {0}
--#2 GET_TEMPLATE_INFO_BY_INDEX_ID (ValidateManageVendorRegisterIndex): template {0} with its category (a registration template is of category 5)
SELECT TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID, FILE_ID FROM TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}
