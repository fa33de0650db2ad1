--#13 (Submit/RejectVendorRegistration): registration {0} with the template of its register index
SELECT R.*, I.TEMPLATE_ID FROM VENDOR_REGISTRATION R LEFT JOIN VENDOR_REGISTER_INDEX I ON I.VENDOR_REGISTER_INDEX_ID = R.VENDOR_REGISTER_INDEX_ID WHERE R.VENDOR_REGISTRATION_ID = {0}
--#12 (ValidateSubmitVendorRegistration): the vendor's own sign-in (password set after the one-time code) of registration {0}
SELECT G.GUEST_USER_ID, G.AUTHENTICATION_ID FROM GUEST_USER_AUTHENTICATION G JOIN VENDOR_REGISTRATION R ON R.VENDOR_REGISTRATION_ID = G.OBJECT_ID AND upper(R.REG_EMAIL_ID) = upper(G.AUTHENTICATION_ID) WHERE R.VENDOR_REGISTRATION_ID = {0}
--#49 (ValidateSubmitVendorRegistration): how many other registrations of the same organisation name are submitted or beyond (not open and not returned)
SELECT COUNT(*) AS CNT FROM VENDOR_REGISTRATION O JOIN VENDOR_REGISTRATION R ON upper(O.ORGANISATION_NAME) = upper(R.ORGANISATION_NAME) WHERE R.VENDOR_REGISTRATION_ID = {0} AND O.VENDOR_REGISTRATION_ID <> R.VENDOR_REGISTRATION_ID AND O.STATUS NOT IN (1, 4, 5)
--#1003 (SubmitVendorRegistration): registration {1} takes the SET list {0}
UPDATE VENDOR_REGISTRATION SET {0} WHERE VENDOR_REGISTRATION_ID = {1}
