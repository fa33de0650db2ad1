--#1 DeleteVendorRegistrationAttachmentId (ManageVendorRegistrationAttachment): removes file {1} from the attachments of registration {0}
DELETE FROM VENDOR_REGISTRATION_ATTACHMENT WHERE VENDOR_REGISTRATION_ID = {0} AND FILE_ID = {1}
--#2 UpdateVendorRegistrationAttachmentId (ManageVendorRegistrationAttachment): the attachment of file {2} to registration {1} takes the SET list {0}
UPDATE VENDOR_REGISTRATION_ATTACHMENT SET {0} WHERE VENDOR_REGISTRATION_ID = {1} AND FILE_ID = {2}
