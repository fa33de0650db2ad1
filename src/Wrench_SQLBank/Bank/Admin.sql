--#2065 ManageAddressBook: removes an address ({2}) from the address book of an object ({0} type, {1} id)
DELETE FROM EMAIL_ADDRESS_BOOK_MST WHERE OBJECT_TYPE = {0} AND OBJECT_ID = '{1}' AND upper(EMAIL_ADDRESS) = upper('{2}')
--#2056 ManageAddressBook: removes address book entry {0}
DELETE FROM EMAIL_ADDRESS_BOOK_MST WHERE EMAIL_ADDRESS_ID = {0}
--#1026 ManageAddressBook: sets ({0} the SET list) address book entry {1}
UPDATE EMAIL_ADDRESS_BOOK_MST SET {0} WHERE EMAIL_ADDRESS_ID = {1}
--#44 ValidateUpdateCustomUIView: the custom property fields (characteristics) of object type {0} with their list type
SELECT CHAR_ID, LOV_TYPE FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID IN (SELECT CC.CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR CC
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0})
