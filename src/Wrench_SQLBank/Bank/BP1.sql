--#4 GET_SOWBOQ_FILE_SIZE_BASE_ON_REGISTRATION_ID (ValidateManageVendorRegistrationAttachment): the files attached to registration {0} with their sizes in bytes
SELECT A.FILE_ID, coalesce(F.FILE_SIZE_B, 0)::bigint AS FILE_SIZE_B FROM VENDOR_REGISTRATION_ATTACHMENT A LEFT JOIN FILE_INDEX F ON F.FILE_ID = A.FILE_ID WHERE A.VENDOR_REGISTRATION_ID = {0}
